/*
 * Navigation status codes 0 to 15 by position: UNDER_WAY_USING_ENGINE is 0 and UNDER_WAY_SAILING
 * is 8.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISNavigationStatus : byte
    {
        UNDER_WAY_USING_ENGINE,
        AT_ANCHOR,
        NOT_UNDER_COMMAND,
        RESTRICTED_MANOEUVRABILITY,
        CONSTRAINED_BY_HER_DRAUGHT,
        MOORED,
        AGROUND,
        ENGAGED_IN_FISHING,
        UNDER_WAY_SAILING,
        /// <summary>
        /// Six reserved members fill 9 to 14 and keep NOT_DEFINED at 15; removing any one changes
        /// it.
        /// </summary>
        RESERVED_0,
        RESERVED_1,
        RESERVED_2,
        RESERVED_3,
        RESERVED_4,
        RESERVED_5,
        NOT_DEFINED
    };
}
