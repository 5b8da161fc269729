/*
 * Per-view AIS settings: list sort orders typed by AISDataSort and AISMessageSort, timeline and
 * type filters, display options such as range rings and projected course, distance and speed
 * limits, and two timeouts in seconds.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public interface IAISLocalSettings
    {
        // List UI settings
        AISDataSort ShipListSortBy { get; set; }
        AISMessageSort SafetyMessagesListSortBy { get; set; }

        // Timeline UI settings
        bool TimeLine { get; set; }
        bool FilterCargo { get; set; }
        bool FilterTanker { get; set; }
        bool FilterPassenger { get; set; }
        bool FilterTug { get; set; }
        bool FilterHiSpeed { get; set; }
        bool FilterOther { get; set; }
        bool DangerousOnly { get; set; }

        /// <summary>
        /// RangeRings and ProjectedTime are whole numbers, while the distance and speed limits are
        /// doubles.
        /// </summary>
        int RangeRings { get; set; }
        bool ProjectedCourse { get; set; }
        int ProjectedTime { get; set; }
        double FilterDistanceMax { get; set; }
        double FilterSpeedMin { get; set; }

        // AIS Feature
        bool TrackingHistoryOn { get; set; }
        /// <summary>
        /// Both timeouts are integers counted in seconds.
        /// </summary>
        int LostTimeOutInSec { get; set; }
        int GoneTimeOutInSec { get; set; }
    }
}
