/*
 * Turns AIS vessel reports and AIS safety messages into multi-line display text when passed as the
 * provider to string.Format with a format beginning aisshort, aislong or aispopup. GetFormat hands
 * this instance back as the ICustomFormatter. Format then picks a layout method by prefix and by
 * exact argument type, and each layout method appends one line per field from a small getter. The
 * getters share a rule: a missing optional value, or a number outside its allowed range, becomes a
 * translated "Not available" or "Invalid" line instead of a blank. Labels and enum names are
 * passed through LT.Get for translation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Common.UnitConversion;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
	/// <summary>
	/// 
	/// the class used in AIS Popup and AIS List text formatting.
	/// 
	/// </summary>
    public sealed class AISFormatProvider :
        IFormatProvider,
        ICustomFormatter
    {
        /// <summary>
        /// Lists the three format prefixes that Format recognizes. Matching there ignores case and
        /// checks only the prefix, so a format such as "AISLong2" selects the long layout.
        /// </summary>
        public String[] ProviderType = 
		{ "aisshort",
		  "aislong",
		  "aispopup"
		};

        public AISFormatProvider() {
		}

   		#region Utilities functions
		/// <summary>
		/// Null or empty input becomes the translated "Not available" text; any other string is
		/// returned unchanged.
		/// </summary>
		String GetString(string input)
		{
			return ((string.IsNullOrEmpty(input))) ? LT.Get("Not available") : input;	
		}
		/// <summary>
		/// Only negative numbers count as missing: 0 prints as "0", while -1 prints as the
		/// translated "Not available".
		/// </summary>
		String GetStringFromPositiveInput(int input)
		{
			return (input < 0) ? LT.Get("Not available") : input.ToString();	
		}

        /// <summary>
        /// Builds the missing-value line by routing an empty string through GetString. With
        /// displayName it gives "label: Not available"; otherwise it gives just the value text.
        /// </summary>
        String GetNotAvailableForVariable(string name, bool displayName)
        {
            string value = GetString(string.Empty);
            return displayName ? string.Format("{0}: {1}", name, value) : value;
        }

        /// <summary>
        /// Same shape as GetNotAvailableForVariable but uses the translated "Invalid". Callers use
        /// it where a value exists but is negative.
        /// </summary>
        String GetInvalidForVariable(string name, bool displayName)
        {
            string value = LT.Get("Invalid");
            return displayName ? string.Format("{0}: {1}", name, value) : value;
        }

		/// <summary>
		/// Heading for the popup. It uses Name when set and falls back to ID, so an empty Name with
		/// ID "235000001" gives "Vessel: 235000001", with the label translated.
		/// </summary>
		String GetNameOrID(AISRemoteShipInfo item)
		{
			String name;

			if(string.IsNullOrEmpty(item.Name))
			{
				name = item.ID;
			}
			else
			{
				name = item.Name;
			}
	
			return LT.Get("Vessel") + ": " + name;
		}
		
        /// <summary>
        /// With displayName, the label carries the vessel name and the value is the ID; without it,
        /// the ID and name are joined. Name "Aurora" with ID "235000001" yields "Vessel Aurora:
        /// 235000001" or "235000001 Aurora". With an empty Name it yields "Vessel: 235000001" or
        /// "235000001".
        /// </summary>
        String GetName(AISRemoteShipInfo item, bool displayName)
        {
            string name;
			String ids;
			
            if (string.IsNullOrEmpty(item.Name))
            {
				name = LT.Get("Vessel");
				ids  = item.ID.ToString();
            }
            else
            {
				name = LT.Get("Vessel") + " " + item.Name;
				ids  = item.ID + " " + item.Name;
            }

            if (displayName)
            {
                return string.Format("{0}: {1}", name, item.ID);
            }
            else
            {
                return string.Format("{0}", ids);  
            }
        }

        String GetCallsign(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Callsign");
            return displayName ?
                string.Format("{0}: {1}", name, GetString(item.Callsign)) :
                string.Format("{0}", GetString(item.Callsign));
        }
        String GetSourceMMSI(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Src. MMSI");
            return displayName ? string.Format("{0}: {1}", name, GetString(item.ID)) : GetString(item.ID);
        }

        String GetDestMMSI(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Dest. MMSI");
            return displayName ? string.Format("{0}: {1}", name, GetString(item.Destination)) : GetString(item.Destination);
        }

        String GetIMO(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("IMO");
            if (item.IMO.HasValue)
            {
                return displayName ? string.Format("{0}: {1}", name, GetStringFromPositiveInput(item.IMO.Value)) :
                string.Format("{0}", GetStringFromPositiveInput(item.IMO.Value));
            }
            return GetNotAvailableForVariable(name, displayName);
        }

        /// <summary>
        /// The enum member name is itself passed through LT.Get, so translations are keyed by the
        /// enum's name.
        /// </summary>
        String GetNavigationStatus(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Navigation status");
            return displayName ?
                string.Format("{0}: {1}", name, GetString(LT.Get(item.NavigationStatus.ToString()))) :
                string.Format("{0}", GetString(LT.Get(item.NavigationStatus.ToString())));
        }

        /// <summary>
        /// The enum member name is shown untranslated, with underscores turned into spaces, so a
        /// member named A_B prints as "A B".
        /// </summary>
        String GetShipType(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Type");
            String value = item.ShipType.ToString().Replace('_', ' ');
            return displayName ? string.Format("{0}: {1}", name, value, (int)(item.ShipType)) : string.Format("{0}", value);
        }

        String GetShipClass(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("AIS class");
            return displayName ? string.Format("{0}: {1}", name, GetString(LT.Get(item.AISClass.ToString()))) :
                string.Format("{0}", GetString(LT.Get(item.AISClass.ToString())));
        }

        /// <summary>
        /// DistFmt chooses a format string from the distance in meters, and NauticalFormatProvider
        /// then applies it to that same meters value. CPA, length, beam and draft below are
        /// formatted with the same pair.
        /// </summary>
        String GetDist(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Dist");
            String value = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(item.Distance.InMeters), item.Distance.InMeters);
            return displayName ? string.Format("{0}: {1}", name, value) : string.Format(value);
        }
		
		/// <summary>
		/// To360 is called before InDeg is read, so the degree value is taken after the angle's
		/// normalization. Unit handling is left to NauticalFormatProvider through the custom format
		/// string.
		/// </summary>
		String GetBearing(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Brg");
            Angle bearing = item.Bearing;
            bearing.To360();
            return displayName ? string.Format(NauticalFormatProvider.Instance, "{0}: {1:ns.Bearing.Var.Pos.+u[0]}", name, bearing.InDeg) : 
				string.Format(NauticalFormatProvider.Instance, "{0:ns.Bearing.Var.Pos.+u[0]}", bearing.InDeg);
        }

        /// <summary>
        /// With displayName, the line also shows the report age in seconds to one decimal: the
        /// current UTC clock minus UpdateTime. An age of 12.34 s prints as "(12.3s)".
        /// </summary>
        String GetUpdateTime(AISRemoteShipInfo item, bool displayName)
        {
            TimeSpan delta = DateTime.UtcNow - item.UpdateTime;
            String value = GetString(item.UpdateTime.ToLongTimeString());
			String name = LT.Get("Last Update");
			return displayName ? string.Format("{0}: {1} ({2:0.0}s)", name, value, delta.TotalSeconds) : value;
        }

        /// <summary>
        /// SOG and COG both depend on GroundVector, so when it is absent both lines read "Not
        /// available". Speed is passed in meters per second and converted by the provider's format.
        /// </summary>
        String GetSOG(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("SOG");
            if (item.GroundVector.HasValue)
            {
                Vector groung = item.GroundVector.Value;
                return  displayName ? string.Format(NauticalFormatProvider.Instance, "{0}: {1:ns.Speed.+u[0.0]}", name, groung.Speed.InMetersPerSecond) : 
									  string.Format(NauticalFormatProvider.Instance, "{0:ns.Speed.+u[0.0]}", groung.Speed.InMetersPerSecond);	
            }
            return GetNotAvailableForVariable(name, displayName);
        }

        /// <summary>
        /// If formatting the position throws, the exception is swallowed and the line falls through
        /// to "Not available".
        /// </summary>
        String GetPosition(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Position");
            if (item.Position.HasValue)
            {
                GlobePoint position = item.Position.Value;
				try
				{
                	return displayName ? string.Format("{0}: {1}", name, position) : 
					                     string.Format("{0}", position);	
				}
				catch(System.Exception)
				{
				}
            }
            return GetNotAvailableForVariable(name, displayName);
        }

        /// <summary>
        /// A true flag reads as High and false as Low; this field has no missing state.
        /// </summary>
        String GetPositionAccuracy(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Position Accuracy");
            String value = item.PositionAccuracy ? LT.Get("High") : LT.Get("Low");
            return displayName ? string.Format("{0}: {1}", name, value) : string.Format("{0}", value);	
        }

        String GetCOG(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("COG");
            if (item.GroundVector.HasValue)
            {
                Vector groung = item.GroundVector.Value;
                return displayName ? string.Format(NauticalFormatProvider.Instance, "{0}: {1:ns.Bearing.Var.Pos.+u[000]}", name, groung.Course.InDeg) :
                           string.Format(NauticalFormatProvider.Instance, "{0:ns.Bearing.Var.Pos.+u[000]}", groung.Course.InDeg);

            }
            return GetNotAvailableForVariable(name, displayName);
        }

        String GetTrueHeading(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Heading");
            if (item.TrueHeading.HasValue)
            {
                Angle heading = item.TrueHeading.Value;
                heading.To360();
                return displayName ? string.Format(NauticalFormatProvider.Instance, "{0}: {1:ns.Bearing.Var.Pos.+u[000]}", name, heading.InDeg) :
                           string.Format(NauticalFormatProvider.Instance, "{0:ns.Bearing.Var.Pos.+u[000]}", heading.InDeg);

            }
            return GetNotAvailableForVariable(name, displayName);
        }

        /// <summary>
        /// A value is shown only when GroundVector, CPA and TCPA are all present, so a CPA without
        /// a TCPA still reads "Not available". A negative distance gives "Invalid", and an
        /// exception while formatting gives "Not available".
        /// </summary>
        String GetCPA(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("CPA");
            if (item.GroundVector.HasValue && item.CPA.HasValue && item.TCPA.HasValue)
            {
                double value = item.CPA.Value.InMeters;
                if (value >= 0)
                {
                    try
                    {
                        String s = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(value), value);
                        return displayName ? string.Format("{0}: {1}", name, s) : string.Format(s);
                    }
                    catch (Exception)
                    {
                        return GetNotAvailableForVariable(name, displayName);
                    }
                }
                else
                {
                    return GetInvalidForVariable(name, displayName);
                }
            }
            return GetNotAvailableForVariable(name, displayName);
        }

        /// <summary>
        /// Uses the same three-way presence gate as GetCPA. A negative TCPA in seconds, e.g. -30,
        /// gives "Invalid"; otherwise the TCPA value's ToShortString is shown.
        /// </summary>
        String GetTCPA(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("TCPA");
            if (item.GroundVector.HasValue && item.CPA.HasValue && item.TCPA.HasValue)
            {
                double value = item.TCPA.Value.InSeconds;
                if (value >= 0)
                {
                    String s = item.TCPA.Value.ToShortString();
                    return displayName ? string.Format("{0}: {1}", name, s) : s;
                }
                else
                {
                    return GetInvalidForVariable(name, displayName);
                }
            }
            return GetNotAvailableForVariable(name, displayName);
        }

        /// <summary>
        /// Ignores both arguments and returns the translated "Not available" text.
        /// </summary>
        String GetETA(AISRemoteShipInfo item, bool displayName)
        {
            return GetString(null);
        }

        /// <summary>
        /// Unlike CPA, a negative length is treated as missing ("Not available") rather than
        /// "Invalid"; beam and draft below follow the same rule. The length is formatted like a
        /// distance, through DistFmt.
        /// </summary>
        String GetLength(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Length");
            if (item.ShipLength.HasValue)
            {
                double value = item.ShipLength.Value;
                if (value < 0)
                {
                    return GetNotAvailableForVariable(name, displayName);
                }
                else
                {
                    String s = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(value), value);
                    return displayName ? string.Format("{0}: {1}", name, s) : string.Format("{0}", s);
                }
            }
            return GetNotAvailableForVariable(name, displayName);
        }

        String GetBeam(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Beam");
            if (item.ShipBeam.HasValue)
            {
                double value = item.ShipBeam.Value;
                if (value < 0)
                {
                    return GetNotAvailableForVariable(name, displayName);
                }
                else
                {
                    String s = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(value), value);
                    return displayName ? string.Format("{0}: {1}", name, s) : string.Format("{0}", s);
                }
            }
            return GetNotAvailableForVariable(name, displayName);
        }

        String GetDraft(AISRemoteShipInfo item, bool displayName)
        {
            String name = LT.Get("Draft");
            if (item.Draft.HasValue)
            {
                double value = item.Draft.Value;
                if (value < 0)
                {
                    return GetNotAvailableForVariable(name, displayName);
                }
                else
                {
                    String s = string.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(value), value);
                    return displayName ? string.Format("{0}: {1}", name, s) : string.Format("{0}", s);
                }
            }
            return GetNotAvailableForVariable(name, displayName);
        }
		#endregion
		#region String formatting

		/// <summary>
		/// Popup layout: heading, update time and SOG. The CPA and TCPA lines are added only while
		/// the target's current state is flagged dangerous. The format argument is not read.
		/// </summary>
		String PopupFormatAISInfo( AISRemoteShipInfo item, string format)
		{
			if (item is null) throw new ArgumentNullException("value");
			StringBuilder text = new StringBuilder();
			text.AppendLine(GetNameOrID(item) );
			text.AppendLine(GetUpdateTime(item, true) );
			text.AppendLine(GetSOG(item, true));

            if (item.CurrentState.IsDangerous)
            {
                text.AppendLine(GetCPA(item, true));
                text.AppendLine(GetTCPA(item, true));
            }
			return text.ToString();
		}

       /// <summary>
       /// Short layout: eight unlabelled values, one per line, in a fixed order. Because no labels
       /// are written, the line position alone identifies each value.
       /// </summary>
       String ShortFormatAISInfo( AISRemoteShipInfo item, string format)
		{
			if (item is null) throw new ArgumentNullException("value");
			StringBuilder text = new StringBuilder();
			text.AppendLine(GetName(item, false) );			
			text.AppendLine(GetPosition(item, false));
			text.AppendLine(GetDist(item, false));
			text.AppendLine(GetBearing(item, false));
			text.AppendLine(GetSOG(item, false));
			text.AppendLine(GetCOG(item, false));
			text.AppendLine(GetCPA(item, false));
			text.AppendLine(GetTCPA(item, false));
			return text.ToString();
		}

		/// <summary>
		/// Long layout: every field with its label. The empty AppendLine calls insert blank lines
		/// that separate identity fields, dimension fields and position and motion fields.
		/// </summary>
		String LongFormatAISInfo( AISRemoteShipInfo item, string format)
		{
			if (item is null) throw new ArgumentNullException("value");
			StringBuilder text = new StringBuilder();
            text.AppendLine(GetName(item, true));
			text.AppendLine(GetUpdateTime(item, true));
			text.AppendLine(GetShipClass(item, true));
			text.AppendLine(GetShipType(item, true));
            text.AppendLine(GetSourceMMSI(item, true));
            text.AppendLine(GetCallsign( item, true));
			text.AppendLine(GetIMO( item, true));
			text.AppendLine(GetNavigationStatus(item, true));
			text.AppendLine();
            text.AppendLine(GetDestMMSI(item, true));
            text.AppendLine(GetLength( item, true));
			text.AppendLine(GetBeam(item, true));
			text.AppendLine(GetDraft(item, true));			
			text.AppendLine();
			text.AppendLine();
			text.AppendLine(GetPosition(item, true));
			text.AppendLine(GetPositionAccuracy(item, true));
			text.AppendLine(GetDist(item, true));
			text.AppendLine(GetBearing(item, true));
			text.AppendLine(GetTrueHeading(item, true));			
			text.AppendLine(GetSOG(item, true));
			text.AppendLine(GetCOG(item, true));
			text.AppendLine(GetCPA(item, true));
			text.AppendLine(GetTCPA(item, true));
			return text.ToString();
		}
		#endregion

		#region HGLI content adpter
		/// <summary>
		/// Safety-message overloads of the field getters. They put two spaces after the colon,
		/// unlike the single space used for ship reports.
		/// </summary>
		String GetSourceMMSI(AISSafetyMessage item, bool displayName)
        {
            String name = LT.Get("Src. MMSI");
            return displayName ? string.Format("{0}:  {1}", name, GetString(item.ID)) : GetString(item.ID);
        }

        /// <summary>
        /// The transceiver enum name is translated through LT.Get before the missing-value check.
        /// </summary>
        String GetTranceiver(AISSafetyMessage item, bool displayName)
        {
            String name = LT.Get("Transceiver");
            return displayName ? string.Format("{0}:  {1}", name, GetString(LT.Get(item.AISTransceiverInformation.ToString()))) : 
									GetString(LT.Get(item.AISTransceiverInformation.ToString()));
        }

        String GetDestMMSI(AISSafetyMessage item, bool displayName)
        {
            String name = LT.Get("Dest. MMSI");
            return displayName ? string.Format("{0}:  {1}", name, GetString(item.DestinationID)) : GetString(item.DestinationID);
        }

        String GetMsgText(AISSafetyMessage item, bool displayName)
        {
            String name = LT.Get("Message");
            return displayName ? string.Format("{0}:  {1}", name, GetString(item.SafetyRelatedText)) : GetString(item.SafetyRelatedText);
        }
		
		String GetMessageID(AISSafetyMessage item, bool displayName)
        {
            String name = LT.Get("AIS Message ID");
            return displayName ? string.Format("{0}:  {1}", name, GetString(item.MessageID)) : GetString(item.MessageID);
        }

        String GetUpdateTime(AISSafetyMessage item, bool displayName)
        {
            String name = LT.Get("Last Update");
            String value = GetString(item.UpdateTime.ToLongTimeString());
            return displayName ? string.Format("{0}:  {1}", name, value) : value;
        }
		
		#endregion
		
		#region Safety message formatting

        /// <summary>
        /// Short message layout: update time, source MMSI and message text, without labels.
        /// </summary>
        String ShortFormatAISMsg(AISSafetyMessage item, string format)
		{
			if (item is null) throw new ArgumentNullException("value");
			StringBuilder text = new StringBuilder();
			text.AppendLine(GetUpdateTime( item, false));
			text.AppendLine(GetSourceMMSI( item, false));
			text.AppendLine(GetMsgText( item, false));
			return text.ToString();
		}

        /// <summary>
        /// Returns an empty string for any message, so an aispopup format applied to a safety
        /// message yields empty text.
        /// </summary>
        String PopupFormatAISMsg(AISSafetyMessage item, string format)
        {
            return string.Empty;
        }
		
		/// <summary>
		/// Long message layout: six labelled lines, ending with the message text.
		/// </summary>
		String LongFormatAISMsg(AISSafetyMessage item, string format)
		{	
			if (item is null) throw new ArgumentNullException("value");
			StringBuilder text = new StringBuilder();
			text.AppendLine(GetUpdateTime( item, true));
			text.AppendLine(GetMessageID( item, true));
			text.AppendLine(GetSourceMMSI( item, true));
			text.AppendLine(GetDestMMSI( item, true));
			text.AppendLine(GetTranceiver( item, true));
			text.AppendLine(GetMsgText( item, true));
			
			return text.ToString();
		}
		#endregion

        #region IFormatProvider Members

        /// <summary>
        /// Returning this for ICustomFormatter is what makes string.Format call Format below; any
        /// other requested type gets null.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            if (typeof(System.ICustomFormatter).Equals(formatType))
                return this;
            return null;
        }

        #endregion

        #region ICustomFormatter Members

		/// <summary>
		///
		///  This is the entry to text formatting.
		///
		/// All variable related with AIS will be formatted here. 
		/// Support class: AIS, AISSafetyMessage.
		///
		/// </summary>
        public String Format(String format, Object arg, IFormatProvider formatProvider)
        {
            // A null argument throws even when the format is not an AIS one.
            if (arg is null) throw new ArgumentNullException("arg");
            if (format != null)
            {
                // A trimmed, lower-case copy used only for prefix matching; the untrimmed original
                // format is what gets passed on.
                String f = format.Trim().ToLower();

				if( f.StartsWith("aisshort") )	//Tolower
				{
					// The type test is exact, so a subclass of AISRemoteShipInfo or
					// AISSafetyMessage does not match and falls through to the generic path at the
					// end.
					if (arg.GetType().Equals(typeof(AISRemoteShipInfo)))
						return ShortFormatAISInfo(arg as AISRemoteShipInfo, format);
					if (arg.GetType().Equals(typeof(AISSafetyMessage)))
						return ShortFormatAISMsg(arg as AISSafetyMessage, format);
				}
				if( f.StartsWith("aislong") )//Tolower
				{
					if (arg.GetType().Equals(typeof(AISRemoteShipInfo)))
						return LongFormatAISInfo(arg as AISRemoteShipInfo, format);
					if (arg.GetType().Equals(typeof(AISSafetyMessage)))
						return LongFormatAISMsg(arg as AISSafetyMessage, format);
				}
				if( f.StartsWith("aispopup") )//Tolower
				{
					if (arg.GetType().Equals(typeof(AISRemoteShipInfo)))
						return PopupFormatAISInfo(arg as AISRemoteShipInfo, format);
					if (arg.GetType().Equals(typeof(AISSafetyMessage)))
						return PopupFormatAISMsg(arg as AISSafetyMessage, format);
				}
            }

            // Fallback for non-AIS formats or other argument types. It defers to the argument's
            // own IFormattable formatting with the original format and provider, or else to
            // ToString.
            if (arg is IFormattable)
                return ((IFormattable)arg).ToString(format, formatProvider);
            else
			    return arg.ToString();
        }

        #endregion
    }
}
