/*
 * Turns weather objects from NavSdk into localized, multi-line display text. A caller passes the
 * provider to string.Format, and GetFormat hands back the same instance as the ICustomFormatter.
 * Format then picks a private helper from the format string's prefix and the argument's exact
 * runtime type. Each helper builds its lines from LT.Get labels and values formatted through
 * NauticalFormatProvider. Any combination that matches no helper falls back to the argument's own
 * formatting.
 */
using System;
using System.Text;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Common.UnitConversion;

namespace Torrimex.Navsuite.SharedLocalModules.Weather
{
    public sealed class WeatherFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Lists the format names that Format tests for as prefixes.
        /// </summary>
        public string[] ProviderType = { "stormshort", "stormlong", "stormsurfaceshort", "cityforecasts", 
                "waveforecasts", "windforecasts", "watertempforecasts", "marineobservations", "stormtrackinglong" };

        public WeatherFormatProvider()
        {
        }

        #region private functions
        /// <summary>
        /// Long form: labelled lines for ID, last update, altitude, heading and speed. AppendLine
        /// ends every line, including the last, with a newline. A null item gives the localized
        /// "Not available" instead.
        /// </summary>
        private string GetStormAttrInfo(NavSdk.NavStormAttr item)
        {
            if (item == null)
                return LT.Get("Not available");

            StringBuilder txt = new StringBuilder();
            txt.AppendLine(GetStormAttrID(item, true));
            txt.AppendLine(GetStormAttrUpdateTime(item, true));
            txt.AppendLine(GetStormAttrAltitude(item, true));
            txt.AppendLine(GetStormAttrHeading(item, true));
            txt.AppendLine(GetStormAttrSpeed(item, true));

            return txt.ToString();
        }

        /// <summary>
        /// Short form: unlabelled ID, altitude and speed only, with no heading or update time.
        /// </summary>
        private string GetStormAttrShortInfo(NavSdk.NavStormAttr item)
        {
            if (item == null)
                return LT.Get("Not available");

            StringBuilder txt = new StringBuilder();
            txt.AppendLine(GetStormAttrID(item, false));
            txt.AppendLine(GetStormAttrAltitude(item, false));
            txt.AppendLine(GetStormAttrSpeed(item, false));

            return txt.ToString();
        }

        /// <summary>
        /// displayName chooses between "label:  value" and the bare value. The other GetStormAttr
        /// helpers use the same switch.
        /// </summary>
        private string GetStormAttrID(NavSdk.NavStormAttr item, bool displayName)
        {
            string na = LT.Get("ID");
            return displayName ? string.Format("{0}:  {1}", na, item.id) : string.Format("{0}", item.id);
        }

