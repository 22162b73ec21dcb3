namespace WelvaFen.Logics.Syncronization
{
    public static class SyncContacts_ChangesDetected_IntentService
    {
        /// <summary>The broadcast that tells that a sync of the contacts has finished.</summary>
        public const string BROADCAST_RECEIVER_INTENT_FILTER_SYNC_FINISHED = "SyncFinished";
    }
}
