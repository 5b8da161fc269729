/*
 * Values 0 to 5 by declaration order; channel A and B reception are 0 and 1, transmission 2 and 3.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISTransceiverInformation : byte
    {
        CHANNEL_A_VDL_RECEPTION,
        CHANNEL_B_VDL_RECEPTION,
        CHANNEL_A_VDL_TRANSMISSION,
        CHANNEL_B_VDL_TRANSMISSION,
        OWN_INFORMATION_NOT_BROADCAST,
        NOT_AVAILABLE,
    };
}
