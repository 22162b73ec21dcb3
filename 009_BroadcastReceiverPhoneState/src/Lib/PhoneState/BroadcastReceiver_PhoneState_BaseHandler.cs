/*
 * Abstract base for phone-state handlers. The constructor keeps the context and the broadcast
 * intent for subclasses and starts an AutomaticState from the intent's action, so the intent must
 * be non-null. Each subclass does its work in Handle.
 */
using Android.Content;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    public abstract class BroadcastReceiver_PhoneState_BaseHandler
    {
        private static string TAG = "BroadcastReceiver_PhoneState_BaseHandler";
        protected Intent Intent;
        protected AutomaticState State;
        protected Android.Content.Context m_Context;

        protected BroadcastReceiver_PhoneState_BaseHandler(Android.Content.Context context, Intent intent)
        {
            Logger.i(TAG, "C'tor Started");
            
            Intent = intent;
            m_Context = context;
            State = new AutomaticState(intent.Action, "");

            Logger.i(TAG, "C'tor Finished");
        }

        public abstract void Handle();
    }
}
