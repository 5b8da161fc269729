/*
 * Byte-backed station classes numbered by declaration order, from AIS_CLASS_A at 0 to
 * AIS_MOBILE_STATION at 6.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISClass : byte
    {
        AIS_CLASS_A,
        AIS_CLASS_B,
        AIS_CLASS_B_CS,
        AIS_SEARCH_RESCUE,
        AIS_BASE_STATION,
        AIS_AIDS_TO_NAVIGATION,
        AIS_MOBILE_STATION,
    };
}
