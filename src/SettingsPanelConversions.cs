/*
 * Registers two-way string conversions for Angle, Speed, Duration and Distance with the
 * SettingsManager singleton. Each formatter turns a value into text, and each parser turns text
 * back into a value and throws on bad input.
 */
using System;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.SettingsPanel;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// Abstract, with a protected constructor, so it is never instantiated; all of its work is
	/// static.
	/// </summary>
	public abstract class SettingsPanelConversions
	{
		protected SettingsPanelConversions()
		{
		}

		internal static void Initialize ()
		{
			SettingsManager sm = SettingsManager.Instance;

			sm.AddConversion (typeof (Angle), typeof (String), 
				new TypeConversion (Angle2String));		        

			sm.AddConversion (typeof (String), typeof (Angle), 
				new TypeConversion (String2Angle));		        

			sm.AddConversion (typeof (Speed), typeof (String), 
				new TypeConversion (Speed2String));		        

			sm.AddConversion (typeof (String), typeof (Speed), 
				new TypeConversion (String2Speed));		        

			sm.AddConversion (typeof (Duration), typeof (String), 
				new TypeConversion (Duration2String));		        

			sm.AddConversion (typeof (String), typeof (Duration), 
				new TypeConversion (String2Duration));		        

			sm.AddConversion (typeof (Distance), typeof (String), 
				new TypeConversion (Distance2String));		        

			sm.AddConversion (typeof (String), typeof (Distance), 
				new TypeConversion (String2Distance));		        
		}

		private static object Angle2String (object o)
		{
			// Writes decimal degrees only, which String2Angle reads back through its no-colon
			// branch.
			return ((Angle) o).InDeg.ToString ();
		}

		/// <summary>
		/// Accepts decimal degrees or degrees:minutes'seconds. For example, "12:30'15" gives p=2,
		/// m=5 and parts 12, 30, 15; "12:30" gives 12, 30, 0; "-12:30" sets positive to false.
		/// Parse errors in the colon form become FormatException, while in the decimal form
		/// Double.Parse's own exception propagates.
		/// </summary>
		private static object String2Angle (object o)
		{
			String str = (String) o;
			int p = str.IndexOf (':');
			if (p == -1)
			{
				//try using just degrees (may be a decimal value);
				double d = Double.Parse (str);
				return Angle.Deg (d);
			}
			else
			{
				try
				{
					int m=  str.IndexOf ('\'');
					if (m == -1)
						m = str.Length;

					String d = str.Substring (0, p);
					int l = m - p - 1;
					String n = (l > 0) ? str.Substring 
						(p + 1, m - p - 1) : "0";
					
					String s = (m + 1 < str.Length) 
						? str.Substring (m + 1) : "0";
					
					int deg = Int32.Parse(d);
					bool positive = deg >= 0;
					return new Angle (deg, Int32.Parse (n), Int32.Parse (s), positive);
				}
				catch 
				{
					throw new FormatException ();
				}
			}
		}

		private static object Speed2String (object o)
		{
			return ((Speed)o).ToString ();
		}

		private static object String2Speed (object o)
		{
			String str = (String) o;
			// Trimming and lowercasing let "12.5 KN" and "12.5kn" both parse as 12.5 knots.
			str = str.Trim ().ToLower ();
			if (str.EndsWith ("kn"))
				str = str.Substring (0, str.Length - 2);
			try
			{
				double d = Double.Parse (str);
				return Speed.Knots (d);
			}
			catch
			{
				throw new FormatException ();
			}
		}

		private static object Duration2String (object o)
		{
			return ((Duration)o).ToString ();
		}

		private static object String2Duration (object o)
		{
			String str = (String) o;
			return Duration.Parse (str);
		}

		private static object Distance2String (object o)
		{
			return ((Distance)o).ToString ();
		}

		private static object String2Distance (object o)
		{
			String str = (String) o;
			return Distance.Parse (str);
		}
	}
}
