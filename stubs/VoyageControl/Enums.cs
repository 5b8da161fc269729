// Stand-in for the host's Torrimex.Navsuite.VoyageControl: voyage, position, route, track and
// user object states and flags exchanged with the model server.
using System;

namespace Torrimex.Navsuite.VoyageControl
{
  public enum VoyageState
  {
    FollowedRouteStarted,
    NewLegAchieved,
    PassingWaypoint,
    PassedFinalWaypoint,
    ArrivedAtFinalWaypoint,
    VoyageAborted,
    RouteAboutToBeDeleted,
    EnableActiveVoyage,
    Cancelled,
    Completed,
    Finalised
  }

  public enum GPSQuality
  {
    Disabled,
    NotReadyToNavigate,
    CanNavigateWarning,
    CanNavigateWithDegradation,
    CanNavigateNoDegradation,
    CanNavigateSimulation
  }

  public enum PositionStatus
  {
    Ready,
    Normal,
    Warning,
    Error,
    NotReceiving
  }

  public enum RouteEventType
  {
    Add,
    NewRoute,
    Update,
    Delete,
    Rename,
    Show,
    Hide,
    IsEditing,
    SelectionChanged,
    Goto,
    SetGoto,
    Changed
  }

  public enum TrackEventType
  {
    Created,
    Deleted,
    Clear,
    Display,
    ShowDirection,
    HideDirection,
    Renamed,
    Started,
    Stopped,
    TrackingStarted,
    TrackingStopped,
    ClearedFromMemory
  }

  public enum TrackQueryType
  {
    Header,
    CachePairCount
  }

  public enum TrackPointCause
  {
    Position,
    EventMark,
    MOB
  }

  [Flags]
  public enum UserObjectFlags
  {
    None = 0,
    Display = 0x1,
    AutoDelete = 0x2,
    SharedWithAll = 0x4,
    HideIfPossible = 0x8,
    Locked = 0x10,
    Temporary = 0x20,
    SavedWithMap = 0x40,
    Anchor = 0x80,
    NoGoTo = 0x100,
    IsVisible = 0x200,
    IndexedBitRangeType2 = 0x400,
    Unmodified = 0x800,
    Changed = 0x1000,
    DestWayPoint = 0x2000,
    // the flags a user may set on a user object
    SetMask = Display | AutoDelete | HideIfPossible | Locked | NoGoTo | IsVisible
  }

  [Flags]
  public enum ZoneFlags
  {
    None = 0,
    Enabled = 0x1,
    Display = 0x2,
    Alarm = 0x4,
    Oilrig = 0x8,
    ZoneCrossed = 0x10,
    VesselWithinZone = 0x20,
    WarningOff = 0x40
  }

  public enum SpecialUserObject
  {
    NotApplicable,
    Unknown,
    EventMark,
    MOB,
    Anchor,
    AnchorPosition,
    Message
  }
}
