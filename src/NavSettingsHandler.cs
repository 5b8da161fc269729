/*
 * Holds cruising speed, guard zone and predictor settings and keeps them in step with
 * application-wide change events. Initialize registers the instance with SettingsManager and
 * subscribes it to the event mediator, then seeds every value from GlobalProperties. Afterwards
 * each matching change event is routed through the property setters. The LookAheadTime and
 * GuardZoneHalfAngle setters publish LocalGuardZoneChangedEventArgs, so seeding at start-up
 * already publishes it twice.
 */
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.SettingsPanel;
using System;
using Torrimex.Navsuite.SetupProperties;

namespace Torrimex.Navsuite.SharedLocalModules
{
    //Handler für alle Navigationsinstellungen
    public class NavSettingsHandler : SharedModule
    {
        private Speed _CruisingSpeed;
        private Duration _LookAheadTime;
        private Duration _PredictorLineTime;
        private Angle _GuardZoneHalfAngle; 
        private bool _ShowGZObjects;

        [System.Reflection.Obfuscation(Feature = "renaming")]
        [Setting]
        public Speed CruisingSpeed
        {
            get { return _CruisingSpeed; }
            // Values below 1 knot, including zero and negatives, are raised to 1 knot, e.g. 0.3 kn
            // becomes 1 kn; larger values pass through unchanged.
            set
            {
                // we don't want any zero-speed vessels (the predictor line wouldn't work)
                _CruisingSpeed = Speed.Knots(Math.Max(1, value.InKnots));
            }
        }

        [System.Reflection.Obfuscation(Feature = "renaming")]
        [Setting]
        public Duration LookAheadTime
        {
            get { return _LookAheadTime; }
            // Publishes a guard zone change on every assignment, even if the value is unchanged;
            // GuardZoneHalfAngle behaves the same.
            set
            {
                _LookAheadTime = value;
                NotifyGuardZoneChanged();
            }
        }

        [Setting]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public Duration PredictorLineTime
        {
            get { return _PredictorLineTime; }
            set
            {
                _PredictorLineTime = value;
            }
        }

        [System.Reflection.Obfuscation(Feature = "renaming")]
        [Setting]
        public Angle GuardZoneHalfAngle
        {
            get { return _GuardZoneHalfAngle; }
            set
            {
                _GuardZoneHalfAngle = value;
                NotifyGuardZoneChanged();
            }
        }

        [System.Reflection.Obfuscation(Feature = "renaming")]
        [Setting]
        public bool ShowGZObjects
        {
            get { return _ShowGZObjects; }
            set {  _ShowGZObjects = value; }
        }

        private void NotifyGuardZoneChanged()
        {
            EventMediatorFacade.Publish(new LocalGuardZoneChangedEventArgs());
        }

        [EventHandler(typeof(VesselStatisticsCruisingSpeedChangedEventArgs))]
        public void OnCruisingSpeed(Speed newSpeed)
        {
            CruisingSpeed = newSpeed;
        }

        /// <summary>
        /// The event carries the full guard zone opening in degrees, halved here, so 45 becomes a
        /// half angle of 22.5°. The division by 2.0 keeps the fraction for odd values.
        /// </summary>
        [EventHandler(typeof(ChartingGuardZoneAngleChangedEventArgs))]
        public void OnGuardZoneAngle(int degrees)
        {
            GuardZoneHalfAngle = Angle.Deg(degrees / 2.0);
        }

        [EventHandler(typeof(ChartingHighlightDangerChangedEventArgs))]
        public void OnHighlightDanger(bool show)
        {
            ShowGZObjects = show;
        }

        /// <summary>
        /// Minutes become a Duration; going through the LookAheadTime setter also publishes the
        /// guard zone change.
        /// </summary>
        [EventHandler(typeof(ChartingGuardZonePredictionTimeChangedEventArgs))]
        public void OnGuardZonePredictionTime(int minutes)
        {
            LookAheadTime = Duration.Minutes(minutes);
        }

        [EventHandler(typeof(NavigationPredictorLengthChangedEventArgs))]
        public void OnNavigationPredictorLength(int minutes)
        {
            PredictorLineTime = Duration.Minutes(minutes);
        }

        /// <summary>
        /// Always returns true. Seeding uses the same conversions as the event handlers: the angle
        /// is halved and times are read as minutes.
        /// </summary>
        public override bool Initialize()
        {
            SettingsManager.Instance.Register(this);
            EventMediatorFacade.Subscribe(this);
            CruisingSpeed = GlobalProperties.Instance.VesselStatisticsCruisingSpeed;

            ShowGZObjects =  GlobalProperties.Instance.ChartingHighlightDanger;
            GuardZoneHalfAngle = Angle.Deg(GlobalProperties.Instance.ChartingGuardZoneAngle / 2.0);
            LookAheadTime = Duration.Minutes(GlobalProperties.Instance.ChartingGuardZonePredictionTime);
            PredictorLineTime = Duration.Minutes(GlobalProperties.Instance.NavigationPredictorLength);
            return true;
        }

        /// <summary>
        /// Reverses both registrations from Initialize; the stored values stay as they were.
        /// </summary>
        public override void ShutDown()
        {
            SettingsManager.Instance.Unregister(this);
            EventMediatorFacade.Unsubscribe(this);
        }

        public override string ToString()
        {
            return "NavSettings";
        }
    }
}
