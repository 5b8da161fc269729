/*
 * Ranks 0 to 5 in order, so comparisons such as rank < Current follow declaration order.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // used in UserObjectSettings
    [Obfuscation(Feature = "renaming")]
    public enum RoutePointRank
    {
        NotInActiveRoute,
        Past,
        Previous,
        Current,
        Next,
        Future
    }
}
