/*
 * Defines an event covering several user objects at once. It packs the ids, the event type and a
 * settings id (null by default), in that order.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Summary description for LocalMultiUserObjectEventArgs.
  /// </summary>
  [Serializable]
  public class LocalMultiUserObjectEventArgs : PublishableEventArgs
  {
    public LocalMultiUserObjectEventArgs(Guid[] ids, LocalUserObjectEventTypeEnum type, string settingsID = null)
      : base(new object[] { ids, type, settingsID })
    { }
  }
}
