using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  #region Radar target events published locally
  /// <summary>
  /// The target vector length (in seconds) has changed.
  /// </summary>
  [Serializable]
  public class LocalDurationEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// The value goes to the base as a one-element object array. Subscribers read it back by
    /// position, so the array layout is this event's contract.
    /// </summary>
    public LocalDurationEventArgs(int vectorLength)
      : base(new object[] { vectorLength })
    { }
  }

  /// <summary>
  /// The target history length (in seconds) has changed.
  /// </summary>
  [Serializable]
  public class LocalHistoryDurationEventArgs : PublishableEventArgs
  {
    public LocalHistoryDurationEventArgs(int historyLength)
      : base(new object[] { historyLength })
    { }
  }

  /// <summary>
  /// The danger zone distance (in meters) has changed.
  /// </summary>
  [Serializable]
  public class LocalDangerZoneDistanceEventArgs : PublishableEventArgs
  {
    /// <summary>
    /// This value is in meters, while the other three events in this region carry seconds.
    /// </summary>
    public LocalDangerZoneDistanceEventArgs(int meters)
      : base(new object[] { meters })
    { }
  }

  /// <summary>
  /// The danger zone time (in seconds) has changed.
  /// </summary>
  [Serializable]
  public class LocalDangerZoneTimeEventArgs : PublishableEventArgs
  {
    public LocalDangerZoneTimeEventArgs(int seconds)
      : base(new object[] { seconds })
    { }
  }
  #endregion
}
