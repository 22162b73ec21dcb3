/*
 * Watches incoming SMS messages during registration and forwards the first four-digit code it
 * finds to RegistrationActivity.CheckSMSCodeWithGCM.
 */
using System;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;

namespace WelvaFen.UI.Registration
{
    [BroadcastReceiver]
    public class SMSReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                // Once a code has been forwarded, this flag stays true, so later messages are
                // skipped.
                if (WelvaFenSharedPreferences.GetRegistrationGotValidVerificationCode() == false)
                {
                    String strMessage = GetSmsCode(intent.Extras);
                    if (strMessage != null)
                    {
                        // The flag is set before the activity checks the code, so a second message
                        // that arrives meanwhile is not forwarded.
                        WelvaFenSharedPreferences.SetRegistrationGotValidVerificationCode(true);

                        ((RegistrationActivity)context).CheckSMSCodeWithGCM(strMessage, "");
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        private String GetSmsCode(Bundle bundle)
        {
            if (bundle == null)
                return null;

            Java.Lang.Object[] pdus = bundle.Get("pdus").ToArray<Java.Lang.Object>();
            foreach (Java.Lang.Object pdu in pdus)
            {
                SmsMessage smsMessage = SmsMessage.CreateFromPdu((byte[])pdu);
                String msg = smsMessage.DisplayMessageBody;

                // Returns the first run of four digits in the first message part that has one. For
                // a body of "code 123456", the result is "1234".
                Match match = new Regex("\\d{4}").Match(msg);
                if (match.Success)
                {
                    String st = match.Value;

                    return st;
                }
            }
            return null;
        }
    }
}
