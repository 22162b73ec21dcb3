/*
 * Records a phone's state as a row: conversation and low-battery flags, state text, manual state
 * and ringer mode as nullable ints, crunch and GCM strings, an optional update time and a
 * CalledFunction string.
 */
using System;

namespace DataObjects.DataBaseObjects
{
    public class HistoricalActivity
    {
        #region Fields
        public int Id { get; set; }
        public string PhoneNum { get; set; }
        public Boolean? IsInConversation { get; set; }
        public String StateText { get; set; }
        public Nullable<int> ManualState { get; set; }
        public Nullable<int> RingerMode { get; set; }
        public Boolean? IsBatteryLow { get; set; }
        public String SetCrunch { get; set; }
        public String GCMRegCode { get; set; }
        public Nullable<DateTime> UpdateDate { get; set; }
        public String CalledFunction { get; set; }
        #endregion Fields
    }
}
