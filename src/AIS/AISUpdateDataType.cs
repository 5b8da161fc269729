/*
 * Two update kinds: AISObject is 0 and AISSafetyMessage 1.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISUpdateDataType : byte
    {
        AISObject,
        AISSafetyMessage
    };
}
