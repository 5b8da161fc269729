/*
 * Selector values 0 to 3 in order; the default, zero, is SOTDMA.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISCommunicationStateSelectorFlag : byte
    {
        SOTDMA,
        ITDMA,
        ERROR,
        NULL
    };
}
