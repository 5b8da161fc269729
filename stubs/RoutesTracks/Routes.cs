// Stand-in for the host's Torrimex.Navsuite.RoutesTracks: the model server's route store (in
// memory) and the route commands that change it; each change publishes its RouteEventArgs.
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Core;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UserObjects;
using Torrimex.Navsuite.VoyageControl;

namespace Torrimex.Navsuite.RoutesTracks
{
  public enum RouteQueryType
  {
    All,
    ByID,
    WithinArea
  }

  public enum RouteLibNormalization
  {
    Standardise
  }

  public enum RouteAction
  {
    New,
    Import,
    StartGoto,
    Delete,
    Rename,
    Show,
    Hide,
    StartEdit,
    StopEdit,
    CopyRoute,
    ReverseRoute,
    InsertPoint,
    RemovePoint,
    MovePoint,
    LinkPointWpt,
    UnlinkPointWpt
  }

  [Serializable]
  public class SRoutePoint
  {
    public SRoutePoint(Guid routePointID, Guid waypointID, GlobePoint position, DateTime timeCreated)
    {
      RoutePointID = routePointID;
      WaypointID = waypointID;
      Position = position;
      TimeCreated = timeCreated;
    }

    public Guid RoutePointID { get; }
    public Guid WaypointID { get; }
    public GlobePoint Position { get; }
    public DateTime TimeCreated { get; }
  }

  [Serializable]
  public class SRoute
  {
    public SRoute(Guid id, string name, SRoutePoint[] points, bool isTemporary, Curve curve, bool keepNavigating,
      bool display, bool mob)
    {
      ID = id;
      Name = name;
      Points = points ?? new SRoutePoint[0];
      IsTemporary = isTemporary;
      Curve = curve;
      KeepNavigating = keepNavigating;
      Display = display;
      MOB = mob;
    }

    public Guid ID { get; }
    public string Name { get; set; }
    public SRoutePoint[] Points { get; set; }
    public bool IsTemporary { get; }
    public Curve Curve { get; }
    public bool KeepNavigating { get; set; }
    public bool Display { get; set; }
    public bool MOB { get; }

    public int IndexOf(Guid routePointID)
    {
      return Array.FindIndex(Points, p => p.RoutePointID == routePointID);
    }
  }

  // The model server's routes. Called with the command lock held.
  internal static class RouteStore
  {
    private static readonly Dictionary<Guid, SRoute> _Routes = new Dictionary<Guid, SRoute>();

    public static Guid Edited { get; private set; }

    public static SRoute Get(Guid id)
    {
      SRoute r;
      if (!_Routes.TryGetValue(id, out r))
      {
        throw new KeyNotFoundException("No route " + id);
      }
      return r;
    }

    public static SRoute Find(Guid id)
    {
      SRoute r;
      _Routes.TryGetValue(id, out r);
      return r;
    }

    public static IEnumerable<SRoute> All
    {
      get { return _Routes.Values; }
    }

    public static void Put(SRoute r, RouteEventType type)
    {
      _Routes[r.ID] = r;
      CommandExecutor.Raise(new RouteEventArgs(type, r.ID));
    }

    public static void CheckName(Guid id, string name)
    {
      if (_Routes.Values.Any(r => r.ID != id && !r.IsTemporary && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)))
      {
        throw new DuplicateWRTNameException(name);
      }
    }

    public static void Delete(Guid id, bool deleteUnsharedWaypoints)
    {
      SRoute r = Get(id);
      VoyageEngine.RouteDeleting(id);
      _Routes.Remove(id);
      if (Edited == id)
      {
        Edited = Guid.Empty;
      }
      CommandExecutor.Raise(new RouteEventArgs(RouteEventType.Delete, id));
      if (deleteUnsharedWaypoints)
      {
        foreach (SRoutePoint p in r.Points.Where(p => p.WaypointID != Guid.Empty))
        {
          if (References(p.WaypointID).Length == 0 && UserObjectStore.Find(p.WaypointID) != null)
          {
            UserObjectStore.Delete(p.WaypointID);
          }
        }
      }
    }

