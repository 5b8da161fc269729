using System;
using System.Globalization;

namespace Torrimex.Navsuite.SharedLocalModules.Radar
{
    /// <summary>
    /// Reads the range rider values (a control value kept for each range) from the global radar settings
    /// </summary>
    public class RangeRiderLoader : RadarGlobalRadarSettingsAccessor
    {
        /// <summary>
        /// The radar setting holding the value of the named control for a range (in meters)
        /// </summary>
        public static string GetSettingName(string name, double range)
        {
            // Invariant culture keeps a '.' decimal point; e.g. name Gain and range 1852.5 give
            // RangeRiderGain1852.5.
            return string.Format(CultureInfo.InvariantCulture, "RangeRider{0}{1}", name, range);
        }

        public string GetLastSetValueForRange(string name, double range)
        {
            return GetLastSetSetting(GetSettingName(name, range));
        }
    }
}
