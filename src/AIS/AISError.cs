/*
 * Error codes 0 to 3 by order; zero, the default, is NO_AIS_SHIP.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISError : byte
    {
        NO_AIS_SHIP,
        INVALID_VALUE,
        UNKNOWN_VALUE,
        INVALID_LAT_LON
    };
}
