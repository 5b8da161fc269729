// Stand-in for the host's Torrimex.Navsuite.Core.Commands: the model server's voyage engine (in
// memory) and the commands that drive it: own ship data, following routes leg by leg with
// waypoint arrival, the anchor point, and the stored chart settings.
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.DataCacheServer;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RoutesTracks;
using Torrimex.Navsuite.UserObjects;
using Torrimex.Navsuite.VoyageControl;

namespace Torrimex.Navsuite.Core.Commands
{
  public enum FollowAction
  {
    Next,
    Previous,
    ResetXTE
  }

  // Called with the command lock held.
  internal static class VoyageEngine
  {
    public static GlobePoint Position;
    public static Vector Ground = Vector.Null;
    public static Vector Water = Vector.Null;
    public static bool HeadingFromSensor;
    public static bool Underway;
    public static Distance ArrivalDistance = Distance.NM(0.05);
    // Arrival when the vessel crosses the line through the waypoint square to the leg.
    public static bool ArrivalPerpendicular;
    public static Guid ActiveRoute;
    public static Guid ActiveRoutePoint;
    public static GlobePoint LegW1;
    public static GlobePoint LegW2;
    public static Guid AnchorID;
    private static bool _PassedFinal;

    private static void Raise(VoyageState state, params object[] args)
    {
      CommandExecutor.Raise(new VoyageStateEventArgs(state, args));
    }

    public static void Follow(Guid routeID, GlobePoint from, Guid routePointID)
    {
      SRoute r = RouteStore.Get(routeID);
      if (r.Points.Length == 0)
      {
        throw new InvalidOperationException("Route " + r.Name + " has no points");
      }
      if (ActiveRoute != Guid.Empty && ActiveRoute != routeID)
      {
        End(VoyageState.VoyageAborted, VoyageState.Cancelled);
      }
      ActiveRoute = routeID;
      _PassedFinal = false;
      Raise(VoyageState.FollowedRouteStarted, routeID);
      Raise(VoyageState.EnableActiveVoyage, routeID);
      SetLeg(from, r, Math.Max(0, r.IndexOf(routePointID)));
    }

    private static void SetLeg(GlobePoint origin, SRoute r, int index)
    {
      LegW2 = r.Points[index].Position;
      ActiveRoutePoint = r.Points[index].RoutePointID;
      RestartLeg(origin);
    }

    // The active leg, now from the given point (reset XTE).
    public static void RestartLeg(GlobePoint from)
    {
      LegW1 = from;
      Raise(VoyageState.NewLegAchieved, LegW1, LegW2, ActiveRoute, ActiveRoutePoint);
    }

    // Leg to the point at index, from the point before it (or from the vessel).
    public static void FollowPoint(SRoute r, int index, GlobePoint position)
    {
      if (index >= 0 && index < r.Points.Length)
      {
        _PassedFinal = false;
        SetLeg(index > 0 ? r.Points[index - 1].Position : position, r, index);
      }
    }

    public static SRoute Active
    {
      get
      {
        if (ActiveRoute == Guid.Empty)
        {
          throw new InvalidOperationException("No active voyage");
        }
        return RouteStore.Get(ActiveRoute);
      }
    }

    // Ends the voyage: publishes the state, then the final one.
    public static void End(VoyageState state, VoyageState final)
    {
      Guid id = ActiveRoute;
      if (id == Guid.Empty)
      {
        return;
      }
      ActiveRoute = ActiveRoutePoint = Guid.Empty;
      LegW1 = LegW2 = GlobePoint.Zero;
      Raise(state, id);
      Raise(final, id);
      SRoute r = RouteStore.Find(id);
      if (r != null && r.IsTemporary)
      {
        RouteStore.Forget(id);
      }
    }

    public static void RouteDeleting(Guid id)
    {
      if (id == ActiveRoute)
      {
        Raise(VoyageState.RouteAboutToBeDeleted, false);
        End(VoyageState.VoyageAborted, VoyageState.Cancelled);
      }
    }

    // After a change to a route's points: the leg follows its destination point.
    public static void RouteChanged(SRoute r)
    {
      if (r.ID != ActiveRoute)
      {
        return;
      }
      int i = r.IndexOf(ActiveRoutePoint);
      if (i < 0)
      {
        End(VoyageState.VoyageAborted, VoyageState.Cancelled);
      }
      else if (r.Points[i].Position != LegW2)
      {
        LegW2 = r.Points[i].Position;
        CommandExecutor.Raise(new RouteEventArgs(RouteEventType.Changed, r.ID, LegW2));
      }
    }

