/*
 * Runs a tutorial overlay that walks through five icons one at a time, each with a circle
 * animation, a line animation and a caption. OnCreateView inflates the layout and wires the
 * buttons. LoadAnumation then fills four parallel arrays so that one index names all of an icon's
 * views, and DisplayAnimations plays the timed sequence across every index. Tapping an icon
 * replays only that icon's part, found through the index stored in its Tag. The OK button removes
 * the fragment and asks the activity to show fragment 0, while the return button replays the whole
 * sequence.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Widget;

using WelvaFen.UI;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics;


namespace WelvaFen.Fragments.ApplictionTutorial
{
    class FirstTimeInApplicationIconsFragment : Fragment
    {
        private const String TAG = "FirstTimeInApplicationIconsFragment";
        private Android.Views.View m_RootView;

        private ContactModel m_MostContactedContactModel;

        private TextView m_MostContacttNameTextView;
        private TextView m_MostContactFirstLetterTextView;

        private CircleImageView m_MostContactImage;

        LinearLayout m_TutorialOkAgainButton;

        /// <summary>
        /// Parallel arrays indexed 0 to 4: index i in each array holds the same icon's tappable
        /// view, circle animation, line animation and caption.
        /// </summary>
        private Android.Views.View[] iconsImagesArr;
        private ImageView[] iconsAnimationArr;
        private ImageView[] iconsLineAnimationArr;
        private TextView[] iconsTextViewArr;
        /// <summary>
        /// Holds the drawable most recently started by StartCircleAnimation; each call overwrites
        /// it.
        /// </summary>
        private AnimationDrawable animationIcon;

        Button m_OkBtn;
        Button m_returnBtn;

        List<AnimationDrawable> runningAnimations = new List<AnimationDrawable>();
        List<ImageView> runningAnimationsHolders = new List<ImageView>();

        bool fragment_is_display = true;

        MainActivity m_MainActivity;

        /// <summary>
        /// Parameterless constructor, the one Android uses when it recreates the fragment. It takes
        /// the activity from the global context, and OnActivityCreated fills it in from Activity if
        /// that cast gave null.
        /// </summary>
        public FirstTimeInApplicationIconsFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;

            Logger.i(TAG, "C'tor 1 Finished");
        }

        public FirstTimeInApplicationIconsFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");

            m_MainActivity = mainActivity;

            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);


            // One slot per icon. LoadAnumation must fill these before DisplayAnimations reads
            // them, or the loop would dereference null entries.
            iconsAnimationArr = new ImageView[5];
            iconsLineAnimationArr = new ImageView[5];
            iconsImagesArr = new Android.Views.View[5];
            iconsTextViewArr = new TextView[5];

            int resource = Resource.Layout.fragment_tutorial_icons_contact_list_overlay;
            m_RootView = inflater.Inflate(resource, container, false);

            // An empty handler still makes the root clickable, so taps on the overlay are consumed
            // here instead of reaching the views behind it.
            m_RootView.Click += (sender, e) => { };

            m_TutorialOkAgainButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);
            m_TutorialOkAgainButton.Visibility = Android.Views.ViewStates.Visible;

            m_returnBtn = m_RootView.FindViewById<Button>(Resource.Id.return_btn);
            m_returnBtn.Click += m_returnBtn_Click;

            m_OkBtn = m_RootView.FindViewById<Button>(Resource.Id.ok_btn);
            m_OkBtn.Click += m_OkBtn_Click;

            // The order matters: the arrays are filled from the inflated view before the sequence
            // starts reading them.
            LoadAnumation();

            DisplayAnimations();

            Logger.i(TAG, "OnCreateView Finished");


            return m_RootView;
        }

        /// <summary>
        /// Binds each icon's views into the same index of all four arrays and stores that index in
        /// the tappable view's Tag. The shared click handler reads the Tag back to find which
        /// icon's animations to play.
        /// </summary>
        private void LoadAnumation()
        {
            iconsAnimationArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivChargingAnimation);
            iconsLineAnimationArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivChargingLineAnimation);
            iconsTextViewArr[0] = m_RootView.FindViewById<TextView>(Resource.Id.tvCharging);
            iconsImagesArr[0] = m_RootView.FindViewById<ImageView>(Resource.Id.ivCharging);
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
            // The fifth tappable item is a LinearLayout, which is why iconsImagesArr is typed as
            // View rather than ImageView.
            iconsImagesArr[4] = m_RootView.FindViewById<LinearLayout>(Resource.Id.ivTimezone);
            iconsImagesArr[4].Tag = 4;
            iconsImagesArr[4].Click += FirstTimeInApplicationIconsFragment_Click;
        }

        /// <summary>
        /// Replays one icon's part: the circle starts at once, the line after 1000 ms, the caption
        /// after another 600 ms, and all three are hidden 600 ms later, about 2.2 s in all. Because
        /// the handler is async void it returns at the first await, so repeated taps run side by
        /// side.
        /// </summary>
        private async void FirstTimeInApplicationIconsFragment_Click(object sender, EventArgs e)
        {
            // The Tag holds the index set in LoadAnumation; for example, a tap on the low-battery
            // view gives 1.
            int index = (int)((Android.Views.View)sender).Tag;

            StartCircleAnimation(iconsAnimationArr[index]);
           
            await Task.Delay(1000);
            StartCircleAnimation(iconsLineAnimationArr[index]);

            await Task.Delay(600);
            iconsTextViewArr[index].Visibility = Android.Views.ViewStates.Visible;

            await Task.Delay(600);
                 
            iconsAnimationArr[index].Visibility = Android.Views.ViewStates.Gone;
            iconsLineAnimationArr[index].Visibility = Android.Views.ViewStates.Gone;
            iconsTextViewArr[index].Visibility = Android.Views.ViewStates.Gone;

        }
       
        /// <summary>
        /// On pass i, shows icon i and hides every other icon. The outer loop makes six passes for
        /// five icons, so on the last pass (i = 5) no index matches and everything is hidden. Each
        /// pass waits 500 ms, plus 2000 ms for the matched icon, so a full run takes about 5 × 2500
        /// + 500 = 13 s.
        /// </summary>
        public async void DisplayAnimations()
        {
            // The return button is disabled for the whole run so it cannot start a second sequence
            // on top of this one.
            m_returnBtn.Enabled = false;

            for (int i = 0; i < 6; i++)
            {
                await Task.Delay(500);

                for (int j = 0; j < 5; j++)
                {
                    if (i != j)
                    {
                        iconsAnimationArr[j].Visibility = Android.Views.ViewStates.Gone;
                        iconsLineAnimationArr[j].Visibility = Android.Views.ViewStates.Gone;
                        iconsTextViewArr[j].Visibility = Android.Views.ViewStates.Gone;
                    }
                    else
                    {
                        StartCircleAnimation(iconsAnimationArr[j]);

                        await Task.Delay(1000);
                        StartCircleAnimation(iconsLineAnimationArr[j]);

                        await Task.Delay(600);
                        iconsTextViewArr[j].Visibility = Android.Views.ViewStates.Visible;

                        await Task.Delay(400);
                    }
                }
            }
            m_returnBtn.Enabled = true;
        }
       
        /// <summary>
        /// Shows the view and starts the frame animation in its drawable. The drawable must be an
        /// AnimationDrawable, or the cast throws InvalidCastException.
        /// </summary>
        private void StartCircleAnimation(ImageView animationToStart)
        {
            animationToStart.Visibility = Android.Views.ViewStates.Visible;
            animationIcon = (AnimationDrawable)animationToStart.Drawable;
            animationIcon.Start();
        }
        
        /// <summary>
        /// Fallback for the parameterless constructor: if the global context gave no activity, use
        /// the hosting Activity, which is attached by now.
        /// </summary>
        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);
           
            if (m_MainActivity == null)
            {
                m_MainActivity = (MainActivity)Activity;
            }          
            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Closes the tutorial by removing this fragment in a transaction on the activity's
        /// FragmentManager, then asks the activity to switch to fragment 0.
        /// </summary>
        private void m_OkBtn_Click(object sender, EventArgs e)
        {
            fragment_is_display = !fragment_is_display;
           
            Android.App.FragmentTransaction m_transaction = m_MainActivity.FragmentManager.BeginTransaction();
            m_transaction.Remove(this);
            m_transaction.Commit();
     
            m_MainActivity.SetCurrentFragment_Programmatically(0);
        }

        private void m_returnBtn_Click(object sender, EventArgs e)
        {
            DisplayAnimations();

        }

        /// <summary>
        /// Queries the most-contacted contact and, if one is found, posts LoadMostContactDetails to
        /// the UI thread because that method writes to views. The root view must already be
        /// inflated. When the query returns null, the card is left unchanged.
        /// </summary>
        public void SetMostContactedContact()
        {
            Logger.i(TAG, "SetMostContactAtContacts Started");

            m_MostContactedContactModel = ContactsLogics.GetInstance().GetMostContactedMobileNumberContact(m_MainActivity);
            if (m_MostContactedContactModel != null)
            {
                m_MainActivity.RunOnUiThread(() =>
                {
                    LoadMostContactDetails();
                });
            }
            Logger.i(TAG, "SetMostContactAtContacts Finished");

        }

        /// <summary>
        /// Fills the contact card with the display name and an avatar with a white border, and lets
        /// Icons.SetContactAvatar choose between the image and the first-letter view.
        /// </summary>
        private void LoadMostContactDetails()
        {
            if (m_MostContactedContactModel == null)
            {
                return;
            }

            m_MostContacttNameTextView = m_RootView.FindViewById<TextView>(Resource.Id.contact_name_text_view);
            m_MostContacttNameTextView.Text = m_MostContactedContactModel.DisplayName;

            m_MostContactImage = m_RootView.FindViewById<CircleImageView>(Resource.Id.contact_avatar_image_view);
            m_MostContactImage.SetBorderColor((int)Color.White);

            m_MostContactFirstLetterTextView = m_RootView.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);
            Icons.SetContactAvatar(m_MainActivity, m_MostContactImage, m_MostContactFirstLetterTextView, m_MostContactedContactModel, null, false);
          
        }
    }
}
