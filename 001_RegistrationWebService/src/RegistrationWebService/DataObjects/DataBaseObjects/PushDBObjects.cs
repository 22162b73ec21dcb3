/*
 * ContactForPush links two phone numbers stored as long values, the contact and the interested
 * one, with an optional Date and an integer Id.
 */
using System;

namespace DataObjects.DataBaseObjects
{
    public class ContactForPush
    {
        #region ctr

        #endregion ctr

        #region Properties
        public long ContactNumber { get; set; }
        public long InterestedNumber { get; set; }
        public Nullable<System.DateTime> Date { get; set; }
        public int Id { get; set; }
        #endregion Properties
    }
}
