/*
 * Draws a target's track history as a smooth curve through a list of positions, with the curve
 * tension read from RadarHandler on every draw. The list is stored by reference, so changes made
 * by its owner appear on the next draw; OnRemove drops it, after which Draw paints nothing.
 * Contains matches only positions equal to a stored point, not points near the curve.
 */
using System;
using System.Collections.Generic;
using Quasaren.Core.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.Common.ResourcesCommon;
using Torrimex.Navsuite.SharedUI;
using System.Drawing;
using Quasaren.Core.Monads;


namespace Torrimex.Navsuite.SharedLocalModules
{
  public class HistorySymbol : IShape, ISymbolIdentity
  {
    #region Fields
    private string _ID;
    private List<GlobePoint> _Positions;
    private int _Group;
    /// <summary>
    /// The 0.9 start value is overwritten at the start of every Draw.
    /// </summary>
    private float _Tension = 0.9f;
    private IRadarSettings _Settings;
    #endregion

    #region Properties
    public int ResourceGroupNumber
    {
      get { return _Group; }
    }
    #endregion

    /// <summary>
    /// A constructor that does some common initialisation
    /// </summary>
    public HistorySymbol(string id, List<GlobePoint> positions, Canvas canvas)
    {
      _ID = id;
      // Stored by reference, not copied.
      _Positions = positions;
      _Settings = canvas as IRadarSettings;
      _Group = canvas.ResourceGroupNumber("Target"); // HACK!
    }

    #region IShape Members

    public void OnRemove()
    {
      _Positions = null;
    }

    /// <summary>
    /// Uses List equality, so a click must equal a stored GlobePoint exactly; the context is not
    /// used.
    /// </summary>
    public bool Contains(IGlobeContext g, GlobePoint p)
    {
      return _Positions.Contains(p);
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

    public void Move(GlobePoint pos)
    {
    }
    #endregion

    #region IDraw Members
    public void Draw(IGlobeContext g)
    {
      _Tension = SharedModuleManager.RadarHandler.TargetHistoryCurveTension;
      IGlobeCalc gc = GlobeCalc.Instance(Curve.Geodetic);
      IGraphicsSettings save = g.Save();

      g.Pen = g.GetSharedPen((int)RadarTargetColorEnum.TargetHistory);
      g.Brush = g.GetSharedBrush((int)RadarTargetColorEnum.TargetHistoryFill);

      // Restores before returning so the saved graphics state is never left unbalanced.
      if (_Positions == null)
      {
        g.Restore(save);
        return;
      }

      GlobePoint[] gp = _Positions.ToArray();
      int count = gp.Length;

      // A curve needs at least two points; with zero or one nothing is drawn.
      if (count > 1)
      {
        Point[] p = new Point[count];
        for (int i = 0; i < count; i++)
        {
          p[i] = g.ToDev(gp[i]);
        }
        // Any exception from DrawCurve is swallowed, so a bad curve only skips this history and
        // Restore still runs.
        try
        {
          g.Graphics.DrawCurve(g.Pen, p, _Tension);
        }
        catch (Exception)
        {
        }
      }
      g.Restore(save);
    }

    #endregion

    #region ISymbolID Members

    public string SymbolID
    {
      get { return _ID; }
    }

    public Type SymbolType
    {
      get { return GetType(); }
    }

    #endregion
  }
}
