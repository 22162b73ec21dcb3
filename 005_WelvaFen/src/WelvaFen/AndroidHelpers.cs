/*
 * Static helpers for Android screens that work with contacts. They load the device owner's profile
 * photo into an avatar and query the contacts provider for WhatsApp raw contacts and email rows,
 * caching each answer on the Contact's nullable fields. They also choose a contact's suggested
 * action and show the matching highlight, check connectivity and email-like accounts, bold a
 * substring, and build a share invite. Provider queries close their cursor in a finally block and
 * report exceptions to Raygun when a client exists, falling back to false or empty.
 * SetContactSuggestedAction may call HasWhatsapp, and SetContactSuggestedHighLight reads the
 * SuggestedAction it sets. Invite awaits GetGooglePlayRedirectLink, which tries the server, then a
 * cached pref, then the server again.
 */
using System;
using WelvaFen.Logics.Contacts;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using WelvaFen.Communication;
using WelvaFen.Analytics;
using System.Threading.Tasks;
using Android.Provider;
using Android.Content.PM;
using Android.Net;
using Android.Renderscripts;
using Android.Graphics;
using Java.Nio;
using Newtonsoft.Json;
using Android.Locations;
using Android.Database;
using Android.Util;
using Android.Telephony;
using static Android.Provider.CallLog;
using Android.Database.Sqlite;
using Android.Views;
using Java.Text;
using Android.Accounts;
using Android.Text;
using Java.Util.Regex;
using Java.Util;
using Android.Graphics.Drawables;
using System.Threading;
using System.Runtime.CompilerServices;
using Mindscape.Raygun4Net;
using SharedCommuncationObjects;

