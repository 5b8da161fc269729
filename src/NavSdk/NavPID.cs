using System;

namespace NavSdk
{
    /// <summary>
    /// Packet IDs.
    /// </summary>
    [Flags]
    public enum NavPID
    {
        /// <summary>
        /// Default value, no actual meaning.
        /// </summary>
        NAV_NULL_PRODUCT_ID = 0x00000000,

        /// <summary>
        /// NOWRAD Base Reflectivity. NOWRAD is a registered trademark of WSI Corporation.
        /// </summary>
        NAV_WSI_NOWRAD_PRODUCT_ID = 0x00000001,

        /// <summary>
        /// Combined NOWRAD Base Reflectivity from multiple RADAR sites. NOWRAD is a registered trademark of WSI Corporation.
        /// Allows decoding of NOWRAD products also, as long as the Merge Flag is set.
        /// </summary>
        NAV_WSI_NOWRAD_MERGED_PRODUCT_ID = 0x000000C8,

        /// <summary>
        /// Negative (+) and Positive (-) Cloud to Ground Strikes.
        /// </summary>
        NAV_LIGHTNING_PRODUCT_ID = 0x00000002,

        /// <summary>
        /// NEXRAD (Sirius) Radar Reflectivity. Replaced by NAV_WSI_NOWRAD_PRODUCT_ID.
        /// </summary>
        NAV_SIRIUS_DATA_PRODUCT_ID = 0x00000003,

        /// <summary>
        /// Satelite Sea Surface Temperatures.
        /// </summary>
        NAV_SEA_SURFACE_TEMPS_PRODUCT_ID = 0x00000005,

        /// <summary>
        /// Echo Tops.
        /// </summary>
        NAV_ECHO_TOPS_PRODUCT_ID = 0x00000006,

        /// <summary>
        /// Storm attributes, including the location of the storm, the probability of hail, hail size, and tornado indicator.
        /// </summary>
        NAV_STORM_ATTRIBUTES_PRODUCT_ID = 0x00000007,

        /// <summary>
        /// City forecast summaries.
        /// </summary>
        NAV_CITY_FORECASTS_PRODUCT_ID = 0x0000000E,

        /// <summary>
        /// Marine METAR data.
        /// </summary>
        NAV_MARINE_METAR_PRODUCT_ID = 0x00000010,

        /// <summary>
        /// Marine Observations.
        /// </summary>
        NAV_MARINE_OBSERVATIONS_PRODUCT_ID = 0x00000011,

        /// <summary>
        /// Marine Zone Forecasts.
        /// </summary>
        NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID = 0x00000012,

        /// <summary>
        /// Marine Warnings.
        /// </summary>
        NAV_MARINE_WARNINGS_PRODUCT_ID = 0x00000013,

        /// <summary>
        /// Tropical Weather Statements.
        /// </summary>
        NAV_TROPICAL_WEATHER_STATEMENTS_PRODUCT_ID = 0x00000014,

        /// <summary>
        /// Marine Watchbox.
        /// </summary>
        NAV_MARINE_WATCHBOX_PRODUCT_ID = 0x00000016,

        /// <summary>
        /// Statistics regarding the number of messages process and number of porducts of each type.
        /// </summary>
        NAV_STATISTICS_PRODUCT_ID = 0x00000017,

        /// <summary>
        /// Reserved for Canadian radar products.
        /// </summary>
        NAV_CANADIAN_RADAR_PRODUCT_ID = 0x0000001B,

        /// <summary>
        /// Current Surface Conditions.
        /// </summary>
        NAV_SURFACE_0_HOURS_PRODUCT_ID = 0x00000030,

        /// <summary>
        /// Surface Conditions, 12 Hours from Now.
        /// </summary>
        NAV_SURFACE_12_HOURS_PRODUCT_ID = 0x00000031,

        /// <summary>
        /// Surface Conditions, 24 Hours from Now.
        /// </summary>
        NAV_SURFACE_24_HOURS_PRODUCT_ID = 0x00000032,

