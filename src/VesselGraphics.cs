/*
 * Vessel drawing choices; None is 0, then Boat and Compass.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // used in both
    [Obfuscation(Feature = "renaming")]
    public enum VesselGraphics
    {
        None,
        Boat,
        Compass
    }
}
