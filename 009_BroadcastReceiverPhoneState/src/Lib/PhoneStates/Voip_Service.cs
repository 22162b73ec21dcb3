/*
 * Two services watch the audio system for VoIP calls and report conversation mode to the stored
 * user and the server. Voip_Service_Optimize requests audio focus and handles each focus change on
 * a pool thread, where it waits, probes the microphone, reads AudioManager.Mode and sometimes
 * polls. Voip_Service_Simple ignores focus and polls the mode every second, reporting on each
 * tick. In both services a mode of InCommunication or Ringtone counts as a call.
 */
using System;
using System.Threading.Tasks;
using A = Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Android.Media;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Helpers;
using Android.Telephony;
using WelvaFen.DB;
using SharedCommuncationObjects;
using Java.IO;

namespace WelvaFen.Logics.PhoneStates.PhoneState
{
    [Service]
    public class Voip_Service_Optimize : Android.App.Service
    {
        private static string TAG = "Voip_Service_Optimize";
        /// <summary>
        /// Static object returned by GetInstance; the focus listener is bound to it, not to the
        /// service instance that Android started.
        /// </summary>
        private static Voip_Service_Optimize _instance = null;
        private static AudioManager m_AudioManager;
        private Context ctx = A.App.Application.Context;
        /// <summary>
        /// Seconds between polls in the check loops; a value of 2 gives a 2000 ms sleep per pass.
        /// </summary>
        private static int IntervalTimeToCheck = 2; // The interval time to check - Music or Voip

        /// <summary>
        /// Creates the object with new on the first call and returns the same one afterwards. It is
        /// a plain object, not the running service, so its instance fields, such as
        /// isAudioFocusGain, are separate from the service's own.
        /// </summary>
        public Voip_Service_Optimize GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Voip_Service_Optimize();
            }

