/*
 * Defines an underway event that packs a string id and then the underway flag into its payload.
 */
using System;

using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Summary description for LocalUnderwayEventArgs.
  /// </summary>
  [Serializable]
  public class LocalUnderwayEventArgs : PublishableEventArgs
  {
    public LocalUnderwayEventArgs(string id, bool isUnderway)
      : base(new object[] { id, isUnderway })
    { }
  }
}
