// Stand-in for the host's Torrimex.Navsuite.VoyageControl: a route point that uses a waypoint.
using System;

namespace Torrimex.Navsuite.VoyageControl
{
  [Serializable]
  public class SWaypointRef
  {
    public SWaypointRef(Guid routeID, Guid routePointID)
    {
      RouteID = routeID;
      RoutePointID = routePointID;
    }

    public Guid RouteID { get; }
    public Guid RoutePointID { get; }
  }
}
