// Stand-in for the host's Torrimex.Navsuite.UserObjects: the model server's user object store (in
// memory), the user object commands that change it, each change publishing its UserObjectEventArgs,
// and the warning zone watch done on each new vessel position.
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Common.Enumerations;
using Torrimex.Navsuite.Core;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RoutesTracks;
using Torrimex.Navsuite.VoyageControl;

namespace Torrimex.Navsuite.UserObjects
{
  public enum UserObjectAction
  {
    Create,
    Import,
    Delete,
    Configure,
    Move,
    Rename,
    SetNotes,
    SetIcon,
    SetColor,
    SetFlags,
    SetGeometry,
    SetWarningZone,
    SetDepth,
    SetWaterTemp
  }

  [Serializable]
  public class SUserObject
  {
    public Guid ID { get; set; }
    public GlobePoint Position { get; set; }
    public string Name { get; set; }
    public string Notes { get; set; }
    public string ImageID { get; set; }
    public byte ColorID { get; set; } = 1;
    public string GeometryDescriptor { get; set; }
    public string WarningZonesDescriptor { get; set; }
    public ZoneFlags ZoneFlags { get; set; }
    public Depth Depth { get; set; }
    public Temperature WaterTemperature { get; set; }
    public UserObjectFlags Flags { get; set; }
    public DateTime TimeCreated { get; set; }
    public short GRI { get; set; }
    public TDPair TDPair { get; set; }
  }

  [Serializable]
  public class DuplicateUserObjectPositionException : Exception
  {
    public DuplicateUserObjectPositionException(GlobePoint pos)
      : base("A user object is already at " + pos)
    {
    }
  }

  // The model server's user objects. Called with the command lock held.
  internal static class UserObjectStore
  {
    private static readonly Dictionary<Guid, SUserObject> _Objects = new Dictionary<Guid, SUserObject>();
    // Warning zones the vessel is in.
    private static readonly HashSet<Guid> _Inside = new HashSet<Guid>();

    public static SUserObject Find(Guid id)
    {
      SUserObject o;
      _Objects.TryGetValue(id, out o);
      return o;
    }

    public static SUserObject Get(Guid id)
    {
      SUserObject o = Find(id);
      if (o == null)
      {
        throw new KeyNotFoundException("No user object " + id);
      }
      return o;
    }

    public static IEnumerable<SUserObject> All
    {
      get { return _Objects.Values; }
    }

    public static void Add(SUserObject o)
    {
      _Objects[o.ID] = o;
    }

    public static void Delete(Guid id)
    {
      Get(id);
      SWaypointRef[] refs = RouteStore.References(id);
      RouteStore.Unlink(id);
      _Objects.Remove(id);
      _Inside.Remove(id);
      VoyageEngine.UserObjectDeleted(id);
      CommandExecutor.Raise(new UserObjectEventArgs(id, NavObjectEventType.Delete, refs));
    }

    // Warning zone watch: publishes a border crossing when the vessel enters or leaves a zone.
    public static void CheckZones(GlobePoint pos)
    {
      foreach (SUserObject o in _Objects.Values)
      {
        if (o.WarningZonesDescriptor == null || (o.ZoneFlags & ZoneFlags.Enabled) == 0)
        {
          continue;
        }
        bool inside = new GeometryDescriptor(o.WarningZonesDescriptor).CreateMulti().Any(z => z.Contains(pos));
        if (inside == _Inside.Contains(o.ID))
        {
          continue;
        }
        if (inside)
        {
          _Inside.Add(o.ID);
        }
        else
        {
          _Inside.Remove(o.ID);
        }
        // An oil rig zone (e.g. the anchor's) warns when the vessel leaves it, others on entry.
        bool warn = (o.ZoneFlags & ZoneFlags.Oilrig) != 0 ? !inside : inside;
        CommandExecutor.Raise(new WarningZoneBorderCrossedEventArgs(o.ID, o.ZoneFlags |
          (warn ? ZoneFlags.ZoneCrossed : ZoneFlags.WarningOff) | (inside ? ZoneFlags.VesselWithinZone : ZoneFlags.None)));
        VoyageEngine.ZoneCrossed(o.ID, inside);
      }
    }

