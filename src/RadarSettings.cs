/*
 * Holds the radar display settings as plain fields behind virtual properties, and keeps them in
 * step with an external settings store through string keys. Most setters skip a value equal to the
 * current one; otherwise they store it and pass the key and the value's string form to the shared
 * updater. The two load methods read each key from a RadarLocalSettingsLoader, one for saved
 * values and one for defaults, parse the text, and assign through those same setters, so any
 * loaded value that differs from the current state is handed back to the updater. CopyTo pushes
 * every setting into another IRadarSettings, and RadarDefaultSettings fills itself with defaults
 * when constructed.
 */
using System;

using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Specific radar settings.  These values can be persisted to the user folder. 
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    public class RadarSettings : DisposableBase, IRadarSettings, ISharedTargetUISettings  
    {
        /// <summary>
        /// The single updater used by every setter that reports a change. As a field initializer it
        /// is created before any constructor body runs, so it already exists when the
        /// RadarDefaultSettings constructor starts calling setters.
        /// </summary>
        [Disposable]
        private RadarLocalSettingsUpdater _Updater = new RadarLocalSettingsUpdater();

        /// <summary>
        /// Enum-backed modes. They have no initializer, so they hold the enum's zero value until a
        /// load method or CopyTo source sets them.
        /// </summary>
        protected MotionEnum _MotionMode;
        protected OrientationEnum _Orientation;
        protected PositionEnum _PositionMode;
        protected VectorRefEnum _VectorRef;
        protected RadarPaletteEnum _SpokePalette;

        /// <summary>
        /// Route and overlay flags; the explicit false matches the default a bool field would get
        /// anyway.
        /// </summary>
        protected bool _ActiveWaypointOn = false;
        protected bool _ActiveRouteOn = false;
        protected bool _ActiveRouteDetailsOn = false;
        /// <summary>
        /// No initializer, so these start false like the flags above; a loaded value of false
        /// therefore produces no updater call on a fresh object.
        /// </summary>
        protected bool _RingsOn;
        protected bool _HeadingOn;
        protected bool _NorthIndicatorOn = false;

        /// <summary>
        /// EBL/VRM state for the two lines: reference mode, visibility, detail visibility, and each
        /// line's angle or distance, all starting at false or zero.
        /// </summary>
        protected EBLReferenceEnum _EBLRef;
        protected bool _EBLVRM1On = false;
        protected bool _EBLVRM2On = false;
        protected bool _EBLVRM1DetailsOn = false;
        protected bool _EBLVRM2DetailsOn = false;
        protected double _EBL1AngleInDeg = 0;
        protected double _EBL2AngleInDeg = 0;
        protected double _VRM1DistanceInM = 0;
        protected double _VRM2DistanceInM = 0;

        /// <summary>
        /// Whether each EBL/VRM line uses a user offset; the angle and distance of that offset are
        /// kept separately below.
        /// </summary>
        protected bool _EBLVRM1OffsetEnabled = false; 
        protected bool _EBLVRM2OffsetEnabled = false;

        /// <summary>
        /// Offset angles in degrees and distances in meters for EBL/VRM 1, EBL/VRM 2 and the PPI,
        /// all starting at zero.
        /// </summary>
        protected double _EBLVRM1OffsetAngleInDeg = 0;
        protected double _EBLVRM1OffsetDistanceInM = 0;
        protected double _EBLVRM2OffsetAngleInDeg = 0;
        protected double _EBLVRM2OffsetDistanceInM = 0;
        protected double _PPIOffsetAngleInDeg = 0;
        protected double _PPIOffsetDistanceInM = 0;

        /// <summary>
        /// The only flag that starts true; both load methods also set it back to true instead of
        /// reading it from the store.
        /// </summary>
        protected bool _TargetsOn = true;
        protected bool _TargetDetailsOn = false;
        protected bool _TargetCPAOn = false;
        protected bool _TargetHistoryOn = false;
        protected bool _SafeRingOn = false;
        /// <summary>
        /// Target display options; the type and trail flag start at their zero values.
        /// </summary>
        protected TargetTypeEnum _TargetType;
        protected bool _EnableTargetTrail;
        protected bool _TargetExpansion;

        /// <summary>
        /// Trail value and range start at 0, so assigning 0 to either on a fresh object returns
        /// early and reports nothing.
        /// </summary>
        protected int _TargetTrailValue;     
        protected int _Range;

		/// <summary>
		/// Copies itself to the setting object.
		/// </summary>
		/// <param name="set">The target object.</param>
		public virtual void CopyTo( IRadarSettings set )
		{
			// Assigns through the target's setters, not its fields, so a target of this class
			// reports to its own updater only for values that differ from what it already holds.
			// Equal values are skipped by the target's checks.
			set.MotionMode = _MotionMode;
			set.Orientation = _Orientation;
			set.PositionMode = _PositionMode;
			set.VectorRef = _VectorRef;
			set.SpokePalette = _SpokePalette;
			
			set.ActiveWaypointOn = _ActiveWaypointOn;
			set.ActiveRouteOn = _ActiveRouteOn;
			set.ActiveRouteDetailsOn = _ActiveRouteDetailsOn;
			set.RingsOn = _RingsOn;
			set.HeadingOn = _HeadingOn;
			set.NorthIndicatorOn = _NorthIndicatorOn;

			set.EBLRef = _EBLRef;
			set.EBLVRM1On = _EBLVRM1On;
			set.EBLVRM2On = _EBLVRM2On;
			set.EBLVRM1DetailsOn = _EBLVRM1DetailsOn;
			set.EBLVRM2DetailsOn = _EBLVRM2DetailsOn;
			
			// Field names and property names differ here: the targets flag feeds ShowMarpaTargets,
			// the details flag ShowMarpaTargetData, the CPA flag ShowCPA and the history flag
			// ShowTargetHistory.
			set.ShowMarpaTargets = _TargetsOn;
			set.ShowMarpaTargetData = _TargetDetailsOn;
			set.ShowCPA = _TargetCPAOn;
			set.ShowTargetHistory = _TargetHistoryOn;
			set.ShowSafeRing = _SafeRingOn;
			set.TargetType = _TargetType;
			set.EnableTargetTrail = _EnableTargetTrail;
			set.TargetTrailValue = _TargetTrailValue;
			set.TargetExpansion = _TargetExpansion;

			set.EBL1AngleInDeg = _EBL1AngleInDeg;
			set.EBL2AngleInDeg = _EBL2AngleInDeg;
			set.VRM1DistanceInM = _VRM1DistanceInM;
			set.VRM2DistanceInM = _VRM2DistanceInM;

			set.EBLVRM1OffsetEnabled = _EBLVRM1OffsetEnabled;
			set.EBLVRM2OffsetEnabled = _EBLVRM2OffsetEnabled;

			set.EBLVRM1OffsetAngleInDeg = _EBLVRM1OffsetAngleInDeg;
			set.EBLVRM1OffsetDistanceInM = _EBLVRM1OffsetDistanceInM;
			set.EBLVRM2OffsetAngleInDeg = _EBLVRM2OffsetAngleInDeg;
			set.EBLVRM2OffsetDistanceInM = _EBLVRM2OffsetDistanceInM;
			set.PPIOffsetAngleInDeg = _PPIOffsetAngleInDeg;
			set.PPIOffsetDistanceInM = _PPIOffsetDistanceInM;
			// The range is copied last, through RangeLocal.
			set.RangeLocal = _Range;
		}
        #region IRadarSettings interface

        /// <summary>
        /// Range Local
        /// </summary>
        public virtual int RangeLocal
        {
            // Range is kept as an int; the store key for it is "Range", which the load methods
            // read back.
            get { return _Range; }
            set
            {
                // The early return means an unchanged value never reaches the updater. For
                // example, loading 12 when the range is already 12 writes nothing.
                if (_Range == value) return;
                _Range = value;
                _Updater.Update("Range", value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we use gyro heading or course over ground.
        /// </summary>
        public virtual MotionEnum MotionMode
        {
            get
            {
                return _MotionMode;
            }
            set
            {
                // The same pattern as the other setters: compare, store, then report under a key.
                // The key strings here must match those read in LoadSettingsFromConfig and
                // LoadDefaultSettingsFromConfig, or a saved value would not be read back.
                if (_MotionMode == value) return;
                _MotionMode = value;
                _Updater.Update("MotionMode", value.ToString());
            }
        }

        /// <summary>
        /// Indicates radar orientation. This can be north-up or ship's head up.
        /// </summary>
        public virtual OrientationEnum Orientation
        {
            get
            {
                return _Orientation;
            }
            set
            {
                // This compares through the getter rather than the field; both return the same
                // value. The store key is "OrientationMode", not the property name.
                if (Orientation == value) return;
                _Orientation = value;
                _Updater.Update("OrientationMode", value.ToString());
            }
        }

        /// <summary>
        /// Indicates position mode which could be rotate about the ship centre or the ship bow.
        /// </summary>
        public virtual PositionEnum PositionMode
        {
            get
            {
                return _PositionMode;
            }
            set
            {
                // Reported under "PositionMode", the same key the load methods parse into
                // PositionEnum.
                if (_PositionMode == value) return;
                _PositionMode = value;
                _Updater.Update("PositionMode", value.ToString());
            }
        }

        /// <summary>
        /// Indicates vector type and unit.  This could be true, relative (absolute & time) or off-mode.
        /// </summary>
        public virtual VectorRefEnum VectorRef
        {
            get
            {
                return _VectorRef;
            }
            set
            {
                // Reported under "VectorReference", which differs from the property name
                // VectorRef.
                if (_VectorRef == value) return;
                _VectorRef = value;
                _Updater.Update("VectorReference", value.ToString());
            }
        }

        /// <summary>
        /// Indicates the radar background palette, be it day, night, or user-defined.
        /// </summary>
        public virtual RadarPaletteEnum SpokePalette
        {
            get
            {
                return _SpokePalette;
            }
            set
            {
                // The palette is stored by its enum name, and the load methods parse it back
                // ignoring case.
                if (_SpokePalette == value) return;
                _SpokePalette = value;
                _Updater.Update("SpokePalette", value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we preview the active waypoint or not.
        /// </summary>
        public virtual bool ActiveWaypointOn
        {
            get
            {
                return _ActiveWaypointOn;
            }
            set
            {
                // Reported under "ActiveWaypoint"; the bool is written as its ToString form,
                // "True" or "False", which Convert.ToBoolean reads back.
                if (_ActiveWaypointOn == value) return;
                _ActiveWaypointOn = value;
                _Updater.Update("ActiveWaypoint",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we preview the active route or not.
        /// </summary>
        public virtual bool ActiveRouteOn
        {
            get
            {
                return _ActiveRouteOn;
            }
            set
            {
                // Reported under "ActiveRoute".
                if (_ActiveRouteOn == value) return;
                _ActiveRouteOn = value;
                _Updater.Update("ActiveRoute",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display the textual information of the active route on the radar.
        /// <remarks>If ActiveRouteOn is false, we do not display anything from the active route including this detail.</remarks>
        /// </summary>
        public virtual bool ActiveRouteDetailsOn
        {
            get
            {
                return _ActiveRouteDetailsOn;
            }
            set
            {
                // Reported under the short key "Details"; this setter does not look at
                // ActiveRouteOn.
                if (_ActiveRouteDetailsOn == value) return;
                _ActiveRouteDetailsOn = value;
                _Updater.Update("Details",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether radar rings are on or off.  
        /// </summary>
        public virtual bool RingsOn
        {
            get
            {
                return _RingsOn;
            }
            set
            {
                // Reported under "Rings".
                if (_RingsOn == value) return;
                _RingsOn = value;
                _Updater.Update("Rings", value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether radar heading yellow lines are on or off.
        /// </summary>
        public virtual bool HeadingOn
        {
            get
            {
                return _HeadingOn;
            }
            set
            {
                // Reported under "Heading".
                if (_HeadingOn == value) return;
                _HeadingOn = value;
                _Updater.Update("Heading",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether radar north indicator glyph on or off.
        /// </summary>
        public virtual bool NorthIndicatorOn
        {
            get
            {
                return _NorthIndicatorOn;
            }
            set
            {
                // Reported under "NorthIndicator".
                if (_NorthIndicatorOn == value) return;
                _NorthIndicatorOn = value;
                _Updater.Update("NorthIndicator",value.ToString());
            }
        }

        /// <summary>
        /// Indicates EBL reference.  This could be bow or true relative. 
        /// </summary>
        public virtual EBLReferenceEnum EBLRef
        {
            get
            {
                return _EBLRef;
            }
            set
            {
                // Reported under "EBLReference" and parsed back into EBLReferenceEnum by the load
                // methods.
                if (_EBLRef == value) return;
                _EBLRef = value;
                _Updater.Update("EBLReference", value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display the marpa targets from the radar
        /// </summary>
        public virtual bool ShowMarpaTargets
        {
            get
            {
                return _TargetsOn;
            }
            // This setter has no equality check and makes no updater call, so the value lives only
            // in this object. The load methods do not read it from the store; they always assign
            // true.
            set
            {
                
                _TargetsOn = value;
            }
        }

        /// <summary>
        /// Indicates whether we display the target details or not.
        /// <remarks>If Targets is false, we do not display this detail either.</remarks>
        /// </summary>
        public virtual bool ShowMarpaTargetData
        {
            get
            {
                return _TargetDetailsOn;
            }
            set
            {
                // Reported under "TargetDetails"; this setter does not check ShowMarpaTargets.
                if (_TargetDetailsOn == value) return;
                _TargetDetailsOn = value;
                _Updater.Update("TargetDetails",value.ToString());
            }
        }
        
        /// <summary>
        /// Indicates whether we display the target CPA.
        /// <remarks>If Targets is false, we do not display CPA either.
        /// </remarks>
        /// </summary>
        public virtual bool ShowCPA
        {
            get
            {
                return _TargetCPAOn;
            }
            set
            {
                // Reported under "CPAGraphic".
                if (_TargetCPAOn == value) return;
                _TargetCPAOn = value;
                _Updater.Update("CPAGraphic",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display EBL VRM line 1.
        /// <remarks>Unlike Simens, ability to turn off the VRM line as a whole was added.</remarks>
        /// </summary>
        public virtual bool EBLVRM1On
        {
            get
            {
                return _EBLVRM1On;
            }
            set
            {
                // Reported under "VRMEBL1Show", a key whose word order differs from the property
                // name.
                if (_EBLVRM1On == value) return;
                _EBLVRM1On = value;
                _Updater.Update("VRMEBL1Show",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display EBL VRM line 2.
        /// <remarks>Unlike Simens, ability to turn off the VRM line as a whole was added.</remarks>
        /// </summary>
        public virtual bool EBLVRM2On
        {
            get
            {
                return _EBLVRM2On;
            }
            set
            {
                // Reported under "VRMEBL2Show".
                if (_EBLVRM2On == value) return;
                _EBLVRM2On = value;
                _Updater.Update("VRMEBL2Show",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display EBL VRM line 1 details.
        /// </summary>
        public virtual bool EBLVRM1DetailsOn
        {
            get
            {
                return _EBLVRM1DetailsOn;
            }
            set
            {
                // Reported under "VRMEBL1DataShow".
                if (_EBLVRM1DetailsOn == value) return;
                _EBLVRM1DetailsOn = value;
                _Updater.Update("VRMEBL1DataShow",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display EBL VRM line 2 details.
        /// </summary>
        public virtual bool EBLVRM2DetailsOn
        {
            get
            {
                return _EBLVRM2DetailsOn;
            }
            set
            {
                // Reported under "VRMEBL2DataShow".
                if (_EBLVRM2DetailsOn == value) return;
                _EBLVRM2DetailsOn = value;
                _Updater.Update("VRMEBL2DataShow",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display the target track
        /// </summary>
        public virtual bool ShowTargetHistory
        {
            get
            {
                return _TargetHistoryOn;
            }
            set
            {
                // Reported under "TargetHistory".
                if (_TargetHistoryOn == value) return;
                _TargetHistoryOn = value;
                _Updater.Update("TargetHistory",value.ToString());
            }
        }

        /// <summary>
        /// Indicates whether we display the safe target ring
        /// </summary>
        public virtual bool ShowSafeRing
        {
            get
            {
                return _SafeRingOn;
            }
            set
            {
                // Reported under "ShowSafeRing".
                if (_SafeRingOn == value) return;
                _SafeRingOn = value;
                _Updater.Update("ShowSafeRing", value.ToString());
            }
        }

        /// <summary>
        /// Target type; the enum name is written under "TargetType" and parsed back ignoring case.
        /// </summary>
        public virtual TargetTypeEnum TargetType
        {
            get
            {
                return _TargetType;
            }
            set
            {
                // The usual compare, store and report steps.
                if (_TargetType == value) return;
                _TargetType = value;
                _Updater.Update("TargetType", value.ToString());
            }
        }


        /// <summary>
        /// Whether target trails are enabled; reported under "TargetTrailEnabled".
        /// </summary>
        public virtual bool EnableTargetTrail
        {
            get
            {
                return _EnableTargetTrail;
            }
            set
            {
                // Unchanged values return early, as elsewhere.
                if (_EnableTargetTrail == value) return;
                _EnableTargetTrail = value;
                _Updater.Update("TargetTrailEnabled", value.ToString());
            }
        }


        /// <summary>
        /// Length setting for target trails, reported under "TargetTrailValue" and read back with
        /// Convert.ToInt32.
        /// </summary>
        public virtual int TargetTrailValue
        {
			get { return _TargetTrailValue; }
			set
            {
                // An int comparison, so only an actual numeric change is reported.
                if (_TargetTrailValue == value) return;
                _TargetTrailValue = value;
                _Updater.Update("TargetTrailValue", value.ToString());
            }
        }

        /// <summary>
        /// Whether target expansion is enabled; reported under "TargetExpansionEnabled".
        /// </summary>
        public virtual bool TargetExpansion
        {
            get
            {
                return _TargetExpansion;
            }

            set
            {
                // Unchanged values return early.
                if (_TargetExpansion == value) return;
                _TargetExpansion = value;
                _Updater.Update("TargetExpansionEnabled", value.ToString());
            }
        }

        /// <summary>
        /// Indicates the EBL line 1 angle in degrees
        /// </summary>
        public virtual double EBL1AngleInDeg
        {
            get
            {
                return _EBL1AngleInDeg;
            }
            // Unlike the offset setters below, this setter and the next three only store the value
            // and make no updater call, so a change here stays in memory. The load methods still
            // read these keys from the store.
            set
            {
                // Exact double comparison: 10.0 and 10.0000001 count as different and overwrite
                // the field.
                if (_EBL1AngleInDeg == value) return;
                _EBL1AngleInDeg = value;
            }
        }

        /// <summary>
        /// Indicates the EBL line 2 angle in degrees
        /// </summary>
        public virtual double EBL2AngleInDeg
        {
            get
            {
                return _EBL2AngleInDeg;
            }
            set
            {
                // Stores the second EBL angle only; nothing is reported.
                if (_EBL2AngleInDeg == value) return;
                _EBL2AngleInDeg = value;
            }
        }

        /// <summary>
        /// Indicates the VRM line 1 distance in meters
        /// </summary>
        public virtual double VRM1DistanceInM
        {
            get
            {
                return _VRM1DistanceInM;
            }
            set
            {
                // Stores the first VRM distance in meters only; nothing is reported.
                if (_VRM1DistanceInM == value) return;
                _VRM1DistanceInM = value;
            }
        }

        /// <summary>
        /// Indicates the VRM line 2 distance in meters
        /// </summary>
        public virtual double VRM2DistanceInM
        {
            get
            {
                return _VRM2DistanceInM;
            }
            set
            {
                // Stores the second VRM distance in meters only; nothing is reported.
                if (_VRM2DistanceInM == value) return;
                _VRM2DistanceInM = value;
            }
        }

        /// <summary>
        /// Is user offset of EBL/VRM 1 enabled?
        /// </summary>
        public virtual bool EBLVRM1OffsetEnabled
        {
            get
            {
                return _EBLVRM1OffsetEnabled;
            }
            set
            {
                // Reported under a key equal to the property name, as are all the offset settings
                // that follow.
                if (_EBLVRM1OffsetEnabled == value) return;
                _EBLVRM1OffsetEnabled = value;
                _Updater.Update("EBLVRM1OffsetEnabled",value.ToString());
            }
        }

        /// <summary>
        /// Is the user offset of EBL/VRM 2 enabled?
        /// </summary>
        public virtual bool EBLVRM2OffsetEnabled
        {
            get
            {
                return _EBLVRM2OffsetEnabled;
            }
            set
            {
                // Reported under "EBLVRM2OffsetEnabled".
                if (_EBLVRM2OffsetEnabled == value) return;
                _EBLVRM2OffsetEnabled = value;
                _Updater.Update("EBLVRM2OffsetEnabled",value.ToString());
            }
        }

        /// <summary>
        /// Indicates the angle of the EBL/VRM 1 offset in Degrees
        /// </summary>
        public virtual double EBLVRM1OffsetAngleInDeg
        {
            get
            {
                return _EBLVRM1OffsetAngleInDeg;
            }
            set
            {
                if (_EBLVRM1OffsetAngleInDeg == value) return;
                _EBLVRM1OffsetAngleInDeg = value;
                _Updater.Update("EBLVRM1OffsetAngleInDeg", value.ToString());
            }
        }

        /// <summary>
        /// Indicates the distance of the EBL/VRM 1 offset in M
        /// </summary>
        public virtual double EBLVRM1OffsetDistanceInM
        {
            get
            {
                return _EBLVRM1OffsetDistanceInM;
            }
            set
            {
                // The offset distance in meters, reported under its property name.
                if (_EBLVRM1OffsetDistanceInM == value) return;
                _EBLVRM1OffsetDistanceInM = value;
                _Updater.Update("EBLVRM1OffsetDistanceInM", value.ToString());
            }
        }

        /// <summary>
        /// Indicates the angle of the EBL/VRM 2 offset in Degrees
        /// </summary>
        public virtual double EBLVRM2OffsetAngleInDeg
        {
            get
            {
                return _EBLVRM2OffsetAngleInDeg;
            }
            set
            {
                // The second line's offset angle, reported under its property name.
                if (_EBLVRM2OffsetAngleInDeg == value) return;
                _EBLVRM2OffsetAngleInDeg = value;
                _Updater.Update("EBLVRM2OffsetAngleInDeg", value.ToString());
            }
        }

        /// <summary>
        /// Indicates the distance of the EBL/VRM 2 offset in M
        /// </summary>
        public virtual double EBLVRM2OffsetDistanceInM
        {
            get
            {
                return _EBLVRM2OffsetDistanceInM;
            }
            set
            {
                // The second line's offset distance, reported under its property name.
                if (_EBLVRM2OffsetDistanceInM == value) return;
                _EBLVRM2OffsetDistanceInM = value;
                _Updater.Update("EBLVRM2OffsetDistanceInM", value.ToString());
            }
        }

        /// <summary>
        /// Indicates the angle of the PPI Offset in Degrees
        /// </summary>
        public virtual double PPIOffsetAngleInDeg
        {
            get
            {
                return _PPIOffsetAngleInDeg;
            }
            set
            {
                // The PPI offset angle in degrees, reported under "PPIOffsetAngleInDeg".
                if (_PPIOffsetAngleInDeg == value) return;
                _PPIOffsetAngleInDeg = value;
                _Updater.Update("PPIOffsetAngleInDeg", value.ToString());
            }
        }

        /// <summary>
        /// Indicates the distance of the PPI Offset in M
        /// </summary>
        public virtual double PPIOffsetDistanceInM
        {
            get
            {
                return _PPIOffsetDistanceInM;
            }
            set
            {
                // The PPI offset distance in meters, reported under "PPIOffsetDistanceInM".
                if (_PPIOffsetDistanceInM == value) return;
                _PPIOffsetDistanceInM = value;
                _Updater.Update("PPIOffsetDistanceInM", value.ToString());
            }
        }
        #endregion

        /// <summary>
        /// event to notify UI of state change.
        /// </summary>
        public event RadarSettingsChangedDelegate RadarSettingsChanged;

        /// <summary>
        /// Calls all event handlers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnRadarSettingsChanged(object sender, EventArgs e)
        {
            // With no subscribers the delegate is null and nothing is called; otherwise every
            // attached handler receives the given sender and arguments.
            if (RadarSettingsChanged != null)
                RadarSettingsChanged(sender, e);
        }

        #region Load/Save Settings

        /// <summary>
		/// Load the config from an external source.  
		/// </summary>
		public void LoadSettingsFromConfig()
		{
			// The using block disposes the loader even if a parse throws. Parsing can fail:
			// Enum.Parse throws on a null or unknown name, and Convert.ToBoolean throws on text
			// other than true or false, compared ignoring case. A failure leaves the earlier
			// properties already set and the later ones unchanged. The lock only excludes other
			// code that locks this same object; the setters themselves take no lock.
			using(RadarLocalSettingsLoader settings = new RadarLocalSettingsLoader())
			{
				lock(this)
				{
					// Each value is assigned through its setter, not its field, so any loaded
					// value that differs from the current one is sent straight back to the updater
					// under the same key. Enum.Parse is called with ignoreCase true, so a stored
					// name in any letter case matches.
					MotionMode = (MotionEnum)Enum.Parse(typeof(MotionEnum), settings.GetValue("MotionMode"), true);
					Orientation = (OrientationEnum)Enum.Parse(typeof(OrientationEnum), settings.GetValue("OrientationMode"), true);
					PositionMode = (PositionEnum)Enum.Parse(typeof(PositionEnum), settings.GetValue("PositionMode"), true);
					VectorRef = (VectorRefEnum)Enum.Parse(typeof(VectorRefEnum), settings.GetValue("VectorReference"), true);
					SpokePalette =  (RadarPaletteEnum)Enum.Parse(typeof(RadarPaletteEnum), settings.GetValue("SpokePalette"), true);
	                
					// Convert.ToBoolean returns false for a null string, so a missing key turns
					// the flag off instead of throwing.
					ActiveWaypointOn = Convert.ToBoolean(settings.GetValue("ActiveWaypoint"));
					ActiveRouteOn = Convert.ToBoolean(settings.GetValue("ActiveRoute"));
					ActiveRouteDetailsOn = Convert.ToBoolean(settings.GetValue("Details"));
					RingsOn = Convert.ToBoolean(settings.GetValue("Rings"));
					HeadingOn = Convert.ToBoolean(settings.GetValue("Heading"));
					NorthIndicatorOn = Convert.ToBoolean(settings.GetValue("NorthIndicator"));

					EBLRef = (EBLReferenceEnum)Enum.Parse(typeof(EBLReferenceEnum), settings.GetValue("EBLReference"), true);
					EBLVRM1On = Convert.ToBoolean(settings.GetValue("VRMEBL1Show"));
					EBLVRM2On = Convert.ToBoolean(settings.GetValue("VRMEBL2Show"));
					EBLVRM1DetailsOn = Convert.ToBoolean(settings.GetValue("VRMEBL1DataShow"));
					EBLVRM2DetailsOn = Convert.ToBoolean(settings.GetValue("VRMEBL2DataShow"));
					EBL1AngleInDeg = Convert.ToDouble(settings.GetValue("EBL1AngleInDeg"));
					EBL2AngleInDeg = Convert.ToDouble(settings.GetValue("EBL2AngleInDeg"));
					VRM1DistanceInM = Convert.ToDouble(settings.GetValue("VRM1DistanceInM"));
					VRM2DistanceInM = Convert.ToDouble(settings.GetValue("VRM2DistanceInM"));

					EBLVRM1OffsetEnabled = Convert.ToBoolean(settings.GetValue("EBLVRM1OffsetEnabled"));
					EBLVRM2OffsetEnabled = Convert.ToBoolean(settings.GetValue("EBLVRM2OffsetEnabled"));

					EBLVRM1OffsetAngleInDeg = Convert.ToDouble(settings.GetValue("EBLVRM1OffsetAngleInDeg"));
					EBLVRM1OffsetDistanceInM = Convert.ToDouble(settings.GetValue("EBLVRM1OffsetDistanceInM"));
					EBLVRM2OffsetAngleInDeg = Convert.ToDouble(settings.GetValue("EBLVRM2OffsetAngleInDeg"));
					EBLVRM2OffsetDistanceInM = Convert.ToDouble(settings.GetValue("EBLVRM2OffsetDistanceInM"));
					PPIOffsetAngleInDeg  = Convert.ToDouble(settings.GetValue("PPIOffsetAngleInDeg"));
					PPIOffsetDistanceInM  = Convert.ToDouble(settings.GetValue("PPIOffsetDistanceInM"));
	                
					// The stored value is not consulted; targets are always switched on after a
					// load.
					ShowMarpaTargets = true;
					ShowMarpaTargetData = Convert.ToBoolean(settings.GetValue("TargetDetails"));
					ShowCPA = Convert.ToBoolean(settings.GetValue("CPAGraphic"));
					ShowTargetHistory = Convert.ToBoolean(settings.GetValue("TargetHistory"));
					ShowSafeRing = Convert.ToBoolean(settings.GetValue("ShowSafeRing"));
					// The target type is parsed like the other enums, so a null or unknown name
					// throws here and the settings after it are left unchanged.
					TargetType = (TargetTypeEnum)Enum.Parse(typeof(TargetTypeEnum), settings.GetValue("TargetType"), true);
					EnableTargetTrail = Convert.ToBoolean(settings.GetValue("TargetTrailEnabled"));
					// Convert.ToInt32 returns 0 for a null string and throws on text that is not a
					// whole number.
					TargetTrailValue = Convert.ToInt32(settings.GetValue("TargetTrailValue"));
					TargetExpansion = Convert.ToBoolean(settings.GetValue("TargetExpansionEnabled"));

					// Range is loaded last, so it is skipped when any earlier key fails to parse.
					RangeLocal = Convert.ToInt32(settings.GetValue("Range"));
				}
			}
            
        }

        /// <summary>
		/// Load config from the default values from the external source
		/// </summary>
		public void LoadDefaultSettingsFromConfig()
		{
            // Reads the same keys as LoadSettingsFromConfig, but through GetDefaultValue. Used
            // directly, it resets the current settings to the store's defaults.
            RadarLocalSettingsLoader settings = new RadarLocalSettingsLoader();
            lock (this)
            {
                // As in the other load method, each default goes through its setter. Every default
                // that differs from the current value is therefore passed to the updater and
                // replaces what the updater held for that key.
                MotionMode = (MotionEnum)Enum.Parse(typeof(MotionEnum), settings.GetDefaultValue("MotionMode"), true);
                Orientation = (OrientationEnum)Enum.Parse(typeof(OrientationEnum), settings.GetDefaultValue("OrientationMode"), true);
                PositionMode = (PositionEnum)Enum.Parse(typeof(PositionEnum), settings.GetDefaultValue("PositionMode"), true);
                VectorRef = (VectorRefEnum)Enum.Parse(typeof(VectorRefEnum), settings.GetDefaultValue("VectorReference"), true);
                SpokePalette = (RadarPaletteEnum)Enum.Parse(typeof(RadarPaletteEnum), settings.GetDefaultValue("SpokePalette"), true);
                ActiveWaypointOn = Convert.ToBoolean(settings.GetDefaultValue("ActiveWaypoint"));
                ActiveRouteOn = Convert.ToBoolean(settings.GetDefaultValue("ActiveRoute"));
                ActiveRouteDetailsOn = Convert.ToBoolean(settings.GetDefaultValue("Details"));
                RingsOn = Convert.ToBoolean(settings.GetDefaultValue("Rings"));
                HeadingOn = Convert.ToBoolean(settings.GetDefaultValue("Heading"));
                NorthIndicatorOn = Convert.ToBoolean(settings.GetDefaultValue("NorthIndicator"));
                EBLRef = (EBLReferenceEnum)Enum.Parse(typeof(EBLReferenceEnum), settings.GetDefaultValue("EBLReference"), true);
                EBLVRM1On = Convert.ToBoolean(settings.GetDefaultValue("VRMEBL1Show"));
                EBLVRM2On = Convert.ToBoolean(settings.GetDefaultValue("VRMEBL2Show"));
                EBLVRM1DetailsOn = Convert.ToBoolean(settings.GetDefaultValue("VRMEBL1DataShow"));
                EBLVRM2DetailsOn = Convert.ToBoolean(settings.GetDefaultValue("VRMEBL2DataShow"));
                // These four defaults are assigned but, as with the saved-value load, their
                // setters make no updater call.
                EBL1AngleInDeg = Convert.ToDouble(settings.GetDefaultValue("EBL1AngleInDeg"));
                EBL2AngleInDeg = Convert.ToDouble(settings.GetDefaultValue("EBL2AngleInDeg"));
                VRM1DistanceInM = Convert.ToDouble(settings.GetDefaultValue("VRM1DistanceInM"));
                VRM2DistanceInM = Convert.ToDouble(settings.GetDefaultValue("VRM2DistanceInM"));

                EBLVRM1OffsetEnabled = Convert.ToBoolean(settings.GetDefaultValue("EBLVRM1OffsetEnabled"));
                EBLVRM2OffsetEnabled = Convert.ToBoolean(settings.GetDefaultValue("EBLVRM2OffsetEnabled"));

                EBLVRM1OffsetAngleInDeg = Convert.ToDouble(settings.GetDefaultValue("EBLVRM1OffsetAngleInDeg"));
                EBLVRM1OffsetDistanceInM = Convert.ToDouble(settings.GetDefaultValue("EBLVRM1OffsetDistanceInM"));
                EBLVRM2OffsetAngleInDeg = Convert.ToDouble(settings.GetDefaultValue("EBLVRM2OffsetAngleInDeg"));
                EBLVRM2OffsetDistanceInM = Convert.ToDouble(settings.GetDefaultValue("EBLVRM2OffsetDistanceInM"));

                PPIOffsetAngleInDeg = Convert.ToDouble(settings.GetDefaultValue("PPIOffsetAngleInDeg"));
                PPIOffsetDistanceInM = Convert.ToDouble(settings.GetDefaultValue("PPIOffsetDistanceInM"));
                // Forced to true here as well, regardless of any default in the store.
                ShowMarpaTargets = true;
                ShowMarpaTargetData = Convert.ToBoolean(settings.GetDefaultValue("TargetDetails"));
                ShowCPA = Convert.ToBoolean(settings.GetDefaultValue("CPAGraphic"));
                ShowTargetHistory = Convert.ToBoolean(settings.GetDefaultValue("TargetHistory"));
                ShowSafeRing = Convert.ToBoolean(settings.GetDefaultValue("ShowSafeRing"));
                // The same ignore-case parse as the saved-value load, with the same failure
                // behaviour on a null or unknown name.
                TargetType = (TargetTypeEnum)Enum.Parse(typeof(TargetTypeEnum), settings.GetDefaultValue("TargetType"), true);
                EnableTargetTrail = Convert.ToBoolean(settings.GetDefaultValue("TargetTrailEnabled"));
                TargetTrailValue = Convert.ToInt32(settings.GetDefaultValue("TargetTrailValue"));
                TargetExpansion = Convert.ToBoolean(settings.GetDefaultValue("TargetExpansionEnabled"));

                // Range is set last from the default store.
                RangeLocal = Convert.ToInt32(settings.GetDefaultValue("Range"));
            }
            
		}

		
		#endregion
	}

    /// <summary>
    /// A RadarSettings whose values come from the store's defaults at construction rather than from
    /// saved values.
    /// </summary>
    [System.Reflection.Obfuscation(Feature="renaming")]
    public class RadarDefaultSettings : RadarSettings
    {
        /// <summary>
        /// Field initializers and the base constructor have already run, so _Updater exists and
        /// every field holds false, zero or the targets flag's true. Each default that differs from
        /// those starting values is therefore passed to the updater during construction.
        /// </summary>
        public RadarDefaultSettings()
        {
            // Any parse exception from the defaults propagates out of this constructor, and the
            // object is not created.
            LoadDefaultSettingsFromConfig();
        }
    }

}
