/*
 * Draws the closest-point-of-approach geometry for one radar target as three lines: from own
 * vessel to its position after TCPA seconds, across to the target's position after the same time,
 * and back to the target. Own-vessel data comes from the canvas when it implements IVesselInfo,
 * otherwise from SharedModuleManager.VoyageHandler. In relative motion mode, with both canvas
 * interfaces present, the target's position and course are rebuilt from relative values plus own
 * heading. Draw does nothing until SetTarget supplies a target. Each draw re-checks whether the
 * target is approaching and tells the canvas through CPACheck when that changes.
 */
using System;
using System.Drawing;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Common.ServicePluginInterfaces;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
// in place to avoid ambigious reference of 'Target'
using Target = Torrimex.Navsuite.RadarServer.Target;

namespace Torrimex.Navsuite.SharedLocalModules
{
  public class CPASymbol : IShape, ISymbolOnOff, ISymbolSelect, ISymbolIdentity
  {
    #region Constants
    /// <summary>
    /// Hit-test radius in device units, passed to InCircle by Contains.
    /// </summary>
    private const int Radius = 10;
    #endregion

    #region Fields
    private GlobePoint _Pos = GlobePoint.Zero;

    private bool _Selected;
    private Target _Target = null;
    /// <summary>
    /// Holds the last result of CheckIfTowardsCPA; starting at true means a first result of false
    /// still reaches the canvas through CPACheck.
    /// </summary>
    private bool _Enable = true;
    /// <summary>
    /// Null when the canvas does not implement IVesselInfo, in which case the vessel getters fall
    /// back to VoyageHandler.
    /// </summary>
    private IVesselInfo vInfo;
    private int _Group;
    private Canvas _Canvas;
    /// <summary>
    /// Null when the canvas does not implement IRadarSettings; then On uses _On and target values
    /// are always taken as true values.
    /// </summary>
    private IRadarSettings _Settings;
    #endregion

    #region Utility functions
    /// <summary>
    /// In relative mode the target is placed by travelling from own position along relative bearing
    /// / 10 plus own heading for RelDistance metres, e.g. RelBearing 450 with heading 90 gives 135
    /// degrees; otherwise the server's Position is used.
    /// </summary>
    private GlobePoint GetTargetPosition()
    {
      if (_Target == null)
        return GlobePoint.Zero;

      if (_Settings != null && vInfo != null)
      {
        if (_Settings.MotionMode == MotionEnum.Relative)
        {
          IGlobeCalc globecalc = GlobeCalc.Instance(Curve.Geodetic);

          return globecalc.Travel(vInfo.VesselPosition,
            Angle.Deg(Convert.ToDouble(_Target.TargetStruct.RelBearing) / 10.0 + vInfo.VesselHeading.InDeg),
            Distance.Meters(_Target.TargetStruct.RelDistance));
        }
      }

      return _Target.Position;
    }

    /// <summary>
    /// Same scaling as the bearing: RelCourse 3550 with heading 20 gives 375.0, and in true mode
    /// TrueCourse 900 gives 90.0.
    /// </summary>
    private double GetTargetTrueCourse()
    {
      if (_Target == null)
        return 0.0;

      if (_Settings != null && vInfo != null)
      {
        if (_Settings.MotionMode == MotionEnum.Relative)
        {
          return Convert.ToDouble(_Target.TargetStruct.RelCourse) / 10.0 + vInfo.VesselHeading.InDeg;
        }
      }

      return Convert.ToDouble(_Target.TargetStruct.TrueCourse) / 10.0;
    }

    private Vector GetVesselCourse()
    {
      return vInfo != null ? vInfo.VesselVector : SharedModuleManager.VoyageHandler.Ground;
    }

    private GlobePoint GetVesselPosition()
    {
      return vInfo != null ? vInfo.VesselPosition : SharedModuleManager.VoyageHandler.Position;
    }

    private Angle GetVesselHeading()
    {
      return vInfo != null ? vInfo.VesselHeading : SharedModuleManager.VoyageHandler.Heading;
    }
    #endregion

    #region Constructors
    public CPASymbol(Canvas canvas)
    {
      _Canvas = canvas;
      vInfo = canvas as IVesselInfo;
      _Settings = canvas as IRadarSettings;
      // The group number selects the RadarTargetResources set that supplies the CPA pens in Draw.
      _Group = canvas.ResourceGroupNumber("Target"); // HACK!
    }
    #endregion

