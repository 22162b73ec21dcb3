/*
 * Only Free at 0 and Busy at 1 exist as values. Every other name aliases one of them, so for
 * example DoNotDisturb and InConversation compare equal to Busy.
 */
namespace SharedCommuncationObjects
{
    public enum ConversationMode
    {
        Free,

        Busy,

        Call_Off = Free,
        Call_On = Busy,
        No_conversation = Free,
        On = Busy,
        InConversation = Busy,
        Conversation = Busy,
        NotInConversation = Free,
        NoConversation = Free,
        DoNotDisturb = Busy,
    }
}