    public static void UpdatePosition(GlobePoint pos)
    {
      Position = pos;
      UserObjectStore.CheckZones(pos);
      TrackStore.Record(pos, TrackPointCause.Position, false);
      if (ActiveRoute == Guid.Empty || _PassedFinal)
      {
        return;
      }
      IGlobeCalc calc = GlobeCalc.Instance(Curve.RhumbLine);
      bool arrived = calc.Length(pos, LegW2) <= ArrivalDistance
        || (ArrivalPerpendicular && calc.AlongTrackDistance(LegW1, LegW2, pos) >= calc.Length(LegW1, LegW2));
      if (!arrived)
      {
        return;
      }
      SRoute r = Active;
      int i = r.IndexOf(ActiveRoutePoint);
      Raise(VoyageState.PassingWaypoint, r.ID, ActiveRoutePoint);
      if (i + 1 < r.Points.Length)
      {
        SetLeg(LegW2, r, i + 1);
      }
      else if (r.KeepNavigating)
      {
        _PassedFinal = true;
        Raise(VoyageState.PassedFinalWaypoint, r.ID);
      }
      else
      {
        End(VoyageState.ArrivedAtFinalWaypoint, VoyageState.Completed);
      }
    }

    public static void UpdateGround(Vector ground)
    {
      Ground = ground;
      bool underway = ground.Speed.InKnots >= 0.5;
      if (underway != Underway)
      {
        Underway = underway;
        CommandExecutor.Raise(new UnderwayEventArgs("CHART", underway));
      }
    }

    public static void UserObjectDeleted(Guid id)
    {
      if (id == AnchorID)
      {
        AnchorID = Guid.Empty;
        CommandExecutor.Raise(new AnchorEventArgs(id, AnchorEventEnum.DeleteAnchor));
      }
    }

    // The anchor watch: the vessel leaving the anchor's zone is dragging.
    public static void ZoneCrossed(Guid id, bool inside)
    {
      if (id == AnchorID)
      {
        CommandExecutor.Raise(new AnchorEventArgs(id, inside ? AnchorEventEnum.AnchorDropped : AnchorEventEnum.AnchorDragging));
      }
    }
  }

  public abstract class ModelCommand : IServerCommand, ICommand
  {
    object IServerCommand.Execute()
    {
      return Execute();
    }

    internal abstract object Execute();
  }

  // Returns the VoyageStatus.
  public class GetVoyageStatusCmd : ModelCommand
  {
    internal override object Execute()
    {
      return new VoyageStatus
      {
        Position = VoyageEngine.Position,
        WaterVector = VoyageEngine.Water,
        GroundVector = VoyageEngine.Ground,
        ReadsHeadingFromSensor = VoyageEngine.HeadingFromSensor,
        WaypointArrivalDistance = VoyageEngine.ArrivalDistance,
        ActiveRoute = VoyageEngine.ActiveRoute,
        ActiveRoutePoint = VoyageEngine.ActiveRoutePoint,
        LegW1 = VoyageEngine.LegW1,
        LegW2 = VoyageEngine.LegW2,
        ActiveTrack = TrackStore.Active,
        IsTrackRecordingEnabled = TrackStore.Active != Guid.Empty,
        IsUnderwayForChart = VoyageEngine.Underway,
        AnchorID = VoyageEngine.AnchorID
      };
    }
  }

  public class PositionCmd : ModelCommand
  {
    private readonly GlobePoint _Position;

    public PositionCmd(GlobePoint position)
    {
      _Position = position;
    }

    internal override object Execute()
    {
      VoyageEngine.UpdatePosition(_Position);
      return null;
    }
  }

  public class GroundVectorCmd : ModelCommand
  {
    private readonly Vector _Vector;

    public GroundVectorCmd(Vector vector)
    {
      _Vector = vector;
    }

    internal override object Execute()
    {
      VoyageEngine.UpdateGround(_Vector);
      return null;
    }
  }

  // The water vector; its course is the heading when it comes from a heading sensor.
  public class WaterVectorCmd : ModelCommand
  {
    private readonly Vector _Vector;
    private readonly bool _Heading;

    public WaterVectorCmd(Vector vector, bool heading)
    {
      _Vector = vector;
      _Heading = heading;
    }

    internal override object Execute()
    {
      VoyageEngine.Water = _Vector;
      VoyageEngine.HeadingFromSensor = _Heading;
      return null;
    }
  }

  // Follows a route from the vessel's position, starting with the leg to the given route point
  // (the first one when Guid.Empty).
  public class FollowRouteCommand : ModelCommand
  {
    private readonly Guid _RouteID;
    private readonly GlobePoint _Position;
    private readonly Guid _RoutePointID;

    public FollowRouteCommand(Guid routeID, GlobePoint position, Guid routePointID)
    {
      _RouteID = routeID;
      _Position = position;
      _RoutePointID = routePointID;
    }

    internal override object Execute()
    {
      VoyageEngine.Follow(_RouteID, _Position, _RoutePointID);
      return null;
    }
  }

  // Changes the leg of the active voyage: to the next or previous route point, to a given route
  // point, or restarting the leg from the vessel's position (ResetXTE).
  public class FollowCommand : ModelCommand
  {
    private readonly FollowAction? _Action;
    private readonly GlobePoint _Position;
    private readonly Guid _RoutePointID;

    public FollowCommand(FollowAction action, GlobePoint position)
    {
      _Action = action;
      _Position = position;
    }

    public FollowCommand(Guid routePointID)
    {
      _RoutePointID = routePointID;
    }

