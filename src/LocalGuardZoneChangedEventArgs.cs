/*
 * Defines a guard zone change event with no payload; it passes an empty argument array to the base
 * class.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Summary description for LocalGuardZoneChangedEventArgs.
  /// </summary>
  [Serializable]
  public class LocalGuardZoneChangedEventArgs : PublishableEventArgs
  {
    public LocalGuardZoneChangedEventArgs()
      : base(new object[0])
    {
    }
  }
}
