/*
 * Turns ringer, call, battery and power broadcasts into fields on one MyProfileFragment's user,
 * then redraws the fragment with LoadDetails. The static action list builds the filter that the
 * fragment passes to RegisterReceiver in OnResume. The connectivity action is in the filter but
 * has no case of its own, so it only triggers the redraw.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Telephony;
using WelvaFen.Analytics;
using WelvaFen.Communication;
using WelvaFen.Helpers;
using WelvaFen.PhoneState;
using SharedCommuncationObjects;
namespace WelvaFen
{
    [BroadcastReceiver(Enabled = true)]
    internal class ReceiverPhoneStateLocal : BroadcastReceiver
    {
		private readonly MyProfileFragment _MyProfileFragment;
		/// <summary>
		/// Filled once by the static constructor. Each GetIntentFilter call builds a new filter
		/// holding all seven actions.
		/// </summary>
		private static readonly List<string> Intents = new List<string>();

        static ReceiverPhoneStateLocal()
        {
            Intents.Add(TelephonyManager.ActionPhoneStateChanged);
            Intents.Add(AudioManager.RingerModeChangedAction);
            Intents.Add(ConnectivityManager.ConnectivityAction);
            Intents.Add(Intent.ActionBatteryOkay);
			Intents.Add(Intent.ActionBatteryLow);
            Intents.Add(Intent.ActionPowerConnected);
            Intents.Add(Intent.ActionPowerDisconnected);
        }

        public static IntentFilter GetIntentFilter()
        {
            IntentFilter intentFilter = new IntentFilter();
            Intents.ForEach(x => intentFilter.AddAction(x));
            return intentFilter;
        }

		/// <summary>
		/// The fragment must have set its user field before any broadcast arrives, because every
		/// case writes through it.
		/// </summary>
		public ReceiverPhoneStateLocal(MyProfileFragment myProfileFragment)
        {
			_MyProfileFragment = myProfileFragment;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                // A null intent returns without redrawing the fragment.
                if (intent == null) return;

                switch (intent.Action)
                {
                    case AudioManager.RingerModeChangedAction:
						// The ringer mode is read from the AudioManager through the global
						// context, not from the intent's extras.
						AudioManager audioManager = (AudioManager)WelvaFen.Global.Resources.ContextGet().GetSystemService(Context.AudioService);
						_MyProfileFragment.user.PhoneRingerMode = audioManager.RingerMode;
						break;

					case TelephonyManager.ActionPhoneStateChanged:
                        string phoneState = intent.GetStringExtra(TelephonyManager.ExtraState);

                        // The current state is copied into the previous one, but no new current
                        // state is set in this method.
                        RealPhoneState.Instance.PreviousStateEnum = RealPhoneState.Instance.CurrentStateEnum;

                        // Both ringing and off-hook map to a GSM call and idle maps to none. Any
                        // other value, including a missing extra, leaves ConversationMode
                        // unchanged.
                        switch (phoneState)
                        {
                            case "RINGING":
								_MyProfileFragment.user.ConversationMode = ConversationMode.OnAGSMCall;
                                break;

                            case "OFFHOOK":
								_MyProfileFragment.user.ConversationMode = ConversationMode.OnAGSMCall;
                                break;

                            case "IDLE":
								_MyProfileFragment.user.ConversationMode = ConversationMode.None;
                                break;
                        }
                        break;

                    case Intent.ActionBatteryOkay:
						_MyProfileFragment.user.BatteryMode = BatteryMode.BatteryGood;
						break;

					case Intent.ActionBatteryLow:
						_MyProfileFragment.user.BatteryMode = BatteryMode.BatteryLow;
						break;

                    case Intent.ActionPowerConnected:
						_MyProfileFragment.user.ChargingMode = ChargingMode.IAmCharging;
						break;

					case Intent.ActionPowerDisconnected:
						_MyProfileFragment.user.ChargingMode = ChargingMode.NotCharging;
						break;

                }

				// Runs after every action, including those with no case above. Exceptions thrown
				// here, as well as in the cases, are reported to Raygun instead of escaping.
				_MyProfileFragment.LoadDetails();
            }
            catch (Exception exc)
            {
                if (Mindscape.Raygun4Net.RaygunClient.Current != null) Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
            }
        }
    }

}
