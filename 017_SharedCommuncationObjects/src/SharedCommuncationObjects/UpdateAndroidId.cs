/*
 * Request extending BaseRequest that carries only an Android id string.
 */
namespace SharedCommuncationObjects
{
    public class UpdateAndroidId : BaseRequest
    {
        public string AndroidId { get; set; }
    }
}
