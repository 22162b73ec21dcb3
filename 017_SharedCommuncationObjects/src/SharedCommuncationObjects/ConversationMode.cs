namespace SharedCommuncationObjects
{
    public enum ConversationMode
    {
        Free,

        Busy,
    }
}
