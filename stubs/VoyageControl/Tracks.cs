// Stand-in for the host's Torrimex.Navsuite.VoyageControl: track headers and recorded track points.
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.VoyageControl
{
  public interface ITrackPoint
  {
    Guid TrackID { get; }
    GlobePoint Position { get; }
    DateTime Time { get; }
    TrackPointCause Cause { get; }
  }

  [Serializable]
  public class TrackPoint : ITrackPoint
  {
    public TrackPoint(Guid trackID, GlobePoint position, DateTime time, TrackPointCause cause)
    {
      TrackID = trackID;
      Position = position;
      Time = time;
      Cause = cause;
    }

    public Guid TrackID { get; }
    public GlobePoint Position { get; }
    public DateTime Time { get; }
    public TrackPointCause Cause { get; }
  }

  [Serializable]
  public class STrack
  {
    public Guid ID { get; set; }
    public string Name { get; set; }
    public DateTime TimeCreated { get; set; }
    public int TotalCount { get; set; }
    public bool Display { get; set; }
    public bool ShowDirection { get; set; }
    public Distance TotalDistance { get; set; }
  }

  // Published for each point recorded in the current track; payload: the ITrackPoint.
  [Serializable]
  public class RecordedTrackPoint : PublishableEventArgs
  {
    public RecordedTrackPoint(ITrackPoint point) : base(point)
    {
    }
  }
}
