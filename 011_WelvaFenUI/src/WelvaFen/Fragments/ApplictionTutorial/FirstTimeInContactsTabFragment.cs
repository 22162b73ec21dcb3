/*
 * Runs a tutorial overlay that animates four option icons, shows the most-contacted contact, and
 * hands control back to the activity's tab at index 1 when OK is tapped. OnCreateView inflates the
 * layout and fills four parallel view arrays through LoadOptionAnimation, so it must run before
 * DisplayOptionAnimations or the click handler read them. Slot index 0 to 3 is shared: each icon's
 * Tag holds its slot, and the automatic sequence and the per-icon replay both drive the circle,
 * line and label views at that index. The activity reference comes from a constructor or, failing
 * that, from OnActivityCreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelvaFen.Logics.Contacts;
using Android.Runtime;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Widget;
using WelvaFen.UI;
using WelvaFen.Helpers;
using System.Threading.Tasks;
using WelvaFen.Logics.Analytics;
using WelvaFen.Analytics;
using NineOldAndroids;
using NineOldAndroids.Animation;
using Debug = System.Diagnostics.Debug;

namespace WelvaFen.Fragments.ApplictionTutorial
{
    class FirstTimeInContactsTabFragment : Android.App.Fragment
    {
        private const string TAG = "FirstTimeInContactTabFragment";
        private View m_RootView;
        private Contact m_MostContact;
        private TextView m_MostContacttNameTextView;
        private TextView m_MostContactFirstLetterTextView;
        private CircleImageView m_MostContactImage;
        private LinearLayout m_TutorialOkAgainButton;
        /// <summary>
        /// The four arrays are parallel: index 0 to 3 selects the same option in each, and the
        /// icon's Tag carries that index.
        /// </summary>
        private ImageView[] optionImageArr;
        private ImageView[] optionsCircleAnimatioArr;
        private ImageView[] optionsLineAnimatioArr;
        private TextView[] optionsTextViewArr;
        /// <summary>
        /// Overwritten on every StartCircleAnimation call, so it refers only to the most recently
        /// started drawable.
        /// </summary>
        private AnimationDrawable animationIcon;
        private List<Android.Graphics.Drawables.AnimationDrawable> runningAnimations = new List<Android.Graphics.Drawables.AnimationDrawable>();
        private List<Android.Widget.ImageView> runningAnimationsHolders = new List<Android.Widget.ImageView>();
        private static List<Contact> m_AllContacts;
        private Button m_OkBtn;
        private Button m_returnBtn;
        private bool fragment_is_display = true;
        private RelativeLayout m_rlDisplayContactDetails;
        private MainActivity m_MainActivity;

        /// <summary>
        /// Casts the global context to MainActivity; a context of another type throws
        /// InvalidCastException here, and a null context leaves the field null until
        /// OnActivityCreated fills it.
        /// </summary>
        public FirstTimeInContactsTabFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public FirstTimeInContactsTabFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");

            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            // One slot per option; these must exist before LoadOptionAnimation fills them.
            optionImageArr = new ImageView[4];
            optionsCircleAnimatioArr = new ImageView[4];
            optionsLineAnimatioArr = new ImageView[4];
            optionsTextViewArr = new TextView[4];

            int resource = Resource.Layout.fragment_tutorial_hub_options;
            m_RootView = inflater.Inflate(resource, container, false);

            // An empty handler makes the root clickable, so taps on bare areas are consumed by
            // this view instead of passing to views beneath it.
            m_RootView.Click += (sender, e) => { };
            m_TutorialOkAgainButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);
            m_TutorialOkAgainButton.Visibility = ViewStates.Visible;

            m_returnBtn = m_RootView.FindViewById<Button>(Resource.Id.return_btn);
            m_returnBtn.Click += m_returnBtn_Click;


            m_OkBtn = m_RootView.FindViewById<Button>(Resource.Id.ok_btn);
            m_OkBtn.Click += m_OkBtn_Click;

            m_rlDisplayContactDetails = m_RootView.FindViewById<RelativeLayout>(Resource.Id.rlDisplayContactDetails);
            m_rlDisplayContactDetails.SetOnClickListener(null);

            // DisplayOptionAnimations is async void and returns at its first await, so
            // SetMostContactedContact runs and the view is returned while the sequence is still
            // playing.
            LoadOptionAnimation();
            DisplayOptionAnimations();
            SetMostContactedContact();


            Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

        private void LoadOptionAnimation()
        {
            optionsCircleAnimatioArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivCallOptionAnimation);
            optionsLineAnimatioArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivCallOptionLineAnimation);
            optionsTextViewArr[0] = m_RootView.FindViewById<TextView>(Resource.Id.tvCallOption);
            optionImageArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivCallOption);
            // The Tag is the slot index the shared click handler reads back to pick matching views
            // from all four arrays.
            optionImageArr[0].Tag = 0;
            optionImageArr[0].Click += FirstTimeInContactsTabFragment_Click;

            optionsCircleAnimatioArr[1] = m_RootView.FindViewById<ImageView>(Resource.Id.ivMessageOptionAnimation);
            optionsLineAnimatioArr[1] = m_RootView.FindViewById<ImageView>(Resource.Id.ivMessageOptionLineAnimation);
            optionsTextViewArr[1] = m_RootView.FindViewById<TextView>(Resource.Id.tvMessageOption);
            optionImageArr[1] = m_RootView.FindViewById<ImageView>(Resource.Id.ivMessageOption);
            optionImageArr[1].Tag = 1;
            optionImageArr[1].Click += FirstTimeInContactsTabFragment_Click;

            optionsCircleAnimatioArr[2] = m_RootView.FindViewById<ImageView>(Resource.Id.ivWhatsAppOptionAnimation);
            optionsLineAnimatioArr[2] = m_RootView.FindViewById<ImageView>(Resource.Id.ivWhatsAppOptionLineAnimation);
            optionsTextViewArr[2] = m_RootView.FindViewById<TextView>(Resource.Id.tvWhatsAppOption);
            optionImageArr[2] = m_RootView.FindViewById<ImageView>(Resource.Id.ivWhatsAppOption);
            optionImageArr[2].Tag = 2;
            optionImageArr[2].Click += FirstTimeInContactsTabFragment_Click;

            optionsCircleAnimatioArr[3] = m_RootView.FindViewById<ImageView>(Resource.Id.ivMailOptionAnimation);
            optionsLineAnimatioArr[3] = m_RootView.FindViewById<ImageView>(Resource.Id.ivMailOptionLineAnimation);
            optionsTextViewArr[3] = m_RootView.FindViewById<TextView>(Resource.Id.tvMailOption);
            optionImageArr[3] = m_RootView.FindViewById<ImageView>(Resource.Id.ivMailOption);
            optionImageArr[3].Tag = 3;
            optionImageArr[3].Click += FirstTimeInContactsTabFragment_Click;
        }

        /// <summary>
        /// Replays one option alone: circle, then after 1 s the line, after 0.6 s more the label,
        /// and after another 0.6 s all three are hidden again, about 2.2 s in all. The drawables
        /// are hidden, not stopped.
        /// </summary>
        private async void FirstTimeInContactsTabFragment_Click(object sender, System.EventArgs e)
        {
            int parsedItem = (int)((ImageView)sender).Tag;
            StartCircleAnimation(optionsCircleAnimatioArr[parsedItem]);
            await Task.Delay(1000);
            StartCircleAnimation(optionsLineAnimatioArr[parsedItem]);
            await Task.Delay(600);
            optionsTextViewArr[parsedItem].Visibility = ViewStates.Visible;
            await Task.Delay(600);
            optionsCircleAnimatioArr[parsedItem].Visibility = ViewStates.Gone;
            optionsLineAnimatioArr[parsedItem].Visibility = ViewStates.Gone;
            optionsTextViewArr[parsedItem].Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Plays each option in turn over five passes, each starting with a 500 ms pause. On pass i
        /// the slot j equal to i plays its circle, line and label (2.2 s), and every other slot is
        /// hidden; for example on pass 2 slots 0 and 1 are hidden, slot 2 plays, then slot 3 is
        /// hidden. Pass 4 matches no slot, so it only hides all four, leaving a blank state. The
        /// full run takes about 4 × 2.7 s + 0.5 s = 11.3 s.
        /// </summary>
        public async void DisplayOptionAnimations()
        {
            // The return button restarts this sequence, so it stays disabled until the run ends.
            m_returnBtn.Enabled = false;
            for (int i = 0; i < 5; i++)
            {
                await Task.Delay(500);

                for (int j = 0; j < 4; j++)
                {
                    if (i == j)
                    {
                        StartCircleAnimation(optionsCircleAnimatioArr[j]);
                        await Task.Delay(1000);
                        StartCircleAnimation(optionsLineAnimatioArr[j]);
                        await Task.Delay(600);
                        optionsTextViewArr[j].Visibility = ViewStates.Visible;
                        await Task.Delay(600);
                    }
                    else
                    {
                        optionsCircleAnimatioArr[j].Visibility = ViewStates.Gone;
                        optionsLineAnimatioArr[j].Visibility = ViewStates.Gone;
                        optionsTextViewArr[j].Visibility = ViewStates.Gone;
                    }
                }
            }
            m_returnBtn.Enabled = true;
        }

        /// <summary>
        /// Makes the view visible, then starts its frame animation; the image's drawable must be an
        /// AnimationDrawable or the cast throws InvalidCastException.
        /// </summary>
        private void StartCircleAnimation(ImageView animationToStart)
        {
            animationToStart.Visibility = ViewStates.Visible;
            animationIcon = (AnimationDrawable)animationToStart.Drawable;
            animationIcon.Start();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);

            // Covers the case where neither constructor produced an activity reference.
            if (m_MainActivity == null)
                m_MainActivity = (MainActivity)Activity;

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Removes this fragment in its own transaction, then asks the activity to show the
        /// fragment at index 1.
        /// </summary>
        private void m_OkBtn_Click(object sender, System.EventArgs e)
        {
            fragment_is_display = !fragment_is_display;
            FragmentTransaction transaction = m_MainActivity.FragmentManager.BeginTransaction();
            transaction.Remove(this);
            transaction.Commit();

            m_MainActivity.SetCurrentFragment(1);
        }

        private void m_returnBtn_Click(object sender, System.EventArgs e)
        {
            DisplayOptionAnimations();
        }

        #region Most Contact
        /// <summary>
        /// Sorts contacts ascending by TimesContacted and takes the last one, the highest count.
        /// OrderBy is stable, so for counts 3, 7, 7 the later of the two 7s is chosen. An empty
        /// list leaves m_MostContact unset and the contact views untouched.
        /// </summary>
        public void SetMostContactedContact()
        {
            Logger.i(TAG, "SetMostContactAtContacts Started");

            List<Contact> allContacts = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
            allContacts = allContacts.OrderBy(s => s.TimesContacted).ToList();

            if (allContacts.Count > 0)
            {
                m_MostContact = allContacts[allContacts.Count - 1];

                // RunOnUiThread runs the action at once when already on the UI thread, as it is
                // when called from OnCreateView.
                m_MainActivity.RunOnUiThread(() =>
                {
                    LoadMostContactDetails();
                });
            }

            Logger.i(TAG, "SetMostContactAtContacts Finished");
        }

        /// <summary>
        /// Fills the name, sets a white avatar border, and hands the image view, first-letter view
        /// and contact to Icons.SetContactAvatar to complete the avatar.
        /// </summary>
        private void LoadMostContactDetails()
        {
            if (m_MostContact == null)
            {
                return;
            }

            m_MostContacttNameTextView = m_RootView.FindViewById<TextView>(Resource.Id.contact_name_text_view);
            m_MostContacttNameTextView.Text = m_MostContact.DisplayName;

            m_MostContactImage = m_RootView.FindViewById<CircleImageView>(Resource.Id.contact_avatar_image_view);
            m_MostContactImage.SetBorderColor((int)Color.White);

            m_MostContactFirstLetterTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);

            Icons.SetContactAvatar(m_MainActivity, m_MostContactImage, m_MostContactFirstLetterTextView, m_MostContact);
        }
        #endregion
    }
}