        /// <summary>
        /// Surface Conditions, 36 Hours from Now.
        /// </summary>
        NAV_SURFACE_36_HOURS_PRODUCT_ID = 0x00000033,

        /// <summary>
        /// Surface Conditions, 48 Hours from Now.
        /// </summary>
        NAV_SURFACE_48_HOURS_PRODUCT_ID = 0x00000034,

        /// <summary>
        /// Surface Conditions, 72 Hours from Now.
        /// </summary>
        NAV_SURFACE_72_HOURS_PRODUCT_ID = 0x00000035,

        /// <summary>
        /// Surface Conditions, 96 Hours from Now.
        /// </summary>
        NAV_SURFACE_96_HOURS_PRODUCT_ID = 0x00000036,

        /// <summary>
        /// Surface Conditions, 120 Hours from Now.
        /// </summary>
        NAV_SURFACE_120_HOURS_PRODUCT_ID = 0x00000037,

        /// <summary>
        /// Nowrad Storm Tracks.
        /// </summary>
        NAV_STORM_TRACKS_PRODUCT_ID = 0x00000040,

        /// <summary>
        /// Current Wave Heights.
        /// </summary>
        NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID = 0x00000071,

        /// <summary>
        /// Wave Heights, 3 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_3_HOUR_PRODUCT_ID = 0x00000072,

        /// <summary>
        /// Wave Heights, 6 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_6_HOUR_PRODUCT_ID = 0x00000073,

        /// <summary>
        /// Wave Heights, 9 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_9_HOUR_PRODUCT_ID = 0x00000074,

        /// <summary>
        /// Wave Heights, 12 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_12_HOUR_PRODUCT_ID = 0x00000075,

        /// <summary>
        /// Wave Heights, 18 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_18_HOUR_PRODUCT_ID = 0x00000076,

        /// <summary>
        /// Wave Heights, 24 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_24_HOUR_PRODUCT_ID = 0x00000077,

        /// <summary>
        /// Wave Heights, 36 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_36_HOUR_PRODUCT_ID = 0x00000078,

        /// <summary>
        /// Wave Heights, 48 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_48_HOUR_PRODUCT_ID = 0x00000079,

        /// <summary>
        /// Wave Heights, 72 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_72_HOUR_PRODUCT_ID = 0x0000007A,

        /// <summary>
        /// Wave Heights, 96 Hours from Now.
        /// </summary>
        NAV_WAVE_HEIGHTS_96_HOUR_PRODUCT_ID = 0x0000007B,

        /// <summary>
        /// Current Wind Speed and Direction.
        /// </summary>
        NAV_WINDS_0_HOUR_PRODUCT_ID = 0x00000082,

        /// <summary>
        /// Wind Speed and Direction, 3 Hours from Now.
        /// </summary>
        NAV_WINDS_3_HOUR_PRODUCT_ID = 0x00000083,

        /// <summary>
        /// Wind Speed and Direction, 6 Hours from Now.
        /// </summary>
        NAV_WINDS_6_HOUR_PRODUCT_ID = 0x00000084,

        /// <summary>
        /// Wind Speed and Direction, 9 Hours from Now.
        /// </summary>
        NAV_WINDS_9_HOUR_PRODUCT_ID = 0x00000085,

        /// <summary>
        /// Wind Speed and Direction, 12 Hours from Now.
        /// </summary>
        NAV_WINDS_12_HOUR_PRODUCT_ID = 0x00000086,

        /// <summary>
        /// Wind Speed and Direction, 18 Hours from Now.
        /// </summary>
        NAV_WINDS_18_HOUR_PRODUCT_ID = 0x00000087,

        /// <summary>
        /// Wind Speed and Direction, 24 Hours from Now.
        /// </summary>
        NAV_WINDS_24_HOUR_PRODUCT_ID = 0x00000088,

        /// <summary>
        /// Wind Speed and Direction, 36 Hours from Now.
        /// </summary>
        NAV_WINDS_36_HOUR_PRODUCT_ID = 0x00000089,

