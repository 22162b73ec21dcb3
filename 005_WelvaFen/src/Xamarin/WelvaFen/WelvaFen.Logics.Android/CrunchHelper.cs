/*
 * Runs a crunch or uncrunch of a contact through MoreActions and keeps the app in step with the
 * result. ExecuteCrunchNew picks the call from the contact's current CrunchedState. On an Ok
 * answer it broadcasts the new state; on any other status it flips the state. In both cases it
 * then stores the contact locally.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using DataObjects;
using WelvaFen.Analytics;
using WelvaFen.Logics.Contacts;
using SharedCommuncationObjects;
using Mindscape.Raygun4Net;
using Android.Content.Res;
using Android.Widget;
using Android.OS;
using Android.Support.V4.View;
using System.Runtime.CompilerServices;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;
using Android.Graphics;
using ResponseStatus = SharedCommuncationObjects.BaseResponse.ResponseStatus;

namespace WelvaFen
{
	public class CrunchHelper
	{
		private readonly Context m_ContextActivity;
		private readonly AnalyticsWindowType m_Fragment;
		private readonly Func<object, Contact> m_GetContactFunction;

		public CrunchHelper(Context activity, AnalyticsWindowType fragment, Action updateUiFunction, Func<object, Contact> getContactFunction)
		{
			m_ContextActivity = activity;
			m_Fragment = fragment;
			m_GetContactFunction = getContactFunction;
		}

		public async Task ExecuteCrunchNew(Context context, Contact contact, Activity activity)
		{
			try
			{
				// The analytics action is read before any call: IsCrunched logs UnCrunch, and
				// anything else logs Crunch.
				Analytics_Fragments_WithContacts.ActionTaken(m_Fragment, contact.CrunchedState == ContactCrunchStatus.IsCrunched ? AnalyticsActionType.UnCrunch : AnalyticsActionType.Crunch);
				ResponseStatus updateResponses;
				// With a stored context, the suggested action is set first and the context-taking
				// overloads are used; otherwise the context-free overloads are used.
				if (m_ContextActivity != null)
				{
					AndroidHelpers.SetContactSuggestedAction(contact, m_ContextActivity);
					updateResponses = contact.CrunchedState == ContactCrunchStatus.IsCrunched ? await MoreActions.ActionCrunch(contact, m_ContextActivity, activity) : await MoreActions.DeleteCrunch(contact, m_ContextActivity);
				}
				else
				{
					updateResponses = contact.CrunchedState == ContactCrunchStatus.IsCrunched ? await MoreActions.ActionCrunch(contact) : await MoreActions.DeleteCrunch(contact);
				}

				// An Ok status broadcasts the normalized phone number and whether the contact is
				// crunched; any other status flips CrunchedState to its opposite.
				if (updateResponses == ResponseStatus.Ok)
				{
					Intent intent = new Intent("WelvafenUpdateContactMainActivity");
					intent.PutExtra("action", "updated");
					intent.PutExtra("phonenumber", contact.NormalizedPhoneNum);
					intent.PutExtra("passedObject", contact.CrunchedState == ContactCrunchStatus.IsCrunched);
					intent.PutExtra("passedObjectType", "IsAvailable");
					Application.Context.SendBroadcast(intent);
				}
				else
					contact.CrunchedState = contact.CrunchedState == ContactCrunchStatus.IsCrunched ? ContactCrunchStatus.IsNotCrunched : ContactCrunchStatus.IsCrunched;

				// Runs after either branch, so the local record matches the in-memory state; an
				// earlier exception skips it.
				WelvaFen.DAL.WelvaFenDB_WelvaFenContacts.UpdateWelvafenContactByContact(contact);
			}
			catch (Exception ex)
			{
				// Exceptions are reported only when a Raygun client exists and are never rethrown.
				if (RaygunClient.Current != null)
					RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
			}
		}
	}
}
