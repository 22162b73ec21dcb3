/*
 * Invite request holding sender, destination and message text as plain strings.
 */
namespace SharedCommuncationObjects
{
    public class SendInviteRequest
    {
        public string Sender { get; set; }
        public string Destination { get; set; }
        public string MessageText { get; set; }
    }
}
