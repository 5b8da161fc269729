using System;

namespace NavSdk
{
    /// <summary>
    /// Type of output file.
    /// </summary>
    [Flags]
    public enum NavFiles
    {
        /// <summary>
        /// Save a text file containing XML data.
        /// </summary>
        NAV_XML_FILE_MASK = 0x00000001,

        /// <summary>
        /// Save a text file containing KML 2.1 data.
        /// </summary>
        NAV_KML_FILE_MASK = 0x00000002,

        /// <summary>
        /// Save an INF file containing a binary version of the data. More compact than XML and relatively
        /// easy to parse.
        /// </summary>
        NAV_INF_FILE_MASK = 0x00000004,

        /// <summary>
        /// Save an BIN file containing a binary version of the data. Compact and more efficient to process.
        /// </summary>
        NAV_BIN_FILE_MASK = 0x00000008,

        /// <summary>
        /// Save an SRC file containing the original compressed packet. The most compact data.
        /// </summary>
        NAV_SRC_FILE_MASK = 0x00000010,

        /// <summary>
        /// Save the file as a bitmap. Available only for Surface Temperatures, Forecasts, Lightning
        /// and Echo Tops. In this case, the .inf or .kml file will not be saved.
        /// </summary>
        NAV_BMP_FILE_MASK = 0x00000020,

        /// <summary>
        /// Save the file as a text file. Available only for RADAR, since this is the data not passed
        /// to NavMapple for visualization. In this case, the .inf or .kml files will not be
        /// saved.
        /// </summary>
        NAV_TXT_FILE_MASK = 0x00000040,

        /// <summary>
        /// Saves all files.
        /// </summary>
        NAV_ALL_FILES_MASK = 0x0000001F
    }
}
