/*
 * Declares radar display settings on top of the shared target UI settings: motion, orientation,
 * palette, rings, heading, two EBL/VRM pairs, target trails and vectors.
 */
using System.Reflection;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Interface for Radar UI Settings
    /// </summary>
    [Obfuscation(Feature="renaming")]
    public interface IRadarSettings : ISharedTargetUISettings
    {
        /// <summary>
        /// Copies these values into the given object and returns nothing, unlike the chart settings
        /// CopyTo.
        /// </summary>
        void CopyTo(IRadarSettings settings);

        MotionEnum MotionMode { get; set; }

        OrientationEnum Orientation { get; set; }

        PositionEnum PositionMode { get; set; }

        RadarPaletteEnum SpokePalette { get; set; }

        bool ActiveWaypointOn { get; set; }

        bool ActiveRouteOn { get; set; }

        bool ActiveRouteDetailsOn { get; set; }

        bool RingsOn { get; set; }

        bool HeadingOn { get; set; }

        bool NorthIndicatorOn { get; set; }

        EBLReferenceEnum EBLRef { get; set; }

        bool EBLVRM1On { get; set; }

        bool EBLVRM2On { get; set; }

        bool EBLVRM1DetailsOn { get; set; }

        bool EBLVRM2DetailsOn { get; set; }
        
        /// <summary>
        /// Angles are in degrees and distances in metres, as the property names state.
        /// </summary>
        double EBL1AngleInDeg { get; set; }

        double EBL2AngleInDeg { get; set; }

        double VRM1DistanceInM { get; set; }

        double VRM2DistanceInM { get; set; }

        /// <summary>
        /// Each EBL/VRM pair has an on flag for its offset and its own offset angle and distance.
        /// The PPI has a separate offset pair.
        /// </summary>
        bool EBLVRM1OffsetEnabled { get; set; }

        bool EBLVRM2OffsetEnabled { get; set; }

        double EBLVRM1OffsetAngleInDeg { get; set; }

        double EBLVRM1OffsetDistanceInM { get; set; }

        double EBLVRM2OffsetAngleInDeg { get; set; }

        double EBLVRM2OffsetDistanceInM { get; set; }

        double PPIOffsetAngleInDeg { get; set; }

        double PPIOffsetDistanceInM { get; set; }

        bool EnableTargetTrail { get; set; }

        int TargetTrailValue { get; set; }

        bool TargetExpansion { get; set; }

        VectorRefEnum VectorRef { get; set; }

        bool ShowSafeRing { get; set; }

        TargetTypeEnum TargetType { get; set; }

        int RangeLocal { get; set; }
    }
}
