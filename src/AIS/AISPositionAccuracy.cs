/*
 * LOW_ACCURACY is 0 and HIGH_ACCURACY is 1, by order.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISPositionAccuracy : byte
    {
        LOW_ACCURACY,
        HIGH_ACCURACY,
    };
}
