/*
 * Defines two user object events. The first packs an id, an event type and a settings id; here the
 * settings id has no default and must be passed. The second requests a refresh of user object
 * shapes and carries no payload.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Summary description for LocalUserObjectEventArgs.
  /// </summary>
  [Serializable]
  public class LocalUserObjectEventArgs : PublishableEventArgs
  {
    public LocalUserObjectEventArgs(Guid id, LocalUserObjectEventTypeEnum type, string settingsID )
      : base(new object[] { id, type, settingsID } )
    { }
  }

  [Serializable]
  public class LocalRefreshUserObjectShapes : PublishableEventArgs
  {
    public LocalRefreshUserObjectShapes()
      : base(new object[0])
    { }
  }
}
