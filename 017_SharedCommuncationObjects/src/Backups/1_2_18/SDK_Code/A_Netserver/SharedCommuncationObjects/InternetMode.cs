/*
 * Two connection states, Connected at 0 and NoConnection at 1, with NotConnected and On as aliases
 * of these.
 */
namespace SharedCommuncationObjects
{
    public enum InternetMode
    {
        Connected,

        NoConnection,

        NotConnected = NoConnection,
        On = Connected,
    }
}
