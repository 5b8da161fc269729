using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum WaypointEditMode
    {
        /// <summary>
        /// Insert, Move and Remove all act on the active waypoint, so they need one to exist first.
        /// </summary>
        Beginning,		// Insert the given waypoint at the beginning of a route
        End,			// Append the given waypoints to the end of a route
        Insert,			// Insert the given waypoint before the active one of a route
        Move,			// Move the active waypoint of a route to new position
        Remove			// Remove the active waypoint of a route
    }
}
