/*
 * Implements IAlpha as a plain record of a name, phone, inviter and install flag, with nullable
 * creation and update timestamps and an integer Id.
 */
using SharedCommuncationObjects.ExternalClassInterfaces;
using System;

namespace DataObjects.DataBaseObjects
{
    public class Alpha : IAlpha
    {
        #region Properties

        public int Id { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string Inviter { get; set; }
        public bool? IsInstalled { get; set; }
        #endregion Properties
    }
}
