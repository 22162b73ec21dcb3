/*
 * Invite result carrying a single Message string.
 */
namespace SharedCommuncationObjects
{
    public class SendInviteResponse
    {
        public string Message { get; set; }
    }
}
