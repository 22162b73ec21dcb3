/*
 * Stores a Json string, a Response string and a CreatedDate under an integer Id, with no behavior.
 */
using System;

namespace DataObjects.DataBaseObjects
{
    public class PushResponse
    {

        #region ctr

        #endregion ctr
        #region Properties
        public int Id { get; set; }
        public string Json { get; set; }
        public string Response { get; set; }
        public DateTime CreatedDate { get; set; }
        #endregion Properties

    }
}
