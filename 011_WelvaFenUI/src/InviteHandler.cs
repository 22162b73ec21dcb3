/*
 * Sends an SMS invitation to one contact. It logs the click, asks the server for an invitation
 * URL, shortens it, prefixes localized text, and hands the message to the SMS action before
 * recording an AppsFlyer event. A non-success response shows a failure toast and stops. Exceptions
 * from the SMS step show the same toast and go to Raygun, while those thrown earlier propagate to
 * the caller.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Widget;
using WelvaFen.Logics.Contacts;
using WelvaFen.Analytics;
using WelvaFen.Global.Resources.ServerAccessLayer;
using Mindscape.Raygun4Net;
using Resource = WelvaFen.Resource;

namespace WelvaFen
{
    internal static class InviteHandler
    {
        public static async Task InviteThroughSms(Contact contact, Context context, AnalyticsWindowType fragment)
        {
            Analytics_Fragments_WithContacts.ContactActivities(AnalyticsActionType.InviteButtonClicked, null,
                 fragment);
            var result = await Alpha.GetInvitationUrl(context, contact);
            if (result.Status != SharedCommuncationObjects.BaseResponse.ResponseStatus.Success)
            {
                Toast.MakeText(context, Resource.String.InviteFailure, ToastLength.Long).Show();
                return;
            }
            var inviteUrl = ShorteningUrlProvider.ShortedMyUrl(result.Content);
            // The trailing space here plus the space in the format string leaves two spaces
            // between the text and the URL.
            var contactsInviteMessageString = context.Resources.GetString(Resource.String.InviteDefaultText) + " ";
            var inviteMessage = string.Format("{0} {1}", contactsInviteMessageString, inviteUrl);
            if (string.IsNullOrEmpty(contact.NormalizedPhoneNum))
            {
                // The lookup-key query runs before PhoneNumber is read on the next step, and only
                // for contacts without a normalized number.
                AndroidContacts.GetContactsPhoneNumberByLookupKey(context, contact);
            }
            try
            {
                MoreActions.ActionSms(contact.PhoneNumber, context, fragment, inviteMessage);
                // Reached only if ActionSms returned without throwing, so a failed send records no
                // invite event.
                AppsFlyerAnalytics.InvitedSingleContactToApp(context);
            }
            catch (Exception exc)
            {
                Toast.MakeText(context, Resource.String.InviteFailure, ToastLength.Long).Show();
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
                }
            }
        }
    }
}
