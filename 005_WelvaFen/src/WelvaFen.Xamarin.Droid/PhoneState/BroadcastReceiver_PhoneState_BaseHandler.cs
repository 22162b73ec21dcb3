using System;
using Android.Content;
using WelvaFen.Shared.Models;

namespace WelvaFen.PhoneState
{
    public abstract class BroadcastReceiver_PhoneState_BaseHandler
    {
        protected Intent Intent;
        protected AutomaticState State;
        protected Context Context;

        public abstract void Handle();
        protected BroadcastReceiver_PhoneState_BaseHandler(Context context, Intent intent)
        {
            Intent = intent;
            Context = context;
            State = new AutomaticState(intent.Action, "");
        }
    }
}
