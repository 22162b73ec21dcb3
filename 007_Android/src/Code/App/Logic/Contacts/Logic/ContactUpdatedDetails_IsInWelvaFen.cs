/*
 * Payload for IsInWelvaFen updates: a membership flag plus an optional device type.
 */
namespace WelvaFen.Logics.Contacts
{
    public class UserAddedUpdate
    {
        public bool IsInWelvaFen { get; set; }
        public string DeviceType { get; set; }
    }
}
