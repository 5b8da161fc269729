/*
 * Flag values: 0 means not in use, 1 in use.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISRaimFlag : byte
    {
        RAIM_FLAG_NOT_IN_USE,
        RAIM_FLAG_IN_USE
    };
}
