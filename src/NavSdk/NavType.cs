using System;

namespace NavSdk
{
    /// <summary>
    /// NavType options.
    /// </summary>
    [Flags]
    public enum NavType
    {
        /// <summary>
        /// Unknown. Do not use.
        /// </summary>
        NAV_TYPE_UNDEFINED = 0x00000000,

        /// <summary>
        /// Type for multipoint boundaries.
        /// </summary>
        NAV_TYPE_RASTER = 0x00000001,
        
        /// <summary>
        /// Surface condition.
        /// </summary>
        NAV_TYPE_SURFACE = 0x00000002,
       
        /// <summary>
        /// Storm attribute.
        /// </summary>
        NAV_TYPE_STORMATTR = 0x00000004,
        
        /// <summary>
        /// Bulletin information.
        /// </summary>
        NAV_TYPE_BULLETIN = 0x00000008,
        
        /// <summary>
        /// City foreacst.
        /// </summary>
        NAV_TYPE_CITYFORECAST = 0x00000010,
        
        /// <summary>
        /// Lightning.
        /// </summary>
        NAV_TYPE_LIGHTNING = 0x00000020,
        
        /// <summary>
        /// Statistics.
        /// </summary>
        NAV_TYPE_STATISTICS = 0x00000040,
        
        /// <summary>
        /// Other types.
        /// </summary>
        NAV_TYPE_OTHER = 0x00000080,
        
        /// <summary>
        /// Contains bullentin and watchbox.
        /// </summary>
        NAV_TYPE_2PLANES = 0x00000100,
        
        /// <summary>
        /// Now products.
        /// </summary>
        NAV_TYPE_0HOUR = 0x00000200,

        /// <summary>
        /// Wind fields.
        /// </summary>
        NAV_TYPE_WIND = 0x00000400,

        /// <summary>
        /// Wave height fields.
        /// </summary>
        NAV_TYPE_WAVE_HEIGHTS = 0x00000800,

        /// <summary>
        /// Wave period type fields.
        /// </summary>
        NAV_TYPE_WAVE_PERIOD = 0x00001000,

        /// <summary>
        /// Wave direction fields.
        /// </summary>
        NAV_TYPE_WAVE_DIRECTION = 0x00002000
    }
}