        /// <summary>
        /// Wind Speed and Direction, 48 Hours from Now.
        /// </summary>
        NAV_WINDS_48_HOUR_PRODUCT_ID = 0x0000008A,

        /// <summary>
        /// Wind Speed and Direction, 72 Hours from Now.
        /// </summary>
        NAV_WINDS_72_HOUR_PRODUCT_ID = 0x0000008B,

        /// <summary>
        /// Wind Speed and Direction, 96 Hours from Now.
        /// </summary>
        NAV_WINDS_96_HOUR_PRODUCT_ID = 0x0000008C,

        /// <summary>
        /// Current Wave Period.
        /// </summary>
        NAV_WAVE_PERIOD_0_HOUR_PRODUCT_ID = 0x00000096,

        /// <summary>
        /// Wave Period, 3 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_3_HOUR_PRODUCT_ID = 0x00000097,

        /// <summary>
        /// Wave Period, 6 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_6_HOUR_PRODUCT_ID = 0x00000098,

        /// <summary>
        /// Wave Period, 9 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_9_HOUR_PRODUCT_ID = 0x00000099,

        /// <summary>
        /// Wave Period, 12 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_12_HOUR_PRODUCT_ID = 0x0000009A,

        /// <summary>
        /// Wave Period, 18 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_18_HOUR_PRODUCT_ID = 0x0000009B,

        /// <summary>
        /// Wave Period, 24 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_24_HOUR_PRODUCT_ID = 0x0000009C,

        /// <summary>
        /// Wave Period, 36 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_36_HOUR_PRODUCT_ID = 0x0000009D,

        /// <summary>
        /// Wave Period, 48 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_48_HOUR_PRODUCT_ID = 0x0000009E,

        /// <summary>
        /// Wave Period, 72 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_72_HOUR_PRODUCT_ID = 0x0000009F,

        /// <summary>
        /// Wave Period, 96 Hours from Now.
        /// </summary>
        NAV_WAVE_PERIOD_96_HOUR_PRODUCT_ID = 0x000000A0,

        /// <summary>
        /// Current Wave Direction.
        /// </summary>
        NAV_WAVE_DIRECTION_0_HOUR_PRODUCT_ID = 0x000000AF,

        /// <summary>
        /// Wave Direction, 3 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_3_HOUR_PRODUCT_ID = 0x000000B0,

        /// <summary>
        /// Wave Direction, 6 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_6_HOUR_PRODUCT_ID = 0x000000B1,

        /// <summary>
        /// Wave Direction, 9 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_9_HOUR_PRODUCT_ID = 0x000000B2,

        /// <summary>
        /// Wave Direction, 12 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_12_HOUR_PRODUCT_ID = 0x000000B3,

        /// <summary>
        /// Wave Direction, 18 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_18_HOUR_PRODUCT_ID = 0x000000B4,

        /// <summary>
        /// Wave Direction, 24 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_24_HOUR_PRODUCT_ID = 0x000000B5,

        /// <summary>
        /// Wave Direction, 36 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_36_HOUR_PRODUCT_ID = 0x000000B6,

        /// <summary>
        /// Wave Direction, 48 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_48_HOUR_PRODUCT_ID = 0x000000B7,

        /// <summary>
        /// Wave Direction, 72 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_72_HOUR_PRODUCT_ID = 0x000000B8,

        /// <summary>
        /// Wave Direction, 96 Hours from Now.
        /// </summary>
        NAV_WAVE_DIRECTION_96_HOUR_PRODUCT_ID = 0x000000B9,

