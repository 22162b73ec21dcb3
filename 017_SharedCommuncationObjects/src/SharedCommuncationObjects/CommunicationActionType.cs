/*
 * Action kinds numbered 1 to 5, so default value 0 matches no member.
 */
namespace SharedCommuncationObjects
{
    public enum CommunicationActionType
    {
        Conversation = 1,
        Navigation = 2,
        Email = 3,
        Link = 4,
        Sms = 5,
    }
}
