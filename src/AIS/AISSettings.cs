/*
 * A serializable set of AIS list, timeline, filter and tracking settings. The constructor fills it
 * with factory values through SetToDefault, and CopyTo writes every value onto another instance,
 * so one instance's values can be applied to another.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// The local AIS settings, kept by the AIS handler and saved to AISSettings.xml by the AISSettingsManager
    /// </summary>
    [Serializable]
    public class AISSettings : IAISSettings
    {
        public AISSettings()
        {
            // Because SetToDefault runs here, a new instance already holds factory values before
            // any property is assigned.
            SetToDefault();
        }

        // List UI settings
        public AISDataSort ShipListSortBy { get; set; }
        public AISMessageSort SafetyMessagesListSortBy { get; set; }

        // Timeline UI settings
        public bool TimeLine { get; set; }
        public bool FilterCargo { get; set; }
        public bool FilterTanker { get; set; }
        public bool FilterPassenger { get; set; }
        public bool FilterTug { get; set; }
        public bool FilterHiSpeed { get; set; }
        public bool FilterOther { get; set; }
        public bool DangerousOnly { get; set; }

        public int RangeRings { get; set; }
        public bool ProjectedCourse { get; set; }
        public int ProjectedTime { get; set; }
        public double FilterDistanceMax { get; set; }
        public double FilterSpeedMin { get; set; }

        // AIS Feature
        public bool TrackingHistoryOn { get; set; }
        /// <summary>
        /// Both timeouts are in seconds, so the defaults of 360 and 900 stand for 6 and 15 minutes.
        /// </summary>
        public int LostTimeOutInSec { get; set; }
        public int GoneTimeOutInSec { get; set; }

        /// <summary>
        /// Factory defaults: every ship type shown, no distance or speed filter, a 6 minutes projected course,
        /// a ship lost after 6 minutes without report (twice the longest class A interval) and gone after 15
        /// </summary>
        public void SetToDefault()
        {
            ShipListSortBy = AISDataSort.AIS_SORT_DST;
            SafetyMessagesListSortBy = AISMessageSort.AIS_MSG_SORT_DATE;
            TimeLine = false;
            // This is a chained assignment, so each of the six ship type filters receives the
            // rightmost value, true.
            FilterCargo = FilterTanker = FilterPassenger = FilterTug = FilterHiSpeed = FilterOther = true;
            DangerousOnly = false;
            RangeRings = 0;
            ProjectedCourse = true;
            // ProjectedTime is in minutes, so the default of 6 gives the 6 minute projected
            // course.
            ProjectedTime = 6;
            // A value of 0 here, and in FilterSpeedMin, means no filter is applied.
            FilterDistanceMax = 0;
            FilterSpeedMin = 0;
            TrackingHistoryOn = false;
            LostTimeOutInSec = 360;
            GoneTimeOutInSec = 900;
        }

        public void CopyTo(AISSettings settings)
        {
            // A null target is ignored and no exception is thrown.
            if (settings == null) return;
            // Each property is copied one by one, so a new property also needs a line here;
            // otherwise CopyTo leaves it unchanged on the target.
            settings.ShipListSortBy = ShipListSortBy;
            settings.SafetyMessagesListSortBy = SafetyMessagesListSortBy;
            settings.TimeLine = TimeLine;
            settings.FilterCargo = FilterCargo;
            settings.FilterTanker = FilterTanker;
            settings.FilterPassenger = FilterPassenger;
            settings.FilterTug = FilterTug;
            settings.FilterHiSpeed = FilterHiSpeed;
            settings.FilterOther = FilterOther;
            settings.DangerousOnly = DangerousOnly;
            settings.RangeRings = RangeRings;
            settings.ProjectedCourse = ProjectedCourse;
            settings.ProjectedTime = ProjectedTime;
            settings.FilterDistanceMax = FilterDistanceMax;
            settings.FilterSpeedMin = FilterSpeedMin;
            settings.TrackingHistoryOn = TrackingHistoryOn;
            settings.LostTimeOutInSec = LostTimeOutInSec;
            settings.GoneTimeOutInSec = GoneTimeOutInSec;
        }
    }
}
