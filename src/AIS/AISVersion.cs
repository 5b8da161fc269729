/*
 * Editions 0 to 3 as bytes, each value matching its edition number.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISVersion : byte
    {
        AIS_Edition_0,
        AIS_Edition_1,
        AIS_Edition_2,
        AIS_Edition_3
    };
}
