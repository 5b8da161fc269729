/*
 * Map overlays for the AIS layer, each a subclass of AISDrawSymbol that overrides CheckCondition
 * to decide whether it applies and SelfDraw to paint through the globe context. Per-ship symbols
 * outline lost vessels and pop up a text box for the ship under the cursor, while others draw
 * own-ship range rings, the guard zone circle and a simulation banner, all driven by settings read
 * through SharedModuleManager. Each draw assigns the context's shared Pen and Brush just before
 * the matching call, so the order of those assignments decides which colour is used. Most SelfDraw
 * bodies return early when the context or its Graphics is null, and on the non-animated pass when
 * _AnimationEnabled is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.Common.UnitConversion;
using System.Windows.Forms;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// Draws a lost ship as a scaled, rotated triangle outline with a crossbar, and adds its ID as
    /// a label when AddSelection returns true.
    /// </summary>
    internal class AISDrawLostSymbol : AISDrawSymbol
    {
        public AISDrawLostSymbol(Canvas canvas): base(canvas) { }

        protected override bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            return source.CurrentState.IsLost;
        }

        /// <summary>
        /// The outline is in symbol-local pixels: apex at (0,-22), base corners at (16,22) and
        /// (-16,22), and a closing point back at the first corner; before rotation negative y
        /// points up on screen.
        /// </summary>
        Point[] _Ship = { new Point(16, 22), new Point(0, -22), new Point(-16, 22), new Point(16, 22) };
        
        protected override void SelfDraw(AISRemoteShipInfo item, IGlobeContext g, bool animate)
        {
            // With animation enabled, only the animated pass draws; with it disabled, every pass
            // draws.
            if (_AnimationEnabled && !animate) return;

            // Stops drawing once the ship has been silent longer than GoneTimeOutInSec, even if
            // the state filters have not yet moved it to the gone state.
            if ((DateTime.UtcNow - item.UpdateTime).TotalSeconds > SharedModuleManager.AISHandler.GoneTimeOutInSec) return;

            if (g == null)
                return;

            Graphics gfx = g.Graphics;
            if (gfx == null)
                return;

            Point pos = g.ToDev(item.Position.Value);
            g.Brush = null;
            g.Pen = AISResources.Instance(0).GetSharedPen(GetShipColor(item.ShipType));
            // A factor of 0.6 shrinks the 32 by 44 pixel outline to about 19 by 26 pixels before
            // orientation is applied.
            System.Drawing.Drawing2D.Matrix matrix = CreateScaledAndOrientedMatrix(item, pos, 0.6f, 0.6f);
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(_Ship);
            path.CloseFigure();
            path.AddLine(-16, 0, 16, 0);
            path.CloseFigure();

            // AddSelection receives the path before it is transformed, and its result decides
            // whether the ID label is drawn below.
            bool isAdded = AddSelection(item, path);
            path.Transform(matrix);
            gfx.DrawPath(g.Pen, path);

            if (isAdded)
            {
                g.Brush = AISResources.Instance(0).GetSharedBrush(AISColorEnum.Navy);
                g.DrawText(item.Position.Value, item.ID, 1, -1);
            }
        }
    }
    /// <summary>
    /// Gone ships match this symbol, but it draws nothing for them.
    /// </summary>
    internal class AISDrawGoneSymbol : AISDrawSymbol
    {
        public AISDrawGoneSymbol(Canvas canvas) : base(canvas) { }

        protected override bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            return source.CurrentState.IsGone;
        }

        protected override void SelfDraw(AISRemoteShipInfo source, IGlobeContext g, bool animate)
        {
            // no need to draw for Gone states
        }
    }
    internal class AISDrawDetailsSymbol : AISDrawSymbol
    {
        public AISDrawDetailsSymbol(Canvas canvas) : base(canvas) { }

        /// <summary>
        /// Matches the ship whose device position lies within radius 15 of the cursor, as tested by
        /// the canvas InCircle helper.
        /// </summary>
        protected override bool CheckCondition(AISRemoteShipInfo item, IGlobeContext g)
        {
            GlobePoint cursor = _Canvas.CursorPosition();
            Point shipPos = g.ToDev(item.Position.Value);
            return _Canvas.InCircle(cursor, 15, shipPos);
        }

        protected override void SelfDraw(AISRemoteShipInfo item, IGlobeContext g, bool animate)
        {
            if (_AnimationEnabled && !animate) return;

            if (g == null)
                return;

            Graphics gfx = g.Graphics;
            if (gfx == null)
                return;

            AISResources res = AISResources.Instance(0);
            g.Pen = res.GetSharedPen(AISColorEnum.Black);
            g.Brush = res.GetSharedBrush(AISColorEnum.White);

            Point shipPos = g.ToDev(item.Position.Value);

            string info = item.ToString();

            SizeF textSize = gfx.MeasureString(info, _Canvas.Font, new PointF(0, 0), StringFormat.GenericDefault);
            Size textSizeInt = textSize.ToSize();
            // ToSize truncates the measured size, so 2 pixels are added to each side; for example
            // 80.6 by 15.3 becomes 80 by 15 and then 82 by 17.
            textSizeInt.Width += 2;
            textSizeInt.Height += 2;

            // The box starts with its top-left corner at the ship; RectUtils.Fit is given the
            // visible clip area and this box and returns the corner that is actually used.
            Rectangle rct = new Rectangle(shipPos, textSizeInt);
            Rectangle winrct = new Rectangle(0, 0, Convert.ToInt32(gfx.VisibleClipBounds.Width), Convert.ToInt32(gfx.VisibleClipBounds.Height));
            Point adjusted = Torrimex.Navsuite.UICanvas.RectUtils.Fit(winrct, rct);
            RectangleF rctf = new RectangleF(adjusted, textSizeInt);

            // The white background must be filled before the brush is switched to black, or the
            // text would be painted over.
            g.Graphics.FillRectangle(g.Brush, rctf);

            g.Brush = res.GetSharedBrush(AISColorEnum.Black);
            gfx.DrawString(info, _Canvas.Font, g.Brush, rctf.X, rctf.Y);
        }
    }

    /// <summary>
    /// Draws concentric rings around own ship, as many as the AISHandler.RangeRings setting, spaced
    /// by a rounded distance taken from the current map scale, and labels each ring at its northern
    /// point.
    /// </summary>
    internal class AISDrawRangeRingsSymbol : AISDrawSymbol
    {
        /// <summary>
        /// Thresholds in small units; the row is chosen by the large-distance unit and the column
        /// by the small-distance unit. A 100-pixel span longer than the chosen threshold switches
        /// the ring spacing to large units.
        /// </summary>
        static int[,] _Boundary = {  {2025,6076,1851},
                                    {1759,5279,1608},
                                    {1093,3280,999}};

        public AISDrawRangeRingsSymbol(Canvas canvas)
            : base(canvas)
        { }

        /// <summary>
        /// Chooses the ring spacing: the ground distance of 100 pixels, converted to the user's
        /// small unit or, past the threshold, to the large unit, then rounded down to one leading
        /// digit. For example, 370 m shown in meters below the threshold gives pow10 100 and a
        /// spacing of 300 m, and 3.7 NM in nautical miles gives 3 NM.
        /// </summary>
        private Distance GetScaleUnitDistance(Canvas canvas)
        {
            Distance scaleUnitDistance = Distance.Meters(100.0 / canvas.Resolution);

            NauticalFormatProvider fp = NauticalFormatProvider.Instance;

            DistanceUnitsSmall sUnit;
            switch (fp.GetUnitInfo("DistanceSmall").CurrentDisplayUnit)
            {
                case "Meters":
                    sUnit = DistanceUnitsSmall.Meters;
                    break;
                case "Yards":
                    sUnit = DistanceUnitsSmall.Yards;
                    break;
                default:
                    sUnit = DistanceUnitsSmall.Feet;
                    break;
            }

            DistanceUnitsLarge lUnit;
            switch (fp.GetUnitInfo("DistanceLarge").CurrentDisplayUnit)
            {
                case "Kilometers":
                    lUnit = DistanceUnitsLarge.Kilometers;
                    break;
                case "Miles":
                    lUnit = DistanceUnitsLarge.Miles;
                    break;
                default:
                    lUnit = DistanceUnitsLarge.NauticalMiles;
                    break;
            }

            // The unit enums are used minus one as indices, so only values 1 to 3 stay inside the
            // 3 by 3 table; any other value throws IndexOutOfRangeException.
            int defaultDist = _Boundary[(int)lUnit - 1, (int)sUnit - 1];

            // SelfDraw multiplies Resolution by meters to get pixels, so this is the number of
            // meters covered by 100 pixels.
            double actual = 100.0 / canvas.Resolution;
            double actualInSmallUnits = actual;

            if (sUnit == DistanceUnitsSmall.Feet)
                actualInSmallUnits /= 0.3048;
            else if (sUnit == DistanceUnitsSmall.Yards)
                actualInSmallUnits /= 0.9144;

            bool useLargeUnits = actualInSmallUnits > defaultDist;

            if (useLargeUnits)
            {
                if (lUnit == DistanceUnitsLarge.Miles)
                    actualInSmallUnits = actual / 1609.344;
                else if (lUnit == DistanceUnitsLarge.NauticalMiles)
                    actualInSmallUnits = actual / 1852.0;
                else
                    actualInSmallUnits = actual / 1000.0;
            }

            // pow10 is the largest power of ten not above the value, and decreased keeps only the
            // leading digit; for example 5280 ft gives pow10 1000 and 5000.
            double pow10 = Math.Pow(10, Math.Floor(Math.Log10(actualInSmallUnits)));
            double decreased = pow10 * Math.Floor(actualInSmallUnits / pow10);
            double multi = decreased / actualInSmallUnits;

            int displayDist = Convert.ToInt32(decreased);

            // The spacing is written through the setter for the chosen unit, which replaces the
            // meter value assigned at the top.
            if (useLargeUnits)
            {
                if (lUnit == DistanceUnitsLarge.Miles)
                    scaleUnitDistance.InSM = displayDist;
                else if (lUnit == DistanceUnitsLarge.NauticalMiles)
                    scaleUnitDistance.InNM = displayDist;
                else
                    scaleUnitDistance.InKM = displayDist;
            }
            else
            {
                if (sUnit == DistanceUnitsSmall.Feet)
                    scaleUnitDistance.InFeet = displayDist;
                else if (sUnit == DistanceUnitsSmall.Yards)
                    scaleUnitDistance.InYards = displayDist;
                else
                    scaleUnitDistance.InMeters = displayDist;
            }

            return scaleUnitDistance;
        }



        protected override bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            // RangeRings is both the on/off switch and the ring count, so a value of 0 or less
            // draws nothing.
            int displayMode = SharedModuleManager.AISHandler.RangeRings;
            return displayMode > 0;
        }

        protected override void SelfDraw(AISRemoteShipInfo source, IGlobeContext g, bool animate)
        {
            if (_AnimationEnabled && !animate) 
                return;

            if (g == null)
            {
                return;
            }

            if (g.Graphics == null)
            {
                return;
            }
            
            Graphics gfx = g.Graphics;

            IGlobeCalc calc = GlobeCalc.Instance(EllipsoidExtension.Default);
            GlobePoint ownShipPos = SharedModuleManager.VoyageHandler.Position;
            Distance dist = GetScaleUnitDistance(_Canvas);

            g.Pen = AISResources.Instance(0).GetSharedPen(AISColorEnum.ViolateBlue);

            int displayMode = SharedModuleManager.AISHandler.RangeRings;
            int numRings = displayMode;

            // Ring spacing in pixels; ring i is drawn at i times this, so 60 pixels with a setting
            // of 3 gives rings at 60, 120 and 180.
            double ringPixels = Canvas.Resolution * dist.InMeters;
            int pixel = Convert.ToInt32(ringPixels);

            for (int i = 1; i <= numRings; i++)
            {
                pixel = Convert.ToInt32(ringPixels * i);
                g.Brush = null;
                g.DrawCircle(ownShipPos, pixel);

                g.Brush = AISResources.Instance(0).GetSharedBrush(AISColorEnum.ViolateBlue);

                Distance labelDist = i * dist ;
                // The label sits due north of own ship at i times the spacing along the ellipsoid,
                // and its text uses the format that DistFmt picks for that length in meters.
                GlobePoint labelPos = calc.Travel(ownShipPos, Angle.Deg(0), labelDist);

                string info = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(labelDist.InMeters), labelDist.InMeters);

                g.DrawText(labelPos, info, 0, 1);
            }
        }
    }

    /// <summary>
    /// Draws the guard zone as a circle of ProximityRadius meters around own ship, labelled at its
    /// east point with the text LT.Get returns for GZ. It appears under the same condition that
    /// InGZStateFilter uses before it checks ships.
    /// </summary>
    internal class AISDrawGZSymbol : AISDrawSymbol
    {
        private string _Info;
        public AISDrawGZSymbol(Canvas canvas) : base(canvas) 
        {
            _Info = Torrimex.Toolkit.LanguageTranslation.LT.Get("GZ");
        }

        protected override bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            AISHandler handler = SharedModuleManager.AISHandler;
            return (handler.ProximityRadius > 0 && handler.ProximityAlarmOn);
        }

        protected override void SelfDraw(AISRemoteShipInfo source, IGlobeContext g, bool animate)
        {
            if (_AnimationEnabled && !animate) return;

            if (g == null) 
                return;
            
            Graphics gfx = g.Graphics; 
            if (gfx == null) 
                return;
            
            GlobePoint ownShipPos = SharedModuleManager.VoyageHandler.Position;
            Distance dist = Distance.Meters(SharedModuleManager.AISHandler.ProximityRadius);

            IGlobeCalc calc = GlobeCalc.Instance(EllipsoidExtension.Default);

            GlobePoint eastPosition = calc.Travel(ownShipPos, Angle.Deg(90), dist);

            g.Brush = null;
            g.Pen = Torrimex.Navsuite.SharedUI.AISResources.Instance(0).GetSharedPen(AISColorEnum.DarkOlive);
            g.DrawCircle(ownShipPos, dist);

            g.Brush = Torrimex.Navsuite.SharedUI.AISResources.Instance(0).GetSharedBrush(AISColorEnum.DarkOlive);
            g.DrawText(eastPosition, _Info, -1, 0);
        }
    }

    /// <summary>
    /// Shows a translated banner centred at the bottom of the canvas while AIS simulation is on;
    /// the constructor turns on animation for this symbol.
    /// </summary>
    internal class AISDrawSimulateSymbol : AISDrawSymbol
    {
        string _Info;
        Font _BigFont = new Font("Arial", 16, FontStyle.Bold);
        public AISDrawSimulateSymbol(Canvas canvas) : base(canvas)
        {
            _Info = Torrimex.Toolkit.LanguageTranslation.LT.Get("AIS Simulate");
            _AnimationEnabled = true;
        }

        protected override bool CheckCondition(AISRemoteShipInfo source, IGlobeContext g)
        {
            return SharedModuleManager.AISHandler.SimulationOn;
        }

        protected override void SelfDraw(AISRemoteShipInfo source, IGlobeContext g, bool animate)
        {
            if (g == null)
                return;

            Graphics gfx = g.Graphics;
            if (gfx == null)
                return;
            gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            AISResources res = AISResources.Instance(0);
            g.Pen = res.GetSharedPen(AISColorEnum.Black);
            g.Brush = res.GetSharedBrush(AISColorEnum.White);

            SizeF textSize = gfx.MeasureString(_Info, _BigFont, _Canvas.ClientRectangle.Size.Width);
            Size textSizeInt = textSize.ToSize();

            // Shifting right by one halves the spare width to centre the text, so an 800-pixel
            // canvas with 200-pixel text gives x = 300; y leaves 2 pixels below the text.
            Point position = new Point((_Canvas.ClientRectangle.Width - textSizeInt.Width) >> 1,
                _Canvas.ClientRectangle.Bottom - textSizeInt.Height - 2);

            Rectangle rct = new Rectangle(position, textSizeInt);
            Rectangle winrct = new Rectangle(0, 0, Convert.ToInt32(gfx.VisibleClipBounds.Width), Convert.ToInt32(gfx.VisibleClipBounds.Height));
            Point adjusted = Torrimex.Navsuite.UICanvas.RectUtils.Fit(winrct, rct);
            RectangleF rctf = new RectangleF(adjusted, textSizeInt);

            // The white background is filled only on the animated pass, while the text is drawn on
            // every pass.
            if (_AnimationEnabled && animate)
            {
                gfx.FillRectangle(g.Brush, rctf);
            }
            g.Brush = res.GetSharedBrush(AISColorEnum.Black);
            gfx.DrawString(_Info, _BigFont, g.Brush, rctf.X, rctf.Y);
        }
    }
}