    public static void CheckName(Guid id, string name)
    {
      if (_Objects.Values.Any(o => o.ID != id && string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase)))
      {
        throw new DuplicateWRTNameException(name);
      }
    }
  }

  // A user object action on one object, with further actions on it added by Next(action, args...).
  // Returns null when done.
  public class UserObjectCmd : MultiCommand, IServerCommand
  {
    private readonly Guid _ID;

    public UserObjectCmd(UserObjectAction action, Guid id, params object[] args)
      : base(action, args)
    {
      _ID = id;
    }

    object IServerCommand.Execute()
    {
      NavObjectEventType? raise = null;
      foreach (object[] step in Steps)
      {
        object[] a = step.Skip(1).ToArray();
        UserObjectAction action = (UserObjectAction)step[0];
        if (action == UserObjectAction.Create || action == UserObjectAction.Import)
        {
          // (position, flags, recordData, name)
          UserObjectStore.Add(new SUserObject
          {
            ID = _ID,
            Position = (GlobePoint)a[0],
            Flags = (UserObjectFlags)a[1],
            Name = (string)a[3],
            TimeCreated = DateTime.UtcNow
          });
          raise = NavObjectEventType.Create;
          continue;
        }
        if (action == UserObjectAction.Delete)
        {
          UserObjectStore.Delete(_ID);
          return null;
        }
        SUserObject o = UserObjectStore.Get(_ID);
        switch (action)
        {
          case UserObjectAction.Configure:
            // (show, settingsID)
            o.Flags = (bool)a[0] ? o.Flags | UserObjectFlags.Display : o.Flags & ~UserObjectFlags.Display;
            CommandExecutor.Raise(new UserObjectEventArgs(_ID, (bool)a[0] ? NavObjectEventType.Show : NavObjectEventType.Hide,
              a.Length > 1 ? a[1] : null));
            continue;
          case UserObjectAction.Move:
            if (a[0] is TDPair)
            {
              o.TDPair = (TDPair)a[0];
              break;
            }
            o.Position = (GlobePoint)a[0];
            if (o.WarningZonesDescriptor != null)
            {
              IGeometry[] zones = new GeometryDescriptor(o.WarningZonesDescriptor).CreateMulti();
              foreach (IGeometry z in zones)
              {
                z.Position = o.Position;
              }
              o.WarningZonesDescriptor = string.Join(";", zones.Select(z => z.Descriptor));
            }
            RouteStore.WaypointMoved(_ID, o.Position);
            break;
          case UserObjectAction.Rename:
            UserObjectStore.CheckName(_ID, (string)a[0]);
            o.Name = (string)a[0];
            break;
          case UserObjectAction.SetNotes:
            o.Notes = (string)a[0];
            break;
          case UserObjectAction.SetIcon:
            o.ImageID = (string)a[0];
            break;
          case UserObjectAction.SetColor:
            o.ColorID = Convert.ToByte(a[0]);
            break;
          case UserObjectAction.SetFlags:
            // (mask, flags)
            UserObjectFlags mask = (UserObjectFlags)a[0];
            o.Flags = (o.Flags & ~mask) | ((UserObjectFlags)a[1] & mask);
            break;
          case UserObjectAction.SetGeometry:
            o.GeometryDescriptor = (string)a[0];
            break;
          case UserObjectAction.SetWarningZone:
            // (descriptor, zoneFlags)
            o.WarningZonesDescriptor = (string)a[0];
            o.ZoneFlags = a.Length > 1 ? (ZoneFlags)a[1] : ZoneFlags.None;
            break;
          case UserObjectAction.SetDepth:
            o.Depth = (Depth)a[0];
            break;
          case UserObjectAction.SetWaterTemp:
            o.WaterTemperature = (Temperature)a[0];
            break;
        }
        raise = raise ?? NavObjectEventType.Update;
      }
      if (raise.HasValue)
      {
        CommandExecutor.Raise(new UserObjectEventArgs(_ID, raise.Value));
      }
      return null;
    }
  }

  // Returns the stored user objects (SUserObject[]) that the key selects: null (all), a Guid, a
  // Guid[], a GlobeArea or { mask, flags }. Objects loaded for display are displayed from then on.
  public class LoadUserObjectCmd : IServerCommand, ICommand
  {
    private readonly object _Key;
    private readonly bool _ForDisplay;

    public LoadUserObjectCmd(object key, bool forDisplay)
    {
      _Key = key;
      _ForDisplay = forDisplay;
    }

    object IServerCommand.Execute()
    {
      IEnumerable<SUserObject> all = UserObjectStore.All;
      SUserObject[] found;
      if (_Key is Guid)
      {
        found = all.Where(o => o.ID == (Guid)_Key).ToArray();
      }
      else if (_Key is Guid[])
      {
        found = all.Where(o => ((Guid[])_Key).Contains(o.ID)).ToArray();
      }
      else if (_Key is GlobeArea)
      {
        found = all.Where(o => ((GlobeArea)_Key).Contains(o.Position)).ToArray();
      }
      else if (_Key is UserObjectFlags[])
      {
        UserObjectFlags[] f = (UserObjectFlags[])_Key;
        found = all.Where(o => (o.Flags & f[0]) == f[1]).ToArray();
      }
      else
      {
        found = all.ToArray();
      }
      if (_ForDisplay)
      {
        foreach (SUserObject o in found)
        {
          o.Flags |= UserObjectFlags.Display;
        }
      }
      return found;
    }
  }

  // Creates a number of waypoints on a ring around a position (0.1 NM apart along the ring).
  public class GenerateUserObjectsCmd : IServerCommand, ICommand
  {
    private readonly GlobePoint _Position;
    private readonly int _Count;

    public GenerateUserObjectsCmd(GlobePoint position, int count)
    {
      _Position = position;
      _Count = count;
    }

    object IServerCommand.Execute()
    {
      IGlobeCalc calc = GlobeCalc.Instance(Curve.Orthodrome);
      Distance radius = Distance.NM(Math.Max(0.2, 0.1 * _Count / (2 * Math.PI)));
      for (int i = 0; i < _Count; i++)
      {
        var o = new SUserObject
        {
          ID = Guid.NewGuid(),
          Position = calc.Travel(_Position, Angle.Deg(360.0 * i / _Count), radius),
          Name = "Generated " + (i + 1),
          Flags = UserObjectFlags.SharedWithAll | UserObjectFlags.Display,
          TimeCreated = DateTime.UtcNow
        };
        UserObjectStore.Add(o);
        CommandExecutor.Raise(new UserObjectEventArgs(o.ID, NavObjectEventType.Create));
      }
      return null;
    }
  }
}
