/*
 * Push message kinds with explicit values 0 to 12, so each member keeps its number even if the
 * declarations are reordered. IWasCrunchedByContact is an alias that shares value 1 with Crunched.
 */
namespace SharedCommuncationObjects._3RdPartyCommunication
{
    public enum PushMessageType
    {
        CrunchedContactIsAvailable = 0,
        Crunched = 1,
        StateUpdated = 2,
        SimpleMessage = 3,
        UserAddedToWelvaFen = 4,
        UserAddedSilentlyToWelvaFen = 5,
        Custom = 6,
        TokenUpdate = 7,
        PleaseReconnect = 8,
        ContactsUninstalled = 9,
        SyncContacts = 10,
        MessageWithUrl = 11,
        ResyncBusinessNumbers = 12,

        // the name the older callers use
        IWasCrunchedByContact = Crunched,
    }
}
