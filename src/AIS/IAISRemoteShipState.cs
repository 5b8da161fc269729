/*
 * State object for a remote ship: four read-only status flags, settable guard-zone and
 * failed-alarm flags, and CheckState.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public interface IAISRemoteShipState
    {
        void CheckState();
        bool IsActive { get; }
        bool IsLost { get; }
        bool IsGone { get; }
        bool IsDangerous { get; }
        bool IsInGZ { get; set; }

        bool FailedToRaiseAlarm { get; set; }
    }
}
