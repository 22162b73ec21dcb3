/*
 * Requests contact full states from the server, converts them into ContactFullStateModel objects
 * with adjusted times, and hands both forms to InterestedContactsCallbacksUpdater. Public entry
 * points move the blocking server work off the main looper with ThreadPool.QueueUserWorkItem, and
 * run it inline when already on a background thread. Calling GetPhonesFullStates with its flag set
 * remembers those numbers as special. The special numbers are appended to every later request and
 * requested again after DeleteMyInterestedContacts. SetWelvaFenContactUpdatedState handles one
 * pushed state given as JSON: it broadcasts the JSON and notifies listeners as a partial update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaFen.Helpers;
using Android.Content;
using System.Threading;
using Android.OS;
using SharedCommuncationObjects;
using DataObjects.DataBaseObjects;
using 	Android.Content.PM;

namespace WelvaFen.Logics.Contacts
{
    public class InterestedContactsLogics
    {
        static string TAG = "InterestedContactsLogics";
        /// <summary>
        /// Lazy singleton: the context from the first GetInstance call is kept.
        /// </summary>
        static InterestedContactsLogics _instance = null;
        Context m_Context;

        /// <summary>
        /// Set only by GetPhonesFullStates when its flag is true. The caller's list object is
        /// stored as-is, not copied.
        /// </summary>
        List<string> m_SpecialPhoneNumbersNeverDeleteInterest;

        public InterestedContactsLogics(Context context)
        {
            m_Context = context;
        }

        public static InterestedContactsLogics GetInstance(Context context)
        {
            if (_instance == null)
            {
                _instance = new InterestedContactsLogics(context);
            }

            return _instance;
        }

        public void DeleteMyInterestedContacts(Context context)
        {
            // The server call blocks, so when called on the UI thread the work is queued to the
            // .NET thread pool. Otherwise it runs synchronously on the caller's thread.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    DeleteMyInterestedContactsInThread(context);
                });
            }
            else
            {
                DeleteMyInterestedContactsInThread(context);
            }
        }

        void DeleteMyInterestedContactsInThread(Context context)
        {
            Logger.i(TAG, "DeleteMyInterestedContactsInThread Started");

            Global.ServerAccessLayer.ContactsFullStates.DeleteMyInterestedContacts(context);

            // Requesting the special numbers again with the flag set sets UpdateInterestredNumbers
            // and UseSelectiveUpdate, so they are requested again right after the delete.
            if (m_SpecialPhoneNumbersNeverDeleteInterest != null)
            {
                GetPhonesFullStates(context, m_SpecialPhoneNumbersNeverDeleteInterest, true);
            }

            Logger.i(TAG, "DeleteMyInterestedContactsInThread Finished");
        }

        public void GetPhonesFullStates(Context context, List<string> phoneNumbersList, bool areSpecialNumbersNeverDeleteInterest = false)
        {
            Logger.i(TAG, "GetPhonesFullStates Started");

            if (areSpecialNumbersNeverDeleteInterest)
            {
                m_SpecialPhoneNumbersNeverDeleteInterest = phoneNumbersList;
            }

            // Both server flags follow the special-numbers flag, and PhoneNumbersToRemove is
            // always sent empty.
            RequestContactsStates requestContactsStatesList = new RequestContactsStates() 
            {
                UpdateInterestredNumbers = areSpecialNumbersNeverDeleteInterest,
                UseSelectiveUpdate = areSpecialNumbersNeverDeleteInterest,
                PhoneNumbers = phoneNumbersList,
                PhoneNumbersToRemove = new List<string>()                                                                                  
            };

            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    GetContactsFullStatesInThread(context, requestContactsStatesList);
                });
            }
            else
            {
                GetContactsFullStatesInThread(context, requestContactsStatesList);
            }

            Logger.i(TAG, "GetPhonesFullStates Finished");
        }

        public void GetContactsFullStates(Context context, RequestContactsStates requestContactsStatesList)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    GetContactsFullStatesInThread(context, requestContactsStatesList);
                });
            }
            else
            {
                GetContactsFullStatesInThread(context, requestContactsStatesList);
            }
        }
        
        void GetContactsFullStatesInThread(Context context, RequestContactsStates requestContactsStatesList)
        {
            Logger.i(TAG, "GetContactsFullStatesInThread Started");

            // This changes the request's own PhoneNumbers list in place. When that list is the
            // stored special list, the list is doubled and the duplicate removal below brings it
            // back to one copy of each number.
            if (m_SpecialPhoneNumbersNeverDeleteInterest != null)
            {
                requestContactsStatesList.PhoneNumbers.AddRange(m_SpecialPhoneNumbersNeverDeleteInterest);
            }

            // The first list records numbers already seen, and the second records each extra
            // occurrence. For ["1","2","1"], the second list is ["1"], and removing the first "1"
            // leaves ["2","1"]. Each number ends up once, but the order can change.
            List<string> listToRemove1 = new List<string>();
            List<string> listToRemove2 = new List<string>();
            foreach (string str in requestContactsStatesList.PhoneNumbers)
            {
                if (listToRemove1.Contains(str))
                {
                    listToRemove2.Add(str);
                }
                else
                {
                    listToRemove1.Add(str);
                }
            }
            foreach (string str in listToRemove2)
            {
                requestContactsStatesList.PhoneNumbers.Remove(str);
            }

            BaseResponse<List<DataObjects.DataBaseObjects.State>> requestContactsStatesResponse = Global.ServerAccessLayer.ContactsFullStates.GetContactsFullStates(context, requestContactsStatesList);
            // A non-OK status sends the failure callbacks, carrying the de-duplicated numbers that
            // were requested.
            if (requestContactsStatesResponse.Status != BaseResponse.ResponseStatus.OK)
            {
                InterestedContactsCallbacksUpdater.GetInstance(context).Update_FailedToReceiveFullStates(context, requestContactsStatesList.PhoneNumbers);
                Logger.i(TAG, "GetContactsFullStatesInThread Finished - failed to get full states");
                return;
            }

            List<DataObjects.DataBaseObjects.State> statesList = requestContactsStatesResponse.Content;
            // A null or empty content list is treated the same as a failed call.
            if (statesList.IsNullOrEmpty<State>())
            {
                InterestedContactsCallbacksUpdater.GetInstance(context).Update_FailedToReceiveFullStates(context, requestContactsStatesList.PhoneNumbers);
                Logger.i(TAG, "GetContactsFullStatesInThread Finished - got null full states");
                return;
            }

            // There are two time passes: the State DateTime fields are shifted to local time
            // first, and then the model's tick values are turned into Unix milliseconds.
            SetLocalTimesToAllStates(statesList);
            List<ContactFullStateModel> contactFullStatesList = new List<ContactFullStateModel>();
            for (int i = 0; i < statesList.Count; i++)
            {
                ContactFullStateModel contactFullStateModel = ConvertStateToModel(statesList[i], false);
                contactFullStatesList.Add(contactFullStateModel);
            }

            SetLocalTimesToAllFullStates(contactFullStatesList);
            InterestedContactsCallbacksUpdater.GetInstance(context).Update_ReceivedFullStates(context, contactFullStatesList, statesList);

            Logger.i(TAG, "GetContactsFullStatesInThread Finished");
        }

        /// <summary>
        /// Each nullable DateTime field is converted with the system TimeZone, and a field without
        /// a value is left null.
        /// </summary>
        static void SetLocalTimesToAllStates(List<State> states)
        {
            Logger.i(TAG, "SetLocalTimesToAllStates Started");

            TimeZone timeZone = TimeZone.CurrentTimeZone;
            foreach (State state in states)
            {
                if (state.StateTextDate.HasValue)
                {
                    state.StateTextDate = timeZone.ToLocalTime(state.StateTextDate.Value);
                }

                if (state.LastUpdated.HasValue)
                {
                    state.LastUpdated = timeZone.ToLocalTime(state.LastUpdated.Value);
                }

                if (state.ViewCountDate.HasValue)
                {
                    state.ViewCountDate = timeZone.ToLocalTime(state.ViewCountDate.Value);
                }
                
                if (state.StateAvailabilityDate.HasValue)
                {
                    state.StateAvailabilityDate = timeZone.ToLocalTime(state.StateAvailabilityDate.Value);
                }
            }

            Logger.i(TAG, "SetLocalTimesToAllStates Finished");
        }

        public void SetWelvaFenContactUpdatedState(Context context, string phoneNumber, string updatedStateString)
        {
            Logger.i(TAG, "SetWelvaFenContactUpdatedState Started, for phoneNumber = " + phoneNumber + ", updatedStateString = " + updatedStateString);

            // The JSON is parsed as a single State, and it is the same string that is broadcast
            // below.
            State updatedState = JsonConverter.DeserializeObject<State>(updatedStateString);
            List<State> updatedStates = new List<State>();
            updatedStates.Add(updatedState);

            SetLocalTimesToAllStates(updatedStates);

            ContactFullStateModel updatedContactFullState = ConvertStateToModel(updatedState, true);
            Logger.i(TAG, "SetWelvaFenContactUpdatedState Received State For " + updatedContactFullState.ToString());
            List<ContactFullStateModel> contactFullStatesList = new List<ContactFullStateModel>();
            contactFullStatesList.Add(updatedContactFullState);
            SetLocalTimesToAllFullStates(contactFullStatesList);

            // The broadcast action is updateMainActivity. It carries the phone number, the raw
            // state JSON, and the action extra set to updated.
            Intent intent = new Intent("updateMainActivity");
            intent.PutExtra("phonenumber", phoneNumber);
            intent.PutExtra("passedObject", updatedStateString);
            intent.PutExtra("action", "updated");
            intent.PutExtra("action", "updated");
            context.SendBroadcast(intent);
            
            // A null State list makes the listener runnables deliver only the model list.
            InterestedContactsCallbacksUpdater.GetInstance(context).Update_ReceivedFullStates(context, contactFullStatesList, null);

            Logger.i(TAG, "SetWelvaFenContactUpdatedState Finished");
        }

        /// <summary>
        /// A null state gives a null model. Nullable dates are filled with GetValueOrDefault, so a
        /// missing date becomes the type's default value.
        /// </summary>
        static ContactFullStateModel ConvertStateToModel(State state, bool isPartialUpdate)
        {
            Logger.i(TAG, "ConvertStateToModel Started");

            if (state == null)
            {
                Logger.i(TAG, "ConvertStateToModel Finished - no state");
                return null;
            }

            ContactFullStateModel contactFullStateModel = new ContactFullStateModel();
            contactFullStateModel.AppVersionCode = state.AppVersionCode;
            contactFullStateModel.AvailabilityUpdateDate = state.AvailabilityUpdateDate.GetValueOrDefault();
            contactFullStateModel.DeviceType = state.DeviceType;
            contactFullStateModel.IsAirPlaneMode = state.IsAirPlaneMode;
            contactFullStateModel.IsBatteryLow = state.IsBatteryLow;
            contactFullStateModel.IsBlueToothOn = state.IsBlueToothOn;
            contactFullStateModel.IsCharging = state.IsCharging;
            contactFullStateModel.IsInConversation = state.IsInConversation;
            contactFullStateModel.IsNotAvailable = state.IsNotAvailable;
            contactFullStateModel.IsPhoneOff = state.IsPhoneOff;
            contactFullStateModel.IsUninstalled = state.IsUninstalled;
            contactFullStateModel.IsCrunchedByMe = state.IsCrunchedByMe;
            // The cast through int assumes that the numeric values of the two enums line up.
            contactFullStateModel.ManualAvailabilityState = (ContactFullStateModel.ManualAvailabilityStateEnum)((int)state.ManualAvailabilityState);
            
            contactFullStateModel.NormalizedPhoneNumber = state.PhoneNumber;
            // An absent ReconnectPushDate becomes an empty string, and a present one becomes the
            // value's ToString text.
            contactFullStateModel.ReconnectPushDate = "";
            if (state.ReconnectPushDate.HasValue)
            {
                contactFullStateModel.ReconnectPushDate = state.ReconnectPushDate.GetValueOrDefault().ToString();
            }
            // The ringer mode enum is also converted by its numeric value.
            contactFullStateModel.PhoneRingerMode = (ContactFullStateModel.PhoneRingerModeEnum)((int)state.RingerMode);
            contactFullStateModel.StateText = state.StateText;
            contactFullStateModel.TextUpdateDate = state.TextUpdateDate.GetValueOrDefault();
            contactFullStateModel.UpdateDate = state.UpdateDate;
            contactFullStateModel.TimeZone = (float)state.TimeZone;
            
            if (isPartialUpdate)
            {
                contactFullStateModel.TimeZone = -100;//in this case we doesn't want to update the timesone
            }

            Logger.i(TAG, "ConvertStateToModel Finished");
            return contactFullStateModel;
        }

        /// <summary>
        /// Converts the model's UpdateDate, TextUpdateDate and AvailabilityUpdateDate from .NET
        /// ticks to Unix milliseconds, then subtracts the current local UTC offset from each.
        /// </summary>
        static void SetLocalTimesToAllFullStates(List<ContactFullStateModel> states)
        {
            Logger.i(TAG, "SetLocalTimesToAllStates Started");

            Java.Util.GregorianCalendar calendar = new Java.Util.GregorianCalendar(Java.Util.TimeZone.Default);
            calendar.Set(1970, 1, 1, 0, 0, 0);
            long t = calendar.Time.Time;
            // This constant is the .NET tick count for 1970-01-01 00:00 and is the value used as
            // the epoch below.
            t = 621355968000000000;
            // The offset is taken once, for the current moment, and applied to every date whatever
            // the date is.
            double d = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
            // Convert from DateTime to UnixTime Milliseconds
            foreach (ContactFullStateModel state in states)
            {
                state.UpdateDate = (state.UpdateDate - t) / 10000;
                state.UpdateDate = state.UpdateDate - (int)(d * 60.0f * 60.0f * (float)1000);
                state.TextUpdateDate = (state.TextUpdateDate - t) / 10000;
                state.TextUpdateDate = state.TextUpdateDate - (int)(d * 60.0f * 60.0f * (float)1000);
                state.AvailabilityUpdateDate = (state.AvailabilityUpdateDate - t) / 10000;
                state.AvailabilityUpdateDate = state.AvailabilityUpdateDate - (int)(d * 60.0f * 60.0f * (float)1000);
            }

            Logger.i(TAG, "SetLocalTimesToAllStates Finished");
        }
    }
}
