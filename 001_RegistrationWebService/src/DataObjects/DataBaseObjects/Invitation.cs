/*
 * ShareCode and Invitation hold the same invite fields but build their link keys differently:
 * ShareCode returns UniqueKey unchanged, while Invitation puts Id and an underscore in front of
 * it.
 */
using DataObjects.Interfaces;
using System;

namespace DataObjects.DataBaseObjects
{
    public class ShareCode
    {
        #region ctr
        public ShareCode()
        {
        }
        #endregion ctr
        #region Fields
        public int Id { get; set; }
        public string Inviter { get; set; }
        public string Invitee { get; set; }
        public bool? LinkActivate { get; set; }
        public string UniqueKey { get; set; }
        #endregion Fields

        #region Properties
        public string UniqueLinkKey
        {
            get { return UniqueKey; }
        }
        #endregion Properties
    }

    public class Invitation
    {
        #region ctr
        public Invitation()
        {
        }
        public Invitation(IInvitation inviteeRequest)
        {
            // Splits the incoming key on underscores, so "42_abc" gives Id 42 and UniqueKey "abc".
            // Any segments after the second are dropped, and a key with no underscore makes
            // _keys[1] throw IndexOutOfRangeException.
            string[] _keys = inviteeRequest.UniqueKey.Split('_');
            int _id;
            // A prefix that is not a number leaves _id at 0 from TryParse, so Id becomes 0.
            Id = (int.TryParse(_keys[0], out _id)) ? _id : _id;
            UniqueKey = _keys[1];

        }
        #endregion ctr
        #region Fields
        public int Id { get; set; }
        public string Inviter { get; set; }
        public string Invitee { get; set; }
        public bool? LinkActivate { get; set; }
        public string UniqueKey { get; set; }
        #endregion Fields

        #region Properties
        public string UniqueLinkKey
        {
            // Rebuilds the "Id_UniqueKey" form that the constructor splits apart.
            get { return string.Format("{0}_{1}", Id, UniqueKey); }
        }
        #endregion Properties
    }
}
