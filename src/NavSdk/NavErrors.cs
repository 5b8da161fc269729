using System;

namespace NavSdk
{
    #region Error Code Type Definitions
    /// <summary>
    /// Enumeration of all error codes.
    /// </summary>
    [Flags]
    public enum NavErrors
    {
        /// <summary>
        /// No error.
        /// </summary>
        NAV_NO_ERROR = 0,

        /// <summary>
        /// The packet identifier is not valid.
        /// </summary>
        NAV_INVALID_PID_ERROR = 0x0001,

        /// <summary>
        /// Method not implemented.
        /// </summary>
        NAV_NOT_IMPLEMENTED_ERROR = 0x0002,

        /// <summary>
        /// Unable to allocate more memory space.
        /// </summary>
        NAV_INSUFFICIENT_RESOURCES_ERROR = 0x0003,

        /// <summary>
        /// Your context has already been initialized on NavInit call, cannot be re-initialized.
        /// </summary>
        NAV_CTX_ALREADY_INITIALIZED_ERROR = 0x0004,

        /// <summary>
        /// Your context has not been initialized.
        /// </summary>
        NAV_CTX_NOT_INITIALIZED_ERROR = 0x0005,

        /// <summary>
        /// Too many open handles
        /// </summary>
        NAV_TOO_MANY_OPEN_HANDLES_ERROR = 0x0006,

        /// <summary>
        /// Error opening a socket.
        /// </summary>
        NAV_CANNOT_OPEN_SOCKET_ERROR = 0x0007,

        /// <summary>
        /// DNS could not resolve server name to IP address.
        /// </summary>
        NAV_CANNOT_RESOLVE_HOST_ERROR = 0x0008,

        /// <summary>
        /// Error connecting to server.
        /// </summary>
        NAV_CANNOT_CONNECT_HOST_ERROR = 0x0009,

        /// <summary>
        /// Invalid handle.
        /// </summary>
        NAV_INVALID_HANDLE_ERROR = 0x000A,

        /// <summary>
        /// Decode routine does not exist.
        /// </summary>
        NAV_NO_DECODE_ROUTINE_ERROR = 0x000B,

        /// <summary>
        /// Error decoding the RLE product.
        /// </summary>
        NAV_RLE_DECODE_ERROR = 0x0100,

        /// <summary>
        /// Error decoding the lightning product.
        /// </summary>
        NAV_LIGHTNING_DECODE_ERROR = 0x0200,

        /// <summary>
        /// Error decoding the storm attributes product.
        /// </summary>
        NAV_STORM_ATTRIBUTES_DECODE_ERROR = 0x0300,

        /// <summary>
        /// Error decoding the city forecasts product.
        /// </summary>
        NAV_CITY_FORECAST_DECODE_ERROR = 0x0400,

        /// <summary>
        /// Error decoding the marine METAR product.
        /// </summary>
        NAV_MARINE_METAR_DECODE_ERROR = 0x0500,

        /// <summary>
        /// Error decoding the text product.
        /// </summary>
        NAV_TEXT_DECODE_ERROR = 0x0600,

        /// <summary>
        /// Error decoding the watchbox data.
        /// </summary>
        NAV_WATCHBOX_DECODE_ERROR = 0x0700,

        /// <summary>
        /// Error decoding the statistics data.
        /// </summary>
        NAV_STATS_DECODE_ERROR = 0x0800,
        /// <summary>
        /// Error decoding the shape data.
        /// </summary>
        NAV_SHAPE_DATA_DECODE_ERROR = 0x0900
    }
    #endregion
}