namespace WelvaFen
{
    public static class AndroidHelpers
    {
        public static void SetMyAvatar(Activity activity, ImageView userImageView, TextView meTextView)
        {
            // The profile query blocks, so it runs on a pool thread; every view change is
            // marshalled back through RunOnUiThread.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                // An empty string stands for no profile photo and leads to the else branch below.
                string imageURI = "";
                string[] projection1 = new string[] {
                    ContactsContract.Profile.InterfaceConsts.PhotoUri,
                };

                var meCursor = activity.ContentResolver.Query(ContactsContract.Profile.ContentUri, projection1, null, null, null);
                try
                {
                    // Reads column 0 of the first row only, which is PhotoUri, the sole projected
                    // column.
                    if(meCursor != null && meCursor.MoveToFirst())
                        imageURI = meCursor.GetString(0);

                }
                catch (Exception e)
                {
                    if (RaygunClient.Current != null)
                    {
                        RaygunClient.Current.SendInBackground(e, Helpers.Raygun.DefaultRayGunArguments);
                    }
                }
                finally
                {
                    if (meCursor != null)
                        meCursor.Close();
                }

                // Both null and empty count as no photo. The optional meTextView is hidden when a
                // photo is shown and made visible otherwise.
                if(!String.IsNullOrEmpty(imageURI)) {
                    activity.RunOnUiThread((() =>
                    {
                        userImageView.SetImageURI(Android.Net.Uri.Parse(imageURI));
                        if(meTextView != null)
                            meTextView.Visibility = ViewStates.Gone;
                    }));
                }
                else
                {
                    if(meTextView != null)
                        activity.RunOnUiThread((() => { meTextView.Visibility = ViewStates.Visible; }));
                }
            });
        }

		/// <summary>
		/// The first call per contact queries raw contacts and caches the answer in HasWhatsApp;
		/// later calls return the cache without a query. A query exception yields false, and that
		/// false is cached too.
		/// </summary>
		public static Boolean HasWhatsapp(Contact contact, Context context)
		{
			if (contact.HasWhatsApp != null) 
				return contact.HasWhatsApp.Value;
            bool hasWhatsApp = false;
            var id = contact.Id.ToString();

            string[] projection = new String[] {Android.Provider.BaseColumns.Id} ;
            // Parameterized selection; "IN (?)" with a single argument matches exactly the
            // com.whatsapp account type.
            String selection =
               "contact_id = ? AND "
               + Android.Provider.ContactsContract.RawContacts.InterfaceConsts.AccountType + " IN (?)";
            String[] selectionArgs
               = new String[] { id, "com.whatsapp" };

            var cursor = context.ContentResolver.Query(ContactsContract.RawContacts.ContentUri,
            	projection, selection, selectionArgs, null);

            try
            {
                if (cursor != null)
                    hasWhatsApp = cursor.MoveToNext();
            }
            catch (Exception e)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(e, Helpers.Raygun.DefaultRayGunArguments);
                }
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }

			// Cached even when false, so a contact found without WhatsApp is never queried again.
			contact.HasWhatsApp = hasWhatsApp;

			return hasWhatsApp;
		}

		/// <summary>
		/// Call, Whatsapp and Sms each show exactly one of the three views; DontRespond and
		/// DontBother hide all three. Any other value leaves visibilities unchanged.
		/// </summary>
		public static void SetContactSuggestedHighLight(Contact contact, Activity activity, View hlSms,
		                                                View hlCall, View hlWhatsapp)
		{
			switch(contact.SuggestedAction) {
				case ContactSuggestedAction.Call:
					hlCall.Visibility = ViewStates.Visible;
					hlWhatsapp.Visibility = ViewStates.Gone;
					hlSms.Visibility = ViewStates.Gone;
					break;
				case ContactSuggestedAction.Whatsapp:
					hlCall.Visibility = ViewStates.Gone;
					hlWhatsapp.Visibility = ViewStates.Visible;
					hlSms.Visibility = ViewStates.Gone;
					break;
				case ContactSuggestedAction.Sms:
					hlCall.Visibility = ViewStates.Gone;
					hlWhatsapp.Visibility = ViewStates.Gone;
					hlSms.Visibility = ViewStates.Visible;
					break;
				case ContactSuggestedAction.DontRespond:
					hlCall.Visibility = ViewStates.Gone;
					hlWhatsapp.Visibility = ViewStates.Gone;
					hlSms.Visibility = ViewStates.Gone;
					break;
				case ContactSuggestedAction.DontBother:
					hlCall.Visibility = ViewStates.Gone;
					hlWhatsapp.Visibility = ViewStates.Gone;
					hlSms.Visibility = ViewStates.Gone;
					break;
			}
		}

		/// <summary>
		/// Checks run in priority order. Internet on with the phone not shut gives Call regardless
		/// of availability. A shut phone or conversation mode gives DontBother if crunched, else
		/// DontRespond. Only then does availability decide. For example, internet off, phone on, no
		/// conversation and BusyCanWait lead to Whatsapp or Sms. Availability values not in the
		/// switch leave SuggestedAction unchanged.
		/// </summary>
		public static void SetContactSuggestedAction(Contact contact, Context context)
		{
			if(contact.InternetMode == InternetMode.On && contact.ShutPhone == ShutDownMode.Off) {
				contact.SuggestedAction = ContactSuggestedAction.Call;
				return;
			}

			if(contact.ShutPhone == ShutDownMode.On || contact.ConversationMode == ConversationMode.On) {
				contact.SuggestedAction = contact.CrunchedState == ContactCrunchStatus.On ? ContactSuggestedAction.DontBother : 
					ContactSuggestedAction.DontRespond;
				return;
			}

			switch (contact.Availability)
			{
				case ManualAvailabilityStateEnum.Available:
					contact.SuggestedAction = ContactSuggestedAction.Call;
					break;
				case ManualAvailabilityStateEnum.Busy:
					contact.SuggestedAction = ContactSuggestedAction.Call;
					break;
				case ManualAvailabilityStateEnum.BusyCanWait:
					// May hit the contacts provider on this contact's first evaluation.
					contact.SuggestedAction = HasWhatsapp(contact, context) ? ContactSuggestedAction.Whatsapp : 
						ContactSuggestedAction.Sms;
					break;
				case ManualAvailabilityStateEnum.Text:
					contact.SuggestedAction = ContactSuggestedAction.Sms;
					break;
			}
		}

		/// <summary>
		/// Caches like HasWhatsapp. A null projection fetches all columns, and MoveToFirst is true
		/// when the contact has any email row.
		/// </summary>
		public static Boolean HasEmail(Contact contact, Activity activity)
		{
			if (contact.HasEmail != null) 
				return contact.HasEmail.Value;
			bool hasEmail = false;
			Android.Net.Uri uri = ContactsContract.CommonDataKinds.Email.ContentUri;
			string where = ContactsContract.CommonDataKinds.Email.InterfaceConsts.ContactId + " = ?";
			string[] whereParameters = new string[] { contact.Id.ToString() };
			var cursor = activity.ContentResolver.Query(uri, null, where, whereParameters, null);

			try
			{
				if (cursor != null)
					hasEmail = cursor.MoveToFirst();
			}
			catch (Exception e)
			{
				if (RaygunClient.Current != null)
				{
					RaygunClient.Current.SendInBackground(e, Helpers.Raygun.DefaultRayGunArguments);
				}
			}
			finally
			{
				if (cursor != null)
					cursor.Close();
			}

			contact.HasEmail = hasEmail;

			return hasEmail;
		}

		/// <summary>
		/// Returns true at the first account whose name matches the email pattern; no accounts or
		/// no match gives false.
		/// </summary>
		public static bool UserHasEmail()
		{
			var matcher = Patterns.EmailAddress;
			var accounts = AccountManager.Get(Application.Context).GetAccounts();
			foreach (var account in accounts)
			{
				if (matcher.Matcher(account.Name).Matches())
				{
					var possibleEmail = account.Name;
					return true;
				}
			}

			return false;
		}

		public static bool IsConnectedToInternet(Context context)
		{
			bool isOnline = false;
			try
			{
				ConnectivityManager cm =
				(ConnectivityManager)context.GetSystemService (Context.ConnectivityService);
				NetworkInfo netInfo = cm.ActiveNetworkInfo;
				// A null active network counts as offline; any exception above also leaves the
				// result false.
				isOnline = netInfo != null && netInfo.IsConnected;
			}
			catch (System.Exception e)
			{
				if (RaygunClient.Current != null)
				{
					RaygunClient.Current.SendInBackground(e, Helpers.Raygun.DefaultRayGunArguments);
				}
			}
			return isOnline;
		}

        /// <summary>
        /// Bolds only the first occurrence. For example, "Invite friends now" with "friends" gives
        /// i = 7 and a span over 7 to 14. ExclusiveExclusive keeps text typed at either edge
        /// unbolded.
        /// </summary>
        public static void setColorSpan(TextView tv, string fulltext, string subtext)
        {
            tv.SetText(fulltext, TextView.BufferType.Spannable);
            // The SpannableString is built from the text the view holds after the first SetText.
            SpannableString str = new SpannableString(tv.Text);
            int i = fulltext.IndexOf(subtext);
            if (i > -1)
            {
                str.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), i, i + subtext.Length,
                    SpanTypes.ExclusiveExclusive);
            }
            tv.SetText(str, TextView.BufferType.Spannable);
        }


		/// <summary>
		/// The chooser opens only after the link fetch completes, and the analytics action is
		/// recorded after it starts.
		/// </summary>
		public static async void Invite(Activity activity)
		{
			Intent intent = new Intent(Android.Content.Intent.ActionSend);
			intent.SetType("text/plain");

			string inviteText1 = activity.Resources.GetString(Resource.String.InviteDefaultText);
            string space = " ";

            var googleLink = await GetGooglePlayRedirectLink(activity);

            // The invite text is the default invite string, a space and the shortened link.
            string inviteText2 = inviteText1 + space + googleLink;

			intent.PutExtra(Intent.ExtraSubject, "Share WelvaFen!");
			intent.PutExtra(Intent.ExtraText, inviteText2);

			activity.StartActivity(Intent.CreateChooser(intent, activity.GetString(Resource.String.invite_via)));
			Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.Explore, AnalyticsActionType.InviteClickFromBottom,
				   "welvafen_list_bottom");
		}

        /// <summary>
        /// Each server call runs through Task.Run, so the blocking request stays off the caller's
        /// thread. A null Content falls back to the "googlePlayShareRedirectLink" pref; if that is
        /// also null, the server is asked again and its result is saved whatever it is. The chosen
        /// link is then shortened.
        /// </summary>
        public static async Task<string> GetGooglePlayRedirectLink(Activity activity) {
            var server = Global.ServerAccessLayer;

            string link = (await Task.Run(() => server.Alpha.GetShareUrl(activity))).Content;

            if (link == null) {
                link = SharedPrefsManager.GetPrefs("googlePlayShareRedirectLink");
            }

            if (link == null) {
                link = (await Task.Run(() => server.Alpha.GetShareUrl(activity))).Content;
                SharedPrefsManager.SavePrefs("googlePlayShareRedirectLink", link);
            }

            link = ShorteningUrlProvider.ShortedMyUrl(link);
            return link;
        }
    }
}
