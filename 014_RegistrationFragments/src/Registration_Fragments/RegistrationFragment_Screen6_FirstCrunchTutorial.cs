/*
 * Shows the first crunch tutorial: a sample contact row filled in with the user's most-contacted
 * contact, an animated hand pointing at the crunch button, and a move to the notification screen
 * once that button is pressed. OnCreateView builds the static parts of the row, starts the hand
 * animation and calls DisplayCrunchTutorial. DisplayCrunchTutorial loads contacts on a thread-pool
 * thread and posts LoadingMostContactDetails back to the UI thread. That load stores the chosen
 * contact in m_MostContactedContactModel, which the crunch click later passes to the next screen.
 * The click stops the hand, shows the crunched icon, plays a sound and, after one second, swaps
 * this fragment for RegistrationFragment_Screen7_FirstCrunchTutorialNotification.
 */
using System;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Annotation;
using Android.App;
using System.Collections.Generic;
using System.Threading;

namespace WelvaFen.UI.Registration
{
    /// <summary>
    /// This is the first crunch tutorial screen
    /// </summary>
    public class RegistrationFragment_Screen6_FirstCrunchTutorial : Fragment
    {
        private const string TAG = "RegistrationFragment_Screen6_FirstCrunchTutorial";
        
        #region members
        private LayoutInflater _inflater;
        private View view;
        private RegistrationActivity m_RegistrationActivity;
        private RelativeLayout crunchButton;
        private ImageView ivActionCrunch;
        private ImageView ivHandAnimation;
        private AnimationDrawable animationTopPart;
        /// <summary>
        /// Contact chosen by DisplayCrunchTutorial. It stays null until the background load posts
        /// it to the UI thread, and it stays null for good when no contact is found.
        /// </summary>
        private ContactModel m_MostContactedContactModel;
        /// <summary>
        /// Animations this screen has started. The hand animation is added when the view is created
        /// and removed when the crunch button stops it.
        /// </summary>
        private List<AnimationDrawable> m_RunningAnimations = new List<AnimationDrawable>();
        private List<ImageView> runningAnimationsHolders = new List<ImageView>();
        #endregion

        #region Constructors
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");
			base.OnCreateView(inflater, container, savedInstanceState);

            _inflater = inflater;
            // This is reported on every view creation, so coming back through the notification
            // screen's again button reports it a second time.
            Analytics_Registration.TrackScreenComplete();
            m_RegistrationActivity = (RegistrationActivity)this.Activity;

            view = inflater.Inflate(Resource.Layout.registration_activity_screen6_first_crunch_tutorial, container, false);

            crunchButton = view.FindViewById<RelativeLayout>(Resource.Id.rlActionCrunch);
            ivActionCrunch = view.FindViewById<ImageView>(Resource.Id.ivActionCrunch);
            crunchButton.Click += crunchButton_Click;

            // This returns at once because the work runs on a pool thread. The title and the
            // contact details are filled in later on the UI thread, while the rest of this method
            // sets up the parts that do not depend on the contact.
            DisplayCrunchTutorial();

            // set the in call
            LinearLayout inCallAnimationLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.inCallAnimationBG);
            // The sample row is set up as an in-call contact: a still frame of the in-call image
            // on the highlighted background, with its corner marker shown.
            inCallAnimationLinearLayout.SetBackgroundResource(Resource.Drawable.critical_name_background);

            ImageView inCallAnimationImageView = view.FindViewById<ImageView>(Resource.Id.inCallAnimation);
            inCallAnimationImageView.SetImageResource(Resource.Drawable.in_a_call0025);
            inCallAnimationImageView.SetBackgroundResource(Resource.Drawable.critical_name_background);
            
            ImageView inCallAnimationCorner = view.FindViewById<ImageView>(Resource.Id.inCallAnimationCorner);
            inCallAnimationCorner.Visibility = ViewStates.Visible;

