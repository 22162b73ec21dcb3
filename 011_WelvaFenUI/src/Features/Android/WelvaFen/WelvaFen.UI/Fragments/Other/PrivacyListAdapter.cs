/*
 * Backs the privacy list, where each row shows a contact and a switch. The switch is on when the
 * contact is not blacklisted and off when it is. The blacklist is fetched from the server without
 * awaiting and kept as a set of phone numbers; until it arrives, switches keep their layout
 * default. Tapping a row or flipping a switch sends a single-phone update through
 * ServerAccessLayer. On success the local set is updated, and every path ends with
 * NotifyDataSetChanged, so rows are redrawn from the set. Rows find their contact through the
 * position stored in view Tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Provider;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;
using SharedCommuncationObjects;
using Newtonsoft.Json;
using System.Threading.Tasks;
using WelvaFen.Communication;

namespace WelvaFen.Fragments.Other
{

    class PrivacyListAdapter : BaseAdapter<Contact>
    {
        /// <summary>
        /// Current user, whose Region goes with every blacklist update.
        /// </summary>
        private User user;
        private TextView m_name_canSeeMe;
        private Switch m_switch;
        private LayoutInflater m_LayoutInflater;
        private MainActivity m_MainActivity;
        private List<Contact> observers;
        /// <summary>
        /// Static, so it is read from Global once, when the type is first used, and shared by all
        /// adapters.
        /// </summary>
        static ServerAccessLayer sal = Global.Resources.ServerAccessLayer;
        /// <summary>
        /// Holds trimmed normalized phone numbers. It is null until a server response with content
        /// arrives, and null means the state is unknown rather than that nothing is blacklisted.
        /// </summary>
        private HashSet<String> blackListedContactsHS;
        public override int Count
        {
            get { return observers.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Contact this[int position]
        {
            get { return observers[position]; }
        }

        /// <summary>
        /// Loads contacts only when observers is null, not when it is empty. It keeps contacts in
        /// WelvaFen and, for duplicates with the same normalized phone, only the first. It also
        /// removes the user's own entry, so the user cannot blacklist themselves.
        /// </summary>
        private void GetObserversIfEmpty()
        {

            if (m_MainActivity == null)
            {
                m_MainActivity = ((MainActivity)Global.s_GlobalContext);
            }
            if (observers == null)
            {
                List<Contact> tempContactsList = Logics.Contacts.ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
                if (!(tempContactsList.IsNullOrEmpty()))
                {
                    user = UserUtils.User;
                    this.observers = tempContactsList.Where(s => s.IsInWelvaFen).DistinctBy(s => s.NormalizedPhoneNum).ToList();
                    observers.Remove(observers.FindWelvaFenContactByNormalizedPhone(user.PhoneNumber));
                }
            }
        }
        /// <summary>
        /// GetBlackListNums is started but not awaited, so the constructor returns first. Early
        /// GetView calls see a null set, and the NotifyDataSetChanged at the end of the fetch
        /// redraws them.
        /// </summary>
        public PrivacyListAdapter(MainActivity mainActivity, PrivacyListFragment privacyListFragment, LayoutInflater m_LayoutInflater, List<Contact> observers)
        {

            m_MainActivity = mainActivity;
            this.m_LayoutInflater = m_LayoutInflater;
            this.observers = observers;
            user = UserUtils.User;
            GetBlackListNums();
        }

        /// <summary>
        /// A response with null Content keeps whatever set already exists. Otherwise a fresh set
        /// replaces it, so numbers that were removed on the server disappear locally too.
        /// </summary>
        private async Task GetBlackListNums()
        {
            var response = await sal.ContactsController.GetBlackListedContacts(Global.s_GlobalContext);//SharedCommuncationObjects.BlackListResponse
            if (response.Content != null)
            {
                this.blackListedContactsHS = new HashSet<string>();
                foreach (string phone in response.Content.PhoneNumbers)
                {
                    this.blackListedContactsHS.Add(phone.Trim());
                }
            }
            NotifyDataSetChanged();
        }

        /// <summary>
        /// A new row is inflated on every call and convertView is ignored, so the handlers below
        /// are attached to fresh views rather than piling up on recycled ones.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            convertView = m_LayoutInflater.Inflate(Resource.Layout.fragment_privacy_name_row, parent, false);
            m_name_canSeeMe = convertView.FindViewById<TextView>(Resource.Id.observer_name);
            m_switch = convertView.FindViewById<Switch>(Resource.Id.observer_switchButton);
            m_switch.Tag = position;//instead of setcontent desc
            m_name_canSeeMe.Text = observers[position].DisplayName;
            ImageView contactImage = convertView.FindViewById<ImageView>(Resource.Id.contactImage);
            TextView contactFirstLetterTextView = convertView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            Icons.SetContactAvatar(m_MainActivity, contactImage, contactFirstLetterTextView, observers[position], false);
            // Checked means "may see me". For example, a contact whose normalized phone is in the
            // set gets Checked = false. With a null set the switch is left as inflated.
            if (blackListedContactsHS != null)
            {
                //marked as blacklisted
                m_switch.Checked = (!blackListedContactsHS.Contains(observers[position].NormalizedPhoneNum));
            }
            convertView.Tag = position;
            convertView.Click += convertView_Click;
            // This is subscribed only after Checked is assigned above, so setting the initial
            // state does not fire the handler and post an update to the server.
            m_switch.CheckedChange += m_switch_CheckedChange;

            return convertView;
        }

        /// <summary>
        /// A row tap asks to blacklist when the set is unknown or lacks the phone, and to
        /// un-blacklist when the phone is already in the set.
        /// </summary>
        void convertView_Click(object sender, EventArgs e)
        {
            View view = (View)sender;
            int position = (int)view.Tag;
            GetObserversIfEmpty();
            String phone = observers[position].NormalizedPhoneNum;
            String name = observers[position].DisplayName;

            if (blackListedContactsHS == null)
            {
                // This fetch is not awaited, so the decision below is still made with a null set,
                // which means "blacklist".
                GetBlackListNums();
            }
            this.ToggleCheckedUncheked(phone, name, (blackListedContactsHS == null || !blackListedContactsHS.Contains(observers[position].NormalizedPhoneNum)));
        }

        /// <summary>
        /// The Tag holds the row position as a boxed int and is parsed back through its string
        /// form. A switch turned off (IsChecked false) becomes a request to blacklist.
        /// </summary>
        void m_switch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            var tag = ((View)sender).Tag;
            String name = observers[int.Parse(tag.ToString())].DisplayName;
            String phone = observers[int.Parse(tag.ToString())].NormalizedPhoneNum;
            this.ToggleCheckedUncheked(phone, name, !(e.IsChecked));
        }

        //PhoneBlacklistState
        async void ToggleCheckedUncheked(String phoneNum, String name, bool isChecked)
        {
            // Despite its name, isChecked here means "put this phone on the blacklist". Exactly
            // one phone is sent per call.
            var phoneState = new PhoneBlacklistState()
            {
                Phone = phoneNum,
                IsBlackListed = isChecked
            };
            if (m_MainActivity == null)
            {
                m_MainActivity = ((MainActivity)Global.s_GlobalContext);
            }
            var response = await sal.ContactsController.SetBlackListedContacts(m_MainActivity, this.user.Region,
                                                                new List<PhoneBlacklistState> { phoneState });
            // On success the set is brought in line locally without a full refetch. If the set was
            // still null, an empty one is created and a background fetch is started, which later
            // replaces it with the server's list.
            if (response.Status == BaseResponse.ResponseStatus.Success)
            {
                if (blackListedContactsHS == null)
                {
                    blackListedContactsHS = new HashSet<string>();
                    GetBlackListNums();
                }
                if (isChecked)
                {
                    blackListedContactsHS.Add(phoneNum);
                    Toast.MakeText(Application.Context, name + "  " + Application.Context.Resources.GetString(Resource.String.update_success_add_to_blacklist), ToastLength.Short).Show();
                }
                else
                {
                    blackListedContactsHS.Remove(phoneNum);
                    Toast.MakeText(Application.Context, name + "  " + Application.Context.Resources.GetString(Resource.String.update_success_remove_from_blacklist), ToastLength.Short).Show();
                }
            }
            else
            {
                // On failure the set is unchanged, so the redraw below sets each switch back to
                // the state the set implies.
                Toast.MakeText(Application.Context, Application.Context.Resources.GetString(Resource.String.update_fail), ToastLength.Short).Show();
            }
            NotifyDataSetChanged();
        }
    }
}
