/*
 * Device types by position, from UNDEFINED at 0 to BASE_STATION at 7, with RESERVED at 8.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISPositioningDeviceType : byte
    {
        UNDEFINED,
        GPS,
        GLONASS,
        COMBINED_GPS_AND_GLONASS,
        LORAN_C,
        CHAYKA,
        INTEGRATED_NAVIGATION_SYSTEM,
        BASE_STATION,
        RESERVED
    };
}
