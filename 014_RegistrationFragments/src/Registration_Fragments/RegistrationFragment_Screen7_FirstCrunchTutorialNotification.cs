/*
 * Shows the second crunch tutorial screen: a mock notification for the contact picked on the first
 * screen that animates in, settles near the upper middle of the screen, and then reveals its
 * title, lower part and OK/again buttons. The contact arrives through the constructor and may be
 * null, so each use of it is guarded. OnCreateView fills in the name, the cached photo and the
 * date, then after a short delay calls MoveNotification on the UI thread. MoveNotification plays a
 * sound, runs the splash animation and, 800 ms later, fixes the notification at its final margins.
 * OK hands control to RegistrationActivity.GoToApp, while again replaces this fragment with a
 * fresh first tutorial screen.
 */
using System;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Content.Res;
using Android.Graphics;
using Android.Annotation;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Net;
using System.Threading;

namespace WelvaFen.UI.Registration
{
    /// <summary>
    /// This is the second crunch tutorial screen
    /// </summary>
    public class RegistrationFragment_Screen7_FirstCrunchTutorialNotification : Fragment
    {
        private const string TAG = "RegistrationFragment_Screen7_FirstCrunchTutorialNotification";
        
        #region members
        private LayoutInflater _inflater;
        private View view;
        private RegistrationActivity m_RegistrationActivity;
        private ContactModel m_MostContactedContactModel;
        private RelativeLayout wholeScreenRelativeLayout;
        private LinearLayout firstCrunchNotificationButtomPart;
        private LinearLayout okAgainButton;
        private LinearLayout notificationLinearLayout;
        private TextView firstCruncNotificationTitle;
        private Button okBtn;
        private Button againBtn;
        #endregion

        #region Constructors

        public RegistrationFragment_Screen7_FirstCrunchTutorialNotification(ContactModel mostContactedContactModel)
        {
            // Stores the contact passed from the first tutorial screen. Null is allowed and leaves
            // the name and photo at their layout defaults.
            m_MostContactedContactModel = mostContactedContactModel;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

			base.OnCreateView(inflater, container, savedInstanceState);

            _inflater = inflater;
            // This is reported on every view creation, so repeating the tutorial through the again
            // button reports it again.
            Analytics_Registration.TrackScreenCompleteAfterCrunched();
            m_RegistrationActivity = (RegistrationActivity)this.Activity;

            view = inflater.Inflate(Resource.Layout.registration_activity_screen7_first_crunch_tutorial_notification, container, false);

            // get notificationView
            LinearLayout notificationView = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.NotificationLinearLayout);

            wholeScreenRelativeLayout = (RelativeLayout)view.FindViewById<RelativeLayout>(Resource.Id.wholeViewLinearLayout);
            notificationLinearLayout = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.NotificationLL);

            TextView displayNameTextView = (TextView)view.FindViewById<TextView>(Resource.Id.title);
            if (m_MostContactedContactModel != null)
                displayNameTextView.Text = m_MostContactedContactModel.DisplayName;

            TextView crunchMessageTextView = (TextView)view.FindViewById<TextView>(Resource.Id.tvCrunchMessage);
            crunchMessageTextView.SetText(Resource.String.IsAvailable, TextView.BufferType.Spannable);

            ImageView ivContactImage = (ImageView) view.FindViewById<ImageView>(Resource.Id.contactImage);

            //1) set contact image
            if (m_MostContactedContactModel != null)
            {
                // The cache key is the contacts content URI with the contact's ID appended and
                // then the photo directory. It is looked up only in the in-memory cache, so on a
                // miss the layout's default image stays.
                Android.Net.Uri contactUri = ContentUris.WithAppendedId(ContactsContract.Contacts.ContentUri, m_MostContactedContactModel.ID);
                Android.Net.Uri photoUri = Android.Net.Uri.WithAppendedPath(contactUri, ContactsContract.Contacts.Photo.ContentDirectory);
                string photoLink = photoUri.ToString();
                Bitmap cachedBitmap = ContactsAvatarsLastRecentlyUserHolder.GetInstance().GetBitmapFromMemoryCache(photoLink);
                if (cachedBitmap != null)
                    ivContactImage.SetImageBitmap(cachedBitmap);
            }

            //2) set today date
            TextView timeStamp = (TextView)view.FindViewById<TextView>(Resource.Id.timeStamp);
            // DateTime.Today is midnight of the current day, so the text is today's date with a
            // zero time part, formatted by the current culture.
            timeStamp.Text = DateTime.Today.Date.ToString();

