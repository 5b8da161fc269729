/*
 * Two layer search predicates for TargetDetailsSymbol shapes. One hit-tests each shape at a
 * position fixed at construction, using the globe context captured with it; the other ignores
 * position and matches any TargetDetailsSymbol.
 */
using System;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Quasaren.Navsuite.Common.ServicePluginInterfaces;
using static Torrimex.Navsuite.UICanvas.Layer;
using Torrimex.Navsuite.Common.ServicePluginInterfaces;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.EventMediatorPublishableEvents.EventFacetsNearOwnPosition;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.Common.ResourcesCommon;
// in place to avoid ambigious reference of 'Target'
using Target = Torrimex.Navsuite.RadarServer.Target;

namespace Torrimex.Navsuite.SharedLocalModules
{
  public class TargetDetailsShapeSearch : Layer.ISearch
  {
    private GlobePoint _Pos;
    private IGlobeContext _GlobeContext;

    public TargetDetailsShapeSearch(IGlobeContext globeContext, GlobePoint pos)
    {
      _Pos = pos;
      _GlobeContext = globeContext;
    }

    #region ISearch Members

    public bool Match(IShape shape)
    {
      // The hit test runs on every shape before the type check, so each shape's own Contains
      // decides the hit and only TargetDetailsSymbol hits count.
      if (shape.Contains(_GlobeContext, _Pos))
        return (shape is TargetDetailsSymbol ? true : false);
      else
        return false;
    }

    #endregion
  }

  public class TargetDetailsShapeExistanceSearch : Layer.ISearch
  {
    public TargetDetailsShapeExistanceSearch()
    {
    }

    #region ISearch Members

    public bool Match(IShape shape)
    {
      // Position-free match; the null check adds nothing because `is` is already false for null.
      return shape is TargetDetailsSymbol && shape != null;
    }

    #endregion
  }
}
