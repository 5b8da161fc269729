/*
 * Draws AIS ship symbols on the chart canvas through a chain of drawer objects. Each AISDrawSymbol
 * tests a ship with CheckCondition and either draws it with SelfDraw or hands it to its Next
 * drawer. AISDrawActiveSymbol renders a scaled and rotated ship outline, with guard-zone fill,
 * selection corners, a dotted track history, a projected course line and an ID label where they
 * apply. AISDrawDangerousSymbol first draws a pulsing ring and optional closest-approach lines,
 * then draws the active outline through its base class. Pens and brushes come from the shared
 * AISResources instance and are assigned to the globe context before drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// Base of the chain. A subclass that keeps the default CheckCondition matches no ship and only
    /// forwards it to Next.
    /// </summary>
    internal abstract class AISDrawSymbol : DisposableBase, IAISDrawSymbol
    {
        /// <summary>
        /// Drawer tried when this one's condition fails. When it is null the chain ends, and a ship
        /// no drawer claimed stays undrawn.
        /// </summary>
        private IAISDrawSymbol _Next = null;
        protected Canvas _Canvas = null;

        /// <summary>
        /// Animation starts off. AISDrawDangerousSymbol switches it on in its own constructor.
        /// </summary>
        public AISDrawSymbol()
        {
            _AnimationEnabled = false;
        }
        public AISDrawSymbol(Torrimex.Navsuite.UICanvas.Canvas canvas)
            : this()
        {
            _Canvas = canvas;
        }

        public Canvas Canvas
        {
            get { return _Canvas; }
            set { _Canvas = value; }
        }
        public IAISDrawSymbol Next
        {
            get { return _Next; }
            set { _Next = value; }
        }
        /// <summary>
        /// Read by SelfDraw overrides. When it is false, AISDrawDangerousSymbol keeps its ring
        /// radius fixed instead of switching it with the animate flag.
        /// </summary>
        protected bool _AnimationEnabled;
        public bool AnimationEnabled
        {
            get { return (_AnimationEnabled); }
            set { _AnimationEnabled = value; }
        }

        /// <summary>
        /// Stops at the first drawer whose CheckCondition is true, so the order of the chain sets
        /// precedence. With no canvas nothing is drawn and the ship is not passed on. Any exception
        /// from this drawer or a later one is caught and discarded here, so the caller never sees
        /// it.
        /// </summary>
        public void Draw(AISRemoteShipInfo source, IGlobeContext g, bool animate)
        {
            try
            {
                if (_Canvas == null) return;
                if (CheckCondition(source, g))
                    SelfDraw(source, g, animate);
                else
                    if (_Next != null)
                        _Next.Draw(source, g, animate);
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the item's ID equals the handler's selected key, adds short lines forming L-shaped
        /// brackets at all four corners, 20 to 30 and 25 to 35 units from the centre. Each line is
        /// closed as its own figure, so the path does not join them into one shape. The lines are
        /// in symbol units, so they are scaled and rotated with the outline once the caller
        /// transforms the path. Returns false for a null path or item, when nothing is selected, or
        /// for any other ship.
        /// </summary>
        protected bool AddSelection(AISRemoteShipInfo item, GraphicsPath path)
        {
            if (path == null || item == null) return false;

            bool selected = false;
            AISHandler ahandler = SharedModuleManager.AISHandler;
            if (string.IsNullOrEmpty (ahandler.SelectedAISSourceKey)==false)
            {
                if(item.ID.Equals(ahandler.SelectedAISSourceKey)){

                path.AddLine(20, 35, 30, 35);
                path.CloseFigure();
                path.AddLine(30, 35, 30, 25);
                path.CloseFigure();
                path.AddLine(20, -35, 30, -35);
                path.CloseFigure();
                path.AddLine(30, -35, 30, -25);
                path.CloseFigure();
                path.AddLine(-20, -35, -30, -35);
                path.CloseFigure();
                path.AddLine(-30, -35, -30, -25);
                path.CloseFigure();
                path.AddLine(-20, 35, -30, 35);
                path.CloseFigure();
                path.AddLine(-30, 35, -30, 25);
                path.CloseFigure();
                path.AddLine(-30, 35, -30, 25);
                path.CloseFigure();
                selected = true;
                }
            }
            return selected;
        }
        /// <summary>
        /// The default matches no ship, so an unmodified drawer always forwards to Next.
        /// </summary>
        protected virtual bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            return false;
        }

        protected virtual void SelfDraw(AISRemoteShipInfo source, IGlobeContext g, bool animate)
        {

        }

        /// <summary>
        /// Maps the five known ship types to their palette entries; every other type gets Unknown.
        /// </summary>
        public static AISColorEnum GetShipColor(AISShipType type)
        {
            switch (type)
            {
                case AISShipType.Hi_Speed:
                    return AISColorEnum.High_Speed;
                case AISShipType.Tug:
                    return AISColorEnum.Tug;
                case AISShipType.Passenger:
                    return AISColorEnum.Passenger;
                case AISShipType.Cargo:
                    return AISColorEnum.Cargo;
                case AISShipType.Tanker:
                    return AISColorEnum.Tanker;
                default:
                    return AISColorEnum.Unknown;
            }
        }
        /// <summary>
        /// Builds the transform from symbol units to device pixels. Each call prepends, so a point
        /// is first rotated, then scaled, then moved to the ship's screen position. The angle is
        /// the heading minus the canvas azimuth: on a chart at azimuth 30, a ship heading 90 is
        /// turned 60 degrees. True heading is used only when PositionAccuracy is set, otherwise
        /// course over ground; with neither, the symbol is not rotated.
        /// </summary>
        protected System.Drawing.Drawing2D.Matrix CreateScaledAndOrientedMatrix(AISRemoteShipInfo item, Point point, float scaleX, float scaleY)
        {
             Matrix transformPath = new Matrix();
            transformPath.Translate(point.X, point.Y);
            transformPath.Scale(scaleX, scaleY);
            if (item.TrueHeading != null && item.PositionAccuracy )
                transformPath.Rotate((float)(item.TrueHeading.Value.InDeg - _Canvas.Azimuth.InDeg));
            else
                if (item.GroundVector != null)
                    transformPath.Rotate((float)(item.GroundVector.Value.Course.InDeg - _Canvas.Azimuth.InDeg));

            return transformPath;
        }

    }

    internal class AISDrawActiveSymbol : AISDrawSymbol
    {
        /// <summary>
        /// Outline in symbol units: a triangle with its apex at (0,-22) and a stub out to (0,-33).
        /// Negative y is up on screen, so with no rotation the stub points up.
        /// </summary>
        Point[] _Ship = new Point[] { new Point(16, 22), new Point(0, -22), new Point(0, -33), new Point(0, -22), new Point(-16, 22), new Point(16, 22) };

		public AISDrawActiveSymbol(Canvas canvas) : base(canvas) { }
        /// <summary>
        /// Claims every active ship. AISShape places the dangerous drawer ahead of this one, so
        /// dangerous ships are claimed there first.
        /// </summary>
        protected override bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            return (source.CurrentState.IsActive);
        }
        
        protected override void SelfDraw(AISRemoteShipInfo item, IGlobeContext g, bool animate)
        {
            if (g == null) return;

            Graphics graphics = g.Graphics;
            if (graphics == null) return;

            AISHandler ahandler = SharedModuleManager.AISHandler;

            item.CheckState();
            bool inGz = item.CurrentState.IsInGZ;
            Point point = g.ToDev(item.Position.Value);
            // A brush is set only for ships inside the guard zone. Otherwise it is null and
            // FillPath below is skipped.
            g.Brush = inGz ? Torrimex.Navsuite.SharedUI.AISResources.Instance(0).GetSharedBrush(AISColorEnum.GuardZone) : null;
            g.Pen = Torrimex.Navsuite.SharedUI.AISResources.Instance(0).GetSharedPen(GetShipColor(item.ShipType));
            // At a scale of 0.6, the apex at 22 units lands 13.2 pixels from the ship's screen
            // point.
            Matrix transformPath = CreateScaledAndOrientedMatrix(item, point, 0.6f, 0.6f);
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(_Ship);
            path.CloseFigure();

            // Selection corners are added before the transform, so they rotate and scale together
            // with the outline.
            bool selected = AddSelection(item, path);
            
            path.Transform(transformPath);           
            graphics.DrawPath(g.Pen, path);
            if (inGz) graphics.FillPath(g.Brush, path);
           
            if (ahandler.TrackingHistoryOn && selected)
            {
                
                // The pen is a shared resource, so its dash style is saved and restored around the
                // dotted track, leaving later drawers with the original style.
                DashStyle oldStyle = g.Pen.DashStyle;
                g.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                GlobePoint[] ps = item.Positions;
                int len = ps.Length;
                // Segments join consecutive stored positions starting at index 1. One position
                // draws nothing, and n positions draw n-1 segments.
                if (len > 0)
                {
                    for (int i = 1; i < len; i++)
                        g.DrawLine(ps[i - 1], ps[i]);
                }
                g.Pen.DashStyle = oldStyle;
            }

            // Draws a line from the ship to the point its ground vector reaches along a rhumb line
            // in ProjectedTime minutes. Skipped when the feature is off, when the time is zero or
            // less, or when no ground vector is known.
            if (ahandler.ProjectedCourse && ahandler.ProjectedTime > 0 && item.GroundVector != null)
            {
                IGlobeCalc gc = GlobeCalc.Instance(Curve.Loxodrome);
                Duration dur = Duration.Minutes(ahandler.ProjectedTime);
                GlobePoint pos = gc.Travel(item.Position.Value, item.GroundVector.Value, dur);
               
                g.DrawLine(item.Position.Value, pos, 0);
            }
            if (selected)
            {
                // Same mapping as GetShipColor; the ID label is drawn with the ship-type colour.
                AISColorEnum color;
                switch (item.ShipType)
                { 
                    case AISShipType.Hi_Speed:
                        color = AISColorEnum.High_Speed;
                        break;
                    case AISShipType.Tug:
                        color = AISColorEnum.Tug;
                        break;
                    case AISShipType.Passenger:
                        color = AISColorEnum.Passenger;
                        break;
                    case AISShipType.Cargo:
                        color = AISColorEnum.Cargo;
                        break;
                    case AISShipType.Tanker:
                        color = AISColorEnum.Tanker;
                        break;
                    default:
                        color = AISColorEnum.Unknown;
                        break;
                }
                g.Brush = Torrimex.Navsuite.SharedUI.AISResources.Instance(0).GetSharedBrush(color);
                g.DrawText(item.Position.Value, item.ID, 1);
            }
        }
    }

    /// <summary>
    /// Dangerous ships get a warning ring and the active outline, which comes from the inherited
    /// SelfDraw.
    /// </summary>
    internal class AISDrawDangerousSymbol : AISDrawActiveSymbol
    {
        /// <summary>
        /// Ring radius. It stays 0 until SelfDraw runs with animation enabled, then becomes 20 or
        /// 18.
        /// </summary>
        private int _R;

        public AISDrawDangerousSymbol(Canvas canvas) : base(canvas) { _AnimationEnabled = true; }

        protected override bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            return (source.CurrentState.IsDangerous);
        }
        
        protected override void SelfDraw(AISRemoteShipInfo item, IGlobeContext g, bool animate)
        {
            Torrimex.Navsuite.SharedUI.AISResources res = Torrimex.Navsuite.SharedUI.AISResources.Instance(0);
            g.Brush = null;
            g.Pen = res.GetSharedPen(Torrimex.Navsuite.SharedUI.AISColorEnum.Dangerous);
            if (_AnimationEnabled)
            {
                // AISShape flips the animate flag every frame, so the radius alternates 20, 18, 20
                // and the ring pulses. With animation off, the last radius is kept.
                if (animate == true) _R = 20; else _R = 18;
            }
            g.DrawCircle(item.Position.Value, _R);
            // Draws a solid line from own ship to its closest-approach point, a dotted line
            // between the two ships' closest-approach points, and a solid line back to the
            // target's current position.
            if (_ShowCPAGraphic)
            {
                VoyageHandler shipHandler = SharedModuleManager.VoyageHandler;
                GlobePoint cpaPosOwn, cpaPosTarget;
                Distance cpa;
                Duration tcpa;
                IGlobeCalc gc = GlobeCalc.Instance(Curve.Loxodrome);
                // Both ships are projected along their ground vectors on a rhumb line. tcpa and
                // cpa are returned as well, but only the two positions are used for drawing.
                gc.ClosestApproach(shipHandler.Position, shipHandler.Ground, item.Position.Value, item.GroundVector.Value, out cpaPosOwn, out cpaPosTarget, out tcpa, out cpa);
                g.DrawLine(shipHandler.Position, cpaPosOwn, 0);
                DashStyle oldStyle = g.Pen.DashStyle;
                g.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                g.DrawLine(cpaPosOwn, cpaPosTarget, 0);
                g.Pen.DashStyle = oldStyle;
                g.DrawLine(cpaPosTarget, item.Position.Value, 0);
            }
            // Draws the active outline over the ring. It replaces the Pen and Brush set above.
            base.SelfDraw(item, g, animate);
        }

        /// <summary>
        /// Read once, when the type is first used; this field does not see later changes to the
        /// feature setting.
        /// </summary>
        private static bool _ShowCPAGraphic = AppSettingsHelper.Feature("+CPA");

    }
}
