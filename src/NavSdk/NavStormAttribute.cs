using System;

namespace NavSdk
{
    #region Storm Attributes
    /// <summary>
    /// Enumeration of all possible storm atributes.
    /// </summary>
    [Flags]
    public enum NavStormAttributeType : byte
    {
        /// <summary>
        /// Storm has the potential for hail.
        /// </summary>
        NAV_STORM_ATTRIBUTE_HAIL_PROBABLE_TYPE = 0x01,

        /// <summary>
        /// Hail has been detected, attribute MaxSize contains the hail size (in inches).
        /// </summary>
        NAV_STORM_ATTRIBUTE_HAIL_POSITIVE_TYPE = 0x02,

        /// <summary>
        /// Rotating circulation is detected.
        /// </summary>
        NAV_STORM_ATTRIBUTE_MESOCYCLONIC_TYPE = 0x04,

        /// <summary>
        /// Tornado circulation is detected.
        /// </summary>
        NAV_STORM_ATTRIBUTE_TORNADIC_TYPE = 0x08,

        /// <summary>
        /// Available only if using .txt file, indicates that that specific attribute is not
        /// available; thus, decoded with value 0.
        /// </summary>
        NAV_STORM_ATTRIBUTE_NA = 0x10
    }
    #endregion
}
