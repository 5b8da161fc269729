/*
 * AVAILABLE is 0, so an unset value reads as available.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISDataTerminalEquipment : byte
    {
        AVAILABLE,
        NOT_AVAILABLE
    };
}
