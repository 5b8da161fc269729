using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// It is an overall settings of Weather overlay FUI.
    /// Since Weather overlay FUI lets user feel like there are two overlay bitmaps,
    /// this defines an overall setting for the two overlay bitmaps.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public interface IWeatherSettings
    {
    	/// <summary>
    	/// This is a member function given to entity of IWeatherSettings object to initialize the settings.
    	/// </summary>
        void SetToDefault();

    	/// <summary>
    	/// This is a member function given to enetity of IWeatherSettings object to clone the settings.
    	/// </summary>
        void CopyTo(IWeatherSettings settings);

    	/// <summary>
    	/// This member is getter/setter of opacity value of displayed weather overlay data in the background chart map.
    	/// </summary>
        byte Opacity { get; set; }

    	/// <summary>
    	/// City Forecasts Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for City Forecast overlay selection.
    	/// When this overlay is enabled, the official City Forcasts streamed from STORMRadar.com is displayed in a form of color coded Rectangular markers and text icons.
    	/// </remarks>
        bool CityForecastsOverlayEnable { get; set; }

    	/// <summary>
    	/// Marine Observational Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for Marine observation overlay selection.
    	/// When this overlay is enabled, the official marine observations streamed from STORMRadar.com is displayed in a form of color coded Rectangular markers and text icons and value of observations.
    	/// </remarks>
        bool ObservationOverlayEnable { get; set; }

    	/// <summary>
    	/// Sea Tempertures Overlay is enabled
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for Sea temperature overlay selection.
    	/// When this overlay is enabled, the official Sea Temperatures case of Sea Tempertures streamed from STORMRadar.com is displayed in a form of gradient color filled with bitmap format.
    	/// </remarks>
        bool WaterTempOverlayEnable { get; set; }

    	/// <summary>
    	/// Wave Heights Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for Wave Height overlay selection.
    	/// When this overlay is enabled, the official Wave Heights streamed from STORMRadar.com is displayed in a form of gradient color filled with bitmap format.
    	/// </remarks>
        bool WaveHeightsOverlayEnable { get; set; }

    	/// <summary>
    	/// Winds Forcasts Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for Winds and Gears forecast overlay selection.
    	/// When this overlay is enabled, the official Winds Forecasts actual windflows are displayed in a form of vector lines and GRIB gradient bitmap as an option streamed from STORMRadar.com is displayed in a form of vector lines and color field.
    	/// </remarks>
        bool WindsForcastOverlayEnable { get; set; }

    	/// <summary>
    	/// METRAD GLobal Accumulation Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for NORAD precipitation accumulation overlay selection.
    	/// When this overlay is enabled, the Precipitation Accumulation which is NORAD images based Accumulation streamed from STORMRadar.com is displayed in a form of gradient color filled with bitmap.
    	/// </remarks>
        bool NoradOverlayEnable { get; set; }

    	/// <summary>
    	/// Echo Tops Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for Echo Tops overlay selection.
    	/// When this overlay is enabled, the official Echo Tops based accumulation of precipitation from NORAD Radar images streamed from STORMRadar.com is displayed in a form of gradient color filled with bitmap.
    	/// </remarks>
        bool EchoTopsOverlayEnable { get; set; }

    	/// <summary>
    	/// Canadian Radar Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for NowRAD overlay selection.
    	/// When this overlay is enabled, the fine gradient color scaled but slightly reaccumulation of precipitations from NORAD Radar images streamed from STORMRadar.com is displayed in a form of gradient color filled with bitmap.
    	/// </remarks>
        bool CanadianRadarOverlayEnable { get; set; }

    	/// <summary>
    	/// Barometrical Overlay is enabled.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for barometrical pressure value overlay selection.
    	/// When this overlay is enabled, the barometrical pressure still selection is displayed in a form of color coded Rectangular markers and barometrical pressure bitmap filled with isobar and gradient color.
    	/// </remarks>
        bool BarometricalOverlayEnable { get; set; }

    	/// <summary>
    	/// Lightning Discharge Overlay is enabled/disabled
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for Lightning Discharge overlay selection.
    	/// When this overlay is enabled, the instant lightning discharge are displayed in a form of color coded polygons and level lined boxes.
    	/// </remarks>
        bool LightningOverlayEnable { get; set; }

    	/// <summary>
    	/// Storm Attributes enables/disables all the storm items.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member for the usual sets of all overlays associated with Storm forecast.
    	/// When this overlay is enabled, all the storm items are displayed in a form of color coded vector and gradient color filled
    	/// </remarks>
        bool StormOverlayEnable { get; set; }

    	/// <summary>
    	/// The Gradient Palette Overlay Property is Visible/Invisible
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member to show the overlay feature preferences.
    	/// </remarks>
        bool IsOverlayPaletteVisible { get; set; }

    	/// <summary>
    	/// Enable the View Port on its screen.
    	/// </summary>
    	/// <remarks>
    	/// This is getter/setter member to show the red rectangular frame on its chart.
    	/// </remarks>
        bool IsMapAreaVisible { get; set; }

    	/// <summary>
    	/// This position is the Rectangle for the Weather FUI support.
    	/// The fixed size can only be the 1:1 Ratio and 3:2 ratio both with minimum size and maximum size.
    	/// </summary>
    	/// <remarks>
    	/// It is the View port rectangle passed to the chart FUI.
    	/// Assuming that the View Port rectangle needs to be aligned by Weather FUI.
    	/// If you pass a view port rectangle fit in 3:2 ratio, this rectangle will eventually be modified by Weather FUI in this ratio.
    	/// </remarks>
        Rectangle ActiveMapView { get; }

    	/// <summary>
    	/// Represents a drawable weather front of a storm entity.
    	/// </summary>
        bool ShowFront { get; set; }

    	/// <summary>
    	/// Represents a drawable weather isobar of a storm entity.
    	/// </summary>
        bool ShowIsoBar { get; set; }

    	/// <summary>
    	/// Represents a drawable weather pressure center of a storm entity.
    	/// </summary>
        bool ShowPressureCentre { get; set; }

    	/// <summary>
    	/// Represents a drawable weather pressure core of a storm entity.
    	/// </summary>
        bool ShowStorm { get; set; }

    	/// <summary>
    	/// Represents a descriptive forecast data text of a storm entity.
    	/// </summary>
        bool ShowStormDetails { get; set; }

    	/// <summary>
    	/// This member is the prefernece of Quick Access ToolBar UI instances to determine the user's preference of overlay set
    	/// </summary>
        List<WeatherQuickCombo> WeatherQuickCombos { get; set; }
    }
}
