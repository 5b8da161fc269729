// Stand-in for the host's Torrimex.Navsuite.EventMediatorPublishableEvents: radar events that
// SharedLocalModules publishes or subscribes to; the payload is what the handlers receive.
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.RadarNetwork;

namespace Torrimex.Navsuite.EventMediatorPublishableEvents
{
  [Serializable]
  public class RadarRefreshTargetsEventArgs : PublishableEventArgs
  {
    public RadarRefreshTargetsEventArgs() : base() { }
  }

  [Serializable]
  public class RadarSetRangeRiderForGainEventArgs : PublishableEventArgs
  {
    public RadarSetRangeRiderForGainEventArgs(bool set) : base(set) { }
  }

  [Serializable]
  public class RadarSetRangeRiderForSeaEventArgs : PublishableEventArgs
  {
    public RadarSetRangeRiderForSeaEventArgs(bool set) : base(set) { }
  }

  [Serializable]
  public class RadarSetLocalDefaultSettingsEventArgs : PublishableEventArgs
  {
    public RadarSetLocalDefaultSettingsEventArgs() : base() { }
  }

  [Serializable]
  public class RadarTTEnabledEventArgs : PublishableEventArgs
  {
    public RadarTTEnabledEventArgs(bool enabled) : base(enabled) { }
  }

  [Serializable]
  public class RadarBearingModeEventArgs : PublishableEventArgs
  {
    public RadarBearingModeEventArgs(bool relative) : base(relative) { }
  }

  [Serializable]
  public class PPIZoomFactorEventArgs : PublishableEventArgs
  {
    public PPIZoomFactorEventArgs(double zoomFactor) : base(zoomFactor) { }
  }

  [Serializable]
  public class MultipleInstancesRequestEventArgs : PublishableEventArgs
  {
    public MultipleInstancesRequestEventArgs(Type target) : base(target) { }
  }

  [Serializable]
  public class MultipleInstancesResponseEventArgs : PublishableEventArgs
  {
    public MultipleInstancesResponseEventArgs(Type target) : base(target) { }
  }

  [Serializable]
  public class DeleteTargetEventArgs : PublishableEventArgs
  {
    public DeleteTargetEventArgs(int serverTargetId) : base(serverTargetId) { }
  }

  [Serializable]
  public class UpdateTargetEventArgs : PublishableEventArgs
  {
    public UpdateTargetEventArgs(byte[] data) : base(new object[] { data }) { }
  }

  [Serializable]
  public class SimulateModeChangedEventArgs : PublishableEventArgs
  {
    public SimulateModeChangedEventArgs(SimulateModeEnum newMode) : base(newMode) { }
  }
}
