/*
 * Layer search predicate that matches TargetSymbol shapes containing a given position. The globe
 * context and position captured at construction are passed to each shape's Contains, so the hit
 * rule is the shape's own.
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
using Target=Torrimex.Navsuite.RadarServer.Target;

namespace Torrimex.Navsuite.SharedLocalModules
{
  public class TargetShapeSearch : Layer.ISearch
  {
    private GlobePoint _Pos;
    private IGlobeContext _GlobeContext;

    public TargetShapeSearch(IGlobeContext globeContext, GlobePoint pos)
    {
      _Pos = pos;
      _GlobeContext = globeContext;
    }

    #region ISearch Members

    public bool Match(IShape shape)
    {
      // Contains is asked first; a hit on any other shape type still returns false.
      if (shape.Contains(_GlobeContext, _Pos))
        return (shape is TargetSymbol ? true : false);
      else
        return false;
    }
        
    #endregion
  }
}
