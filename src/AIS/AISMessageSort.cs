/*
 * Safety-message list sort keys numbered 0 to 3; the default, zero, sorts by GUID.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISMessageSort : byte
    {
        AIS_MSG_SORT_GUID,
        AIS_MSG_SORT_SRC,
        AIS_MSG_SORT_DST,
        AIS_MSG_SORT_DATE
    };
}
