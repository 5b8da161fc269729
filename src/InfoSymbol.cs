/*
 * Draws a text box on a canvas. The box is anchored to a screen point and sized by measuring the
 * label in the current font. RectUtils.Fit then moves it so it lies within the visible clip area,
 * and it is outlined and filled along a rectangle or rounded-rectangle path before the label is
 * drawn on top. Contains hit-tests against the path built by the last Draw, so it returns false
 * until the symbol has been drawn once while on and with a non-empty label. Position is held as
 * device pixels and converted through the canvas context on every read or write of Pos. Label is
 * virtual and Draw reads it several times per call, so a derived class can supply the text at
 * drawing time.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class InfoSymbol : IShape, ISymbolSelect, ISymbolOnOff, IDraggable, IInfoDisplay
    {
        #region Data Members

        /// <summary>
        /// Outline built by the most recent Draw; null until then, and reused by Contains for
        /// hit-testing.
        /// </summary>
        protected GraphicsPath _Path;
        protected Canvas _Canvas;
        protected string _Text;
        /// <summary>
        /// Resource group number of the canvas's "Target" group, passed to
        /// RadarTargetResources.Instance to pick the shared pens and brushes.
        /// </summary>
        private int _Group;
        protected bool _On;
        private Font _Font;
        /// <summary>
        /// Anchor in device pixels, not a globe point; Pos converts it on each access.
        /// </summary>
        private Point _LocalPos;
        private bool _IsDraggable;
        private bool _Selected;
        private bool _Border;
        private bool _FillOn;
        private bool _RoundCorner;

        #endregion

        #region Private Member Functions

        /// <summary>
        /// Builds a rounded box whose top-left corner sits at rec's corner and whose right and
        /// bottom edges lie delta beyond rec. Corner arcs of radius delta are centred delta inside
        /// each corner, and GraphicsPath joins each arc to the following line. Example: X=100,
        /// Width=80, delta=10 gives shiftedWidth 70 and corner centres at x=110 and x=180, so the
        /// outline spans x from 100 to 190.
        /// </summary>
        private GraphicsPath FindPath(RectangleF rec, int delta)
        {
            GraphicsPath gp = new GraphicsPath();

            try
            {
                SizeF size = new SizeF(rec.Width, rec.Height);
                int shiftedWidth = (int)size.Width - delta;
                int shiftedHeight = (int)size.Height - delta;

                //Calculate some relevant points
                Point[] location = new Point[4];
                location[0] = new Point(Convert.ToInt32(rec.X), Convert.ToInt32(rec.Y));
                location[0].X += delta;
                location[0].Y += delta;
                location[1] = new Point(location[0].X + (shiftedWidth), location[0].Y);
                location[2] = new Point(location[0].X + (shiftedWidth), location[0].Y + shiftedHeight);
                location[3] = new Point(location[0].X, location[0].Y + shiftedHeight);

                // create arc rectangles
                Rectangle arc0 = new Rectangle(location[0].X - delta, location[0].Y - delta, 2 * delta, 2 * delta);
                Rectangle arc1 = new Rectangle(location[1].X - delta, location[1].Y - delta, 2 * delta, 2 * delta);
                Rectangle arc2 = new Rectangle(location[2].X - delta, location[2].Y - delta, 2 * delta, 2 * delta);
                Rectangle arc3 = new Rectangle(location[3].X - delta, location[3].Y - delta, 2 * delta, 2 * delta);

                // Each arc sweeps 90 degrees, starting from the top-left corner (180 to 270) and
                // going round through the top-right (270), bottom-right (0) and bottom-left (90),
                // so the corners are visited in order around the box.
                gp.AddArc(arc0, 180, 90);
                gp.AddLine(location[0].X + delta, location[0].Y - delta, location[1].X - delta, location[1].Y - delta);  // top line
                gp.AddArc(arc1, 270, 90);
                gp.AddLine(location[1].X + delta, location[1].Y + delta, location[2].X + delta, location[2].Y - delta);  // right line
                gp.AddArc(arc2, 0, 90);
                gp.AddLine(location[2].X - delta, location[2].Y + delta, location[3].X + delta, location[3].Y + delta);  // bottom line
                gp.AddArc(arc3, 90, 90);
                gp.AddLine(location[3].X - delta, location[3].Y - delta, location[0].X - delta, location[0].Y + delta);   // left line

                gp.CloseAllFigures();

            }
            catch (Exception e)
            {
                // On an exception the error is published and the path is still returned, possibly
                // empty or holding only part of the outline.
                ExceptionManager.Publish(e);
            }

            return gp;
        }


        /// <summary>
        /// Plain rectangle used when RoundCorner is off; rec is a struct copy, so widening it here
        /// leaves the caller's value unchanged.
        /// </summary>
        private GraphicsPath FindPath(RectangleF rec)
        {
            GraphicsPath gp = new GraphicsPath();

            try
            {
                // Drawing a filled box can leave some artefact on top of the AIS symbol.
                // To hide this artefact, we slightly increase the size of the rectangle.
                rec.Width += 1;
                rec.Height += 1;
                gp.AddRectangle(rec);
                gp.CloseAllFigures();
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }

            return gp;
        }

        private GraphicsPath FindPath(IGlobeContext g, GlobePoint pos, string text)
        {
            // The box starts at the device point of pos and takes the size MeasureString reports
            // for the text in Font, measured from the origin with the generic default format.
            RectangleF re = new RectangleF(g.ToDev(pos),
                                           g.Graphics.MeasureString(text, Font, new PointF(), System.Drawing.StringFormat.GenericDefault));

            // The rounded outline uses a corner radius of 10 pixels.
            return _RoundCorner ? FindPath(re, 10) : FindPath(re);
        }

        #endregion

        #region Public Members

        public GlobePoint Pos
        {
            get
            {
                // Converts through whatever context the canvas returns at the time of the call.
                return _Canvas.GetContext().ToGlobe(_LocalPos);
            }
            set
            {
                _LocalPos = _Canvas.GetContext().ToDev(value);
            }
        }

        public bool Selected
        {
            get { return _Selected; }
            set { _Selected = value; }
        }

        public bool On
        {
            get { return _On; }
            set { _On = value; }
        }

        public bool Border
        {
            get { return _Border; }
            set { _Border = value; }
        }

        public bool FillOn
        {
            get { return _FillOn; }
            set { _FillOn = value; }
        }

        public bool RoundCorner
        {
            get { return _RoundCorner; }
            set { _RoundCorner = value; }
        }

        public Font Font
        {
            get { return _Font; }
            set { _Font = value; }
        }

        #endregion

        /// <summary>
        /// Starts on, bordered, filled, rounded, unselected and draggable, with a 10-point Courier
        /// New font.
        /// </summary>
        public InfoSymbol(GlobePoint pos, string text, Canvas canvas)
        {
            _Canvas = canvas;
            _Group = canvas.ResourceGroupNumber("Target");

            _Font = new Font("Courier New", 10f);

            IGlobeContext gc = _Canvas.GetContext();
            // With no context yet, the anchor falls back to the device origin and pos is dropped.
            _LocalPos = (gc != null) ? gc.ToDev(pos) : new Point(0, 0);

            _Text = text;

            _On = true;
            Border = true;
            _FillOn = true;
            _RoundCorner = true;
            _Selected = false;
            _IsDraggable = true;
        }

        public virtual void OnRemove()
        {
        }

        public virtual bool Contains(IGlobeContext g, GlobePoint p)
        {
            // Hit-tests against the outline from the last Draw, converting p to device pixels in
            // g.
            if (_Path != null)
                return (_Path.IsVisible(g.ToDev(p), g.Graphics));
            else
                return false;
        }

        public virtual string Label
        {
            get { return _Text; }
            set { _Text = value; }
        }

        public virtual void Move(GlobePoint pos)
        {
            Pos = pos;
        }

        public virtual void Draw(IGlobeContext g)
        {
            // Nothing is drawn when the symbol is off or the label is empty, and _Path keeps its
            // last value.
            if (!_On)
                return;

            if (string.IsNullOrEmpty(Label))
                return;

            // The pen and brush changes below are undone by the Restore at the end, so they do not
            // carry over to other symbols drawn with the same context.
            IGraphicsSettings settings = g.Save();

            RadarTargetResources res = RadarTargetResources.Instance(_Group);

            g.Pen = res.GetSharedPen(RadarTargetColorEnum.WhitePen);
            // Selection swaps the box fill from BoxFillBrush to DarkBlueBrush.
            g.Brush = (_Selected) ? res.GetSharedBrush(RadarTargetColorEnum.DarkBlueBrush) : res.GetSharedBrush(RadarTargetColorEnum.BoxFillBrush);

            SizeF szf = g.Graphics.MeasureString((Label), Font, new PointF(), System.Drawing.StringFormat.GenericDefault);
            Point mspos = g.ToDev(Pos);

            // The measured size is rounded to whole pixels to form the screen box. RectUtils.Fit
            // places that box within the clip area's width and height, taken from origin (0,0).
            Rectangle recPos = new Rectangle(mspos, new Size(Convert.ToInt32(szf.Width), Convert.ToInt32(szf.Height)));
            Rectangle clipRec = new Rectangle(0, 0, Convert.ToInt32(g.Graphics.VisibleClipBounds.Width),
                                                    Convert.ToInt32(g.Graphics.VisibleClipBounds.Height));

            Point adjustedPos = RectUtils.Fit(clipRec, recPos);

            // The fitted corner is turned back into a globe point because FindPath and DrawText
            // both take globe positions; FindPath measures the label again there.
            GlobePoint pos = g.ToGlobe(adjustedPos);
            _Path = FindPath(g, pos, Label);

            // The border is drawn before the fill, and both use the same path.
            if (Border)
                g.Graphics.DrawPath(g.Pen, _Path);

            if (_FillOn)
                g.Graphics.FillPath(g.Brush, _Path);

            g.Brush = (_Selected) ? res.GetSharedBrush(RadarTargetColorEnum.WhitePen) : res.GetSharedBrush(RadarTargetColorEnum.RedBrush);
            // The text is drawn at the same fitted point as the box, with the brush set on the
            // previous line.
            g.DrawText(pos, Label, 1, 1);

            g.Restore(settings);
        }

        
        public bool IsDraggable
        {
            get { return _IsDraggable; }
            set { _IsDraggable = value; }
        }

    }
} //End of Namespace