    internal override object Execute()
    {
      SRoute r = VoyageEngine.Active;
      int i = r.IndexOf(VoyageEngine.ActiveRoutePoint);
      switch (_Action)
      {
        case FollowAction.Next:
          VoyageEngine.FollowPoint(r, i + 1, _Position);
          break;
        case FollowAction.Previous:
          VoyageEngine.FollowPoint(r, i - 1, _Position);
          break;
        case FollowAction.ResetXTE:
          VoyageEngine.RestartLeg(_Position);
          break;
        default:
          int j = r.IndexOf(_RoutePointID);
          if (j < 0)
          {
            throw new KeyNotFoundException("No route point " + _RoutePointID + " in the active route");
          }
          VoyageEngine.FollowPoint(r, j, VoyageEngine.Position);
          break;
      }
      return null;
    }
  }

  public class AbortCommand : ModelCommand
  {
    internal override object Execute()
    {
      VoyageEngine.End(VoyageState.VoyageAborted, VoyageState.Cancelled);
      return null;
    }
  }

  // Moves the destination of the active (go to) voyage; resetXTE restarts the leg from the vessel.
  public class MoveActiveSingleWaypointCmd : ModelCommand
  {
    private readonly GlobePoint _Position;
    private readonly bool _ResetXTE;

    public MoveActiveSingleWaypointCmd(GlobePoint position, bool resetXTE)
    {
      _Position = position;
      _ResetXTE = resetXTE;
    }

    internal override object Execute()
    {
      RouteStore.ChangePoint(VoyageEngine.Active, VoyageEngine.ActiveRoutePoint,
        p => new SRoutePoint(p.RoutePointID, p.WaypointID, _Position, p.TimeCreated));
      if (_ResetXTE)
      {
        VoyageEngine.RestartLeg(VoyageEngine.Position);
      }
      return null;
    }
  }

  // How arrival at a waypoint is decided: type "Perpendicular" (crossing the line through the
  // waypoint square to the leg), otherwise within the arrival distance.
  public class ArrivalConditionCommand : ModelCommand
  {
    private readonly string _Type;

    public ArrivalConditionCommand(bool end, string type, object[] args)
    {
      _Type = type;
    }

    internal override object Execute()
    {
      VoyageEngine.ArrivalPerpendicular = string.Equals(_Type, "Perpendicular", StringComparison.OrdinalIgnoreCase);
      return null;
    }
  }

  public class ArrivalDistanceCommand : ModelCommand
  {
    private readonly Distance _Distance;

    public ArrivalDistanceCommand(Distance distance)
    {
      _Distance = distance;
    }

    internal override object Execute()
    {
      VoyageEngine.ArrivalDistance = _Distance;
      return null;
    }
  }

  // Sets (or with Guid.Empty clears) the anchor point; returns the previous one.
  public class SetAnchorPointCmd : ModelCommand
  {
    private readonly Guid _ID;

    public SetAnchorPointCmd(Guid id)
    {
      _ID = id;
    }

    internal override object Execute()
    {
      Guid old = VoyageEngine.AnchorID;
      VoyageEngine.AnchorID = _ID;
      if (old != Guid.Empty && old != _ID)
      {
        CommandExecutor.Raise(new AnchorEventArgs(old, AnchorEventEnum.DeleteAnchor));
      }
      if (_ID != Guid.Empty && old != _ID)
      {
        CommandExecutor.Raise(new AnchorEventArgs(_ID, AnchorEventEnum.CreateAnchor));
      }
      return old;
    }
  }

  // Chart settings shared through the model server, by settings ID.
  internal static class ChartSettingsStore
  {
    public static readonly Dictionary<string, byte[]> Data = new Dictionary<string, byte[]>();
  }

  public class SaveChartSettingsCmd : ModelCommand
  {
    private readonly string _ID;
    private readonly byte[] _Data;

    public SaveChartSettingsCmd(string id, byte[] data)
    {
      _ID = id;
      _Data = data;
    }

    internal override object Execute()
    {
      ChartSettingsStore.Data[_ID] = _Data;
      return null;
    }
  }

  // Stores the settings and publishes the changed property to every chart.
  public class SaveAndPublishChartSettingsCmd : ModelCommand
  {
    private readonly string _ID;
    private readonly byte[] _Data;
    private readonly string _Property;
    private readonly object _Value;

    public SaveAndPublishChartSettingsCmd(string id, byte[] data, string propertyName, object val)
    {
      _ID = id;
      _Data = data;
      _Property = propertyName;
      _Value = val;
    }

    internal override object Execute()
    {
      ChartSettingsStore.Data[_ID] = _Data;
      CommandExecutor.Raise(new ChartSettingChangedEventArgs(_ID, _Property, _Value));
      return null;
    }
  }

  // Returns the stored settings (byte[]), null when none.
  public class LoadChartSettingsCmd : ModelCommand
  {
    private readonly string _ID;

    public LoadChartSettingsCmd(string id)
    {
      _ID = id;
    }

    internal override object Execute()
    {
      byte[] data;
      return ChartSettingsStore.Data.TryGetValue(_ID, out data) ? data : null;
    }
  }
}
