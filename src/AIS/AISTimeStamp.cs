/*
 * Only the special time-stamp values are named: 60 explicitly, then 61, 62 and 63 by increment;
 * zero has no member.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISTimeStamp : byte
    {
        TIME_STAMP_NOT_AVAILABLE = 60,
        POSITIONING_SYSTEM_IS_IN_MANUAL_INPUT_MODE,
        POSITIONING_SYSTEM_OPERATES_IN_ESTIMATED_MODE,
        POSITIONING_SYSTEM_IS_INOPERATIVE
    };
}
