/*
 * Contract for a record keyed by an integer Id that holds a name, a phone number, nullable
 * creation and update times, an inviter string and a nullable installed flag.
 */
using System;

namespace SharedCommuncationObjects.ExternalClassInterfaces
{
    public interface IAlpha
    {
        int Id { get; set; }
        string name { get; set; }
        string phone { get; set; }
        DateTime? CreatedDate { get; set; }
        DateTime? UpdateDate { get; set; }
        string Inviter { get; set; }
        bool? IsInstalled { get; set; }
    }
}
