/*
 * Saves a code in shared preferences under the key "usergcmcode" and reads it back, optionally
 * waiting for another part of the app to store it first.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Telephony;
using Android.Net.Wifi;
using Android.Provider;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Appwidget;
using Android.Content.Res;
using Newtonsoft.Json;
using WelvaFen;
using Android.Locations;
using Android.Media;

namespace WelvaFen
{
    //certaines applications ont un "state", classe standard d'utilitaires.
    public class AppUtils
    {
		const int MAX_TEXT_LENGTH = 30;



        public static void SaveUserGCMCode(string code){
            SharedPrefsManager.SavePrefs("usergcmcode", code);
            
        }

        public static async Task<string> GetUserGCMCode(bool waitForIt=false){
            if (waitForIt) {
                // Polls the preference up to 10 times with a one-second pause between reads, so
                // the caller waits about 10 seconds at most before getting an empty string.
                for (int i = 0; i < 10; i++)
                {
                    String gcm = SharedPrefsManager.GetPrefs("usergcmcode", "");
                    // An empty string is the default passed to GetPrefs above, so it means no code
                    // has been saved yet.
                    if (gcm != "")
                        return gcm;

                    await Task.Delay(1000);
                }
                return "";
            }
            else{
                // Without waiting, the key is read once.
                String code = SharedPrefsManager.GetPrefs("usergcmcode");
                return code;
            }
        }
    }
}