            return _instance;
        }

        private static AudioFocusChangeListener focusListener;
        public string AppDataInfo;
        /// <summary>
        /// Loop condition for CheckMode_Music: Loss sets it to false, and the gain cases or stopped
        /// music set it to true, which ends the loop.
        /// </summary>
        private bool isAudioFocusGain = true;

        public override IBinder OnBind(Intent intent)
        {
            Logger.i(TAG, "OnBind Called");

            return null;
        }

        /// <summary>
        /// Registration runs on a pool thread so OnStartCommand returns at once; Sticky asks
        /// Android to recreate the service after the system kills it.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Logger.i(TAG, "OnStartCommand Started");

            System.Threading.ThreadPool.QueueUserWorkItem(o => RegisterToVoipInThread());

            Logger.i(TAG, "OnStartCommand Finished");

            return StartCommandResult.Sticky;
        }

        #region RegisterToVoipInThread

        public void RegisterToVoipInThread()
        {
            Logger.i(TAG, "RegisterToVoipInThread Started");
            
            // Both static fields are set before the focus request, so a callback caused by the
            // request finds the AudioManager already assigned.
            focusListener = new AudioFocusChangeListener(GetInstance());
            m_AudioManager = (AudioManager)ctx.GetSystemService(Context.AudioService); // Get the AudioManager

            int result = (int)m_AudioManager.RequestAudioFocus(focusListener, Stream.VoiceCall, AudioFocus.Gain);

            Logger.i(TAG, "RegisterToVoipInThread Finished, result = " + result);
        }

        #endregion

        #region OnAudioFocusChangeInThread

        /// <summary>
        /// Each focus change runs here on its own pool thread, so several calls can overlap. Most
        /// branches block for seconds, because IsInVoipCall sleeps 5 s and two branches enter
        /// polling loops.
        /// </summary>
        public void OnAudioFocusChangeInThread(AudioFocus focus)
        {
            Logger.i(TAG, "OnAudioFocusChangeInThread Started");

            Context ctx = A.App.Application.Context;

            switch (focus)
            {
                // The conversation is reported as started only when the microphone probe succeeds
                // and the mode is InCommunication or Ringtone; otherwise nothing is sent.
                case AudioFocus.LossTransientCanDuck:
                    Logger.i(TAG, "OnAudioFocusChangeInThread - LossTransientCanDuck");

                    bool isAudioAvailable1 = GetIsAudioAvailable();
                    bool isInVoipConversation1 = IsInVoipCall(ctx);

                    if (isAudioAvailable1 && isInVoipConversation1)
                    {
                        SendIsInVoipConversationToDB(ctx, true);
                    }
                    break;
                case AudioFocus.LossTransient:
                    Logger.i(TAG, "OnAudioFocusChangeInThread - LossTransient");
                    bool isAudioAvailable = GetIsAudioAvailable();
                    bool isInVoipConversation = IsInVoipCall(ctx);

                    if (isAudioAvailable && isInVoipConversation)
                    {
                        SendIsInVoipConversationToDB(ctx, true);
                    }

                    // After the same check as the ducking case, this blocks until the mode leaves
                    // InCommunication and Ringtone, then reports that the conversation ended.
                    CheckMode_VOIPConversation();
                    break;
                case AudioFocus.Loss:
                    Logger.i(TAG, "OnAudioFocusChangeInThread - Loss");

                    bool isAudioAvailable3 = GetIsAudioAvailable();
                    // The flag is cleared before the 5 s wait so that CheckMode_Music keeps
                    // polling until music stops or a gain callback sets it again.
                    isAudioFocusGain = false;
                    Thread.Sleep(5000);
                    CheckMode_Music(focus);
                    bool isInVoipConversation3 = IsInVoipCall(ctx);
                    break;
                case AudioFocus.Gain:
                    Logger.i(TAG, "OnAudioFocusChangeInThread - Gain");

                    bool isInVoipConversation2 = IsInVoipCall(ctx);
                    isAudioFocusGain = true;

                    // On regaining focus, only the end of a conversation is reported; if the mode
                    // still shows a call, nothing is sent.
                    if (!isInVoipConversation2)
                    {
                        SendIsInVoipConversationToDB(ctx, false);
                    }

                    break;
                case AudioFocus.GainTransient:
                    Logger.i(TAG, "OnAudioFocusChangeInThread - GainTransient"); 
                    isAudioFocusGain = true;
                    break;
                case AudioFocus.GainTransientMayDuck:
                    Logger.i(TAG, "OnAudioFocusChangeInThread - GainTransientMayDuck");
                    isAudioFocusGain = true;
                    break;
                default:
                    break;
            }

            Logger.i(TAG, "OnAudioFocusChangeInThread Finished");
        }

        #endregion

        #region CheckMode_Music

        /// <summary>
        /// Polls every IntervalTimeToCheck seconds while the flag is false. When no music plays, it
        /// sets the flag and requests focus again, and the loop ends after that pass. Until then,
        /// every pass that finds InCommunication or Ringtone reports a started conversation, so the
        /// report can repeat every 2 s.
        /// </summary>
        private void CheckMode_Music(AudioFocus focus)
        {
            Logger.i(TAG, "CheckMode_Music Started");

            while (!isAudioFocusGain)
            {
                try
                {
                    Thread.Sleep(IntervalTimeToCheck * 1000);
                    Mode mode = m_AudioManager.Mode;

                    if (!m_AudioManager.IsMusicActive)
                    {
                        isAudioFocusGain = true;
                        int result3 = (int)m_AudioManager.RequestAudioFocus(focusListener, Stream.VoiceCall, AudioFocus.Gain);
                        Logger.i(TAG, "CheckMode_Music request audio focus result = " + result3);
                    }

                    if (mode == Mode.InCommunication || mode == Mode.Ringtone)
                        {
                            SendIsInVoipConversationToDB(ctx, true);
                        }
                }
                catch (System.Exception e)
                {
                    Logger.e(TAG, "CheckMode_Music Failed", e);
                    Raygun.SendHandledException(e);
                }
            }

            Logger.i(TAG, "CheckMode_Music Finished");
        }

        #endregion CheckMode_Music

        #region CheckMode_VOIPConversation

        /// <summary>
        /// Polls every IntervalTimeToCheck seconds until the mode is neither InCommunication nor
        /// Ringtone, then reports the end once. Exceptions are logged and the loop continues, so it
        /// has no other exit.
        /// </summary>
        private void CheckMode_VOIPConversation()
        {
            Logger.i(TAG, "CheckMode_VOIPConversation Started");

            bool isFinish = false;

            while (!isFinish)
            {
                try
                {
                    Thread.Sleep(IntervalTimeToCheck * 1000);
                    Mode mode = m_AudioManager.Mode;


                    if (mode != Mode.InCommunication && mode != Mode.Ringtone)
                    {
                        SendIsInVoipConversationToDB(ctx, false);
                        isFinish = true;
                    }

                }
                catch (System.Exception e)
                {
                    Logger.e(TAG, "CheckMode_VOIPConversation Failed", e);
                    Raygun.SendHandledException(e);
                }
            }

            Logger.i(TAG, "CheckMode_VOIPConversation Finished");
        }

        #endregion CheckMode_VOIPConversation

        #region SendIsInVoipConversationToDB

        /// <summary>
        /// Sets the conversation mode and record time on the stored user and assigns the user back.
        /// It then reads UserUtils.User again to build the state-by-bits request and sends it
        /// through the server access layer. A null user throws here, and the exception propagates
        /// to the caller.
        /// </summary>
        private void SendIsInVoipConversationToDB(Context ctx, bool isInVoipConversation)
        {
            Logger.i(TAG, "SendIsInVoipConversationToDB Started, isInVoipConversation = " + isInVoipConversation);

            User user = UserUtils.User;
            user.ConversationMode = isInVoipConversation ? ConversationMode.InConversation : ConversationMode.NotInConversation;
            user.LastRecordDate = System.DateTime.Now;
            UserUtils.User = user;

            // Update server
            StateByBitsRequest stateByBitsRequest = UserUtils.User.GetStateByBitsRequest(ctx, true, isInVoipConversation);
            Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(ctx, stateByBitsRequest);

            Logger.i(TAG, "SendIsInVoipConversationToDB Finished");
        }
        #endregion SendIsInVoipConversationToDB

        #region GetIsAudioAvailable

        /// <summary>
        /// Probes the microphone by setting up a MediaRecorder on the voice-communication source,
        /// pointing it at a fixed cache file and calling Prepare. An IOException gives false and
        /// success gives true, and in both cases the recorder is released. Any other exception
        /// propagates.
        /// </summary>
        public bool GetIsAudioAvailable()
        {
            Logger.i(TAG, "GetIsAudioAvailable Started");

            MediaRecorder recorder = new MediaRecorder();
            recorder.SetAudioSource(AudioSource.VoiceCommunication);
            recorder.SetOutputFormat(OutputFormat.Default);
            recorder.SetAudioEncoder(AudioEncoder.Default);
            recorder.SetOutputFile(new File(ctx.CacheDir, "MediaUtil#micAvailTestFile").AbsolutePath);

            bool isGetAudioAvailable = true;
            try
            {
                recorder.Prepare();
            }
            catch (IOException e)
            {
                Logger.e(TAG, "GetIsAudioAvailable Failed", e);
                isGetAudioAvailable = false;
            }

            recorder.Release();

            Logger.i(TAG, "GetIsAudioAvailable Finished, result = " + isGetAudioAvailable);

            return isGetAudioAvailable;
        }

        #endregion GetIsAudioAvailable

        #region IsInVoipCall

        /// <summary>
        /// Sleeps 5 s on the calling thread before reading the mode, so every caller in the focus
        /// handler is delayed by that much; InCommunication or Ringtone counts as a call.
        /// </summary>
        public bool IsInVoipCall(Context context)
        {
            Logger.i(TAG, "IsInVoipCall Started");

            bool isInVoipCall = false;
            Thread.Sleep(5000);

            if (m_AudioManager.Mode == Mode.InCommunication || m_AudioManager.Mode == Mode.Ringtone)
            {
                isInVoipCall = true;
            }

            Logger.i(TAG, "IsInVoipCall Finished, result = " + isInVoipCall);

            return isInVoipCall;
        }

        #endregion IsInVoipCall

        /// <summary>
        /// Hands each focus change to a pool thread so OnAudioFocusChange returns at once, while
        /// the slow handling with its sleeps and loops runs elsewhere.
        /// </summary>
        private class AudioFocusChangeListener : Java.Lang.Object, AudioManager.IOnAudioFocusChangeListener
        {
            private Voip_Service_Optimize m_microphone_Service_for_VOIP;

            public AudioFocusChangeListener(Voip_Service_Optimize microphone_Service_for_VOIP)
            {
                m_microphone_Service_for_VOIP = microphone_Service_for_VOIP;
            }

            public void OnAudioFocusChange(AudioFocus focusChange)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(o => m_microphone_Service_for_VOIP.OnAudioFocusChangeInThread(focusChange));
            }
        }
    }

    /// <summary>
    /// Polling alternative that boot starts only when the optimized VoIP setting is off; it reads
    /// the mode every TimeToCheck seconds and does not use audio focus.
    /// </summary>
    [Service]
    public class Voip_Service_Simple : Android.App.Service
    {
        private static string TAG = "Voip_Service_Simple";
        private static int TimeToCheck = 1;
        private static AudioManager audioManager;
        private Context ctx = A.App.Application.Context;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Logger.i(TAG, "OnStartCommand Started");

            ctx = A.App.Application.Context;
            audioManager = (AudioManager)ctx.GetSystemService(Context.AudioService); // Get the AudioManager
            // CheckMode is async void, so it returns at its first await and OnStartCommand
            // finishes; each later start command launches another loop next to the earlier ones.
            CheckMode(TimeToCheck);

            Logger.i(TAG, "OnStartCommand Finished");

            return StartCommandResult.Sticky;
        }

        #region CheckMode

        /// <summary>
        /// Loops forever: each second it shows a true or false toast, writes the user and sends the
        /// state to the server, even when nothing changed. The empty catch swallows every
        /// exception, so the loop never exits.
        /// </summary>
        private async void CheckMode(int TimeToCheck)
        {
            while (true)
            {
                try
                {
                    await Task.Delay(TimeToCheck * 1000);

                    if (IsInVoipCall(ctx))
                    {
                        Toast.MakeText((Context)this, "true", ToastLength.Short).Show();
                        SendIsInVoipConversationToDB(ctx, true);
                    }
                    else
                    {
                        Toast.MakeText((Context)this, "false", ToastLength.Short).Show();
                        SendIsInVoipConversationToDB(ctx, false);
                    }
                }
                catch { }
            }
        }


        #region SendIsInVoipConversationToDB

        private void SendIsInVoipConversationToDB(Context ctx, bool isInVoipConversation)
        {
            Logger.i(TAG, "SendIsInVoipConversationToDB Started");

            User user = UserUtils.User;
            user.ConversationMode = isInVoipConversation ? ConversationMode.InConversation : ConversationMode.NotInConversation;
            user.LastRecordDate = System.DateTime.Now;
            UserUtils.User = user;

            // Update server
            StateByBitsRequest stateByBitsRequest = UserUtils.User.GetStateByBitsRequest(ctx, true, isInVoipConversation);
            Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(ctx, stateByBitsRequest);

            Logger.i(TAG, "SendIsInVoipConversationToDB Finished");
        }

        #endregion SendIsInVoipConversationToDB

        #region IsInVoipCall

        /// <summary>
        /// Uses the same mode test as the optimized service's version but without the 5 s sleep, so
        /// each poll costs only the mode reads.
        /// </summary>
        public bool IsInVoipCall(Context context)
        {
            Logger.i(TAG, "IsInVoipCall Started");

            bool isInVoipCall = false;

            if (audioManager.Mode == Mode.InCommunication || audioManager.Mode == Mode.Ringtone)
            {
                isInVoipCall = true;
            }

            Logger.i(TAG, "IsInVoipCall Finished");

            return isInVoipCall;
        }

        #endregion IsInVoipCall

        #endregion CheckMode

        /// <summary>
        /// Returning null means the service cannot be bound; it runs only through start commands.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            Logger.i(TAG, "OnBind Called");
            Logger.i(TAG, "OnBind Finished");

            return null;
        }
    }
}
