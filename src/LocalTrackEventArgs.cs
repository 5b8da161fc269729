/*
 * Defines two track events. The first packs a track id and an event type; unlike the route event,
 * it has no settings id. The second requests a refresh of track shapes and carries no payload.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  #region Track events
  /// <summary>
  /// Summary description for LocalTrackEventArgs.
  /// </summary>
  [Serializable]
  public class LocalTrackEventArgs : PublishableEventArgs
  {
    public LocalTrackEventArgs(Guid id, LocalTrackEventTypeEnum type)
      : base(new object[] { id, type })
    { }
  }

  [Serializable]
  public class LocalRefreshTrackShapes : PublishableEventArgs
  {
    public LocalRefreshTrackShapes()
      : base(new object[0])
    { }
  }
  #endregion
}
