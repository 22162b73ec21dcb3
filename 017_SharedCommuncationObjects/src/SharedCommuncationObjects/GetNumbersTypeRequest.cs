/*
 * Request extending BaseRequest that carries a region and a list of contacts with their raw
 * numbers.
 */
using System.Collections.Generic;

namespace SharedCommuncationObjects
{
    public class GetNumbersTypeRequest : BaseRequest
    {
        public string Region { get; set; }
        public List<ContactWithOriginalNumbers> Contacts { get; set; }
    }
}
