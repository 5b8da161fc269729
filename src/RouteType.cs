/*
 * Route kinds 0 to 3; Unknown is 0 and the default.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum RouteType
    {
        Unknown,
        Empty,
        UserObject,
        MultiWaypoint
    }
}
