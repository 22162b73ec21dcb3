/*
 * Push envelope holding the target registration ids, an IPushSentMessage payload, a collapse key,
 * a time-to-live count and a delay-while-idle flag.
 */
using System.Collections.Generic;

namespace SharedCommuncationObjects
{
    public interface IPushSentData
    {
        IEnumerable<string> RegistrationIds { get; set; }
        IPushSentMessage Data { get; set; }
        string CollapseKey { get; set; }
        int TimeToLive { get; set; }
        bool DelayWhileIdle { get; set; }
    }
}
