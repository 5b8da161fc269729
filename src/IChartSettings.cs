using System.Reflection;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Display options for one chart view. CopyTo is documented to copy every value, so any
    /// property added here must also be copied by each implementation.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public interface IChartSettings
    {
        /// <summary>
        ///     copy all values of this object into the passed object
        /// </summary>
        IChartSettings CopyTo(IChartSettings settings);

        /// <summary>
        ///     Try to center the ship on Chart Area
        /// </summary>
        GlobePoint Center { get; set; }

        /// <summary>
        /// Get/Set whether we want to display the Ship on Chart Area
        /// </summary>
        bool ShowBoat { get; set; }

        /// <summary>
        /// What kind of vesselGraphics we want to display - Dynamic/Default/.../
        /// </summary>
        VesselGraphics VesselGraphics { get; set; }
        
        /// <summary>
        /// Enum-valued, unlike most members here, so CopyTo has to carry the chosen member rather
        /// than an on/off state.
        /// </summary>
        VesselOffsetEnum VesselOffset { get; set; }

        /// <summary>
        /// A single on/off flag; the zone geometry itself is not part of these settings.
        /// </summary>
        bool GuardZone { get; set; }

        /// <summary>
        /// If we want the predictor line?
        /// </summary>
        bool PredictorLine { get; set; }

        /// <summary>
        /// If we want to show the track?
        /// </summary>
        bool ShowTrack { get; set; }

        /// <summary>
        /// Which kind of detail we want to display on Chart Area, base or standard, or full
        /// </summary>
        ChartDetail Detail { get; set; }

        /// <summary>
        /// If we want to turn on the light sector
        /// </summary>
        bool LightSectorsOn { get; set; }

        /// <summary>
        /// If we want to show the tide info
        /// </summary>
        bool TideInfo { get; set; }

        /// <summary>
        /// If we want to only display 2 shades colour
        /// </summary>
        bool TwoShades { get; set; }

        /// <summary>
        /// depth which can be easily identified
        /// </summary>
        bool SafeContour { get; set; }

        /// <summary>
        /// Whether we want to show the safety contour only
        /// </summary>
        bool SafeContourOnly { get; set; }
        
        /// <summary>
        /// If we want to show the description for the lights
        /// </summary>
        bool LightsInfo { get; set; }
        
        /// <summary>
        /// Whether we want to display the text on Chart Area
        /// </summary>
        bool ChartText { get; set; }

        /// <summary>
        /// Whether we want to show the text important?
        /// </summary>
        bool TextImportant { get; set; }

        /// <summary>
        /// Whether we want to show safe depth which user defined
        /// </summary>
        bool SafeSoundings { get; set; }

        /// <summary>
        /// Whether we want to show the soundings
        /// </summary>
        bool Soundings { get; set; }

        /// <summary>
        /// Whether we want to display the charts bounddaries
        /// </summary>
        bool ShowMapBoundaries { get; set; }

        /// <summary>
        /// Whether we want to show the latitude longitude grid
        /// </summary>
        bool LatLonGrid { get; set; }

        /// <summary>
        /// If we want to turn on unifed chart (radar)
        /// </summary>
        bool RadarOverlay { get; set; }

        /// <summary>
        /// Blending the radar with chart if we want to
        /// </summary>
        int RadarOpacity { get; set; }

        /// <summary>
        /// Whether we want to display object info (note: only for mouse hit at the moment
        /// </summary>
        bool ObjectInfo { get; set; }

        /// <summary>
        /// Whether we want to show the terrain
        /// </summary>
        bool Terrain { get; set; }

        /// <summary>
        /// Other types can be showed on Chart Area
        /// </summary>
        bool PortsMarinas { get; set; }

        /// <summary>
        /// Whether we want to show the tides and currents
        /// </summary>
        bool TidesCurrents { get; set; }

        /// <summary>
        /// If we want to show roads and points of interest
        /// </summary>
        bool RoadsPOI { get; set; }

        /// <summary>
        /// If we want to show GMDSS areas
        /// </summary>
        bool GMDSSAreas { get; set; }

        /// <summary>
        /// If we want to show Radar targets
        /// </summary>
        bool ShowMarpaTargets { get; set; }
        /// <summary>
        /// Undocumented, but like every member here a separate get/set value that CopyTo is
        /// expected to carry.
        /// </summary>
        bool ShowMarpaTargetData { get; set; }
        bool ShowTargetHistory { get; set; }

        /// <summary>
        /// If we want to show Cpa
        /// </summary>
        bool ShowCPA { get; set; }

        /// <summary>
        /// Show the search and rescue stations?
        /// </summary>
        bool SARStations { get; set; }

        /// <summary>
        /// Map scale
        /// </summary>
        double MapScale { get; set; }
        /// <summary>
        /// What kind of orientation of chart area: course up, north up, head up
        /// </summary>
        Orientation Orientation { get; set; }

        /// <summary>
        /// Photo overlay
        /// </summary>
        bool PhotoOverlay { get; set; }

        /// <summary>
        /// What kind of chart palette: bright, dim, normal
        /// </summary>
        ChartPalette ChartPalette { get; set; }
    }

  
}
