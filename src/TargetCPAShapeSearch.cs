/*
 * Layer search predicate that matches every CPASymbol whatever its position, letting a layer
 * search test whether a CPA shape is present; the `is` test is false for null, so a null shape
 * never matches.
 */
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
  public class TargetCPAShapeExistanceSearch : Layer.ISearch
  {
    public TargetCPAShapeExistanceSearch()
    {
    }

    #region ISearch Members

    public bool Match(IShape shape)
    {
      return shape is CPASymbol && shape != null;
    }

    #endregion
  }
}
