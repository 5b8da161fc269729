/*
 * Settings shared across AIS views: the feature switch, CPA and TCPA minimums, proximity radius,
 * three alarm toggles and a simulation switch, all read-write.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public interface IAISGlobalSettings
    {
        // AIS Feature
        bool Enabled { get; set; }
        int TCPAMin { get; set; }
        double CPAMin { get; set; }
        double ProximityRadius { get; set; }
        bool DangerousShipAlarmOn { get; set; }
        bool ProximityAlarmOn { get; set; }
        bool LostShipAlarmOn { get; set; }
        bool SimulationOn { get; set; }
    }
}
