/*
 * Draws one tracked radar target on a canvas. The output is a symbol whose shape and colours
 * follow the target's state and selection, its ID beside it, an optional details box, optional
 * lines to the closest point of approach, and a course vector marked with one dot per minute.
 * Position comes from the target directly, or in relative motion from own vessel's position and
 * the target's bearing and distance. Own-vessel data comes from the canvas when it implements
 * IVesselInfo, otherwise from SharedModuleManager.VoyageHandler. A pending target alternates its
 * pen on each Draw call, and the CPA state is reported to the canvas only when it changes.
 */
using System;
using System.Drawing;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.SharedUI;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class TargetSymbol : IShape, ISymbolOnOff, ISymbolSelect, ISymbolIdentity
    {
        /// <summary>
        /// Radius passed to InCircle around the target position when hit-testing a device point.
        /// </summary>
        private const int SelectionRadius = 25;


        #region Simple Properties & Members

        /// <summary>
        /// Owned details box; Draw sets its On, Pos and Label before drawing it, so its own values
        /// are overwritten on every draw.
        /// </summary>
        private InfoSymbol _Details;
        /// <summary>
        /// Last CPA state reported to the canvas; CheckIfTowardsCPA compares against it so that
        /// CPACheck fires only on a change.
        /// </summary>
        bool _CPAValid = false;
        bool _On = true;
        bool _Selected = false;
        /// <summary>
        /// Toggled on every draw of a Pending target to alternate its pen.
        /// </summary>
        private bool _Flashing = false;
        bool _ShowDetails;
        bool _ShowCPA;
        Target _Target;
        IRadarSettings _Settings;
        IVesselInfo _VesselInfo;
        Canvas _Canvas;
        int _Group;

        public bool ShowDetails
        {
            get { return _ShowDetails; }
            set { _ShowDetails = value; }
        }

        public bool ShowCPA
        {
            get { return _ShowCPA; }
            set { _ShowCPA = value; }
        }

        private GlobePoint GetTargetPosition()
        {
            if (_Target == null)
                return GlobePoint.Zero;

            if (_Settings != null && _VesselInfo != null && _Settings.MotionMode == MotionEnum.Relative)
            {
                IGlobeCalc globeCalc = GlobeCalc.Instance(Curve.Loxodrome);

                // A TrueTarget value of 1 selects the true bearing and distance, used as they are.
                // Any other value uses the relative bearing, in tenths of a degree, added to own
                // heading.
                if (_Target.TargetStruct.TrueTarget != 1)
                {
                    return globeCalc.Travel(_VesselInfo.VesselPosition,
                                            Angle.Deg(Convert.ToDouble(_Target.TargetStruct.RelBearing) / 10 + _VesselInfo.VesselHeading.InDeg),
                                            Distance.Meters(_Target.TargetStruct.RelDistance));
                }
                else
                {
                    return globeCalc.Travel(_VesselInfo.VesselPosition,
                                            Angle.Deg(Convert.ToDouble(_Target.TargetStruct.TrueBearing) / 10),
                                            Distance.Meters(_Target.TargetStruct.TrueDistance));
                }
            }

            return _Target.Position;
        }

        /// <summary>
        /// Valid means a target is present and heading towards the CPA with a TCPA above 0 and at
        /// most 3600. Draw later projects both tracks by that many seconds, so the limit is one
        /// hour ahead; for example, 3600 counts and 3601 does not.
        /// </summary>
        private void CheckIfTowardsCPA()
        {
            //was getting a false CPA status if the TCPA is zero, so I added check here that the tcpa time must be greater than Zero
            bool cpaValid = (_Target != null &&
                            _Target.TargetStruct.TCPA > 0 &&
                            _Target.TargetStruct.TCPA <= 3600 &&
                            _Target.TargetStruct.TowardsCPA);
            // The canvas is told only about transitions, so repeated draws with an unchanged state
            // make no call.
            if (_CPAValid != cpaValid)
            {
                _CPAValid = cpaValid;

                //This notifies the canvas' ISymbolStatusUpdater to check if there
                //have been any changes since last time it was called
                _Canvas.CPACheck(_CPAValid);
            }
        }

        /// <summary>
        /// Returns the course in degrees, converted from tenths. A true target gives TrueCourse/10;
        /// otherwise it is RelCourse/10 plus own heading, so 900 with heading 45 gives 135. The sum
        /// is not wrapped and can exceed 360. Returns 0 when the target, the settings or the vessel
        /// info is missing.
        /// </summary>
        private double GetTargetTrueCourse()
        {
            if (_Target == null)
                return 0;

            if (_Settings != null && _VesselInfo != null)
            {
                if (_Target.TargetStruct.TrueTarget == 1)
                {
                    return Convert.ToDouble(_Target.TargetStruct.TrueCourse) / 10;
                }

                return Convert.ToDouble(_Target.TargetStruct.RelCourse) / 10 + _VesselInfo.VesselHeading.InDeg;
            }

            return 0.0;
        }

        /// <summary>
        /// This and the next two getters fall back to the shared voyage handler when the canvas
        /// does not provide own-vessel data.
        /// </summary>
        private Vector GetVesselVector()
        {
            return (_VesselInfo != null) ? _VesselInfo.VesselVector : SharedModuleManager.VoyageHandler.Ground;
        }

        private GlobePoint GetVesselPosition()
        {
            return (_VesselInfo != null) ? _VesselInfo.VesselPosition : SharedModuleManager.VoyageHandler.Position;
        }

        private Angle GetVesselHeading()
        {
            return (_VesselInfo != null) ? _VesselInfo.VesselHeading : SharedModuleManager.VoyageHandler.Heading;
        }

        #endregion        

        #region IShape and ISymbol Members

        /// <summary>
        /// Settings and vessel info are taken from the canvas only if it implements those
        /// interfaces; otherwise they stay null and the defaults elsewhere apply. Details and CPA
        /// lines start hidden.
        /// </summary>
        public TargetSymbol(Target t, Canvas canvas)
        {
            _Target = t;
            _Canvas = canvas;
            _Settings = canvas as IRadarSettings;
            _VesselInfo = canvas as IVesselInfo;

            _ShowDetails = false;
            _ShowCPA = false;

            _Group = canvas.ResourceGroupNumber("Target");
            _Details = new InfoSymbol(GlobePoint.Zero, string.Empty, canvas);
        }

        /// <summary>
        /// ID and Number both read through _Target, so they throw NullReferenceException once
        /// OnRemove has cleared it.
        /// </summary>
        public int ID
        {
            get { return _Target.ServerID; }
        }

        public int Number
        {
            get { return _Target.Number; }
        }

        public Target GetTarget()
        {
            return _Target;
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

        public bool Contains(IGlobeContext g, GlobePoint pos)
        {
            Point point = g.ToDev(pos);
            return g.InCircle(GetTargetPosition(), SelectionRadius, point);
        }

        /// <summary>
        /// The label is always the target's server ID, and assignments are ignored.
        /// </summary>
        public string Label
        {
            get { return ID.ToString(); }
            set { }
        }

        /// <summary>
        /// Position comes from the target, so moving the symbol has no effect.
        /// </summary>
        public void Move(GlobePoint pos)
        {
        }

        public void Draw(IGlobeContext g)
        {
            // Nothing is drawn while the symbol is off or after OnRemove has cleared the target.
            if (!_On)
                return;

            if (_Target == null)
                return;


            IGraphicsSettings settings = g.Save();

            RadarTargetResources res = RadarTargetResources.Instance(_Group);

            // Holds the state's pen colour as an enum value, reused after the switch for the label
            // and the course vector. A state not listed below leaves it at 0 and draws no symbol.
            int colorNdx = 0;
            IGlobeCalc globeCalc = GlobeCalc.Instance(Curve.Loxodrome);
            GlobePoint pos = GetTargetPosition();

            // Each state sets brush and pen, then draws its shape and an 8-pixel cross; selection
            // replaces the colours with CriticalBrush and WhitePen. Pending uses a triangle, Lost
            // a circle of radius 10, and every other listed state a 20 by 20 box.
            switch (_Target.StateType)
            {
                case TargetEnum.Acquiring:                      // Draw Box with cross through
                    _Flashing = false;
                    colorNdx = (int)RadarTargetColorEnum.AcquiringPen;
                    g.Brush = !_Selected ? res.GetSharedBrush(RadarTargetColorEnum.AcquiringBrush) : res.GetSharedBrush(RadarTargetColorEnum.CriticalBrush);
                    g.Pen = !_Selected ? res.GetSharedPen(RadarTargetColorEnum.AcquiringPen) : res.GetSharedPen(RadarTargetColorEnum.WhitePen);
                    g.DrawPolygon(new PolygonFactory(g).Rectangle(pos, 0, 0, new System.Drawing.Size(20, 20)));
                    g.DrawCross(pos, 8, false);
                    break;
                case TargetEnum.Pending:                        // Draw Flashing Triangle
                    _Flashing = !_Flashing;
                    colorNdx = (int)RadarTargetColorEnum.PendingPen;
                    g.Brush = _Selected ? res.GetSharedBrush(RadarTargetColorEnum.CriticalBrush) : res.GetSharedBrush(RadarTargetColorEnum.PendingBrush);
                    // When unselected, successive draws swap the pen between DangerousPen and
                    // PendingPen as _Flashing flips.
                    g.Pen = _Selected ? res.GetSharedPen(RadarTargetColorEnum.WhitePen) : (_Flashing == false ? res.GetSharedPen(RadarTargetColorEnum.DangerousPen) : res.GetSharedPen(RadarTargetColorEnum.PendingPen));
                    g.DrawPolygon(new PolygonFactory(g).Triangle(pos, 20f));
                    g.DrawCross(pos, 8, false);
                    break;
                case TargetEnum.Safe:                           // Draw Blue Box
                    _Flashing = false;
                    colorNdx = (int)RadarTargetColorEnum.SafePen;
                    g.Brush = !_Selected ? res.GetSharedBrush(RadarTargetColorEnum.SafeBrush) : res.GetSharedBrush(RadarTargetColorEnum.CriticalBrush);
                    g.Pen = !_Selected ? res.GetSharedPen(RadarTargetColorEnum.SafePen) : res.GetSharedPen(RadarTargetColorEnum.WhitePen);
                    g.DrawPolygon(new PolygonFactory(g).Rectangle(pos, 0, 0, new System.Drawing.Size(20, 20)));
                    g.DrawCross(pos, 8, false);
                    break;
                case TargetEnum.Dangerous:                      // Draw Yellow box
                    _Flashing = false;
                    colorNdx = (int)RadarTargetColorEnum.DangerousPen;
                    g.Brush = !_Selected ? res.GetSharedBrush(RadarTargetColorEnum.WarningBrush) : res.GetSharedBrush(RadarTargetColorEnum.CriticalBrush);
                    g.Pen = !_Selected ? res.GetSharedPen(RadarTargetColorEnum.DangerousPen) : res.GetSharedPen(RadarTargetColorEnum.WhitePen);
                    g.DrawPolygon(new PolygonFactory(g).Rectangle(pos, 0, 0, new System.Drawing.Size(20, 20)));
                    g.DrawCross(pos, 8, false);

                    break;
                case TargetEnum.Critical:                       // Draw Red Box
                    _Flashing = false;
                    colorNdx = (int)RadarTargetColorEnum.CriticalPen;
                    g.Brush = !_Selected ? res.GetSharedBrush(RadarTargetColorEnum.CriticalFillBrush) : res.GetSharedBrush(RadarTargetColorEnum.CriticalBrush);
                    g.Pen = !_Selected ? res.GetSharedPen(RadarTargetColorEnum.CriticalPen) : res.GetSharedPen(RadarTargetColorEnum.WhitePen);
                    g.DrawPolygon(new PolygonFactory(g).Rectangle(pos, 0, 0, new System.Drawing.Size(20, 20)));
                    g.DrawCross(pos, 8, false);
                    break;
                // Drawn exactly like Critical, with the same colours and box.
                case TargetEnum.LostDangerous:                  // Draw Red Box
                    _Flashing = false;
                    colorNdx = (int)RadarTargetColorEnum.CriticalPen;
                    g.Brush = !_Selected ? res.GetSharedBrush(RadarTargetColorEnum.CriticalFillBrush) : res.GetSharedBrush(RadarTargetColorEnum.CriticalBrush);
                    g.Pen = !_Selected ? res.GetSharedPen(RadarTargetColorEnum.CriticalPen) : res.GetSharedPen(RadarTargetColorEnum.WhitePen);
                    g.DrawPolygon(new PolygonFactory(g).Rectangle(pos, 0, 0, new System.Drawing.Size(20, 20)));
                    g.DrawCross(pos, 8, false);
                    break;
                case TargetEnum.Lost:                           // Draw Round
                    _Flashing = false;
                    colorNdx = (int)RadarTargetColorEnum.LostPen;
                    g.Brush = !_Selected ? res.GetSharedBrush(RadarTargetColorEnum.LostBrush) : res.GetSharedBrush(RadarTargetColorEnum.CriticalBrush);
                    g.Pen = !_Selected ? res.GetSharedPen(RadarTargetColorEnum.LostPen) : res.GetSharedPen(RadarTargetColorEnum.WhitePen);
                    g.DrawCircle(pos, 10);
                    g.DrawCross(pos, 8, false);
                    break;
            }

            g.Brush = (_Selected) ? res.GetSharedBrush(RadarTargetColorEnum.WhitePen) : res.GetSharedBrush((RadarTargetColorEnum)colorNdx);
            g.Pen = (_Selected) ? res.GetSharedPen(RadarTargetColorEnum.WhitePen) : res.GetSharedPen((RadarTargetColorEnum)colorNdx);

            // The ID is placed 11 pixels right of the symbol centre in device space, then
            // converted back to a globe point for DrawText.
            Point p1 = g.ToDev(pos);
            p1.Offset(11, 0);
            g.DrawText(g.ToGlobe(p1), Label, 1, 0);

            // Show/Hide the target details
            _Details.On = _ShowDetails;

            // The details box is anchored at the target position, and InfoSymbol.Draw then shifts
            // it to fit the visible area. Its text uses the canvas motion mode and vector
            // reference, or true and ground when there are no radar settings.
            if (_ShowDetails)
            {
                _Details.Pos = pos;

                MotionEnum mm = (_Settings == null) ? MotionEnum.True : _Settings.MotionMode;
                VectorRefEnum vm = (_Settings == null) ? VectorRefEnum.Ground : _Settings.VectorRef;
                _Details.Label = _Target.ToString(mm, vm);
                _Details.Draw(g);
            }

            Vector vVector = GetVesselVector();
            GlobePoint vPosition = GetVesselPosition();

            double targetCourse = GetTargetTrueCourse();
            // Speeds are held in tenths, so a TrueSpeed of 125 gives 12.5.
            double targetSpeed = Convert.ToDouble(_Target.TargetStruct.TrueSpeed) / 10;
            Vector tVector = new Vector(targetCourse, targetSpeed);

            if (_ShowCPA)
            {
                CheckIfTowardsCPA();

                if (_CPAValid)
                {
                    // Both ships are projected TCPA seconds along their vectors. The three lines
                    // run from own vessel to its CPA point, across to the target's CPA point, and
                    // back to the target.
                    GlobePoint vCPA1 = globeCalc.Travel(vPosition, vVector, Duration.Seconds(_Target.TargetStruct.TCPA));
                    GlobePoint tCPA2 = globeCalc.Travel(pos, tVector, Duration.Seconds(_Target.TargetStruct.TCPA));

                    g.Brush = null; //setting to null will mean the use of the earlier set pen value
                    g.Pen = !_Selected ? res.GetSharedPen(RadarTargetColorEnum.CPASolidPen) : res.GetSharedPen(RadarTargetColorEnum.WhitePen);

                    g.DrawLine(vPosition, vCPA1, -1);
                    g.DrawLine(vCPA1, tCPA2, -1);
                    g.DrawLine(tCPA2, pos, -1);
                }
            }

            // The course vector is drawn only while the voyage handler reports a reliable heading.
            // It uses the state's colour, or white when selected.
            if (SharedModuleManager.VoyageHandler.HasReliableHeading())
            {
                g.Brush = (_Selected) ? res.GetSharedBrush(RadarTargetColorEnum.WhitePen) : res.GetSharedBrush((RadarTargetColorEnum)colorNdx);
                g.Pen = (_Selected) ? res.GetSharedPen(RadarTargetColorEnum.WhitePen) : res.GetSharedPen((RadarTargetColorEnum)colorNdx);

                bool showTrueVector = false;

                // True course and speed are shown when there are no radar settings, with ground
                // reference, or with water reference in true motion; every other combination shows
                // the relative values.
                if (_Settings == null)
                    showTrueVector = true;
                else
                {
                    if (_Settings.VectorRef == VectorRefEnum.Ground)
                        showTrueVector = true;
                    else if ((_Settings.VectorRef == VectorRefEnum.Water) && (_Settings.MotionMode == MotionEnum.True))
                        showTrueVector = true;
                }

                TrackedTarget tt = _Target.TargetStruct;
                Speed speed;
                Angle dir;

                if (showTrueVector)
                {
                    dir = Angle.Deg(tt.TrueCourse / 10d);
                    speed = Speed.MetersPerSecond(tt.TrueSpeed / 10d);
                }
                else
                {
                    dir = Angle.Deg(tt.RelCourse / 10d);
                    speed = Speed.MetersPerSecond(tt.RelSpeed / 10d);
                }

                // Dont draw speed vector if the speed is 0
                if (speed.InKnots > 0.5)
                {
                    // Speed is converted from tenths to metres per second, and the vector is drawn
                    // only above half a knot. Its length is the configured vector time multiplied
                    // by the speed, so 360 s at 5 m/s gives 1800 m.
                    Duration t = Duration.Seconds(SharedModuleManager.RadarTargetHandler.VectorLength);

                    Distance length = Distance.Meters(t.InSeconds * speed.InMetersPerSecond);
                    GlobePoint end = globeCalc.Travel(pos, dir, length);

                    // The arrowhead is set only for this line and cleared straight away, so later
                    // lines drawn with the context have none.
                    g.Arrow = new ArrowParam(-3f, 2f, 0f);
                    g.DrawLine(pos, end);
                    g.Arrow = null;

                    Point startP = g.ToDev(pos);
                    Point endP = g.ToDev(end);

                    float sx = startP.X;            // start point x
                    float sy = startP.Y;            // start point y
                    float ex = endP.X;              // end point x
                    float ey = endP.Y;              // end point y

                    // Places one dot per whole minute between the ends: for 6 minutes the step is
                    // a sixth of the line and dots go at i = 1 to 5, with none at the start or
                    // end. A vector shorter than two minutes gets no dots. With 6.5 minutes the
                    // step is still one minute's length, and the dots stop at minute 5.
                    float nPel = (float)(t.InMinutes);  // number of pels that need to be drawn in-between start and end points
                    float dx = (ex - sx) / nPel;        // calculate incremental change for x
                    float dy = (ey - sy) / nPel;        // calculate incremental change for y

                    float xn, yn;

                    // lets draw the pels
                    for (int i = 1, n = (int)nPel; i < n; i++)
                    {
                        xn = sx + (i * dx);
                        yn = sy + (i * dy);

                        // Each dot is a 3.5-pixel circle, filled and outlined in device
                        // coordinates and centred on its step point.
                        g.Graphics.FillEllipse(g.Brush, xn - 1.75f, yn - 1.75f, 3.5f, 3.5f);
                        g.Graphics.DrawEllipse(g.Pen, xn - 1.75f, yn - 1.75f, 3.5f, 3.5f);
                    }
                }
            }

            g.Restore(settings);
        }

        /// <summary>
        /// After this call Draw returns early and SymbolID is empty, while Contains still tests
        /// around the zero point.
        /// </summary>
        public void OnRemove()
        {
            _Target = null;
            _Settings = null;
        }

        public string SymbolID
        {
            get
            {
                return (_Target != null) ? _Target.ServerID.ToString() : string.Empty;
            }
        }

        public Type SymbolType
        {
            get
            {
                // Fixed to TargetSymbol, even for derived classes.
                return typeof(TargetSymbol);
            }
        }

        public bool Draggable
        {
            get { throw new Exception("The method or operation is not implemented."); }            
        }

        #endregion
    }
}
