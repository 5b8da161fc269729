// Stand-in for the host's Torrimex.Navsuite.EventMediatorPublishableEvents: events of the model
// server's store (routes, tracks, user objects, anchors, zones); payload = the handlers' parameters.
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.Common.Enumerations;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Navsuite.RoutesTracks;

namespace Torrimex.Navsuite.EventMediatorPublishableEvents
{
  [Serializable]
  public class AnchorEventArgs : PublishableEventArgs
  {
    public AnchorEventArgs(Guid id, AnchorEventEnum type) : base(id, type) { }
  }

  [Serializable]
  public class TracksMaxTrackPointsChangedEventArgs : PublishableEventArgs
  {
    public TracksMaxTrackPointsChangedEventArgs(int newMaxPoints) : base(newMaxPoints) { }
  }

  [Serializable]
  public class ApplicationManagementEventArgs : PublishableEventArgs
  {
    public ApplicationManagementEventArgs(AppManagementEvent appEvent) : base(appEvent) { }
  }

  [Serializable]
  public class RouteEventArgs : PublishableEventArgs
  {
    public RouteEventArgs(RouteEventType type, Guid routeID, params object[] details) : base(type, routeID, details) { }
  }

  [Serializable]
  public class RouteContentEventArgs : PublishableEventArgs
  {
    public RouteContentEventArgs(SRoute sroute) : base(sroute) { }
  }

  [Serializable]
  public class TrackEventArgs : PublishableEventArgs
  {
    public TrackEventArgs(TrackEventType type, Guid trackID, string args) : base(type, trackID, args) { }
  }

  [Serializable]
  public class UserObjectEventArgs : PublishableEventArgs
  {
    public UserObjectEventArgs(Guid id, NavObjectEventType e, params object[] details) : base(id, e, details) { }
  }

  [Serializable]
  public class WarningZoneBorderCrossedEventArgs : PublishableEventArgs
  {
    public WarningZoneBorderCrossedEventArgs(Guid guid, ZoneFlags flags) : base(guid, flags) { }
  }
}
