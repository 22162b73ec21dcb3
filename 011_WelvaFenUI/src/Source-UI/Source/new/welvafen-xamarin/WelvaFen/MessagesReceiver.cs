using System;
using System.Collections.Generic;
using Android.Content;
using DataObjects.DataBaseObjects;
using WelvaFen.Fragments;
using Mindscape.Raygun4Net;
using WelvaFen.PhoneState;
using Newtonsoft.Json;
namespace WelvaFen {
		
	[BroadcastReceiver]
	public class MessagesReceiver : BroadcastReceiver {
		private BaseFragment m_CurrentlyDisplayedFragment;

		public MessagesReceiver(MainActivity mainActivity) {
			m_CurrentlyDisplayedFragment = new NullTabFragment(mainActivity); // avoid crashing when m_CurrentlyDisplayedFragment
		}

		/// <summary>
		/// At the moment the UI uses a Tag assoaited with the state and the Shell service queries
		/// every X minutes but it would be better to use a service to push messages back when the
		/// cloud recives a new state.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="intent"></param>
		public override void OnReceive(Context context, Intent intent) {
			try {
				// Check that the action is the one we want first.
				string action = intent.GetStringExtra("action");
				if (action != "updated") return;

				string phoneNumber = intent.GetStringExtra("phonenumber");

				if (string.IsNullOrEmpty(phoneNumber)) return;

				string StateObjectAsJson = intent.GetStringExtra("passedObject");

				State NewState = JsonConvert.DeserializeObject<State>(StateObjectAsJson);

				TimeZone timeZone = TimeZone.CurrentTimeZone;
				NewState.LastUpdated = timeZone.ToLocalTime(NewState.LastUpdated.GetValueOrDefault());
				NewState.StateTextDate = timeZone.ToLocalTime(NewState.StateTextDate.GetValueOrDefault());
				NewState.StateAvailabilityDate = timeZone.ToLocalTime(NewState.StateAvailabilityDate.GetValueOrDefault());

				
				m_CurrentlyDisplayedFragment.ContactStateUpdated(NewState);
				if (DetailsFragment != null)
					DetailsFragment.LoadDetails();

			}
			catch (Exception ex) {
				if (RaygunClient.Current != null)
					RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
			}
		}

		private BaseContactDetailsFragment DetailsFragment { get; set; }

		public void SetCurrentlyDisplayedFragment(BaseFragment currentlyDisplayedFragment) {
			m_CurrentlyDisplayedFragment = currentlyDisplayedFragment;
		}

		public void SetCurrentDetailsFragment(BaseContactDetailsFragment detailsFragment) {
			DetailsFragment = detailsFragment;
		}
  }


	[BroadcastReceiver]
	public class MessagesReceiverForPopUp : BroadcastReceiver
	{
		Service_Popup_OutgoingCall popup_service;

		public MessagesReceiverForPopUp(Service_Popup_OutgoingCall popup)
		{
			this.popup_service = popup;
		}

		/// <summary>
		/// At the moment the UI uses a Tag assoaited with the state and the Shell service queries
		/// every X minutes but it would be better to use a service to push messages back when the
		/// cloud recives a new state.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="intent"></param>
		public override void OnReceive(Context context, Intent intent)
		{
			try
			{
				// Check that the action is the one we want first.
				string action = intent.GetStringExtra("action");
				if (action != "updated") return;

				string phoneNumber = intent.GetStringExtra("phonenumber");

				if (string.IsNullOrEmpty(phoneNumber)) return;

				string StateObjectAsJson = intent.GetStringExtra("passedObject");

				State NewState = JsonConvert.DeserializeObject<State>(StateObjectAsJson);

				TimeZone timeZone = TimeZone.CurrentTimeZone;
				NewState.LastUpdated = timeZone.ToLocalTime(NewState.LastUpdated.GetValueOrDefault());
				NewState.StateTextDate = timeZone.ToLocalTime(NewState.StateTextDate.GetValueOrDefault());
				NewState.StateAvailabilityDate = timeZone.ToLocalTime(NewState.StateAvailabilityDate.GetValueOrDefault());

				if (popup_service != null)
				{
					if(popup_service.IsShowing())
					    popup_service.UpdateUIOnReceive(NewState);
				}

			}
			catch (Exception ex)
			{
				if (RaygunClient.Current != null)
					RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
			}
		}
	}
}