        private string GetStormAttrAltitude(NavSdk.NavStormAttr item, bool displayName)
        {
            string na = LT.Get("Altitude");
            // DistFmt chooses a format string from the echotops value. That string is then applied
            // to the same value through NauticalFormatProvider.
            string alt = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt((double)item.echotops), item.echotops);
            return displayName ? string.Format("{0}:    {1}", na, alt) : string.Format(alt);
        }

        private string GetStormAttrHeading(NavSdk.NavStormAttr item, bool displayName)
        {
            string na = LT.Get("Heading");
            // The ns.Bearing custom format is resolved by NauticalFormatProvider, with the value
            // padded to three digits and given a unit.
            return displayName ?
                string.Format(NauticalFormatProvider.Instance, "{0}: {1:ns.Bearing.Var.Pos.+u[000]}", na, item.heading) :
                string.Format(NauticalFormatProvider.Instance, "{0:ns.Bearing.Var.Pos.+u[000]}", item.heading);
        }

        private string GetStormAttrSpeed(NavSdk.NavStormAttr item, bool displayName)
        {
            string na = LT.Get("Speed");
            // Knots are converted to meters per second before formatting, so the nautical provider
            // receives an SI speed. For example, 10 knots becomes about 5.14 m/s.
            return displayName ?
                string.Format(NauticalFormatProvider.Instance, "{0}:  {1:ns.Speed.+u[000.0]}", na, Torrimex.Navsuite.Geo.Speed.Knots((double)item.knots).InMetersPerSecond) :
                string.Format(NauticalFormatProvider.Instance, "{0:ns.Speed.+u[000.0]}", Torrimex.Navsuite.Geo.Speed.Knots((double)item.knots).InMetersPerSecond);
        }

        private string GetStormAttrUpdateTime(NavSdk.NavStormAttr item, bool displayName)
        {
            string lu = LT.Get("Last Update");
            string time = GetDateTime(item.date);
            return displayName ? string.Format("{0}:    {1}", lu, time) : time;
        }

        /// <summary>
        /// Rebuilding the value with DateTimeKind.Utc makes ToLocalTime treat the fields as UTC,
        /// whatever Kind FromNavDateTime returned. Any sub-second part is dropped. Only the local
        /// long time string is returned, with no date.
        /// </summary>
        private string GetDateTime(int data)
        {
            DateTime utcTime = NavSdk.NavUtils.FromNavDateTime(data);
            DateTime dd = new DateTime(utcTime.Year, utcTime.Month, utcTime.Day,
                utcTime.Hour, utcTime.Minute, utcTime.Second, DateTimeKind.Utc);
            return dd.ToLocalTime().ToLongTimeString();            
        }

        /// <summary>
        /// Adds up to three forecast phrases, skipping any whose text is null or empty. CRLF pairs
        /// are removed from each phrase's time so every phrase stays on one output line.
        /// </summary>
        private string GetCityForecastsInfo(NavSdk.NavCityForecast item)
        {
            if (item == null)
                return LT.Get("Not available");

            StringBuilder txt = new StringBuilder();
            if (!string.IsNullOrEmpty(item.phrase1.text))
                txt.AppendLine(string.Format("{0}    {1}", item.phrase1.time.Replace("\r\n", ""), item.phrase1.text));
            if (!string.IsNullOrEmpty(item.phrase2.text))
                txt.AppendLine(string.Format("{0}    {1}", item.phrase2.time.Replace("\r\n", ""), item.phrase2.text));
            if (!string.IsNullOrEmpty(item.phrase3.text))
                txt.AppendLine(string.Format("{0}    {1}", item.phrase3.time.Replace("\r\n", ""), item.phrase3.text));

            return txt.ToString();
        }

        /// <summary>
        /// Surface storm positions always format as an empty string.
        /// </summary>
        private string GetStormSurfaceShortInfo(NavSdk.NavSurfaceStormPos item)
        {
            return string.Empty;
        }

        /// <summary>
        /// Output lines in order: name with forecast type, local time, heading, speed converted
        /// from knots, maximum wind, gusts, then pressure. Unlike speed, the wind and gusts values
        /// are formatted as given, with no knot conversion.
        /// </summary>
        private string GetStormTrackingInfo(NavStormTrackingInfo item)
        {
            if (item == null)
                return LT.Get("Not available");

            StringBuilder txt = new StringBuilder();
            // storm name + forecast type + forecast time
            txt.AppendLine(string.Format("{0} {1}", item.Name, item.PositionInfo.type));
            txt.AppendLine(GetDateTime(item.PositionInfo.date));
            // storm direction
            txt.AppendLine(string.Format(NauticalFormatProvider.Instance, "{0}: {1:ns.Bearing.Var.Pos.+u[000]}", LT.Get("Heading"), item.PositionInfo.dir));
            // storm speed
            txt.AppendLine(string.Format(NauticalFormatProvider.Instance, "{0}:   {1:ns.Speed.+u[000.0]}", 
                LT.Get("Speed"), Torrimex.Navsuite.Geo.Speed.Knots((double)item.PositionInfo.speed).InMetersPerSecond));
            // storm wind
            txt.AppendLine(GetStringWindInfo(item.PositionInfo.maxwind));
            // storm gusts
            txt.AppendLine(string.Format(NauticalFormatProvider.Instance, "{0}:  {1:ns.Speed.+u[000.0]}", 
                LT.Get("Gusts"), item.PositionInfo.gusts));
            // storm pressure
            txt.AppendLine(string.Format(NauticalFormatProvider.Instance, "{0}:  {1:ns.Pressure.+u}", LT.Get("Pressure"), item.PositionInfo.pressure));

            return txt.ToString();
        }
       
        /// <summary>
        /// The value goes straight to the ns.Speed format without any unit conversion.
        /// </summary>
        private string GetStringWindInfo(double speedInM)
        {
            string strWindSpeed = LT.Get("Wind Speed");
            return string.Format(NauticalFormatProvider.Instance, "{0}:  {1:ns.Speed.+u[000.0]}", strWindSpeed, speedInM);             
        }

        /// <summary>
        /// As with altitude, DistFmt picks the format from the height itself before that format is
        /// applied.
        /// </summary>
        private string GetStringWaveInfo(double waveHeightsInMeters)
        {
            string strWaveHeights = LT.Get("Wave Heights");
            string distString = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(waveHeightsInMeters), waveHeightsInMeters);
            return string.Format("{0}:    {1}", strWaveHeights, distString);            
        }

        private string GetStringWaterTempInfo(double tempInC)
        {
            string strWaterTemp = LT.Get("Water Temperature");
            // The [0] pattern rounds the temperature to a whole number.
            string temperatureString = string.Format(NauticalFormatProvider.Instance, "{0:ns.Temperature.+u[0]}", tempInC);
            return string.Format("{0}:    {1}", strWaterTemp, temperatureString);
        }
        #endregion

        #region IFormatProvider Members
        /// <summary>
        /// Returning this only for ICustomFormatter makes string.Format route every placeholder
        /// through Format. Any other requested type gets null.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            if (typeof(ICustomFormatter).Equals(formatType))
                return this;

            return null;
        }
        #endregion

        #region ICustomFormatter Members
        /// <summary>
        /// A null arg throws even when the format is unknown. A null format skips all the weather
        /// branches and goes straight to the fallback.
        /// </summary>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
                throw new ArgumentNullException("arg");

            if (format != null)
            {
                // Matching is by prefix on the trimmed, lower-cased text, so " StormLong" matches
                // "stormlong". The untrimmed original is still what the fallback receives.
                string f = format.Trim().ToLower();
                if (f.StartsWith("stormshort"))
                {
                    // The type test uses exact equality, so a subclass or wrong type does not
                    // match. In the storm, tracking and city branches, such an argument falls
                    // through to the generic formatting below.
                    if (arg.GetType().Equals(typeof(NavSdk.NavStormAttr)))
                        return GetStormAttrShortInfo(arg as NavSdk.NavStormAttr);
                }
                if (f.StartsWith("stormlong"))
                {
                    if (arg.GetType().Equals(typeof(NavSdk.NavStormAttr)))
                        return GetStormAttrInfo(arg as NavSdk.NavStormAttr);
                }
                if (f.StartsWith("stormsurfaceshort"))
                {
                    if (arg.GetType().Equals(typeof(NavSdk.NavSurfaceStormPos)))
                        return GetStormSurfaceShortInfo(arg as NavSdk.NavSurfaceStormPos);
                }
                if (f.StartsWith("stormtrackinglong"))
                {
                    if (arg.GetType().Equals(typeof(NavStormTrackingInfo)))
                        return GetStormTrackingInfo(arg as NavStormTrackingInfo);
                }
                if (f.StartsWith("cityforecasts"))
                {
                    if (arg.GetType().Equals(typeof(NavSdk.NavCityForecast)))
                        return GetCityForecastsInfo(arg as NavSdk.NavCityForecast);
                }
                // These three branches unbox arg as a double without checking its type. A boxed
                // int or float, for example, throws InvalidCastException rather than falling
                // through.
                if (f.StartsWith("waveforecasts"))
                {
                    return GetStringWaveInfo((double)arg);                    
                }
                if (f.StartsWith("watertempforecasts"))
                {
                    return GetStringWaterTempInfo((double)arg);
                }
                if (f.StartsWith("windforecasts"))
                {
                    return GetStringWindInfo((double)arg);                    
                }
            }

            // Any argument not handled above uses its own IFormattable implementation with the
            // original format and provider. Otherwise it uses plain ToString.
            if (arg is IFormattable)
                return ((IFormattable)arg).ToString(format, formatProvider);
            else
                return arg.ToString();
        }
        #endregion
    }
}
