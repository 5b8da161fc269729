/*
 * Drawing layers with explicit values 0 to 13 in declaration order; Target is 0 and so the
 * default.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum RadarLayerEnum
    {
        Target = 0,
        Common = 1,
        RangeAndRings = 2,
        TargetDetails = 3,
        History = 4,
        VRMEBL = 5,
        GuardZone = 6,
        Vessel = 7,
        CPA = 8,
        Debug = 9,
        Waypoint = 10,
        Route = 11,
        WaypointAndRouteDetails = 12,
        PositionMarker = 13,
    }
}
