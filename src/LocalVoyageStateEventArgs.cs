/*
 * Defines a voyage state event. The extra arguments travel as one nested array, so the payload
 * always has two elements: the state, then the array.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.VoyageControl;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Summary description for LocalVoyageStateEventArgs.
  /// </summary>
  [Serializable]
  public class LocalVoyageStateEventArgs : PublishableEventArgs
  {
    public LocalVoyageStateEventArgs(VoyageState state, params object[] args)
      : base(new object[] { state, args })
    { }
  }
}
