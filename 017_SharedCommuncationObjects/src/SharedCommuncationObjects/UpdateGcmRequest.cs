/*
 * Request extending BaseRequest that carries only a GcmCode string.
 */
namespace SharedCommuncationObjects
{
    public class UpdateGcmRequest : BaseRequest
    {
        public string GcmCode { get; set; }
    }
}
