/*
 * Handles a contact state update push. It stores the new state for the phone number in the
 * intent's message extra. If the matching preference is on, it also shows a short toast naming
 * that number. Any failure is logged and reported instead of escaping to the service.
 */
using Android.Content;
using WelvaFen.Logics.Contacts;
using WelvaFen.Helpers;
using Java.Lang;
using Android.Widget;
using Android.OS;
using Android.Graphics;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_ContactUpdated : GCMNotification_BaseHandler
	{
		//***********************************************
		private const string TAG = "GCMNotification_Handler_ContactUpdated";
		// ***********************************************

		public GCMNotification_Handler_ContactUpdated(Context context, Intent intent) : base(context, intent)
	    {
	    }

	    public override void Handle()
		{
			Logger.i(TAG, "Handle Started");
			try
			{
				string phoneNumber = m_Intent.GetStringExtra("message");
				string updatedState = m_Intent.GetStringExtra("UpdatedState");

				var contactLogics = InterestedContactsLogics.GetInstance(m_Context);
				contactLogics.SetWelvaFenContactUpdatedState(m_Context, phoneNumber, updatedState);

				//*****************
				if (WelvaFenSharedPreferences.GetIsDisplayToastWhenContactUpdateReceivedEnabled())
				{
					var displayToastRunnable = new DisplayToastRunnable(m_Context, "Updated Contact: " + phoneNumber);
					// Handle runs on the intent service's worker thread, so the toast is posted to
					// the main looper, which Toast needs.
					new Handler(Looper.MainLooper).Post(displayToastRunnable);
				}
				//*****************
			}
            catch (System.Exception e)
            {
                Logger.e(TAG, "Handle Failed", e);
                Raygun.SendHandledException(e);
            }
            Logger.i(TAG, "Handle Finished");
            }

			//**************************************
			public class DisplayToastRunnable : Java.Lang.Object, IRunnable
			{
				Context mContext;
				string mText;
				
				public DisplayToastRunnable(Context mContext, string text)
				{
					this.mContext = mContext;
					this.mText = text;
				}
				
				
				public void Run()
				{
					Toast.MakeText(mContext, mText, ToastLength.Short).Show();
				}
			}
    }
}