            // set the write state
            LinearLayout writeStateLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.contactWrittenStateLinearLayout);
            writeStateLinearLayout.Visibility = ViewStates.Visible;

            RelativeLayout crunchActionLinearLayout = view.FindViewById<RelativeLayout>(Resource.Id.rlActionCatch);
            // Hides the catch action so that the crunch action is the only one shown in the sample
            // row.
            crunchActionLinearLayout.Visibility = ViewStates.Gone;

            TextView writeStateTextView = view.FindViewById<TextView>(Resource.Id.contactWrittenStateTextView);
            // The status text and the 12:00 time are fixed sample values for the row and do not
            // come from the contact.
            writeStateTextView.Text = "I'm in welvafen";

            view.FindViewById<TextView>(Resource.Id.contactUpdateTimeTextView).Text = "12:00"; 

            ImageView inCallWriteStateAnimationCorner = view.FindViewById<ImageView>(Resource.Id.inCallAnimationCornerWrittenState);
            inCallWriteStateAnimationCorner.Visibility = ViewStates.Invisible;

            ivHandAnimation = view.FindViewById<ImageView>(Resource.Id.handAnimation);
            ivHandAnimation.SetImageResource(Resource.Drawable.crunch_tutorial_hand_animation);
            // The cast requires crunch_tutorial_hand_animation to be an animation-list drawable.
            // The same instance is kept in animationTopPart so the click handler can stop it.
            animationTopPart = (AnimationDrawable)ivHandAnimation.Drawable;
            animationTopPart.Start();
            m_RunningAnimations.Add(animationTopPart);
            runningAnimationsHolders.Add(ivHandAnimation);
            Logger.i(TAG, "OnCreateView Finished");

            return view;
        }

        #endregion

        #region UI Functions
        private void crunchButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "letsStartButton_Click Started");
            
            // stop hand animation
            if (animationTopPart != null)
            {
                // After stopping, a still frame is set so the hand rests on a known image rather
                // than on whatever frame it had reached.
                animationTopPart.Stop();
                m_RunningAnimations.Remove(animationTopPart);
                ivHandAnimation.SetImageResource(Resource.Drawable.tutorial_hand_0013);
                ivHandAnimation.ClearAnimation();
                runningAnimationsHolders.Remove(ivHandAnimation);
            }

            // handle crunch gesture

            // 1) show crunch gesture
            int imageResource = WelvaFen.ResourcesUtils.resolveAttribute(m_RegistrationActivity, Resource.Attribute.contact_row_operation_crunched);
            // The crunched icon is looked up through a theme attribute, so the drawable shown
            // depends on the activity's current theme.
            ivActionCrunch.SetImageResource(imageResource);

            // The sound and vibration fire at the same moment the icon changes. The button is then
            // disabled so that a second tap cannot queue another transition.
            SoundPlayer.Instance.PlayAndVibrate(Sounds.SecretReceived);

            // 2) prevent from another click
            crunchButton.Enabled = false;

            // 3) 1000 msec wait
            ThreadPool.QueueUserWorkItem(o =>
                {
                    // The wait runs on a pool thread so the UI thread stays free to draw the
                    // crunched icon for about a second before the screen changes.
                    Thread.Sleep(1000);
                    m_RegistrationActivity.RunOnUiThread(() =>
                        {
                            // m_MostContactedContactModel may still be null here, either because
                            // no contact was found or because the background load has not posted
                            // yet. The next screen checks for null before using it.
                            Fragment registrationFragment_Screen7_FirstCrunchTutorialNotification = new RegistrationFragment_Screen7_FirstCrunchTutorialNotification(m_MostContactedContactModel);
                            FragmentTransaction fragmentTransaction = m_RegistrationActivity.FragmentManager.BeginTransaction();
                            // In a single transaction this fragment is removed and the next one is
                            // added over the activity's content area. The back-stack entry is
                            // named after the new fragment's Java class name.
                            fragmentTransaction.Remove(this);
                            fragmentTransaction.Add(Android.Resource.Id.Content, registrationFragment_Screen7_FirstCrunchTutorialNotification);
                            fragmentTransaction.AddToBackStack(registrationFragment_Screen7_FirstCrunchTutorialNotification.Class.Name);
                            fragmentTransaction.Commit();
                        });
                });

            Logger.i(TAG, "letsStartButton_Click Finished");
        }

        #endregion

        #region Set tutorial data
        public void DisplayCrunchTutorial()
        {
            // Reloading and ranking contacts happen off the UI thread so that OnCreateView is not
            // held up by reading the contacts.
            ThreadPool.QueueUserWorkItem(o =>
                {
                    Logger.i(TAG, "DisplayCrunchTutorial Started");
                    
                    //1) reload all contact
                    ContactsLogics.GetInstance().ReloadAllContacts(m_RegistrationActivity);

                    //2) get the most contacted contact model
                    ContactModel mostContactedContactModel = ContactsLogics.GetInstance().GetMostContactedMobileNumberContact(m_RegistrationActivity);
                    // When no contact is found, the title and row keep their layout defaults and
                    // nothing is posted to the UI thread.
                    if (mostContactedContactModel == null)
                    {
                        Logger.i(TAG, "DisplayCrunchTutorial Finished - no contacts");
                        return;
                    }

                    // 3) display it 
                    m_RegistrationActivity.RunOnUiThread(() => LoadingMostContactDetails(mostContactedContactModel));

                    Logger.i(TAG, "DisplayCrunchTutorial Finished");
                });
        }

        public void LoadingMostContactDetails(ContactModel contactModel)
        {
            Logger.i(TAG, "LoadingMostContactDetails Started");

            // A null contact is ignored and the screen stays unchanged. The caller shown above
            // already returns early on null.
            if (contactModel != null)
            {
                m_MostContactedContactModel = contactModel;
                string title = m_RegistrationActivity.Resources.GetString(Resource.String.First_crunch_tutorial_title_most_contact);
                // The title resource is a format string, and the contact's display name fills its
                // first placeholder.
                title = string.Format(title, contactModel.DisplayName);
                view.FindViewById<TextView>(Resource.Id.CrunchTutorialTitle).SetText(title, TextView.BufferType.Spannable);

                TextView displayNameTextView = view.FindViewById<TextView>(Resource.Id.contactDisplayName);
                displayNameTextView.Text = contactModel.DisplayName.ToString();
                displayNameTextView.SetTextColor(Color.White);

                TextView firstLetterTextView = view.FindViewById<TextView>(Resource.Id.contactFirstLetterTextView);

                var roundLayout = view.FindViewById<CircleImageView>(Resource.Id.contact_avatar_image_view);
                roundLayout.SetBorderColor(Color.White);

                // The circle image view and the first-letter text view are both handed to
                // Icons.SetContactAvatar for this contact.
                Icons.SetContactAvatar(m_RegistrationActivity, roundLayout, firstLetterTextView, contactModel, null, false);
            }

            Logger.i(TAG, "LoadingMostContactDetails Finished");
        }
        #endregion
    }
}
