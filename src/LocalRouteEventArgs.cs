/*
 * Defines two route events. The first packs a route id, an event type and an optional settings id,
 * in that order. The second requests a refresh of route shapes and carries no payload.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  #region Route events
  /// <summary>
  /// Summary description for LocalRouteEventArgs.
  /// </summary>
  [Serializable]
  public class LocalRouteEventArgs : PublishableEventArgs
  {
    public LocalRouteEventArgs(Guid id, LocalRouteEventTypeEnum type, string settingsID = null)
      : base(new object[] { id, type, settingsID })
    { }
  }

  [Serializable]
  public class LocalRefreshRouteShapes : PublishableEventArgs
  {
    public LocalRefreshRouteShapes()
      : base(new object[0])
    { }
  }
  #endregion
}