    bool _On = false;
    #region ISymbolOnOff Members

    /// <summary>
    /// With radar settings present this follows their ShowCPA and the setter has no visible effect;
    /// only without settings does the stored _On decide.
    /// </summary>
    public bool On
    {
      get
      {
        if (_Settings != null)
        {
          return _Settings.ShowCPA;
        }
        else
          return _On;
      }
      set
      {
        _On = value;
      }
    }

    #endregion

    #region IShape Members
    public string Label
    {
      get
      {
        return "";
      }
      set
      {
      }
    }

    /// <summary>
    /// Hits when the point is within Radius of _Pos, the target's server position or own vessel
    /// position; never with no target.
    /// </summary>
    public bool Contains(IGlobeContext g, GlobePoint pos)
    {
      if (_Target == null)
        return false;
      else if (vInfo != null)
        return ((g.InCircle(_Pos, Radius, g.ToDev(pos)) || g.InCircle(_Target.Position, Radius, g.ToDev(pos))) ||
               g.InCircle(vInfo.VesselPosition, Radius, g.ToDev(pos)));
      else
        return ((g.InCircle(_Pos, Radius, g.ToDev(pos)) || g.InCircle(_Target.Position, Radius, g.ToDev(pos))) ||
               g.InCircle(SharedModuleManager.VoyageHandler.Position, Radius, g.ToDev(pos)));
    }

    public void Move(GlobePoint pos)
    {
    }

    public void OnRemove()
    {
    }

    public void Draw(IGlobeContext g)
    {
      if (!On)
        return;
      if (_Target == null)
        return;

      // Must run before the _Enable test so the flag reflects the target data being drawn now.
      CheckIfTowardsCPA();

      if (!_Enable)
        return;

      GlobePoint vesPos = GetVesselPosition();
      Vector vesCourse = GetVesselCourse();

      double targetTrueCourse = GetTargetTrueCourse();
      GlobePoint tarPos = GetTargetPosition();
      // Speed uses the same scale of ten, e.g. 125 becomes 12.5 for the target vector.
      double tarSpeed = Convert.ToDouble(_Target.TargetStruct.TrueSpeed) / 10.0;
      Vector tarCourse = new Vector(targetTrueCourse, tarSpeed);
      IGlobeCalc calc = GlobeCalc.Instance(Curve.Geodetic);
      // Both predictions use the same TCPA seconds, so the middle line joins where the two craft
      // are expected to be at the same moment.
      GlobePoint vesselCPA = calc.Travel(vesPos, vesCourse, Duration.Seconds(_Target.TargetStruct.TCPA));
      GlobePoint targetCPA = calc.Travel(tarPos, tarCourse, Duration.Seconds(_Target.TargetStruct.TCPA));

      // Pen and brush changes are undone by Restore at the end so they do not affect later shapes.
      IGraphicsSettings save = g.Save();
      RadarTargetResources resources = RadarTargetResources.Instance(_Group);
      g.Brush = null;
      g.Pen = !_Selected ? resources.GetSharedPen(RadarTargetColorEnum.CPALine) :
        resources.GetSharedPen(RadarTargetColorEnum.CPALineSelected);

      g.DrawLine(vesPos, vesselCPA, -1);
      g.DrawLine(vesselCPA, targetCPA, -1);
      g.DrawLine(targetCPA, tarPos, -1);

      g.Restore(save);
    }

    #endregion

    #region ISymbolSelect Members

    public bool Selected
    {
      get
      {
        return _Selected;
      }
      set
      {
        _Selected = value;
      }
    }

    #endregion

    #region ISymbolID

    public string SymbolID
    {
      get { return _Target != null ? _Target.ServerID.ToString() : String.Empty; }
    }

    public Type SymbolType
    {
      get { return this.GetType(); }
    }

    #endregion

    public Target GetTarget()
    {
      return _Target;
    }

    public void SetTarget(Target t)
    {
      _Target = t;
    }

    private void CheckIfTowardsCPA()
    {
      // Enabled only with a target, a TCPA of zero or more and the TowardsCPA flag set; a negative
      // TCPA disables the symbol.
      bool enable = _Target != null && _Target.TargetStruct.TCPA >= 0 && _Target.TargetStruct.TowardsCPA ? true : false;
      // CPACheck is called only on a change, not on every draw.
      if (_Enable != enable)
      {
        _Enable = enable;
        // update cpa layer
        _Canvas.CPACheck(_Enable);
      }
    }
  }
}
