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
    }
}
