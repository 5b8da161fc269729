using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules {

	/// <summary>
    /// This class defines the common overlay enum types used throughout the weather overlay image bitmap generator
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public static class WeatherCommon {

    	/// <summary>
    	/// The set of timing values for wave height forecast
    	/// </summary>
        public enum WaveHeightsTimeLoopEnum : byte {
            /// <summary>
            /// Consecutive ids 113-123 cover eleven forecast steps, but the hour gaps grow (3, 6,
            /// 12, 24), so value minus 113 is a step number, not hours: 12-hour is 117, step 4.
            /// </summary>
            NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID = 113,
            NAV_WAVE_HEIGHTS_3_HOUR_PRODUCT_ID = 114,
            NAV_WAVE_HEIGHTS_6_HOUR_PRODUCT_ID = 115,
            NAV_WAVE_HEIGHTS_9_HOUR_PRODUCT_ID = 116,
            NAV_WAVE_HEIGHTS_12_HOUR_PRODUCT_ID = 117,
            NAV_WAVE_HEIGHTS_18_HOUR_PRODUCT_ID = 118,
            NAV_WAVE_HEIGHTS_24_HOUR_PRODUCT_ID = 119,
            NAV_WAVE_HEIGHTS_36_HOUR_PRODUCT_ID = 120,
            NAV_WAVE_HEIGHTS_48_HOUR_PRODUCT_ID = 121,
            NAV_WAVE_HEIGHTS_72_HOUR_PRODUCT_ID = 122,
            NAV_WAVE_HEIGHTS_96_HOUR_PRODUCT_ID = 123
        }

    	/// <summary>
    	/// Listed enum types supporting various weather overlay forecast
    	/// </summary>
        public enum WeatherOverlayEnum : byte {
            /// <summary>
            /// Explicit values 0-11 differ from the product ids noted beside them; Wind and
            /// WaveHeight name the 12-hour products, 134 and 117.
            /// </summary>
            SeaTemperature = 0,	//NAV_SEA_TEMPERATURE_PRODUCT_ID
            Wind = 1,			//NAV_WINDS_12_HOUR_PRODUCT_ID,
            WaveHeight = 2,		//NAV_WAVE_HEIGHTS_12_HOUR_PRODUCT_ID
            CanadianRadar = 3,	//NAV_CORRECTED_CHK_PRODUCT_ID
            NowRAD = 4,			//NAV_WEATHER_NOWRAD_PRODUCT_ID,
            EchoTops = 5,		//NAV_ECHO_TOPS_PRODUCT_ID,
            Barometrical = 6,	//NAV_AVIATION_MARINE_DNW_PRODUCT_ID,
            Lightning = 7,		//NAV_OG_LIGHTWEIGHT_BINARY_PRODUCT_ID
            StormAttributes = 8,	//NAV_STORM_ATTRIBUTES_PRODUCT_ID
            MarineObservations = 9, //NAV_MARINE_STATION_OBS_PRODUCT_ID
            CityForecasts = 10, //NAV_CITY_ID
            BaseChart = 11		//none of hopes
        }

    	/// <summary>
    	/// Any of the weather overlay forecast is enabled or disabled.
    	/// </summary>
        public enum WeatherOverlayStatus : byte {
            /// <summary>
            /// Active is 0, so an unset status reads as active.
            /// </summary>
            Active = 0,
            No_Data = 1,
            Disabled = 2 // This overlay does not exist but becomes shown in case someone has to use this product.
        }

    	/// <summary>
    	/// The set of timing values for winds forecast
    	/// </summary>
        public enum WindsTimeLoopEnum : byte {
            /// <summary>
            /// The same eleven steps as wave heights, shifted to 130-140; 12-hour is 134, and all
            /// values fit the byte base type.
            /// </summary>
            NAV_WINDS_0_HOUR_PRODUCT_ID = 130,
            NAV_WINDS_3_HOUR_PRODUCT_ID = 131,
            NAV_WINDS_6_HOUR_PRODUCT_ID = 132,
            NAV_WINDS_9_HOUR_PRODUCT_ID = 133,
            NAV_WINDS_12_HOUR_PRODUCT_ID = 134,
            NAV_WINDS_18_HOUR_PRODUCT_ID = 135,
            NAV_WINDS_24_HOUR_PRODUCT_ID = 136,
            NAV_WINDS_36_HOUR_PRODUCT_ID = 137,
            NAV_WINDS_48_HOUR_PRODUCT_ID = 138,
            NAV_WINDS_72_HOUR_PRODUCT_ID = 139,
            NAV_WINDS_96_HOUR_PRODUCT_ID = 140
        }
    }
}
