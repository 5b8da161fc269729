/*
 * Vessel placement; Center is 0 and the default, LookAhead 1.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    //used in PpiSettings
    [Obfuscation(Feature = "renaming")]
    public enum VesselOffsetEnum
    {
        Center,
        LookAhead
    }
}