    // Removes a temporary route when its voyage has ended (the handlers drop it themselves).
    public static void Forget(Guid id)
    {
      _Routes.Remove(id);
    }

    public static SWaypointRef[] References(Guid waypointID)
    {
      return _Routes.Values.SelectMany(r => r.Points.Where(p => p.WaypointID == waypointID)
        .Select(p => new SWaypointRef(r.ID, p.RoutePointID))).ToArray();
    }

    // Replaces a route's points and tells the handlers and the voyage engine.
    public static void SetPoints(SRoute r, IEnumerable<SRoutePoint> points)
    {
      r.Points = points.ToArray();
      CommandExecutor.Raise(new RouteEventArgs(RouteEventType.Update, r.ID));
      VoyageEngine.RouteChanged(r);
    }

    // Changes one point of a route.
    public static void ChangePoint(SRoute r, Guid routePointID, Func<SRoutePoint, SRoutePoint> change)
    {
      if (r.IndexOf(routePointID) < 0)
      {
        throw new KeyNotFoundException("No route point " + routePointID);
      }
      SetPoints(r, r.Points.Select(p => p.RoutePointID == routePointID ? change(p) : p));
    }

    // Changes the points that use a waypoint, in every route.
    private static void ChangeWaypointPoints(Guid waypointID, Func<SRoutePoint, SRoutePoint> change)
    {
      foreach (SRoute r in _Routes.Values.ToArray())
      {
        if (r.Points.Any(p => p.WaypointID == waypointID))
        {
          SetPoints(r, r.Points.Select(p => p.WaypointID == waypointID ? change(p) : p));
        }
      }
    }

    public static void Unlink(Guid waypointID)
    {
      ChangeWaypointPoints(waypointID, p => new SRoutePoint(p.RoutePointID, Guid.Empty, p.Position, p.TimeCreated));
    }

    // Route points that use a waypoint follow it when it moves.
    public static void WaypointMoved(Guid waypointID, GlobePoint pos)
    {
      ChangeWaypointPoints(waypointID, p => new SRoutePoint(p.RoutePointID, p.WaypointID, pos, p.TimeCreated));
    }

