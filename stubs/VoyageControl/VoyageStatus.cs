// Stand-in for the host's Torrimex.Navsuite.VoyageControl: snapshot of the voyage engine's state.
using System;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.VoyageControl
{
  [Serializable]
  public class VoyageStatus
  {
    public GlobePoint Position { get; set; }
    public Vector WaterVector { get; set; }
    public Vector GroundVector { get; set; }
    public bool ReadsHeadingFromSensor { get; set; }
    public Distance WaypointArrivalDistance { get; set; }
    public Guid ActiveRoute { get; set; }
    public Guid ActiveRoutePoint { get; set; }
    // the active leg, from LegW1 to LegW2
    public GlobePoint LegW1 { get; set; }
    public GlobePoint LegW2 { get; set; }
    public Guid ActiveTrack { get; set; }
    public bool IsTrackRecordingEnabled { get; set; }
    public bool IsUnderwayForChart { get; set; }
    public Guid AnchorID { get; set; }
  }
}
