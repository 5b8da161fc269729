/*
 * Defines an event whose only payload element is the given hashtable of links to remove.
 */
using System;
using System.Collections;

using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
  [Serializable]
  public class UnlinkRoutePointShapeEventArgs : PublishableEventArgs
  {
    public UnlinkRoutePointShapeEventArgs(Hashtable unlink)
      : base(new object[] { unlink} )
    { }
  }
}
