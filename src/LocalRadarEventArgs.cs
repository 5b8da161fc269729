using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;

namespace Torrimex.Navsuite.SharedLocalModules
{
  #region Radar events published locally
  /// <summary>
  /// The radar status has changed.
  /// </summary>
  [Serializable]
  public class LocalStatusEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// Each class here wraps its constructor arguments, in order, into the object array given to
    /// PublishableEventArgs. Changing the order or the types changes what subscribers receive. The
    /// classes are Serializable, so every payload element must be serializable too.
    /// </summary>
    public LocalStatusEventArgs(RadarStatusEnum status)
      : base(new object[] { status })
    { }
  }

  /// <summary>
  /// The radar layers of the canvases must be refreshed.
  /// </summary>
  [Serializable]
  public class RadarCanvasLayerRefreshEventArgs : PublishableEventArgs
  {
    public RadarCanvasLayerRefreshEventArgs(bool masterAvailable)
      : base(new object[] { masterAvailable })
    { }
  }

  /// <summary>
  /// The radar range (in meters) has changed.
  /// </summary>
  [Serializable]
  public class LocalRangeEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// GZManager.RangeChanged takes this single double, so the payload must stay one value.
    /// </summary>
    public LocalRangeEventArgs(double range)
      : base(new object[] { range })
    { }
  }

  /// <summary>
  /// The range has moved inside or outside the active window.
  /// </summary>
  [Serializable]
  public class LocalInstrumentedRangeEventArgs : PublishableEventArgs
  {
    public LocalInstrumentedRangeEventArgs(bool inside)
      : base(new object[] { inside })
    { }
  }

  /// <summary>
  /// The display unit of a measurement has changed.
  /// </summary>
  [Serializable]
  public class LocalUnitFormatChangedEventArgs : PublishableEventArgs
  {
    public LocalUnitFormatChangedEventArgs(string measurement)
      : base(new object[] { measurement })
    { }
  }

  /// <summary>
  /// The radar transmits but no spokes have been received for a while.
  /// </summary>
  [Serializable]
  public class LocalNoSpokesDataEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// Empty payload: the event carries nothing but its type.
    /// </summary>
    public LocalNoSpokesDataEventArgs()
      : base(new object[0])
    { }
  }

  /// <summary>
  /// The radar has entered or left the simulate mode.
  /// </summary>
  [Serializable]
  public class LocalSimulateModeChangedEventArgs : PublishableEventArgs
  {
    public LocalSimulateModeChangedEventArgs(bool isSimulated)
      : base(new object[] { isSimulated })
    { }
  }

  /// <summary>
  /// The remaining warm up time (in seconds) has changed.
  /// </summary>
  [Serializable]
  public class LocalWarmRemainInSecChangedEventArgs : PublishableEventArgs
  {
    public LocalWarmRemainInSecChangedEventArgs(int seconds)
      : base(new object[] { seconds })
    { }
  }

  /// <summary>
  /// The zero bearing offset of the scanner has changed.
  /// </summary>
  [Serializable]
  public class LocalBearingOffsetChangedEventArgs : PublishableEventArgs
  {
    public LocalBearingOffsetChangedEventArgs(int offset)
      : base(new object[] { offset })
    { }
  }

  /// <summary>
  /// The zero range offset of the scanner has changed.
  /// </summary>
  [Serializable]
  public class LocalRangeOffsetChangedEventArgs : PublishableEventArgs
  {
    public LocalRangeOffsetChangedEventArgs(int offset)
      : base(new object[] { offset })
    { }
  }

  /// <summary>
  /// The gain (in percent) has changed.
  /// </summary>
  [Serializable]
  public class LocalGainEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// A byte caps the value at 255, and nothing here holds it to 100 percent. The same applies to
    /// the other byte percentages below.
    /// </summary>
    public LocalGainEventArgs(byte percent)
      : base(new object[] { percent })
    { }
  }

  /// <summary>
  /// The gain control mode has changed.
  /// </summary>
  [Serializable]
  public class LocalControlGainEventArgs : PublishableEventArgs
  {
    public LocalControlGainEventArgs(int control)
      : base(new object[] { control })
    { }
  }

  /// <summary>
  /// The gain range rider has been set or reset.
  /// </summary>
  [Serializable]
  public class LocalGainRangeRiderModeChangedEventArgs : PublishableEventArgs
  {
    public LocalGainRangeRiderModeChangedEventArgs(bool set)
      : base(new object[] { set })
    { }
  }

  /// <summary>
  /// The sea clutter (in percent) has changed.
  /// </summary>
  [Serializable]
  public class LocalSTCSeaEventArgs : PublishableEventArgs
  {
    public LocalSTCSeaEventArgs(byte percent)
      : base(new object[] { percent })
    { }
  }

  /// <summary>
  /// The sea clutter control mode has changed.
  /// </summary>
  [Serializable]
  public class LocalControlSTCSeaEventArgs : PublishableEventArgs
  {
    public LocalControlSTCSeaEventArgs(int control)
      : base(new object[] { control })
    { }
  }

  /// <summary>
  /// The sea clutter range rider has been set or reset.
  /// </summary>
  [Serializable]
  public class LocalSeaRangeRiderModeChangedEventArgs : PublishableEventArgs
  {
    public LocalSeaRangeRiderModeChangedEventArgs(bool set)
      : base(new object[] { set })
    { }
  }

  /// <summary>
  /// The rain clutter (in percent) has changed.
  /// </summary>
  [Serializable]
  public class LocalFTCEventArgs : PublishableEventArgs
  {
    public LocalFTCEventArgs(byte percent)
      : base(new object[] { percent })
    { }
  }

  /// <summary>
  /// The rain clutter control mode has changed.
  /// </summary>
  [Serializable]
  public class LocalControlFTCEventArgs : PublishableEventArgs
  {
    public LocalControlFTCEventArgs(int control)
      : base(new object[] { control })
    { }
  }

  /// <summary>
  /// The coarse tune has changed.
  /// </summary>
  [Serializable]
  public class LocalCoarseTuneEventArgs : PublishableEventArgs
  {
    public LocalCoarseTuneEventArgs(int tune)
      : base(new object[] { tune })
    { }
  }

  /// <summary>
  /// The fine tune has changed.
  /// </summary>
  [Serializable]
  public class LocalFineTuneEventArgs : PublishableEventArgs
  {
    public LocalFineTuneEventArgs(int tune)
      : base(new object[] { tune })
    { }
  }

  /// <summary>
  /// The tune control mode has changed.
  /// </summary>
  [Serializable]
  public class LocalControlTuneEventArgs : PublishableEventArgs
  {
    public LocalControlTuneEventArgs(int control)
      : base(new object[] { control })
    { }
  }

  /// <summary>
  /// The interference rejection has changed.
  /// </summary>
  [Serializable]
  public class LocalInterferenceRejectEventArgs : PublishableEventArgs
  {
    public LocalInterferenceRejectEventArgs(int level)
      : base(new object[] { level })
    { }
  }

  /// <summary>
  /// The target expansion has changed.
  /// </summary>
  [Serializable]
  public class LocalTargetExpansionEventArgs : PublishableEventArgs
  {
    public LocalTargetExpansionEventArgs(int level)
      : base(new object[] { level })
    { }
  }

  /// <summary>
  /// The target trail high threshold has changed.
  /// </summary>
  [Serializable]
  public class LocalTargetTrailHiThreshEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// A byte limits the threshold to 0..255.
    /// </summary>
    public LocalTargetTrailHiThreshEventArgs(byte threshold)
      : base(new object[] { threshold })
    { }
  }

  /// <summary>
  /// The alarm setup of a guard zone (0 or 1) has changed.
  /// </summary>
  [Serializable]
  public class LocalGZAlarmEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// Zone numbers match GZManager's two zones, 0 and 1.
    /// </summary>
    public LocalGZAlarmEventArgs(int zone, int alarmSetup)
      : base(new object[] { zone, alarmSetup })
    { }
  }

  /// <summary>
  /// The guard zone sensitivity (in percent) has changed.
  /// </summary>
  [Serializable]
  public class LocalGZSensetivityEventArgs : PublishableEventArgs
  {
    public LocalGZSensetivityEventArgs(byte percent)
      : base(new object[] { percent })
    { }
  }

  /// <summary>
  /// A guard zone (0 or 1) has been switched or moved.
  /// </summary>
  [Serializable]
  public class LocalGZSetupEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// The order here is zone, on, northRel, rangeStart, rangeEnd, azimuth, width, unlike
    /// GZChangedEventArgs, which puts on last. Every value is an int, so GZManager's double ranges
    /// and angles must be converted before publishing, and on is an int rather than a bool.
    /// </summary>
    public LocalGZSetupEventArgs(int zone, int on, int northRel, int rangeStart, int rangeEnd, int azimuth, int width)
      : base(new object[] { zone, on, northRel, rangeStart, rangeEnd, azimuth, width })
    { }
  }
  #endregion
}
