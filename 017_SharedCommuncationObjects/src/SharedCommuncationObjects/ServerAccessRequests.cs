using System.Collections.Generic;
using DataObjects.DataBaseObjects;
using DataObjects.ServerModels;

namespace SharedCommuncationObjects
{
    public class CrunchRequest : BaseRequest
    {
        public string OnPhone { get; set; }
    }

    public class PhoneBlacklistState
    {
        public string Phone { get; set; }
        public bool IsBlackListed { get; set; }
    }

    public class BlackListRequest : BaseRequest
    {
        public string Region { get; set; }
        public List<PhoneBlacklistState> PhoneBlacklistState { get; set; }
    }

    public class BlackListResponse
    {
        public List<string> PhoneNumbers { get; set; }
    }

    public class GetInvitationUrlsRequest : BaseRequest
    {
        public string ContactRegion { get; set; }
        public List<string> Invitees { get; set; }
    }

    public class ContactsResponse
    {
        public List<ContactWithPhoneNumbers> Contacts { get; set; }
    }

    public class BusinessNumbersRequest : BaseRequest
    {
        public string Region { get; set; }
    }

    public class BusinessNumbersResponse
    {
        public string NormalizedNumber { get; set; }
        public string Region { get; set; }
    }

    public class BusinessPopupRequest : BaseRequest
    {
        public string BusinessPhoneNumber { get; set; }
        public string Region { get; set; }
    }

    public class BusinessPopupResponse : BusinessDetails
    {
    }
}
