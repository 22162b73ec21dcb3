/*
 * Runs as a started service that shows a small overlay window with a business's logo or initial
 * and an open/closed icon for an outgoing call number. OnCreate builds the window parameters once
 * and inflates the layout once. BusinessPopupLogics.s_ShowFakeBusinessPopup picks a plain
 * ImageView or a bordered CircleImageView, and LoadingSmallPopupUI reads the same flag to decide
 * which one to fill. A "start" command stores the intent extras, removes any popup already shown
 * and adds it again. A "stop_BusinessPopupType" command removes it after a delay. Touches go
 * through PopupOnTouchListener to OnTouch: a tap opens BusinessPopup_View_Service, and a drag
 * moves the window or closes it past a screen edge.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.BusinessPopup;
using WelvaFen.Logics.Contacts;

namespace WelvaFen.UI.Popup
{
	[Service]
	public class BusinessSmallPopup_View_Service : Service
	{
		/// <summary>
		/// Set from the "start" intent extra. It picks the fake logo and is passed on to the large
		/// popup, and the fake-logo branch calls Contains on it, so it must not be null there.
		/// </summary>
		public string outgoingNumber;
		public const float AlphaToClosePopup = 0.5F;
		public const float MaxAlphaToMoveXPopup = 0.9F;

		private WindowManagerLayoutParams m_PopupLayoutParams;
		private Contact m_Contact;
		private View m_InflatedView;
		private View popupInternal;

		private bool isOpen;
		private string logoUrl;
		private string m_BusinessName;
		private RelativeLayout m_BusinessLogoRelativeLayout;
		private ImageView m_BusinessLogoImageView;
		private CircleImageView m_BusinessLogoCircleImageView;
		private TextView m_BusinessLogoFirstLetterTextView;
		private ImageView m_AvailabilityImageView;
		/// <summary>
		/// Screen width in pixels, read once in OnCreate, used as the right edge when testing a
		/// drag for dismissal.
		/// </summary>
		private int x_ForDismiss;
		/// <summary>
		/// Offset between the finger and the view at touch-down, subtracted on Move and Up so the
		/// view keeps its grip point instead of jumping to the finger.
		/// </summary>
		private int _xDelta;
		private int _yDelta;
		private int startClickTime;
		/// <summary>
		/// viewX/viewY hold the position at touch-down; newXLocation/newYLocation are recomputed on
		/// each Move or Up and compared against them to tell a tap from a drag.
		/// </summary>
		private int viewX, viewY, newXLocation, newYLocation;
		private static string TAG = "Service_Business_Popup_OutgoingCall";

		public override void OnCreate()
		{
			base.OnCreate();
			Logger.i(TAG, "OnCreate Started");
			ThemesManager.ApplyTheme(this);
			// Full-width window pinned to the top centre; NotFocusable keeps key focus with the
			// window underneath.
			m_PopupLayoutParams = new WindowManagerLayoutParams();
			m_PopupLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
			m_PopupLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
			m_PopupLayoutParams.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Top;
			m_PopupLayoutParams.Type = WindowManagerTypes.Phone;
			m_PopupLayoutParams.Flags = WindowManagerFlags.NotFocusable;
			m_PopupLayoutParams.Format = Android.Graphics.Format.Translucent;
			// LoadingSmallPopupUI resets X to 0 before every show, so only the saved Y is still in
			// effect when the popup appears.
			m_PopupLayoutParams.X = WelvaFenSharedPreferences.GetPopupLocationX();
			m_PopupLayoutParams.Y = WelvaFenSharedPreferences.GetPopupLocationY();
			x_ForDismiss = Resources.DisplayMetrics.WidthPixels;
			var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
			// Inflated with no parent once per service instance; the same view is removed and
			// re-added for each "start".
			m_InflatedView = inflater.Inflate(WelvaFen.Resource.Layout.business_popup_small, null);
			m_BusinessLogoRelativeLayout = m_InflatedView.FindViewById<RelativeLayout>(WelvaFen.Resource.Id.business_logo_relative_layout);
			m_BusinessLogoFirstLetterTextView = m_InflatedView.FindViewById<TextView>(WelvaFen.Resource.Id.business_logo_FirstLetterTextView);

			// assign image view
			if (BusinessPopupLogics.s_ShowFakeBusinessPopup)
			{
				m_BusinessLogoImageView = m_InflatedView.FindViewById<ImageView>(WelvaFen.Resource.Id.business_logo_circleimageview);
				ImageViewsUtils.RecycleNotNeededBitmaps(m_BusinessLogoImageView);
				m_BusinessLogoImageView.SetImageResource(0);
				// The initial is hidden in fake mode, although LoadingSmallPopupUI still fills in
				// its text.
				m_BusinessLogoFirstLetterTextView.Visibility = ViewStates.Gone;
			}
			else
			{
				m_BusinessLogoCircleImageView = m_InflatedView.FindViewById<CircleImageView>(WelvaFen.Resource.Id.business_logo_circleimageview);
				// set the border color
				m_BusinessLogoCircleImageView.SetBorderColor((int)Android.Graphics.Color.White);
				ImageViewsUtils.RecycleNotNeededBitmaps(m_BusinessLogoCircleImageView);
				m_BusinessLogoCircleImageView.SetImageResource(0);
			}
			m_AvailabilityImageView = m_InflatedView.FindViewById<ImageView>(WelvaFen.Resource.Id.availabilityImageView);
			popupInternal = m_InflatedView.FindViewById<View>(WelvaFen.Resource.Id.business_popup_small_relative_layout);
			// Android needs a Java object implementing IOnTouchListener, so a small adapter
			// forwards events to OnTouch.
			popupInternal.SetOnTouchListener(new PopupOnTouchListener(this));
			Logger.i(TAG, "OnCreate Finished");
		}

		/// <summary>
		/// Async void: the caller gets control back at the await. IsShown is checked again after
		/// the delay because a tap or swipe may already have removed the view, and removing a view
		/// that is not attached raises an exception.
		/// </summary>
		private async void ClosePopup(bool wait = false)
		{
			Logger.i(TAG, "ClosePopup Started");
			if (m_InflatedView.IsShown)
			{
				if (wait)
				{
					// the stop command is not always received, so remove the popup after a timeout in all cases
					await Task.Delay(10000);
				}
				if (m_InflatedView.IsShown)
				{
					(GetSystemService(Context.WindowService).JavaCast<IWindowManager>()).RemoveView(m_InflatedView);
					// Drops foreground status and its notification; the service itself keeps
					// running.
					StopForeground(true);
				}
			}
			Logger.i(TAG, "ClosePopup Finished");
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			Logger.i(TAG, "OnStartCommand Started");
			try
			{
				if (intent != null)
				{
					// The "view" extra selects the command; a missing or unknown value returns
					// without touching the popup.
					switch (intent.GetStringExtra("view"))
					{
						case "start":
							{
								Logger.i(TAG, "OnStartCommand Command Start");
								// set values
								logoUrl = intent.GetStringExtra("logoUrl");
								m_BusinessName = intent.GetStringExtra("businessName");
								// An intent without "isOpen" counts as open.
								isOpen = intent.GetBooleanExtra("isOpen", true);
								outgoingNumber = intent.GetStringExtra("outgoingNumber");
								m_Contact = ContactsLogics.GetInstance().GetContactByPhoneNumber(this, outgoingNumber);

								// When offline the new values are stored but nothing is shown, and
								// a popup already on screen stays as it is.
								if (!DeviceUtils.IsConnectedToInternet(this))
								{
									Logger.i(TAG, "OnStartCommand Finished");
									return StartCommandResult.NotSticky;
								}
							}
							break;
						case "stop_BusinessPopupType":
							{
								Logger.i(TAG, "OnStartCommand Command Stop");
								// Not awaited, so this returns at once and the view is removed
								// about ten seconds later if it is still shown.
								ClosePopup(true);
							}
							Logger.i(TAG, "OnStartCommand Finished");
							return StartCommandResult.NotSticky;
						default:
							Logger.i(TAG, "OnStartCommand Finished");
							return StartCommandResult.NotSticky;
					}

					// hide popup is visible
					if (m_InflatedView.IsShown)
					{
						(GetSystemService(Context.WindowService).JavaCast<IWindowManager>()).RemoveView(m_InflatedView);
						base.StopForeground(true);
						// Not awaited, so LoadingSmallPopupUI runs straight away without waiting
						// for the delay.
						waitOneSecond();
					}

					// show new popup
					LoadingSmallPopupUI();
				}
			}
			catch (Exception ex)
			{
				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("action:", intent.Action);
				dic.Add("extra", intent.GetStringExtra("view"));
			}
			Logger.i(TAG, "OnStartCommand Finished");
			// NotSticky: the system does not recreate the service with a null intent after killing
			// it.
			return StartCommandResult.NotSticky;
		}

		private async void waitOneSecond()
		{
			Logger.i(TAG, "waitOneSecond Started");
			await Task.Delay(1000);
			Logger.i(TAG, "waitOneSecond Finished");
		}

		private void LoadingSmallPopupUI()
		{
			Logger.i(TAG, "LoadingSmallPopupUI Started");
			// X is an offset from the CenterHorizontal gravity, so 0 starts every popup
			// horizontally centred.
			m_PopupLayoutParams.X = 0;
			var resIdAvailibilityOpen = ResourcesUtils.resolveAttribute(this, WelvaFen.Resource.Attribute.business_popup_availability_section_is_opened_now_image);
			var resIdAvailibilityClosed = ResourcesUtils.resolveAttribute(this, WelvaFen.Resource.Attribute.business_popup_availability_section_is_closed_now_image);
			int resId = (isOpen) ? resIdAvailibilityOpen : resIdAvailibilityClosed;
			m_AvailabilityImageView.SetImageResource(resId);

			m_BusinessLogoFirstLetterTextView.Text = "";
			// Initial is the upper-cased first character, e.g. "bakery" gives "B"; empty or null
			// leaves it blank.
			if (!Android.Text.TextUtils.IsEmpty(m_BusinessName))
			{
				m_BusinessLogoFirstLetterTextView.Text = m_BusinessName.Substring(0, 1).ToUpper();
			}

			if (BusinessPopupLogics.s_ShowFakeBusinessPopup)
			{
				// display the fake logo
				m_BusinessLogoImageView.SetImageResource(0);
				// Checked in order and the first match wins: full numbers match by Contains, short
				// forms by equality after trimming spaces; no match keeps the cleared image.
				if (outgoingNumber.Contains(BusinessPopupLogics.FakeBusinessPhoneNumberHot))
				{
					m_BusinessLogoImageView.SetImageResource(WelvaFen.Resource.Drawable.business_fake_hot_logo);
				}
				else if (outgoingNumber.Contains(BusinessPopupLogics.FakeBusinessPhoneNumberAisPayG) || outgoingNumber.Trim(' ').Equals(BusinessPopupLogics.FakeBusinessPhoneNumberAisPayGAbbreviation))
				{
					m_BusinessLogoImageView.SetImageResource(WelvaFen.Resource.Drawable.business_fake_ais_logo);
				}
				else if (outgoingNumber.Contains(BusinessPopupLogics.FakeBusinessPhoneNumberDalnenoPayG) || outgoingNumber.Trim(' ').Equals(BusinessPopupLogics.FakeBusinessPhoneNumberDalnenoPayGAbbreviation))
				{
					m_BusinessLogoImageView.SetImageResource(WelvaFen.Resource.Drawable.business_fake_dalneno_logo);
				}
				else if (outgoingNumber.Contains(BusinessPopupLogics.FakeBusinessPhoneNumberTruePayG) || outgoingNumber.Trim(' ').Equals(BusinessPopupLogics.FakeBusinessPhoneNumberTruePayGAbbreviation))
				{
					m_BusinessLogoImageView.SetImageResource(WelvaFen.Resource.Drawable.business_fake_true_logo);
				}
			}
			else
			{
				// display the real logo
				m_BusinessLogoRelativeLayout.Visibility = ViewStates.Invisible;
				ImageViewsUtils.RecycleNotNeededBitmaps(m_BusinessLogoCircleImageView);
				m_BusinessLogoCircleImageView.SetImageResource(0);
				var task = new DownloadImageTask(this, (ImageView)m_BusinessLogoCircleImageView, false, m_BusinessLogoRelativeLayout, m_BusinessLogoFirstLetterTextView);
				task.Execute(logoUrl);
			}
			try
			{
				IWindowManager wm = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				// Any exception from AddView is swallowed, leaving the popup simply not shown.
				wm.AddView(m_InflatedView, m_PopupLayoutParams);
			}
			catch { }
			Logger.i(TAG, "LoadingSmallPopupUI Finished");
		}

		public override IBinder OnBind(Intent intent)
		{
			// Started-only service; binding returns no interface.
			return null;
		}

		private class PopupOnTouchListener : Java.Lang.Object, View.IOnTouchListener
		{
			private BusinessSmallPopup_View_Service m_Popup;
			public PopupOnTouchListener(BusinessSmallPopup_View_Service popup)
			{
				this.m_Popup = popup;
			}

			public bool OnTouch(View v, MotionEvent e)
			{
				return m_Popup.OnTouch(v, e);
			}
		}

		/// <summary>
		/// Always returns true, so the view consumes every touch event it receives.
		/// </summary>
		public bool OnTouch(View view, MotionEvent e)
		{
			// The inflated view was added through the window manager, so its layout parameters are
			// the window parameters.
			WindowManagerLayoutParams windowManagerLayoutParams = (WindowManagerLayoutParams)m_InflatedView.LayoutParameters;
			FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)view.LayoutParameters;

			int nMoveThreshold = 10;
			int finalX = (int)e.RawX;
			int finalY = (int)e.RawY;

			// Masking strips the pointer index so multi-touch variants compare equal to the base
			// actions.
			switch (e.Action & MotionEventActions.Mask)
			{
				case MotionEventActions.Down:
					viewX = (int)view.GetX();
					viewY = windowManagerLayoutParams.Y;

					// Example: finger at rawX 300 with the view at x 0 gives _xDelta 300.
					this._xDelta = finalX - viewX;
					this._yDelta = finalY - windowManagerLayoutParams.Y;
					break;
				case MotionEventActions.Up:
					// Example: _xDelta 300 and lift at rawX 305 give newXLocation 5 and diffX 5,
					// which is under the threshold of 10, so with a small diffY this counts as a
					// tap.
					newXLocation = Math.Abs(finalX) - Math.Abs(_xDelta);
					newYLocation = Math.Abs(finalY) - Math.Abs(_yDelta);

					int diffX = Math.Abs(Math.Abs(newXLocation) - Math.Abs(viewX));
					int diffY = Math.Abs(Math.Abs(newYLocation) - Math.Abs(viewY));

					// maximize if just a touch
					if (diffX < nMoveThreshold && diffY < nMoveThreshold)
					{
						Analytics_Popup_Business.ButtonMaximizing(m_BusinessName, isOpen);
						// Without wait the window is removed immediately before the large popup
						// starts.
						ClosePopup();
						Intent stopIntent = new Intent(this, typeof(BusinessSmallPopup_View_Service));
						stopIntent.PutExtra("view", "stop_BusinessPopupType");
						// StopService stops this service outright; the extra on this intent does
						// not reach OnStartCommand.
						StopService(stopIntent);
						Intent i = new Intent(this, typeof(BusinessPopup_View_Service));
						i.PutExtra("view", "start");
						i.PutExtra("outgoingNumber", outgoingNumber);
						i.PutExtra("fromSmallPopup", true);
						StartService(i);
					}
					break;
				case MotionEventActions.Move:
					// image move
					newXLocation = Math.Abs(finalX) - Math.Abs(_xDelta);
					newYLocation = Math.Abs(finalY) - Math.Abs(_yDelta);

					// dismissBoundaryLeft -> not visible within the left screen boundary
					// dismissBoundaryRight -> not visible within the screen right boundary
					// newXLocation -> start position point
					// newXLocation + view.Width -> end position point
					int dismissBoundaryLeft = newXLocation;
					// 20 px slack on each side. With width 1080 and view width 1000, newXLocation
					// 100 gives a right overshoot of 20 and stays; 101 gives 21 and dismisses, as
					// does any newXLocation below -20.
					int dismissBoundaryRight = (newXLocation + view.Width) - x_ForDismiss;
					if (dismissBoundaryLeft < -20 || dismissBoundaryRight > 20)
					{
						// dismiss the popup
						ClosePopup();
						// ClosePopup only removes the window; the service keeps running until the
						// next command.
						Analytics_Popup_Business.SwipeClose(m_BusinessName, isOpen);
					}
					else
					{
						view.SetX(newXLocation);
						view.LayoutParameters = layoutParams;

						// Recomputed from finger Y minus the grip offset, the same value as
						// newYLocation.
						windowManagerLayoutParams.Y = Math.Abs(finalY) - Math.Abs(_yDelta);
						try
						{
							IWindowManager wm = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
							wm.UpdateViewLayout(m_InflatedView, windowManagerLayoutParams);
						}
						catch { }

						// save position x and position y
						WelvaFenSharedPreferences.SetPopupLocationX(windowManagerLayoutParams.X);
						WelvaFenSharedPreferences.SetPopupLocationY(windowManagerLayoutParams.Y);
					}
					break;
				// Secondary-pointer, outside and cancel events are consumed but change nothing.
				case MotionEventActions.PointerUp:
					break;
				case MotionEventActions.Pointer1Down:
					break;
				case MotionEventActions.Outside:
					break;
				case MotionEventActions.Cancel:
					break;
			}
			return true;
		}
	}
}
