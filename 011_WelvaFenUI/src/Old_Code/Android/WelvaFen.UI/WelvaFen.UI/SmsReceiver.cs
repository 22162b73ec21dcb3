/*
 * Watches incoming SMS while registration has no valid verification code. It takes the first
 * four-digit run found in the message bodies and passes it to the registering activity's
 * CheckSMSCodeWithGCM. Once the shared-preferences flag is set, later messages are ignored.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Telephony;

namespace WelvaFen
{

    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "android.provider.Telephony.SMS_RECEIVED" })]
    public class SMSReceiver : BroadcastReceiver
    {
        private User user;

        public override void OnReceive(Context context, Intent intent)
        {
            SmsManager smsManager = SmsManager.Default;
            
            try
            {
                // Once the flag is true the receiver does nothing for later messages.
                if (WelvaFenSharedPreferences.GetRegistrationGotValidVerificationCode() == false)
                {
                    string str = GetSmsCode(intent.Extras);
                    if (str != null)
                    {
                        // The flag is set before the check call, so later messages are ignored
                        // even if that call throws. Any exception is swallowed by the empty catch.
                        WelvaFenSharedPreferences.SetRegistrationGotValidVerificationCode(true);
                        (context as RegistrationActivity).CheckSMSCodeWithGCM(str, "");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private String GetSmsCode(Android.OS.Bundle bundle)
        {
            if (bundle == null) return null;

            // Reads the raw PDU array that the SMS_RECEIVED broadcast carries under the "pdus"
            // extra.
            var objs = bundle.Get("pdus").ToArray<Java.Lang.Object>();

            foreach (Java.Lang.Object o in objs)
            {
                SmsMessage smsMessage = SmsMessage.CreateFromPdu((byte[])o);
                String str = smsMessage.DisplayOriginatingAddress;
                string message = smsMessage.DisplayMessageBody;

                // Matches the first four consecutive digits anywhere in the body; for example,
                // "code 123456" gives "1234". Messages are checked in order, the first match wins,
                // and null is returned when none match.
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\d{4}");
                System.Text.RegularExpressions.Match m = re.Match(message);
                if (m.Success)
                {
                    return m.Value;
                }
            }
            return null;
        }
    }
}
