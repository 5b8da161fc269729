/*
 * Exposes the functions of the native NavSDK.dll to managed code and converts between that
 * library's integer values and .NET types. NavCall keeps the P/Invoke declarations private and
 * wraps each one in a public static method. The wrappers cast enum arguments to int, cast int
 * results back to NavPID or NavFiles, and copy returned ANSI strings and palette tables into
 * managed objects. NavUtils packs and unpacks the library's integer date-time format, maps a
 * NavPID to a NavType bit combination, and parses product names given as text into NavPID values.
 * GetPIDFlags tries group prefixes first and passes any other text to GetPID, which falls back to
 * reading a decimal number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;

namespace NavSdk
    {
    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly. Its wrappers add no
    /// checks of their own: every status or error code from the native side comes back unchanged.
    /// </summary>
    class NavCall
        {
        /// <summary>
        /// Each DllImport below resolves against this one library name, so renaming the DLL needs
        /// only this constant changed.
        /// </summary>
        const string   _navsdkname = "NavSDK.dll";

        /// <summary>
        /// String parameters marked LPStr are marshalled as null-terminated ANSI strings. Non-ASCII
        /// characters in file or host names therefore depend on the system's ANSI code page.
        /// </summary>
        [DllImport(_navsdkname )]
        private static extern int  NavWxOpen([MarshalAs(UnmanagedType.LPStr)] string filename, int port, int merge);
        [DllImport(_navsdkname )]
        private static extern int NavWxProduct();
        [DllImport(_navsdkname )]
        private static extern void NavWxClose();
        [DllImport(_navsdkname )]
        private static extern int NavWxError();
        [DllImport(_navsdkname)]
        private static extern int NavWxPID(int idx);
        [DllImport(_navsdkname)]
        private static extern int NavWxDateIssued(int idx);
        [DllImport(_navsdkname)]
        private static extern int NavWxDateValid(int idx);
        [DllImport(_navsdkname)]
        private static extern IntPtr NavWxFilename(int idx);
        [DllImport(_navsdkname)]
        private static extern int NavWxFilesCreated(int idx);
        [DllImport(_navsdkname)]
        private static extern int NavWxPlanes(int idx);
        [DllImport(_navsdkname)]
        private static extern int NavWxRootDir([MarshalAs(UnmanagedType.LPStr)] string rootdir);
        [DllImport(_navsdkname)]
        private static extern int NavWxCreateFiles(int mask);
        [DllImport(_navsdkname)]
        private static extern int NavWxProductEnable(int pid);
        [DllImport(_navsdkname)]
        private static extern int NavWxProductDisable(int pid);
        [DllImport(_navsdkname)]
        private static extern int NavWxAgeFiles(int date, int pid);
        [DllImport(_navsdkname)]
        private static extern int NavWxDeleteFiles(int idx);
        [DllImport(_navsdkname)]
        private static extern int NavWxRecoverProducts();
        [DllImport(_navsdkname)]
        private static extern int NavWxNextProduct(int idx);
        [DllImport(_navsdkname)]
        private static extern int NavDiagFile([MarshalAs(UnmanagedType.LPStr)] string host_name, int port, [MarshalAs(UnmanagedType.LPStr)] string file_name);
        [DllImport(_navsdkname)]
        private static extern int NavWxAwips([MarshalAs(UnmanagedType.LPStr)] string areafile, [MarshalAs(UnmanagedType.LPStr)] string zonefile);
        [DllImport(_navsdkname)]
        private static extern IntPtr NavWxProductDescription(int pid);
        [DllImport(_navsdkname)]
        private static extern IntPtr NavWxPalette(int pid, [Out()][MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] int[] psize);
        [DllImport(_navsdkname)]
        private static extern int NavWxLog([MarshalAs(UnmanagedType.LPStr)] string logname);

        /// <summary>
        /// The NavMerge value is passed as its underlying int, so the native side sees only the
        /// numeric enum value.
        /// </summary>
        public static int WxOpen( string filename, int port, NavMerge merge )
            {
            return NavCall.NavWxOpen( filename, port, (int)merge );
            }

        public static void WxClose()
            {
            NavCall.NavWxClose();
            }

        public static int WxProduct()
            {
            return NavCall.NavWxProduct();
            }

        public static int WxError()
            {
            return NavCall.NavWxError();
            }

        /// <summary>
        /// The int is cast to NavPID with no range check, so a value with no named member still
        /// comes back as a NavPID.
        /// </summary>
        public static NavPID WxPID(int idx)
            {
            return (NavPID)NavCall.NavWxPID( idx );
            }

        public static int WxDateIssued(int idx)
            {
            return NavCall.NavWxDateIssued( idx );
            }

        public static int WxDateValid(int idx)
            {
            return NavCall.NavWxDateValid( idx );
            }

        /// <summary>
        /// Marshal.PtrToStringAnsi returns null for a zero pointer, so callers must allow for a
        /// null filename. The native buffer is only read here and is never freed.
        /// </summary>
        public static string WxFilename(int idx)
            {
            IntPtr p = NavCall.NavWxFilename( idx );
            return Marshal.PtrToStringAnsi( p );
            }

        /// <summary>
        /// The raw int is reinterpreted as a NavFiles value, so several bits set at once give a
        /// combination of flags.
        /// </summary>
        public static NavFiles WxFilesCreated(int idx)
            {
            return (NavFiles)NavWxFilesCreated( idx );
            }

        /// <summary>
        /// The explicit cast keeps only the low 8 bits in the default unchecked context. For
        /// example, a native result of 258 becomes 2.
        /// </summary>
        public static byte WxPlanes( int idx )
            {
            return (byte)NavWxPlanes( idx );
            }

        public static int WxRootDir( string rootdir )
            {
            return NavWxRootDir( rootdir );
            }

        /// <summary>
        /// The NavFiles mask is sent as a plain int, so OR-ed flags reach the native side as one
        /// bit pattern.
        /// </summary>
        public static int WxCreateFiles( NavFiles mask )
            {
            return NavWxCreateFiles( (int)mask );
            }

        public static int WxProductEnable( NavPID pid )
            {
            return NavWxProductEnable( (int)pid );
            }

        public static int WxProductDisable( NavPID pid )
            {
            return NavWxProductDisable( (int)pid );
            }

        /// <summary>
        /// date is passed through as given. Callers build it with NavUtils.ToNavDateTime or its
        /// helpers.
        /// </summary>
        public static int WxAgeFiles( int date, NavPID pid )
            {
            return NavWxAgeFiles( date,(int)pid );
            }

        public static int WxDeleteFiles(int idx)
            {
            return NavWxDeleteFiles(idx);
            }

        public static int WxRecoverProducts()
            {
            return NavWxRecoverProducts();
            }

        public static int WxNextProduct(int idx)
            {
            return NavCall.NavWxNextProduct( idx );
            }

        public static int WxDiagFile( string hostname, int port, string filename )
            {
            return NavCall.NavDiagFile( hostname, port, filename);
            }

        public static int WxAwips( string areafile, string zonefile)
            {
            return NavCall.NavWxAwips( areafile, zonefile );
            }

        public static int WxLog(string logname)
            {
            return NavCall.NavWxLog( logname );
            }

        /// <summary>
        /// Works like WxFilename: a null pointer gives a null string, and the native memory is not
        /// released here.
        /// </summary>
        public static string WxProductDescription(NavPID pid)
            {
            IntPtr p = NavCall.NavWxProductDescription( (int)pid );
            return Marshal.PtrToStringAnsi( p );
            }

        // WxPalette
        public static Color[] WxPalette(NavPID pid)
            {
            // Starts as an empty array, so a missing or empty palette returns zero colours rather
            // than null.
            Color[] clrs = new Color[0];

            // Zeroed before the call so the size check below fails if the native side leaves the
            // count unwritten.
            int[] palsize = new int[1];
            palsize[0] = 0;
            // Both results come from this single call: the pointer to the entry table, and the
            // entry count written into palsize.
            IntPtr p = NavCall.NavWxPalette( (int)pid, palsize );
            int size = palsize[0];
            // A colour table is built only when both the pointer and a positive count are present.
            // Otherwise the empty array from above is returned.
            if (p != System.IntPtr.Zero && size > 0)
                {
                // Caps the table at 256 entries. For example, a reported size of 300 copies only
                // 256 entries (1024 bytes).
                if (size > 256) size = 256;
                byte[] bytes = new byte[size * 4];
                // Each entry takes 4 bytes. The whole block is copied into a managed array before
                // any bytes are read.
                Marshal.Copy( p, bytes, 0, size * 4 );

                clrs = new Color[size];
                for (int i = 0; i < size; i++)
                    {
                    int j = i * 4;
                    // Within each 4-byte entry, byte 2 is red, byte 1 is green and byte 0 is blue.
                    // Byte 3 is ignored, and FromArgb with three arguments gives every colour full
                    // alpha (255).
                    clrs[i] = Color.FromArgb( (int)bytes[j + 2], (int)bytes[j + 1], (int)bytes[j + 0] );
                    }
                }
            return clrs;
            }
        }

    /// <summary>
    /// Static helpers with no state: date-time packing, NavPID to NavType mapping, and parsing of
    /// product names.
    /// </summary>
    public class NavUtils
        {
        //
        // 2 digits each, from the lowest: minutes, hours, day, month, year (years from 2020, so that dates fit an Int32)
        //
        public static DateTime FromNavDateTime(int t)
            {
            // Peels off two decimal digits per step. For example, 403150830 gives minute 30, hour
            // 8, day 15, month 3 and year offset 4, which is 2024-03-15 08:30.
            int m = t % 100; t /= 100;
            int h = t % 100; t /= 100;
            int d = t % 100; t /= 100;
            int mo = t % 100; t /= 100;
            int y = t % 100;
            // Only two digits of year offset are read, so the result lies in 2020 through 2119 for
            // a non-negative input.
            y += 2020;

            // normalize
            if (m < 0 || m > 59) m = 0;
            // Fields outside these limits are replaced with defaults rather than rejected, so a
            // corrupt value still yields a DateTime.
            if (h < 0 || h > 59) h = 0;
            if (d < 1 || d > 31) d = 1;
            if (mo < 1 || mo > 12) mo = 1;
            if (y < 2006) y = 2006;

            // Seconds are always zero, because the packed format stores nothing finer than
            // minutes.
            return new DateTime( y, mo, d, h, m, 0 );
            }

        /// <summary>
        /// Packs a DateTime as year-2020, month, day, hour and minute with two decimal digits each.
        /// For example, 2024-03-15 08:30 gives 403150830. Seconds and the DateTime's Kind are
        /// dropped.
        /// </summary>
        public static int ToNavDateTime(DateTime dt)
            {
            // A year before 2020 gives a negative offset, and therefore a negative packed value.
            int i = dt.Year - 2020;
            i *= 100;
            i += dt.Month;
            i *= 100;
            i += dt.Day;
            i *= 100;
            i += dt.Hour; ;
            i *= 100;
            i += (dt.Minute);
            // The result grows by 100,000,000 per year past 2020, so the largest year that fits an
            // Int32 is 2041.
            return i;
            }

        /// <summary>
        /// Uses UTC, so every "now" value in this packed format is a UTC time.
        /// </summary>
        public static int NavDateTimeNow()
            {
            DateTime dt = DateTime.UtcNow;
            return ToNavDateTime( dt );
            }

        /// <summary>
        /// Goes back 1440 minutes (24 hours) from the current UTC time, keeping the minute-level
        /// precision.
        /// </summary>
        public static int NavDateTimeYesterday()
            {
            return NavUtils.NavDateTimeAddMinutes( NavDateTimeNow(), -1440 );
            }

        /// <summary>
        /// Round-trips through DateTime, so month and year rollovers are handled. For example,
        /// 403010010 (2024-03-01 00:10) minus 1440 minutes gives 402290010 (2024-02-29 00:10).
        /// </summary>
        public static int NavDateTimeAddMinutes(int t, int minutes)
            {
            DateTime dt = FromNavDateTime( t );
            dt = dt.AddMinutes( (double)minutes );
            return ToNavDateTime( dt );
            }

        /// <summary>
        /// Applies a fixed -300 minute offset and then reads the fields straight from the packed
        /// integer instead of building a DateTime.
        /// </summary>
        public static string formatNavDateTimeEST(int d)
            {
            // convert to EST -5
            d = NavUtils.NavDateTimeAddMinutes( d, -300 ); // -5 hour

            // Divides away the minute digits to reach the hour. For example, 403150330 gives hour
            // 3, day 15 and month 3.
            int h = (d / 100) % 100;
            int day = (d / (100 * 100)) % 100;
            int mo = (d / (100 * 100 * 100)) % 100;

            // The output has two leading spaces and omits the year. For example, 403150830 becomes
            // "  03/15 03:30 EST".
            return string.Format( "  {0:D2}/{1:D2} {2:D2}:{3:D2} EST", mo, day, h, d % 100 );
            }

        // GetNavType
        public static NavType GetNavType(NavPID id)
            {
            // Any id that is neither matched by a case nor inside one of the ranges in the default
            // branch stays NAV_TYPE_UNDEFINED.
            NavType nt = NavType.NAV_TYPE_UNDEFINED;

            // Explicit cases are checked first, so an id with its own case label never reaches the
            // range tests in the default branch. The results combine NavType bits with OR.
            switch (id)
                {
                case NavPID.NAV_WSI_NOWRAD_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_2PLANES;
                    break;
                case NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER;
                    break;
                case NavPID.NAV_LIGHTNING_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_LIGHTNING;
                    break;
                case NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER;
                    break;
                case NavPID.NAV_ECHO_TOPS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER;
                    break;
                case NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_STORMATTR;
                    break;
                case NavPID.NAV_CITY_FORECASTS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_CITYFORECAST;
                    break;
                case NavPID.NAV_MARINE_METAR_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_OTHER;
                    break;
                case NavPID.NAV_MARINE_OBSERVATIONS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_OTHER;
                    break;
                case NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_BULLETIN;
                    break;
                case NavPID.NAV_MARINE_WARNINGS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_BULLETIN;
                    break;
                case NavPID.NAV_TROPICAL_WEATHER_STATEMENTS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_BULLETIN;
                    break;
                case NavPID.NAV_MARINE_WATCHBOX_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_OTHER;
                    break;
                case NavPID.NAV_STATISTICS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_STATISTICS;
                    break;
                case NavPID.NAV_CANADIAN_RADAR_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER;
                    break;
                case NavPID.NAV_SURFACE_0_HOURS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_SURFACE | NavType.NAV_TYPE_0HOUR;
                    break;
                case NavPID.NAV_STORM_TRACKS_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_SURFACE;
                    break;
                case NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_0HOUR;
                    break;
                case NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_2PLANES | NavType.NAV_TYPE_0HOUR | NavType.NAV_TYPE_WIND;
                    break;
                case NavPID.NAV_WAVE_PERIOD_0_HOUR_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_0HOUR;
                    break;
                case NavPID.NAV_WAVE_DIRECTION_0_HOUR_PRODUCT_ID:
                    nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_0HOUR;
                    break;
                default:
                    // Covers the seven ids just above NAV_SURFACE_PRODUCT_ID; the base id itself
                    // is not in this range.
                    if ((int)id >= (int)NavPID.NAV_SURFACE_PRODUCT_ID + 1 && (int)id <= (int)NavPID.NAV_SURFACE_PRODUCT_ID + 7)
                        {
                        nt = NavType.NAV_TYPE_SURFACE;
                        }
                    else if ((int)id >= 112 + 19 && (int)id <= 112 + 28)
                        {
                        // Ids 131 through 140 are wind rasters with two planes. Ids 114 through
                        // 123 are wave heights, 151 through 160 are wave period, and 176 through
                        // 185 are wave direction.
                        nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_2PLANES | NavType.NAV_TYPE_WIND;
                        }
                    else if ((int)id >= 112 + 2 && (int)id <= 112 + 11)
                        {
                        nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_WAVE_HEIGHTS;
                        }
                    else if ((int)id >= 112 + 39 && (int)id <= 112 + 48)
                        {
                        nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_WAVE_PERIOD;
                        }
                    else if ((int)id >= 112 + 64 && (int)id <= 112 + 73)
                        {
                        nt = NavType.NAV_TYPE_RASTER | NavType.NAV_TYPE_WAVE_DIRECTION;
                        }
                    break;
                }
            return nt;
            }

        // GetPIDFlags
        public static NavPID GetPIDFlags(string prod)
            {
            // Returns a group value for a known three-letter prefix, and otherwise the single
            // product id from GetPID.
            NavPID pid;
            try
                {
                pid = NavPID.NAV_NULL_PRODUCT_ID;
                // A null prod throws here, and the catch below turns that into
                // NAV_NULL_PRODUCT_ID. The prefix tests are case-insensitive because of ToUpper.
                string p = prod.ToUpper();
                // Text starting with any of these group prefixes never reaches GetPID. For
                // example, "STATS" gives NAV_STATISTICS_PRODUCTS.
                if (p.StartsWith( "ALL" ))
                    pid = NavPID.NAV_ALL_PRODUCTS;
                else if (p.StartsWith( "RAD" ))
                    pid = NavPID.NAV_RADAR_PRODUCTS;
                else if (p.StartsWith( "SUR" ))
                    pid = NavPID.NAV_SURFACE_TEMPS_PRODUCTS;
                else if (p.StartsWith( "LIG" ))
                    pid = NavPID.NAV_LIGHTNING_PRODUCTS;
                else if (p.StartsWith( "ECH" ))
                    pid = NavPID.NAV_ECHO_TOPS_PRODUCTS;
                else if (p.StartsWith( "MAR" ))
                    pid = NavPID.NAV_MARINE_PRODUCTS;
                else if (p.StartsWith( "FOR" ))
                    pid = NavPID.NAV_FORECAST_PRODUCTS;
                else if (p.StartsWith( "STA" ))
                    pid = NavPID.NAV_STATISTICS_PRODUCTS;
                else if (p.StartsWith( "WHE" ))
                    {
                    // A '0' as the fourth character picks the 0-hour group. For example, "WHE0"
                    // gives NAV_WAVE_HEIGHTS_0_HOUR_PRODUCTS, while "WHEIGHT" gives
                    // NAV_WAVE_HEIGHTS_PRODUCTS.
                    if (p.Length > 3 && p[3] == '0')
                        pid = NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCTS;
                    else
                        pid = NavPID.NAV_WAVE_HEIGHTS_PRODUCTS;
                    }
                else if (p.StartsWith( "WPE" ))
                    {
                    if (p.Length > 3 && p[3] == '0')
                        pid = NavPID.NAV_WAVE_PERIOD_0_HOUR_PRODUCTS;
                    else
                        pid = NavPID.NAV_WAVE_PERIOD_PRODUCTS;
                    }
                else if (p.StartsWith( "WDI" ))
                    {
                    if (p.Length > 3 && p[3] == '0')
                        pid = NavPID.NAV_WAVE_DIRECTION_0_HOUR_PRODUCTS;
                    else
                        pid = NavPID.NAV_WAVE_DIRECTION_PRODUCTS;
                    }
                else if (p.StartsWith( "WIN" ))
                    {
                    if (p.Length > 3 && p[3] == '0')
                        pid = NavPID.NAV_WINDS_0_HOUR_PRODUCTS;
                    else
                        pid = NavPID.NAV_WINDS_PRODUCTS;
                    }
                else if (p.StartsWith( "SRF" ))
                    {
                    if (p.Length > 3 && p[3] == '0')
                        pid = NavPID.NAV_SURFACE_0_HOUR_PRODUCTS;
                    else
                        pid = NavPID.NAV_SURFACE_PRODUCTS;
                    }
                else
                    {
                    // The original, non-uppercased prod is passed on; GetPID does its own
                    // uppercasing.
                    pid = NavUtils.GetPID( prod );
                    }
                }
            catch (SystemException ex)
                {
                // Any SystemException, including the NullReferenceException from a null prod, is
                // logged and mapped to NAV_NULL_PRODUCT_ID instead of being rethrown.
                NavMain.debug( "GetPIDFlags {0} err {1}", prod, ex.Message );
                return NavPID.NAV_NULL_PRODUCT_ID;
                }
            return pid;
            }

        // GetPID
        public static NavPID GetPID(string prod)
            {
            // Stays 0 unless a prefix with a numeric suffix or the decimal fallback sets it, so
            // text that matches nothing returns (NavPID)0.
            int pidnum;
            try
                {
                pidnum = 0;
                // Prefixes are tested longest first: four letters, then three, then two. This
                // keeps "SAP" from falling through to the "SP" test.
                string p = prod.ToUpper();
                // Text starting with "NA" returns NAV_NULL_PRODUCT_ID before any other test.
                if (p.StartsWith( "NA" ))
                    {
                    return NavPID.NAV_NULL_PRODUCT_ID;
                    }
                // The length guards are redundant with StartsWith, but they group the tests by
                // prefix length.
                if (p.Length >= 4)
                    {
                    if (p.StartsWith( "SSTP" ))
                        return NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID;
                    else if (p.StartsWith( "MZFP" ))
                        return NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID;
                    else if (p.StartsWith( "TWSP" ))
                        return NavPID.NAV_TROPICAL_WEATHER_STATEMENTS_PRODUCT_ID;
                    }
                // Each of these three-letter prefixes returns at once. SFP, WIP, WHP, WPP and WDP
                // go on to read a numeric suffix.
                if (p.Length >= 3)
                    {
                    if (p.StartsWith( "NMP" ))
                        return NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID;
                    else if (p.StartsWith( "CRP" ))
                        return NavPID.NAV_CANADIAN_RADAR_PRODUCT_ID;
                    else if (p.StartsWith( "ETP" ))
                        return NavPID.NAV_ECHO_TOPS_PRODUCT_ID;
                    else if (p.StartsWith( "CFP" ))
                        return NavPID.NAV_CITY_FORECASTS_PRODUCT_ID;
                    else if (p.StartsWith( "MMP" ))
                        return NavPID.NAV_MARINE_METAR_PRODUCT_ID;
                    else if (p.StartsWith( "MOP" ))
                        return NavPID.NAV_MARINE_OBSERVATIONS_PRODUCT_ID;
                    else if (p.StartsWith( "MWP" ))
                        return NavPID.NAV_MARINE_WARNINGS_PRODUCT_ID;
                    else if (p.StartsWith( "MBP" ))
                        return NavPID.NAV_MARINE_WATCHBOX_PRODUCT_ID;
                    else if (p.StartsWith( "SDP" ))
                        return NavPID.NAV_SIRIUS_DATA_PRODUCT_ID;
                    else if (p.StartsWith( "SAP" ))
                        return NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID;
                    else if (p.StartsWith( "STP" ))
                        return NavPID.NAV_STORM_TRACKS_PRODUCT_ID;
                    else if (p.StartsWith( "SFP" ))
                        {
                        // Starts from NAV_SURFACE_PRODUCT_ID and adds an offset from the two-digit
                        // hour suffix.
                        pidnum = (int)(NavPID.NAV_SURFACE_PRODUCT_ID);
                        // Removes the three-letter prefix so that the hour digits sit at the start
                        // of p.
                        p = p.Remove( 0, 3 );
                        // A suffix of 12, 24, 36, 48, 72 or 96 adds 1 through 6. For example,
                        // "SFP48" gives the base plus 4. A missing or unknown suffix returns the
                        // base id itself.
                        if (p.Length >= 2)
                            {
                            if (p.StartsWith( "12" ))
                                pidnum += 1;
                            else if (p.StartsWith( "24" ))
                                pidnum += 2;
                            else if (p.StartsWith( "36" ))
                                pidnum += 3;
                            else if (p.StartsWith( "48" ))
                                pidnum += 4;
                            else if (p.StartsWith( "72" ))
                                pidnum += 5;
                            else if (p.StartsWith( "96" ))
                                pidnum += 6;
                            }
                        return (NavPID)pidnum;
                        }
                    else
                        {
                        // Only one of these four prefixes can match. Each one sets the base id and
                        // removes the prefix, leaving the hour digits.
                        if (p.StartsWith( "WIP" ))
                            {
                            pidnum = (int)(NavPID.NAV_WINDS_PRODUCT_ID);
                            p = p.Remove( 0, 3 );
                            }
                        else if (p.StartsWith( "WHP" ))
                            {
                            pidnum = (int)(NavPID.NAV_WAVE_HEIGHTS_PRODUCT_ID);
                            p = p.Remove( 0, 3 );
                            }
                        else if (p.StartsWith( "WPP" ))
                            {
                            pidnum = (int)(NavPID.NAV_WAVE_PERIOD_PRODUCT_ID);
                            p = p.Remove( 0, 3 );
                            }
                        else if (p.StartsWith( "WDP" ))
                            {
                            pidnum = (int)(NavPID.NAV_WAVE_DIRECTION_PRODUCT_ID);
                            p = p.Remove( 0, 3 );
                            }
                        // A non-zero pidnum means one of the four prefixes matched. Text matching
                        // none of them goes on to the two-letter tests.
                        if (pidnum != 0)
                            {
                            int len = p.Length;
                            // c0 defaults to '0' so that a one-character suffix reads as a
                            // leading-zero hour. For example, "WIP6" adds 2 just as "WIP06" does.
                            int c0 = '0';
                            int c1 = 0;
                            // An empty suffix leaves c1 at 0, which matches no case, so the base
                            // id is returned.
                            if (len == 1)
                                {
                                c1 = p[0];
                                }
                            else if (len >= 2)
                                {
                                c0 = p[0];
                                c1 = p[1];
                                }

                            // Hours 03, 06, 09, 12, 18, 24, 36, 48 and 72 add 1 through 9 in that
                            // order. For example, "WHP18" gives the wave-heights base plus 5. Any
                            // other hour returns the base id unchanged.
                            switch (c0)
                                {
                                case '0':
                                    if (c1 == '3') pidnum += 1;
                                    else if (c1 == '6') pidnum += 2;
                                    else if (c1 == '9') pidnum += 3;
                                    break;
                                case '1':
                                    if (c1 == '2') pidnum += 4;
                                    else if (c1 == '8') pidnum += 5;
                                    break;
                                case '2':
                                    if (c1 == '4') pidnum += 6;
                                    break;
                                case '3':
                                    if (c1 == '6') pidnum += 7;
                                    break;
                                case '4':
                                    if (c1 == '8') pidnum += 8;
                                    break;
                                case '7':
                                    if (c1 == '2') pidnum += 9;
                                    break;
                                default:
                                    break;
                                }

                            return (NavPID)pidnum;
                            }
                        }
                    }
                // "LP" and "SP" are tested only after every longer prefix has failed to match.
                if (p.Length >= 2)
                    {
                    if (p.StartsWith( "LP" ))
                        return NavPID.NAV_LIGHTNING_PRODUCT_ID;
                    else if (p.StartsWith( "SP" ))
                        return NavPID.NAV_STATISTICS_PRODUCT_ID;
                    }

                // The fallback parses the original prod as a decimal integer. Non-numeric text
                // makes XmlConvert.ToInt32 throw a FormatException, which the catch below maps to
                // NAV_NULL_PRODUCT_ID. An empty string skips parsing and leaves 0.
                if (prod.Length > 0)
                    {
                    //toInt32 can not handle full hex 0x00000001
                    pidnum = XmlConvert.ToInt32( prod );
                    // Only 0 through 255 are kept. For example, "300" or "-5" gives 0.
                    if (pidnum < 0 || pidnum >= 256)
                        pidnum = 0;
                    }
                } // try
            catch (SystemException ex)
                {
                // Any SystemException, such as a NullReferenceException from a null prod or a
                // parse failure, is logged and mapped to NAV_NULL_PRODUCT_ID.
                NavMain.debug( "GetPID {0} err {1}", prod, ex.Message );
                return NavPID.NAV_NULL_PRODUCT_ID;
                }

            // Cast without validation, so a number in range with no named NavPID member still
            // comes back as that numeric value.
            return (NavPID)pidnum;
            }
        }
    }