    public static void SetEditing(Guid id, bool editing)
    {
      Get(id);
      Edited = editing ? id : (Edited == id ? Guid.Empty : Edited);
      CommandExecutor.Raise(new RouteEventArgs(RouteEventType.IsEditing, id, editing));
    }
  }

  // A route action on one route, with further actions on it added by Next(action, args...).
  public class RouteCmd : MultiCommand, IServerCommand
  {
    private readonly Guid _ID;

    public RouteCmd(RouteAction action, Guid id, params object[] args)
      : base(action, args)
    {
      _ID = id;
    }

    object IServerCommand.Execute()
    {
      foreach (object[] step in Steps)
      {
        Execute((RouteAction)step[0], step.Skip(1).ToArray());
      }
      return null;
    }

    private void Execute(RouteAction action, object[] a)
    {
      SRoute r;
      switch (action)
      {
        case RouteAction.New:
        case RouteAction.Import:
          RouteStore.Put(new SRoute(_ID, (string)a[0], null, false, Curve.Loxodrome, false, true, false),
            action == RouteAction.New ? RouteEventType.NewRoute : RouteEventType.Add);
          break;
        case RouteAction.StartGoto:
          StartGoto(a[0], a.Length > 1 && (bool)a[1]);
          break;
        case RouteAction.Delete:
          RouteStore.Delete(_ID, a.Length > 0 && a[0] is bool && (bool)a[0]);
          break;
        case RouteAction.Rename:
          r = RouteStore.Get(_ID);
          RouteStore.CheckName(_ID, (string)a[0]);
          r.Name = (string)a[0];
          CommandExecutor.Raise(new RouteEventArgs(RouteEventType.Rename, _ID, r.Name));
          break;
        case RouteAction.Show:
        case RouteAction.Hide:
          r = RouteStore.Get(_ID);
          r.Display = action == RouteAction.Show;
          CommandExecutor.Raise(new RouteEventArgs(r.Display ? RouteEventType.Show : RouteEventType.Hide, _ID,
            a.Length > 0 ? a[0] : null));
          break;
        case RouteAction.StartEdit:
        case RouteAction.StopEdit:
          RouteStore.SetEditing(_ID, action == RouteAction.StartEdit);
          break;
        case RouteAction.CopyRoute:
          r = RouteStore.Get(_ID);
          RouteStore.Put(new SRoute((Guid)a[0], (string)a[1],
            r.Points.Select(p => new SRoutePoint(Guid.NewGuid(), p.WaypointID, p.Position, DateTime.UtcNow)).ToArray(),
            false, r.Curve, false, true, false), RouteEventType.Add);
          break;
        case RouteAction.ReverseRoute:
          r = RouteStore.Get(_ID);
          RouteStore.SetPoints(r, r.Points.Reverse());
          break;
        case RouteAction.InsertPoint:
          r = RouteStore.Get(_ID);
          var points = r.Points.ToList();
          int index = (int)a[1];
          points.Insert(index < 0 || index > points.Count ? points.Count : index,
            new SRoutePoint((Guid)a[0], Guid.Empty, (GlobePoint)a[2], DateTime.UtcNow));
          RouteStore.SetPoints(r, points);
          break;
        case RouteAction.RemovePoint:
          r = RouteStore.Get(_ID);
          RouteStore.SetPoints(r, r.Points.Where(p => p.RoutePointID != (Guid)a[0]));
          break;
        case RouteAction.MovePoint:
          ChangePoint((Guid)a[0], p => new SRoutePoint(p.RoutePointID, p.WaypointID, (GlobePoint)a[1], p.TimeCreated));
          break;
        case RouteAction.LinkPointWpt:
          // (routePointID, waypointID) or, as first action, also (routePointID, waypointID)
          ChangePoint((Guid)a[0], p => new SRoutePoint(p.RoutePointID, (Guid)a[1], p.Position, p.TimeCreated));
          break;
        case RouteAction.UnlinkPointWpt:
          ChangePoint((Guid)a[0], p => new SRoutePoint(p.RoutePointID, Guid.Empty, p.Position, p.TimeCreated));
          break;
      }
    }

    private void ChangePoint(Guid routePointID, Func<SRoutePoint, SRoutePoint> change)
    {
      RouteStore.ChangePoint(RouteStore.Get(_ID), routePointID, change);
    }

    // A temporary one-point route to a position or to a user object's position, followed at once.
    private void StartGoto(object destination, bool keepNavigating)
    {
      GlobePoint pos = destination is Guid ? UserObjectStore.Get((Guid)destination).Position : (GlobePoint)destination;
      var point = new SRoutePoint(Guid.NewGuid(), Guid.Empty, pos, DateTime.UtcNow);
      var mob = destination is Guid && (UserObjectStore.Get((Guid)destination).Flags & UserObjectFlags.Temporary) != 0
        && keepNavigating;
      RouteStore.Put(new SRoute(_ID, "Goto", new[] { point }, true, Curve.Loxodrome, keepNavigating, true, mob),
        RouteEventType.Add);
      VoyageEngine.Follow(_ID, VoyageEngine.Position, point.RoutePointID);
    }
  }

  // Returns the stored routes (SRoute[]) that the query selects.
  public class LoadRouteCmd : IServerCommand, ICommand
  {
    private readonly RouteQueryType _Type;
    private readonly object _Key;
    private readonly bool _WithPoints;

    public LoadRouteCmd(RouteQueryType type, object key, bool withPoints)
    {
      _Type = type;
      _Key = key;
      _WithPoints = withPoints;
    }

    object IServerCommand.Execute()
    {
      IEnumerable<SRoute> found;
      switch (_Type)
      {
        case RouteQueryType.ByID:
          SRoute r = RouteStore.Find((Guid)_Key);
          found = r == null ? new SRoute[0] : new[] { r };
          break;
        case RouteQueryType.WithinArea:
          GlobeArea area = (GlobeArea)_Key;
          found = RouteStore.All.Where(x => x.Points.Any(p => area.Contains(p.Position)));
          break;
        default:
          found = RouteStore.All;
          break;
      }
      return found.Select(x => new SRoute(x.ID, x.Name, _WithPoints ? x.Points : null, x.IsTemporary, x.Curve,
        x.KeepNavigating, x.Display, x.MOB)).ToArray();
    }
  }

  // Stores a route (new or changed) as given.
  public class SaveRouteCmd : IServerCommand, ICommand
  {
    private readonly SRoute _Route;

    public SaveRouteCmd(SRoute route)
    {
      _Route = route;
    }

    object IServerCommand.Execute()
    {
      RouteStore.CheckName(_Route.ID, _Route.Name);
      bool known = RouteStore.Find(_Route.ID) != null;
      RouteStore.Put(_Route, known ? RouteEventType.Update : RouteEventType.Add);
      VoyageEngine.RouteChanged(_Route);
      return null;
    }
  }

  public class SwapRoutePointCmd : IServerCommand, ICommand
  {
    private readonly Guid _ID;
    private readonly int _I1;
    private readonly int _I2;

    public SwapRoutePointCmd(Guid id, int i1, int i2)
    {
      _ID = id;
      _I1 = i1;
      _I2 = i2;
    }

    object IServerCommand.Execute()
    {
      SRoute r = RouteStore.Get(_ID);
      SRoutePoint[] points = (SRoutePoint[])r.Points.Clone();
      SRoutePoint p = points[_I1];
      points[_I1] = points[_I2];
      points[_I2] = p;
      RouteStore.SetPoints(r, points);
      return null;
    }
  }

  // Returns the route points (SWaypointRef[]) that use a waypoint.
  public class WaypointReferencesCmd : IServerCommand, ICommand
  {
    private readonly Guid _WaypointID;

    public WaypointReferencesCmd(Guid waypointID)
    {
      _WaypointID = waypointID;
    }

    object IServerCommand.Execute()
    {
      return RouteStore.References(_WaypointID);
    }
  }

  // Standardise: route names trimmed, temporary routes no voyage uses removed.
  public class NormalizeRouteCmd : IServerCommand, ICommand
  {
    private readonly RouteLibNormalization _Normalization;

    public NormalizeRouteCmd(RouteLibNormalization normalization)
    {
      _Normalization = normalization;
    }

    object IServerCommand.Execute()
    {
      foreach (SRoute r in RouteStore.All.ToArray())
      {
        if (r.IsTemporary && r.ID != VoyageEngine.ActiveRoute)
        {
          RouteStore.Delete(r.ID, false);
        }
        else if (r.Name != null && r.Name != r.Name.Trim())
        {
          r.Name = r.Name.Trim();
          CommandExecutor.Raise(new RouteEventArgs(RouteEventType.Rename, r.ID, r.Name));
        }
      }
      return null;
    }
  }

  // Shows every route that uses the waypoint.
  public class ShowRoutesSharingWaypointCmd : IServerCommand, ICommand
  {
    private readonly Guid _WaypointID;
    private readonly string _SettingsID;

    public ShowRoutesSharingWaypointCmd(Guid waypointID, string settingsID)
    {
      _WaypointID = waypointID;
      _SettingsID = settingsID;
    }

    object IServerCommand.Execute()
    {
      foreach (Guid id in RouteStore.References(_WaypointID).Select(x => x.RouteID).Distinct())
      {
        RouteStore.Get(id).Display = true;
        CommandExecutor.Raise(new RouteEventArgs(RouteEventType.Show, id, _SettingsID));
      }
      return null;
    }
  }

  // Returns the ID of the route being edited (Guid.Empty when none).
  public class GetEditedRouteCmd : IServerCommand, ICommand
  {
    object IServerCommand.Execute()
    {
      return RouteStore.Edited;
    }
  }
}
