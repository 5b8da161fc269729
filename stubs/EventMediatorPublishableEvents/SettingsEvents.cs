// Stand-in for the host's Torrimex.Navsuite.EventMediatorPublishableEvents: settings-changed and
// AIS events; payload = the handlers' parameters.
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.EventMediatorPublishableEvents
{
  [Serializable]
  public class ChartSettingChangedEventArgs : PublishableEventArgs
  {
    public ChartSettingChangedEventArgs(string group, string methodName, object val)
      : base(group, methodName, val) { }
  }

  [Serializable]
  public class ChartingGuardZoneAngleChangedEventArgs : PublishableEventArgs
  {
    public ChartingGuardZoneAngleChangedEventArgs(int degrees) : base(degrees) { }
  }

  [Serializable]
  public class ChartingGuardZonePredictionTimeChangedEventArgs : PublishableEventArgs
  {
    public ChartingGuardZonePredictionTimeChangedEventArgs(int minutes) : base(minutes) { }
  }

  [Serializable]
  public class ChartingHighlightDangerChangedEventArgs : PublishableEventArgs
  {
    public ChartingHighlightDangerChangedEventArgs(bool show) : base(show) { }
  }

  [Serializable]
  public class ChartingRadarOverscanChangedEventArgs : PublishableEventArgs
  {
    public ChartingRadarOverscanChangedEventArgs(int pct) : base(pct) { }
  }

  [Serializable]
  public class NavigationPredictorLengthChangedEventArgs : PublishableEventArgs
  {
    public NavigationPredictorLengthChangedEventArgs(int minutes) : base(minutes) { }
  }

  [Serializable]
  public class VesselStatisticsLengthChangedEventArgs : PublishableEventArgs
  {
    public VesselStatisticsLengthChangedEventArgs(int meters) : base(meters) { }
  }

  [Serializable]
  public class VesselStatisticsCruisingSpeedChangedEventArgs : PublishableEventArgs
  {
    public VesselStatisticsCruisingSpeedChangedEventArgs(Speed newSpeed) : base(newSpeed) { }
  }

  [Serializable]
  public class CachedDataSetRefreshedEventArgs : PublishableEventArgs
  {
    public CachedDataSetRefreshedEventArgs(string dataSetName) : base(dataSetName) { }
  }

  [Serializable]
  public class FactoryDefaultsRestoredEventArgs : PublishableEventArgs
  {
    // The handlers take the event itself, so the payload is this event.
    public FactoryDefaultsRestoredEventArgs(DataType dataType) : this(new object[1], dataType) { }

    private FactoryDefaultsRestoredEventArgs(object[] payload, DataType dataType) : base(payload)
    {
      payload[0] = this;
      DataType = dataType;
    }

    public DataType DataType { get; }
  }

  [Serializable]
  public class AISEnabledChangedEventArgs : PublishableEventArgs
  {
    public AISEnabledChangedEventArgs(bool value) : base(value) { }
  }

  [Serializable]
  public class AISSimulateChangedEventArgs : PublishableEventArgs
  {
    public AISSimulateChangedEventArgs(bool value) : base(value) { }
  }

  [Serializable]
  public class AISRestoreLocalSettingsEventArgs : PublishableEventArgs
  {
    public AISRestoreLocalSettingsEventArgs() : base() { }
  }

  [Serializable]
  public class AISUpdateDataEventArgs : PublishableEventArgs
  {
    public AISUpdateDataEventArgs(string key) : base(key) { }
  }

  [Serializable]
  public class AISUpdateSafetyMessageEventArgs : PublishableEventArgs
  {
    public AISUpdateSafetyMessageEventArgs() : base() { }
  }
}
