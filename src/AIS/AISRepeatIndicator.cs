/*
 * Values 0 to 3: DEFAULT at zero, then first, second and final transmission.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISRepeatIndicator : byte
    {
        DEFAULT,
        FIRST_TRANSMISSION,
        SECOND_TRANSMISSION,
        FINAL_TRANSMISSION
    };
}