        /// <summary>
        /// First (current) product of each forecast series: a forecast's product ID is at its offset from it.
        /// </summary>
        NAV_SURFACE_PRODUCT_ID = NAV_SURFACE_0_HOURS_PRODUCT_ID,
        /// <summary>
        /// Alias of the 0-hour winds member (0x82). GetPID adds 1 to 9 to it for a 03 to 72 hour
        /// suffix, so "WIP12" gives 0x82 + 4 = 0x86. Both names share one value, so a switch can
        /// have a case for only one of them.
        /// </summary>
        NAV_WINDS_PRODUCT_ID = NAV_WINDS_0_HOUR_PRODUCT_ID,
        /// <summary>
        /// The wave heights base 0x71 is 112 + 1. GetNavType finds this series' forecast members by
        /// the range 112 + 2 to 112 + 11 (0x72 to 0x7B), so the series must stay contiguous above
        /// this base.
        /// </summary>
        NAV_WAVE_HEIGHTS_PRODUCT_ID = NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID,
        /// <summary>
        /// The wave period base 0x96 is 112 + 38. GetNavType matches its forecast members 0x97 to
        /// 0xA0 as 112 + 39 to 112 + 48.
        /// </summary>
        NAV_WAVE_PERIOD_PRODUCT_ID = NAV_WAVE_PERIOD_0_HOUR_PRODUCT_ID,
        /// <summary>
        /// The wave direction base 0xAF is 112 + 63. GetNavType matches its forecast members 0xB0
        /// to 0xB9 as 112 + 64 to 112 + 73.
        /// </summary>
        NAV_WAVE_DIRECTION_PRODUCT_ID = NAV_WAVE_DIRECTION_0_HOUR_PRODUCT_ID,

        /// <summary>
        /// All know Product IDs.
        /// </summary>
        NAV_ALL_PRODUCTS = 0x000000FF,

        /// <summary>
        /// All NOWRAD radar images.
        /// </summary>
        NAV_RADAR_PRODUCTS = 0x00000100,

        /// <summary>
        /// All Sea Surface temperatures images.
        /// </summary>
        NAV_SURFACE_TEMPS_PRODUCTS = 0x00000200,

        /// <summary>
        /// All Lightning products.
        /// </summary>
        NAV_LIGHTNING_PRODUCTS = 0x00000400,

        /// <summary>
        /// All Echo Tops products.
        /// </summary>
        NAV_ECHO_TOPS_PRODUCTS = 0x00000800,

        /// <summary>
        /// All Marine products.
        /// </summary>
        NAV_MARINE_PRODUCTS = 0x00001000,

        /// <summary>
        /// All forecast products.
        /// </summary>
        NAV_FORECAST_PRODUCTS = 0x00002000,

        /// <summary>
        /// All future wave heights.
        /// </summary>
        NAV_WAVE_HEIGHTS_PRODUCTS = 0x00004000,

        /// <summary>
        /// All future wave periods.
        /// </summary>
        NAV_WAVE_PERIOD_PRODUCTS = 0x00008000,

        /// <summary>
        /// All future wave directions.
        /// </summary>
        NAV_WAVE_DIRECTION_PRODUCTS = 0x00010000,

        /// <summary>
        /// All future winds.
        /// </summary>
        NAV_WINDS_PRODUCTS = 0x00020000,

        /// <summary>
        /// All future surface conditions.
        /// </summary>
        NAV_SURFACE_PRODUCTS = 0x00040000,

        /// <summary>
        /// Current forcast.
        /// </summary>
        NAV_WAVE_HEIGHTS_0_HOUR_PRODUCTS = 0x00080000,

        /// <summary>
        /// Current forcast.
        /// </summary>
        NAV_WAVE_PERIOD_0_HOUR_PRODUCTS = 0x00100000,

        /// <summary>
        /// Current forcast.
        /// </summary>
        NAV_WAVE_DIRECTION_0_HOUR_PRODUCTS = 0x00200000,

        /// <summary>
        /// Current forcast.
        /// </summary>
        NAV_WINDS_0_HOUR_PRODUCTS = 0x00400000,

        /// <summary>
        /// Current forcast.
        /// </summary>
        NAV_SURFACE_0_HOUR_PRODUCTS = 0x00800000,

        /// <summary>
        /// All statistics.
        /// </summary>
        NAV_STATISTICS_PRODUCTS = 0x01000000,

        /// <summary>
        /// All bulletins.
        /// </summary>
        NAV_BULLETIN_PRODUCTS = 0x02000000,

        /// <summary>
        /// Products mask.
        /// </summary>
        NAV_PRODUCTS_MASK = 0x03FFFF00
    }
}
