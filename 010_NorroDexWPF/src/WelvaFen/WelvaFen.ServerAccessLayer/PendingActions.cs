/*
 * Keeps a queue of crunch adds and removes that could not reach the server. They are stored as
 * AutomaticState rows marked by their Extra text and mirrored in a lazily loaded dictionary keyed
 * by phone number. AddCrunch and RemoveCrunch either cancel an opposite pending entry or record a
 * new one. SendAll later replays every entry through CrunchController, deletes the rows the server
 * accepts and reloads the dictionary from the database.
 */
using System.Collections.Generic;
using WelvaFen.DAL;
using System.Linq;
using Android.OS;
using WelvaFen.Helpers;
using WelvaFen.DAL.Models;
using SharedCommuncationObjects;


namespace WelvaFen.PhoneState
{
    public class PendingActions
    {
        private const string Add = "CrunchAdd";
        private const string Remove = "CrunchRemove";

        private Dictionary<string, AutomaticState> _crunches;

        private Dictionary<string, AutomaticState> Crunches
        {
             get { return _crunches ?? (_crunches = LoadPendingActions()); }
             set { _crunches = value; }
        }
        
        private static Dictionary<string, AutomaticState> LoadPendingActions()
        {
			StopWatchSnap.Instance.WriteToLog ("LoadPendingActions");
			// Only rows whose Extra is CrunchAdd or CrunchRemove are kept, with one row per Name,
			// so ToDictionary never meets a duplicate key.
			return WelvaFenDB_AutomaticStates.GetAllAutomaticStates().FindAll(x => x.Extra == Add || x.Extra == Remove).DistinctBy(x => x.Name).
                                   ToDictionary(x => x.Name, x => x);
        }

        public async void AddCrunch(string targetPhoneNumber)
        {
            // A number holds at most one pending action. A pending remove is cancelled by deleting
            // it, a pending add makes this call do nothing, and only a new number gets a CrunchAdd
            // row. Because the method is async void, callers continue once the first await yields
            // and cannot observe when it completes.
            if (Crunches.ContainsKey(targetPhoneNumber))
            {
                if (Crunches[targetPhoneNumber].Extra == Remove)
                {
                    await WelvaFenDB_AutomaticStates.RemoveAutomaticStateAsync(Crunches[targetPhoneNumber]);
                    Crunches.Remove(targetPhoneNumber);
                }
            }
            else
            {
                var crunch = new AutomaticState(targetPhoneNumber, "") { Extra = Add };
                await WelvaFenDB_AutomaticStates.SaveAutomaticStateAsync(crunch);
                Crunches.Add(targetPhoneNumber, crunch);
            }
        }

        public async void RemoveCrunch(string targetPhoneNumber)
        {
            if (Crunches.ContainsKey(targetPhoneNumber))
            {
                // Mirrors AddCrunch: a pending add is cancelled, a pending remove is left alone,
                // and otherwise a CrunchRemove row is queued. Here the dictionary changes before
                // the awaited database call.
                if (Crunches[targetPhoneNumber].Extra == Add)
                {
                    var pending = Crunches[targetPhoneNumber];
                    Crunches.Remove(targetPhoneNumber);
                    await WelvaFenDB_AutomaticStates.RemoveAutomaticStateAsync(pending);
                }
            }
            else
            {
                var crunch = new AutomaticState(targetPhoneNumber, "") { Extra = Remove };
                Crunches.Add(targetPhoneNumber, crunch);
                await WelvaFenDB_AutomaticStates.SaveAutomaticStateAsync(crunch);
            }
        }

        public void SendAll(Android.Content.Context context, bool includeFullState)
        {
            // On the main thread the work moves to the thread pool, which keeps the blocking
            // server calls off the UI looper; on any other thread it runs inline.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(o => this.SendAllInThread(context, includeFullState));
                return;
            }
            SendAllInThread(context, includeFullState);	
        }

        public async void SendAllInThread(Android.Content.Context context, bool includeFullState)
		{
            // Returns before doing any work when the server is reported unreachable, leaving every
            // pending row for a later call.
            if(Global.ServerAccessLayer.WelvaFenServer.CantConnectToServer(context)){
                return;
            }

            if(includeFullState)
            {
            StopWatchSnap.Instance.WriteToLog ("SendAll 1");
            var stateByBitsRequest = DB.UserManager.GetUser().GetStateByBitsRequest(context, false, false);
            StopWatchSnap.Instance.WriteToLog ("SendAll 2");
            var response = Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(context, stateByBitsRequest);
            // Only an OK reply clears the manual-availability flag, so a failed send leaves it
            // set.
            if(response.Status == BaseResponse.ResponseStatus.OK){
                  DB.User.IsManualAvailabilityUpdated = false;
            }

			StopWatchSnap.Instance.WriteToLog("SendAll 3");
            }

			if (Crunches != null && Crunches.Any())
            {
                foreach (var crunch in Crunches)
                {
					StopWatchSnap.Instance.WriteToLog("SendAll Crunches");

                    BaseResponse response;
                    if (crunch.Value.Extra == Add)
                    { 
                        response = Global.ServerAccessLayer.Crunch.AddCrunch(context, crunch.Key);
                    }

                    else
                    {
                        response = Global.ServerAccessLayer.Crunch.DeleteCrunch(context, crunch.Key);
                    }

                    // A row is deleted only after an OK reply. The dictionary is not changed
                    // during the loop, because a failed call re-queues through CrunchController,
                    // which leaves an existing entry as it is.
                    if (response.Status == BaseResponse.ResponseStatus.OK)
                    {
						await WelvaFenDB_AutomaticStates.RemoveAutomaticStateAsync(crunch.Value);
                    }
                }

				StopWatchSnap.Instance.WriteToLog("SendAll 5");

                if (!Crunches.Any()){
                	WelvaFenDB_AutomaticStates.RemoveAllAutomaticStates();
                }

				StopWatchSnap.Instance.WriteToLog("SendAll 6");
				// Reloading from the database drops the entries whose rows were deleted above and
				// keeps the ones that failed.
				Crunches = LoadPendingActions();

				StopWatchSnap.Instance.WriteToLog("AF SendAll");
            }
        }
    }
}
