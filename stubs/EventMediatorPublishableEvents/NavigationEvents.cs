// Stand-in for the host's Torrimex.Navsuite.EventMediatorPublishableEvents: own-ship navigation
// events (position, heading, vectors, depth, voyage state); payload = the handlers' parameters.
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.EventMediatorPublishableEvents
{
  [Serializable]
  public class PositionAvailableEventArgs : PublishableEventArgs
  {
    public PositionAvailableEventArgs(bool available) : base(available) { }
  }

  [Serializable]
  public class HeadingAvailableEventArgs : PublishableEventArgs
  {
    public HeadingAvailableEventArgs(bool available) : base(available) { }
  }

  [Serializable]
  public class GroundVectorAvailableEventArgs : PublishableEventArgs
  {
    public GroundVectorAvailableEventArgs(bool available) : base(available) { }
  }

  [Serializable]
  public class UnderwayEventArgs : PublishableEventArgs
  {
    public UnderwayEventArgs(string id, bool isUnderway) : base(id, isUnderway) { }
  }

  [Serializable]
  public class StopRaisingEventArgs : PublishableEventArgs
  {
    public StopRaisingEventArgs(bool stop) : base(stop) { }
  }

  [Serializable]
  public class PositionChangedEventArgs : PublishableEventArgs
  {
    public PositionChangedEventArgs(GlobePoint position, PositionStatus status, int info) : base(position, status, info) { }
  }

  [Serializable]
  public class GPSQualityChangedEventArgs : PublishableEventArgs
  {
    public GPSQualityChangedEventArgs(GPSQuality quality) : base(quality) { }
  }

  [Serializable]
  public class HeadingChangedEventArgs : PublishableEventArgs
  {
    public HeadingChangedEventArgs(Angle heading, BearingMode channel, bool calc) : base(heading, channel, calc) { }
  }

  [Serializable]
  public class MagneticHeadingChangedEventArgs : PublishableEventArgs
  {
    public MagneticHeadingChangedEventArgs(Angle heading) : base(heading) { }
  }

  [Serializable]
  public class MagneticVariationEventArgs : PublishableEventArgs
  {
    public MagneticVariationEventArgs(Angle magVar) : base(magVar) { }
  }

  [Serializable]
  public class PositionManualVariationChangedEventArgs : PublishableEventArgs
  {
    public PositionManualVariationChangedEventArgs(Angle magVar) : base(magVar) { }
  }

  [Serializable]
  public class PositionVariationSourceChangedEventArgs : PublishableEventArgs
  {
    public PositionVariationSourceChangedEventArgs(VariationSource source) : base(source) { }
  }

  [Serializable]
  public class GroundVectorChangedEventArgs : PublishableEventArgs
  {
    public GroundVectorChangedEventArgs(Vector vec) : base(vec) { }
  }

  [Serializable]
  public class WaterVectorChangedEventArgs : PublishableEventArgs
  {
    public WaterVectorChangedEventArgs(Vector vec, bool heading) : base(vec, heading) { }
  }

  [Serializable]
  public class DepthChangedEventArgs : PublishableEventArgs
  {
    public DepthChangedEventArgs(Depth depth) : base(depth) { }
  }

  [Serializable]
  public class NavigationWaypointArrivalDistanceChangedEventArgs : PublishableEventArgs
  {
    public NavigationWaypointArrivalDistanceChangedEventArgs(Distance newDistance) : base(newDistance) { }
  }

  [Serializable]
  public class VoyageStateEventArgs : PublishableEventArgs
  {
    public VoyageStateEventArgs(VoyageState state, object[] args) : base(state, args) { }
  }
}
