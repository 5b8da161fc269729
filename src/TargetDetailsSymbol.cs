/*
 * Shows the data text of one radar target in an info box. Label rebuilds the text from the target
 * on every read, using the canvas's motion mode and vector reference, or true motion and ground
 * reference when the canvas has no radar settings. The box starts off, and Draw turns it on when
 * the settings allow target data. When _TargetPositioned is set, Draw also moves the box to the
 * target's current position on each call.
 */
using System;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.SharedUI;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class TargetDetailsSymbol : InfoSymbol, ISymbolIdentity
    {
        /// <summary>
        /// When true, Draw re-anchors the box on the target each time; otherwise it stays where
        /// SetTarget or BoudPosition put it.
        /// </summary>
        bool _TargetPositioned;
        Target _Target;
        IRadarSettings _Settings;
        IVesselInfo vInfo;

        private GlobePoint GetTargetPosition()
        {
            if (_Target == null)
                return GlobePoint.Zero;

            // In relative motion the position is worked out from own vessel. RelBearing is in
            // tenths of a degree from the heading, so RelBearing 450 with heading 30 gives a
            // bearing of 75 degrees, travelled for RelDistance metres along a loxodrome.
            if (_Settings != null && vInfo != null && _Settings.MotionMode == MotionEnum.Relative)
            {
                IGlobeCalc globeCalc = GlobeCalc.Instance(Curve.Loxodrome);
                return globeCalc.Travel(vInfo.VesselPosition,
                                        Angle.Deg(Convert.ToDouble(_Target.TargetStruct.RelBearing) / 10 + vInfo.VesselHeading.InDeg),
                                        Distance.Meters(_Target.TargetStruct.RelDistance));
            }

            return _Target.Position;
        }

        public Target GetTarget()
        {
            return _Target;
        }

        public void SetTarget(Target t)
        {
            _Target = t;
            BoudPosition();
        }

        public void BoudPosition()
        {
            if (_Target != null)
            {
                Pos = GetTargetPosition();
            }
        }

        public void SetTarget(Target t, bool positioned)
        {
            _TargetPositioned = positioned;
            SetTarget(t);
        }

        public TargetDetailsSymbol(Canvas canvas)
            : base(GlobePoint.Zero, string.Empty, canvas)
        {
            _Target = null;
            Selected = false;
            _On = false;
            _Settings = canvas as IRadarSettings;
            vInfo = canvas as IVesselInfo;
            // Repositioning on every draw is the default only when the canvas's "Target" resource
            // group number is 0.
            _TargetPositioned = (canvas.ResourceGroupNumber("Target") == 0);

        }

        public override void OnRemove()
        {
            _Target = null;
        }

        public override string Label
        {
            get
            {
                _Text = string.Empty;
                if (_Target != null)
                {
                    IRadarSettings _Settings = _Canvas as IRadarSettings;
                    MotionEnum mm = (_Settings == null) ? MotionEnum.True : _Settings.MotionMode;
                    VectorRefEnum vm = (_Settings == null) ? VectorRefEnum.Ground : _Settings.VectorRef;
                    _Text = _Target.ToString(mm, vm);
                }
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }

        public override void Draw(IGlobeContext g)
        {
            if (_Settings != null)
            {
                // Without radar settings On is left as it is, so the box stays off unless it is
                // set elsewhere.
                if (!_Settings.ShowMarpaTargetData) return;
                On = true;
            }

            if (_TargetPositioned && _Target != null)
                Pos = GetTargetPosition();

            base.Draw(g);
        }

        public string SymbolID
        {
            get
            {
                return (_Target != null) ? _Target.ServerID.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Returns the runtime type, so a derived class reports its own type.
        /// </summary>
        public Type SymbolType
        {
            get
            {
                return GetType();
            }
        }
    }
}
