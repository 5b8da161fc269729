using System.Collections.Generic;

namespace NavSdk
{
    /// <summary>
    /// List of surface variations.
    /// </summary>
    public enum SurfaceVariation
    {
        /// <summary>
        /// Unknown, not returned as part of the product.
        /// </summary>
        SURFACE_UNKNOWN = 0x00,

        /// <summary>
        /// Surface front.
        /// </summary>
        SURFACE_FRONT = 0x01,

        /// <summary>
        /// Surface isobar.
        /// </summary>
        SURFACE_ISOBAR = 0x02,

        /// <summary>
        /// Pressure centre.
        /// </summary>
        SURFACE_PRESSURECENTRE = 0x03,

        /// <summary>
        /// Tropical system.
        /// </summary>
        SURFACE_STORM = 0x04
    }
}
