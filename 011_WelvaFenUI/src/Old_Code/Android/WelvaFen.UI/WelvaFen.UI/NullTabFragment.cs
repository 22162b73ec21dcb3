/*
 * A BaseFragment whose overrides all do nothing, so contact state, contact detail, contact list
 * and connectivity notifications sent to it have no effect.
 */
using WelvaFen.Logics.Contacts;
using SharedCommuncationObjects;
using System.Collections.Generic;
using WelvaFen.Fragments;
using WelvaFen.Helpers;
using DataObjects.DataBaseObjects;
using Shared;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using WelvaFen.Analytics;
using WelvaFen.Communication;
using WelvaFen.UI.Events;
using WelvaFen.UI.Events.EventArgs;
using Mindscape.Raygun4Net;
using Android.Views.InputMethods;
using Android.OS;
using Android.Net;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using System;
using WelvaFen.Logics.ConnectionsWithContacts;
using Android.Provider;

namespace WelvaFen
{
    internal class NullTabFragment : BaseFragment
    {

        /// <summary>
        /// Only forwards the activity to BaseFragment; no views or state are set up here.
        /// </summary>
        public NullTabFragment(MainActivity mainActivity) : base(mainActivity)
        {
        }
        
        public override void ContactStateUpdated(State state)
        {
        }

		public override void UpdateContactDetails(Contact contact, Logics.Contacts.ContactUpdatedDetails_Base updatedContact, bool activeFragment)
        {
        }

        public override void UpdateCurrentContacts(bool forceResend = false)
        {
        }

        /// <summary>
        /// Awaits a 1 ms delay and then completes, ignoring the states response it was given.
        /// </summary>
        public override async Task ParseStatesResponse(BaseResponse<List<State>> result)
        {
                await Task.Delay(1);
            
            
        }

	    public override void SetInternet(bool isConnected)
	    {}
    }
}
