namespace WelvaFen.UI.Registration
{
    /// <summary>
    /// This enum describes the current registration screen
    /// </summary>
    public enum RegistrationScreenPhase
    {
        SPLASH = 0, 
        INSERT_NUMBER = 1,          
        MANUALLY_INSERT_RECEIVED_CODE = 3,
        SYNC_CONTACTS = 4,
        WELLCOME = 5
    }
}
