/*
 * Runs a five-icon tutorial overlay. OnCreateView inflates the layout and wires the Return and Ok
 * buttons. LoadAnumation then fills four parallel arrays in which one index from 0 to 4 identifies
 * one icon, and DisplayAnimations plays each icon's ring, line and caption in turn. Tapping an
 * icon replays only that icon's sequence, which is found through the index stored in its Tag.
 * Return replays the full sequence, and Ok removes the fragment and switches the activity to
 * fragment 0. SetMostContactedContact fills a contact card on the overlay, so it needs the root
 * view to exist.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;

using System;
using System.Collections.Generic;
using System.Linq;

using Android.Animation;

using WelvaFen.UI;
using WelvaFen.Entities;

using System.Threading.Tasks;

using WelvaFen;
using Fragments.Setting;

namespace WelvaFen.Fragments.ApplictionTutorial
{
    class FirstTimeInApplicationIconsFragment : Fragment
    {

        private const string TAG = "FirstTimeInApplicationIconsFragment";

		private View m_RootView;
        /// <summary>
        /// Holds the contact with the highest TimesContacted, set by SetMostContactedContact; it
        /// stays null when the contact list is empty.
        /// </summary>
        private Contact m_MostContact;
        private TextView m_MostContacttNameTextView;
        private TextView m_MostContactFirstLetterTextView;
        private CircleImageView m_MostContactImage;
        private LinearLayout m_TutorialOkAgainButton;
        /// <summary>
        /// The four icon arrays are parallel and have length 5: one index names the tappable icon,
        /// its ring animation, its line animation and its caption.
        /// </summary>
        private View[] iconsImagesArr;
        private ImageView[] iconsAnimationArr;
        private ImageView[] iconsLineAnimationArr;
        private TextView[] iconsTextViewArr;
        /// <summary>
        /// Holds only the drawable most recently started by StartCircleAnimation; each call
        /// overwrites it.
        /// </summary>
        private AnimationDrawable animationIcon;
        private Button m_OkBtn;
        private Button m_returnBtn;

        /// <summary>
        /// Set by either constructor; OnActivityCreated falls back to the hosting Activity if it is
        /// still null.
        /// </summary>
        private MainActivity m_MainActivity;

        private List<AnimationDrawable> runningAnimations = new List<AnimationDrawable>();
        private List<ImageView> runningAnimationsHolders = new List<ImageView>();

        private bool fragment_is_display = true;
  


        public FirstTimeInApplicationIconsFragment() {
            Logger.i(TAG, "C'tor 1 Started");
            // The cast throws InvalidCastException when the global context is some other Context
            // type. A null global context leaves the field null until OnActivityCreated sets it.
            m_MainActivity = (MainActivity)Global.s_GlobalContext;

            Logger.i(TAG, "C'tor 1 Finished");
        }

        public FirstTimeInApplicationIconsFragment(MainActivity mainActivity) 
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;

            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			Logger.i (TAG, "OnCreateView Started");

			base.OnCreateView(inflater, container, savedInstanceState);

			iconsAnimationArr = new ImageView[5];
			iconsLineAnimationArr = new ImageView[5];
			iconsImagesArr = new View[5];
			iconsTextViewArr = new TextView[5];
            int resID = Resource.Layout.fragment_tutorial_icons_contact_list_overlay;
			m_RootView = inflater.Inflate (resID, container, false);

            // Giving the root a click handler makes it consume taps, so touches on empty parts of
            // the overlay are not handled by views behind it.
            m_RootView.Click += (object sender, EventArgs e) => { return; }; // WrkAround from locking the Application

            // Show the ok again button from start
            m_TutorialOkAgainButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);
            m_TutorialOkAgainButton.Visibility = ViewStates.Visible;

            // Load Return and Ok buttons
            m_returnBtn = m_RootView.FindViewById<Button>(Resource.Id.return_btn);
            m_returnBtn.Click += m_returnBtn_Click;
            m_OkBtn = m_RootView.FindViewById<Button>(Resource.Id.ok_btn);
            m_OkBtn.Click += m_OkBtn_Click;

            // LoadAnumation must run before DisplayAnimations, which indexes the arrays it fills.
            // The Return button must also be looked up first, because DisplayAnimations disables
            // it.
            LoadAnumation();
            DisplayAnimations();

			Logger.i (TAG, "OnCreateView Finished");
			return m_RootView;
        }

        private void LoadAnumation()
        { 
			iconsAnimationArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivChargingAnimation);
			iconsLineAnimationArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivChargingLineAnimation);
            iconsTextViewArr[0] = m_RootView.FindViewById<TextView>(Resource.Id.tvCharging);
			iconsImagesArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivCharging);
			// The Tag carries the array index back to FirstTimeInApplicationIconsFragment_Click,
			// so each icon's Tag must equal the slot it was stored in.
			iconsImagesArr[0].Tag = 0;
			iconsImagesArr[0].Click += FirstTimeInApplicationIconsFragment_Click;

			iconsAnimationArr[1] = m_RootView.FindViewById<ImageView>(Resource.Id.ivLowBatteryAnimation);
			iconsLineAnimationArr[1] = m_RootView.FindViewById<ImageView>(Resource.Id.ivLowBatteryLineAnimation);
            iconsTextViewArr[1] = m_RootView.FindViewById<TextView>(Resource.Id.tvLowBattery);
			iconsImagesArr[1] = m_RootView.FindViewById<ImageView>(Resource.Id.ivLowBattery);
			iconsImagesArr[1].Tag = 1;
			iconsImagesArr[1].Click += FirstTimeInApplicationIconsFragment_Click;


			iconsAnimationArr[2] = m_RootView.FindViewById<ImageView>(Resource.Id.ivSilentAnimation);
			iconsLineAnimationArr[2] = m_RootView.FindViewById<ImageView>(Resource.Id.ivSilentLineAnimation);
            iconsTextViewArr[2] = m_RootView.FindViewById<TextView>(Resource.Id.tvSilent);
			iconsImagesArr[2] = m_RootView.FindViewById<ImageView>(Resource.Id.ivSilent);
			iconsImagesArr[2].Tag = 2;
			iconsImagesArr[2].Click += FirstTimeInApplicationIconsFragment_Click;

			iconsAnimationArr[3] = m_RootView.FindViewById<ImageView>(Resource.Id.ivVibrateAnimation);
			iconsLineAnimationArr[3] = m_RootView.FindViewById<ImageView>(Resource.Id.ivVibrateLineAnimation);
            iconsTextViewArr[3] = m_RootView.FindViewById<TextView>(Resource.Id.tvVibrate);
			iconsImagesArr[3] = m_RootView.FindViewById<ImageView>(Resource.Id.ivVibrate);
			iconsImagesArr[3].Tag = 3;
			iconsImagesArr[3].Click += FirstTimeInApplicationIconsFragment_Click;

			iconsAnimationArr[4] = m_RootView.FindViewById<ImageView>(Resource.Id.ivTimezoneAnimation);
			iconsLineAnimationArr[4] = m_RootView.FindViewById<ImageView>(Resource.Id.ivTimezoneLineAnimation);
            iconsTextViewArr[4] = m_RootView.FindViewById<TextView>(Resource.Id.tvTimezone);
			// This icon is a LinearLayout rather than an ImageView, which is why iconsImagesArr is
			// typed as View.
			iconsImagesArr[4] = m_RootView.FindViewById<LinearLayout>(Resource.Id.ivTimezone);
			iconsImagesArr[4].Tag = 4;
			iconsImagesArr[4].Click += FirstTimeInApplicationIconsFragment_Click;
		}

		/// <summary>
		/// Plays one icon's sequence: the ring for 1000 ms, then the line for 600 ms, then the
		/// caption for 600 ms. After that all three views are hidden, about 2200 ms after the tap.
		/// </summary>
		private async void FirstTimeInApplicationIconsFragment_Click(object sender, EventArgs e)
		{
			int ANIMATION_DURATION = 1000;
			int LINE_ANIMATION_DURATION = 600;
			int TEXT_SHOW_DURATION = 600;
			int iconNumber = (int)((View)sender).Tag;

			StartCircleAnimation (iconsAnimationArr[iconNumber]);
			await Task.Delay (ANIMATION_DURATION);
			StartCircleAnimation (iconsLineAnimationArr[iconNumber]);
			await Task.Delay (LINE_ANIMATION_DURATION);
            iconsTextViewArr[iconNumber].Visibility = ViewStates.Visible;
			await Task.Delay (TEXT_SHOW_DURATION);
			iconsAnimationArr [iconNumber].Visibility = ViewStates.Gone;
			iconsLineAnimationArr [iconNumber].Visibility = ViewStates.Gone;
            iconsTextViewArr[iconNumber].Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Each round first pauses 500 ms, then hides every icon except the one whose index equals
        /// the round number, and plays that icon's ring, line and caption. With 6 rounds and 5
        /// icons, rounds 0–4 show icons 0–4 in order at 2500 ms each. Round 5 matches no icon, so
        /// it only hides, clearing icon 4, which was left visible. The whole run takes 5 × 2500 +
        /// 500 = 13000 ms, and Return stays disabled for that time.
        /// </summary>
        public async void DisplayAnimations()
        {
            int ANIMATION_DURATION = 1000;
            int LINE_ANIMATION_DURATION = 600;
            int TEXT_SHOW_DURATION = 400;
            int HIDE_ANIMATION_PAUSE = 500;
            int ANIMATION_NUMBER_OF_ROUNDS = 6;
            int NUMBER_OF_ICONS = 5;

            m_returnBtn.Enabled = false;
            for (int j = 0; j < ANIMATION_NUMBER_OF_ROUNDS; j++)
            {
                await Task.Delay(HIDE_ANIMATION_PAUSE);
                for (int i = 0; i < NUMBER_OF_ICONS; i++)
                {

	                if (j != i)
                    {
		                // Icons with a lower index are hidden before the current icon starts;
		                // those with a higher index are hidden only after its delays finish.
		                iconsAnimationArr [i].Visibility = ViewStates.Gone;
		                iconsLineAnimationArr [i].Visibility = ViewStates.Gone;
		                iconsTextViewArr [i].Visibility = ViewStates.Gone;
	                }
		            else {
		                StartCircleAnimation (iconsAnimationArr [i]);
			            await Task.Delay (ANIMATION_DURATION);
			            StartCircleAnimation (iconsLineAnimationArr [i]);
			            await Task.Delay (LINE_ANIMATION_DURATION);
			            iconsTextViewArr [i].Visibility = ViewStates.Visible;
			            await Task.Delay (TEXT_SHOW_DURATION);
                    }
                }          
            }
            m_returnBtn.Enabled = true;            
        }


		/// <summary>
		/// Makes the view visible and starts its drawable, which must be an AnimationDrawable or
		/// the cast throws InvalidCastException.
		/// </summary>
		private void StartCircleAnimation(ImageView animationToStart)
		{   
			animationToStart.Visibility = ViewStates.Visible;
			animationIcon = (AnimationDrawable)animationToStart.Drawable;

			animationIcon.Start();          
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			Logger.i (TAG, "OnActivityCreated Started");

			base.OnActivityCreated (savedInstanceState);

			// Covers the parameterless constructor when the global context was null, so the button
			// handlers can use m_MainActivity.
			if (m_MainActivity == null)
			{
				m_MainActivity = (MainActivity)this.Activity;
			}

			Logger.i (TAG, "OnActivityCreated Finished");
        }

        public override void OnResume ()
        {
            base.OnResume ();
        }



        /// <summary>
        /// The removal is committed before SetCurrentFragment(0) is called, so the overlay is
        /// already queued for removal when the activity switches screens.
        /// </summary>
        private void m_OkBtn_Click(object sender, EventArgs e)
        {
            // Remove the tutorial fragment 
            fragment_is_display = !fragment_is_display;
            FragmentTransaction ft = m_MainActivity.FragmentManager.BeginTransaction();
            ft.Remove(this);                
            ft.Commit();

            // Pass to the contact list screen           
			m_MainActivity.SetCurrentFragment(0);
        }
            

        private void m_returnBtn_Click (object sender, EventArgs e)
        {
            DisplayAnimations();
        }


        public void SetMostContactedContact()
        {
            Logger.i(TAG, "SetMostContactAtContacts Started");

            List<Contact> contactList = ContactsLogics.GetInstance().GetAllContacts(m_MainActivity);
            // Sorts ascending by TimesContacted, so the last element has the highest count.
            // OrderBy is stable, so among ties the contact that came last in the original list
            // wins; for example, counts [3, 7, 7] pick the second 7.
            contactList = contactList.OrderBy(s => s.TimesContacted).ToList();
            if (contactList.Count > 0)
            {
                m_MostContact = contactList[contactList.Count - 1];

                // View updates go through RunOnUiThread, so this method can be called from a
                // background thread. The details are applied later, possibly after the method
                // returns.
                m_MainActivity.RunOnUiThread(() =>
                {
                    LoadMostContactDetails();
                });
            }

            Logger.i(TAG, "SetMostContactAtContacts Finished");
        }


        private void LoadMostContactDetails()
        {
            // Returns quietly when there is no contact. m_RootView must already be inflated, since
            // every lookup below goes through it.
            if (m_MostContact == null)
            {
                return;
            }

            // Load first layout components
            m_MostContacttNameTextView = m_RootView.FindViewById<TextView>(Resource.Id.contact_name_text_view);
            m_MostContacttNameTextView.Text = m_MostContact.DisplayName;

            m_MostContactImage = m_RootView.FindViewById<CircleImageView>(Resource.Id.contact_avatar_image_view);
            m_MostContactImage.SetBorderColor((int)Color.White);

            m_MostContactFirstLetterTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            Icons.SetContactAvatar(m_MainActivity, m_MostContactImage, m_MostContactFirstLetterTextView, m_MostContact, null, false);
        }


    }
}
