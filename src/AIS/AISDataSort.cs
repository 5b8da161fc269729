/*
 * Ship-list sort keys with explicit values, so declaration order doesn't matter; AIS_SORT_NAME is
 * 0 and so the default.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISDataSort : byte
    {
        AIS_SORT_DST = 2,
        AIS_SORT_SOG = 4,
        AIS_SORT_COG = 5,
        AIS_SORT_BRG = 3,
        AIS_SORT_MMSI = 1,
        AIS_SORT_NAME = 0,
        AIS_SORT_CPA = 6,
        AIS_SORT_TCPA = 7
    };
}
