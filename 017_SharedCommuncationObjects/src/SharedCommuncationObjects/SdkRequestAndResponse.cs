/*
 * Query for one number's state: the request holds the number and the response wraps a
 * StateByBitsRequest.
 */
namespace SharedCommuncationObjects
{
    public class RequestState
    {
        public string PhoneNumber { get; set; }
    }

    public class ResponseState
    {
        public StateByBitsRequest State { get; set; }
    }
}
