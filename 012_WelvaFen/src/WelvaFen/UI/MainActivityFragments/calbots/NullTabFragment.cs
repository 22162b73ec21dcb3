/*
 * A tab fragment that ignores contact state, detail, list and state-response updates. It only
 * passes internet status to BaseFragment and tells MainActivity it finished loading whenever a new
 * contacts list is set.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GlobalUI.Resources;
using Helpers;
using Helpers.Logic;
using WelvaFen.Fragments;
using WelvaFen.InfoWindow;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI;
using DataObjects.DataBaseObjects;
using System.Collections.Generic;
using WelvaFen.Services;
using System.Threading.Tasks;

namespace WelvaFen
{
    class NullTabFragment : BaseFragment
    {
        public NullTabFragment( MainActivity mainActivity )
            : base(mainActivity)
        {
        }

        public override void ContactStateUpdated( State state )
        {

        }

        public override void UpdateContactDetails( Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment )
        {
            return;
        }

        public override void UpdateCurrentContacts( bool forceResend = false )
        {
            return;
        }

        public override void SetInternet( bool isConnected )
        {
            base.SetInternet(isConnected);
        }

        /// <summary>
        /// The method has no await, so the returned task is already complete when the call returns.
        /// </summary>
        public async override Task ParseStatesResponse( List<State> result )
        {
            return;
        }

        public override void SetNewContactsList()
        {
            // Reports completion right away because this fragment loads nothing.
            m_MainActivity.FragmentFinishedLoadingContacts(this);
        }
    }
}