            ThreadPool.QueueUserWorkItem(o =>
                {
                    // MoveNotification reads the Width and Height of the notification and the
                    // screen, which are zero until the views have been laid out. This short delay
                    // gives the first layout pass a chance to run first.
                    Thread.Sleep(100);
                    m_RegistrationActivity.RunOnUiThread(() =>
                    {
                        //5) start notification animation                        
                        MoveNotification(notificationView);
                    });
                });

            // These views are made visible by MoveNotification's delayed step. They are assigned
            // after that work is queued, which is still in time because the posted UI-thread
            // action cannot run until OnCreateView has returned.
            firstCruncNotificationTitle = (TextView)view.FindViewById<TextView>(Resource.Id.NotificationTitle);
            firstCrunchNotificationButtomPart = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.firstCrunchNotificationButtomPart);
            okAgainButton = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);

            okBtn = (Button)view.FindViewById<Button>(Resource.Id.ok_btn);
            okBtn.Click += okBtn_Click;
            
            againBtn = (Button)view.FindViewById<Button>(Resource.Id.return_btn);
            againBtn.Click += againBtn_Click;

            Logger.i(TAG, "OnCreateView Finished");

            return view;
        }
        #endregion

        #region UI Functions

        private void againBtn_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "againBtn_Click Started");
            // A new first-screen instance is created, so that screen reloads the contacts and
            // restarts its animations from scratch.
            Fragment registrationFragment_Screen6_FirstCrunchTutorial = new RegistrationFragment_Screen6_FirstCrunchTutorial();
            FragmentTransaction fragmentTransaction = m_RegistrationActivity.FragmentManager.BeginTransaction();
            fragmentTransaction.Remove(this);
            fragmentTransaction.Add(Android.Resource.Id.Content, registrationFragment_Screen6_FirstCrunchTutorial);
            fragmentTransaction.AddToBackStack(registrationFragment_Screen6_FirstCrunchTutorial.Class.Name);
            fragmentTransaction.Commit();
            Logger.i(TAG, "againBtn_Click Finished");
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "okBtn_Click Started");
            // Leaving the tutorial is handled entirely by the activity; this fragment does no
            // cleanup of its own.
            m_RegistrationActivity.GoToApp();
            Logger.i(TAG, "okBtn_Click Finished");
        }

        private void MoveNotification(View notificationView)
        {
            SoundPlayer.Instance.PlayAndVibrate(Sounds.ShowingWelvaFen);

            int notificationHeight = notificationView.Height;
            int screenHeight = wholeScreenRelativeLayout.Height;
            
            int notificationWidth = notificationView.Width;
            int screenWidth = wholeScreenRelativeLayout.Width;
            
            // These values center the notification horizontally and place its center at 40% of the
            // screen height. For example, a 1080x1920 screen with a 600x200 notification gives toX
            // = 540 - 300 = 240 and toY = 768 - 100 = 668.
            int toX = (screenWidth / 2) - (notificationWidth / 2);
            int toY = (int)(screenHeight / 2.5) - (notificationHeight / 2);
            
            Animation showNotificationAnimation = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.registration_activity_screen7_notification_splash_animation);            
            // A view animation only moves where the view is drawn, not its layout position. That
            // is why the delayed step below sets real margins and then clears the animation.
            notificationView.StartAnimation(showNotificationAnimation);

            Animation fadeInAnimation = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.fade_in);
            fadeInAnimation.FillAfter = true;

            ThreadPool.QueueUserWorkItem(o =>
            {
                // This is a fixed wait rather than an animation-end callback, so if the splash
                // animation's duration changes, this value has to change with it.
                Thread.Sleep(800);
                m_RegistrationActivity.RunOnUiThread(() =>
                {
                    // The cast requires the notification's parent to be a RelativeLayout. The
                    // margins from toX and toY place the notification's top-left corner.
                    RelativeLayout.LayoutParams updatedNotificationViewLayoutParams = (RelativeLayout.LayoutParams)notificationView.LayoutParameters;
                    updatedNotificationViewLayoutParams.LeftMargin = toX;
                    updatedNotificationViewLayoutParams.TopMargin = toY;

                    notificationView.LayoutParameters = updatedNotificationViewLayoutParams;
                    notificationView.ClearAnimation();
                    okAgainButton.Visibility = ViewStates.Visible;
                    firstCruncNotificationTitle.Visibility = ViewStates.Visible;
                    firstCrunchNotificationButtomPart.Visibility = ViewStates.Visible;
                });
            });            
        }
        #endregion
    }
}
