/*
 * Stores a full and a short token string with creation and expiry times; only UpdateDate is
 * nullable.
 */
using System;

namespace DataObjects.DataBaseObjects
{
    public class Tokens
    {
        #region Fields
        public long ID { get; set; }
        public string FullToken { get; set; }
        public string ShortToken { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        #endregion Fields
    }
}
