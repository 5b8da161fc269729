// Stand-in for the host's Torrimex.Navsuite.DataCacheServer: the track store (in memory) that
// records the vessel's positions in the current track, and the track commands that change it;
// each change publishes its TrackEventArgs, each recorded point a RecordedTrackPoint.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Core;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.VoyageControl;

namespace Torrimex.Navsuite.DataCacheServer
{
  public enum TrackAction
  {
    Create,
    Delete,
    Rename,
    Display,
    ShowDirection,
    CreateTrackPoint
  }

  public enum TrackPointAspects
  {
    Global
  }

  // Called with the command lock held.
  internal static class TrackStore
  {
    // A point is recorded when the vessel has moved this far from the last one.
    private static readonly Distance MinStep = Distance.Meters(10);

    internal sealed class Track
    {
      public STrack Header;
      public readonly List<ITrackPoint> Points = new List<ITrackPoint>();
    }

    public static readonly Dictionary<Guid, Track> Tracks = new Dictionary<Guid, Track>();

    // The track being recorded (Guid.Empty when none).
    public static Guid Active;

    public static Track Get(Guid id)
    {
      Track t;
      if (!Tracks.TryGetValue(id, out t))
      {
        throw new KeyNotFoundException("No track " + id);
      }
      return t;
    }

    public static void Raise(TrackEventType type, Guid id, string args)
    {
      CommandExecutor.Raise(new TrackEventArgs(type, id, args));
    }

    public static void Record(GlobePoint pos, TrackPointCause cause, bool always)
    {
      Track t;
      if (pos.IsZero || !Tracks.TryGetValue(Active, out t))
      {
        return;
      }
      Distance step = Distance.Zero;
      if (t.Points.Count > 0)
      {
        step = GlobeCalc.Instance(Curve.Orthodrome).Length(t.Points[t.Points.Count - 1].Position, pos);
        if (!always && step < MinStep)
        {
          return;
        }
      }
      var p = new TrackPoint(Active, pos, DateTime.UtcNow, cause);
      t.Points.Add(p);
      t.Header.TotalCount = t.Points.Count;
      t.Header.TotalDistance = t.Header.TotalDistance + step;
      CommandExecutor.Raise(new RecordedTrackPoint(p));
    }

    public static void Stop()
    {
      Guid id = Active;
      if (id != Guid.Empty)
      {
        Active = Guid.Empty;
        Raise(TrackEventType.Stopped, id, null);
      }
    }
  }

  public class TrackCmd : IServerCommand, ICommand
  {
    private readonly TrackAction _Action;
    private readonly object[] _Args;

    // Create; Delete (id); Rename (id, name); Display / ShowDirection (id, bool);
    // CreateTrackPoint (TrackPointCause).
    public TrackCmd(TrackAction action, params object[] args)
    {
      _Action = action;
      _Args = args ?? new object[] { null };
    }

    object IServerCommand.Execute()
    {
      if (_Action == TrackAction.Create)
      {
        TrackStore.Stop();
        var t = new TrackStore.Track
        {
          Header = new STrack { ID = Guid.NewGuid(), Name = "Track " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            TimeCreated = DateTime.UtcNow, Display = true, ShowDirection = false }
        };
        TrackStore.Tracks[t.Header.ID] = t;
        TrackStore.Active = t.Header.ID;
        TrackStore.Raise(TrackEventType.Created, t.Header.ID, t.Header.Name);
        TrackStore.Raise(TrackEventType.Started, t.Header.ID, t.Header.Name);
        // Its first point is the next position: the handlers load the points on Created, so a
        // point recorded here would reach them twice (loaded, then as RecordedTrackPoint).
        return t.Header.ID;
      }
      if (_Action == TrackAction.CreateTrackPoint)
      {
        TrackStore.Record(VoyageEngine.Position, (TrackPointCause)_Args[0], true);
        return null;
      }
      Guid id = (Guid)_Args[0];
      STrack h = TrackStore.Get(id).Header;
      switch (_Action)
      {
        case TrackAction.Delete:
          if (id == TrackStore.Active)
          {
            TrackStore.Stop();
          }
          TrackStore.Tracks.Remove(id);
          TrackStore.Raise(TrackEventType.Deleted, id, null);
          break;
        case TrackAction.Rename:
          string name = (string)_Args[1];
          if (TrackStore.Tracks.Values.Any(t => t.Header.ID != id && string.Equals(t.Header.Name, name, StringComparison.OrdinalIgnoreCase)))
          {
            throw new DuplicateWRTNameException(name);
          }
          h.Name = name;
          TrackStore.Raise(TrackEventType.Renamed, id, name);
          break;
        case TrackAction.Display:
          h.Display = (bool)_Args[1];
          TrackStore.Raise(TrackEventType.Display, id, null);
          break;
        case TrackAction.ShowDirection:
          h.ShowDirection = (bool)_Args[1];
          TrackStore.Raise(h.ShowDirection ? TrackEventType.ShowDirection : TrackEventType.HideDirection, id, null);
          break;
      }
      return null;
    }
  }

  // Header: the STrack of one track (args: its ID); otherwise all STrack headers.
  public class RetrieveTrackHeadersCmd : IServerCommand, ICommand
  {
    private readonly TrackQueryType _Type;
    private readonly object _Args;

    public RetrieveTrackHeadersCmd(TrackQueryType type, object args)
    {
      _Type = type;
      _Args = args;
    }

    object IServerCommand.Execute()
    {
      if (_Type == TrackQueryType.Header)
      {
        return TrackStore.Get((Guid)_Args).Header;
      }
      return TrackStore.Tracks.Values.Select(t => t.Header).OrderBy(h => h.TimeCreated).ToArray();
    }
  }

  // Returns KeyValuePair<TrackPointAspects, object>[]: Global = the track's GlobePoint[].
  public class RetrieveTrackDataCmd : IServerCommand, ICommand
  {
    private readonly Guid _ID;
    private readonly TrackPointAspects _Aspects;

    public RetrieveTrackDataCmd(Guid id, TrackPointAspects aspects)
    {
      _ID = id;
      _Aspects = aspects;
    }

    object IServerCommand.Execute()
    {
      GlobePoint[] points = TrackStore.Get(_ID).Points.Select(p => p.Position).ToArray();
      return new[] { new KeyValuePair<TrackPointAspects, object>(_Aspects, points) };
    }
  }

  // Writes the track as CSV (time, latitude, longitude, cause) into the folder of the appSetting
  // "TrackExportFolder" (default: the temp folder); returns the file's path.
  public class ExportTrackCmd : IServerCommand, ICommand
  {
    private readonly Guid _ID;

    public ExportTrackCmd(Guid id)
    {
      _ID = id;
    }

    object IServerCommand.Execute()
    {
      TrackStore.Track t = TrackStore.Get(_ID);
      string dir = ConfigurationManager.AppSettings["TrackExportFolder"] ?? Path.GetTempPath();
      Directory.CreateDirectory(dir);
      string name = string.Concat(t.Header.Name.Split(Path.GetInvalidFileNameChars()));
      string path = Path.Combine(dir, name + ".csv");
      File.WriteAllLines(path, new[] { "Time,Latitude,Longitude,Cause" }.Concat(t.Points.Select(p =>
        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:o},{1:F6},{2:F6},{3}",
          p.Time, p.Position.LatDeg, p.Position.LonDeg, p.Cause))));
      return path;
    }
  }
}
