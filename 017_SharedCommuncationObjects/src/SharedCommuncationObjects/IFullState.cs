/*
 * Extends IStateByBit with nullable DateTime stamps for text, availability and last update, a
 * Waitings string, and a view count with its date.
 */
using System;

namespace SharedCommuncationObjects
{
    public interface IFullState : IStateByBit
    {
        DateTime? StateTextDate { get; set; }
        DateTime? StateAvailabilityDate { get; set; }
        DateTime? LastUpdated { get; set; }
        string Waitings { get; set; }

        int ViewCount { get; set; }

        DateTime? ViewCountDate { get; set; }
    }
}
