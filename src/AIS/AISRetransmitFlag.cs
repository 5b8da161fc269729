/*
 * Values 0 and 1, then NOT_AVAILABLE set explicitly to 3, leaving 2 unnamed.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISRetransmitFlag : byte
    {
        NO_RETRANSMISSION,
        RETRANSMITTED,
        NOT_AVAILABLE = 3
    };
}
