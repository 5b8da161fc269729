// Stand-in for the host's Torrimex.Navsuite.Common.UnitConversion: formats values given in base units
// (m, m/s, degrees, deg C, mbar, s) in the display unit chosen per measurement, through the
// "ns.<Measurement>[.Pos][.Var].[+u][[number format]]" format strings, e.g. "{0:ns.Speed.+u[0.0]}".
// Display units default per measurement and can be chosen with appSetting "Unit.<Measurement>".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;

namespace Torrimex.Navsuite.Common.UnitConversion
{
  public interface IUnitConversionInformation
  {
    string CurrentDisplayUnit { get; }
    string CurrentDisplayUnitDisplayString { get; }
  }

  public sealed class NauticalFormatProvider : IFormatProvider, ICustomFormatter
  {
    sealed class Unit
    {
      public string Name, Display;
      public double Factor, Offset;
      public Unit(string name, string display, double factor, double offset = 0)
      {
        Name = name; Display = display; Factor = factor; Offset = offset;
      }
    }

    sealed class UnitInfo : IUnitConversionInformation
    {
      public Unit Current;
      public string NumberFormat;
      public string CurrentDisplayUnit => Current.Name;
      public string CurrentDisplayUnitDisplayString => Current.Display;
      public double FromBase(double v) => v * Current.Factor + Current.Offset;
    }

    public static NauticalFormatProvider Instance { get; } = new NauticalFormatProvider();

    readonly Dictionary<string, UnitInfo> _Units = new Dictionary<string, UnitInfo>(StringComparer.OrdinalIgnoreCase);

    NauticalFormatProvider()
    {
      Add("Speed", "0.0", new Unit("Knots", "kn", 3600.0 / 1852.0), new Unit("mps", "m/s", 1),
        new Unit("MPH", "mph", 3600.0 / 1609.344), new Unit("KPH", "km/h", 3.6));
      Add("DistanceSmall", "0", new Unit("Meters", "m", 1), new Unit("Yards", "yd", 1 / 0.9144),
        new Unit("Feet", "ft", 1 / 0.3048));
      Add("DistanceLarge", "0.00", new Unit("NauticalMiles", "NM", 1 / 1852.0),
        new Unit("Miles", "mi", 1 / 1609.344), new Unit("Kilometers", "km", 0.001));
      Add("Depth", "0.0", new Unit("Meters", "m", 1), new Unit("Feet", "ft", 1 / 0.3048),
        new Unit("Fathoms", "fa", 1 / 1.8288));
      Add("Temperature", "0.0", new Unit("DegC", "\u00b0C", 1), new Unit("DegF", "\u00b0F", 1.8, 32),
        new Unit("DegK", "K", 1, 273.15));
      Add("Pressure", "0", new Unit("Millibars", "mb", 1), new Unit("InchesHg", "inHg", 0.0295299833));
      Add("Bearing", "000", new Unit("Degrees", "\u00b0", 1));
      Add("BearingRel", "000", new Unit("Degrees", "\u00b0", 1));
      Add("Time", "0", new Unit("Seconds", "s", 1));
    }

    void Add(string measurement, string numberFormat, params Unit[] units)
    {
      string chosen = ConfigurationManager.AppSettings["Unit." + measurement];
      Unit current = Array.Find(units, u => string.Equals(u.Name, chosen, StringComparison.OrdinalIgnoreCase)) ?? units[0];
      _Units[measurement] = new UnitInfo { Current = current, NumberFormat = numberFormat };
    }

    public IUnitConversionInformation GetUnitInfo(string measurement)
    {
      UnitInfo info;
      return _Units.TryGetValue(measurement, out info) ? info : null;
    }

    // Format string for a distance in meters (argument {0}): small units below one large unit, else large units.
    public static string DistFmt(double meters)
    {
      UnitInfo large = (UnitInfo)Instance.GetUnitInfo("DistanceLarge");
      return Math.Abs(large.FromBase(meters)) < 1.0 ? "{0:ns.DistanceSmall.+u[0]}" : "{0:ns.DistanceLarge.+u[0.00]}";
    }

    public object GetFormat(Type formatType)
    {
      return formatType == typeof(ICustomFormatter) ? this : null;
    }

    public string Format(string format, object arg, IFormatProvider formatProvider)
    {
      if (arg == null)
      {
        return string.Empty;
      }
      if (format == null || !format.StartsWith("ns.", StringComparison.Ordinal))
      {
        IFormattable f = arg as IFormattable;
        return f != null ? f.ToString(format, CultureInfo.CurrentCulture) : arg.ToString();
      }

      string spec = format.Substring(3);
      string numberFormat = null;
      int open = spec.IndexOf('[');
      if (open >= 0)
      {
        int close = spec.IndexOf(']', open);
        numberFormat = spec.Substring(open + 1, (close > open ? close : spec.Length) - open - 1);
        spec = spec.Substring(0, open);
      }
      bool withUnit = spec.Contains("+u");
      string[] parts = spec.Replace("+u", string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
      UnitInfo info;
      if (parts.Length == 0 || !_Units.TryGetValue(parts[0], out info))
      {
        return arg.ToString();
      }

      double value;
      try
      {
        value = Convert.ToDouble(arg, CultureInfo.InvariantCulture);
      }
      catch (Exception)
      {
        return arg.ToString();
      }
      value = info.FromBase(value);
      if (Array.IndexOf(parts, "Pos") > 0)
      {
        value %= 360.0;
        if (value < 0)
        {
          value += 360.0;
        }
      }

      string text = value.ToString(string.IsNullOrEmpty(numberFormat) ? info.NumberFormat : numberFormat, CultureInfo.CurrentCulture);
      if (withUnit)
      {
        text += info.Current.Display == "\u00b0" ? info.Current.Display : " " + info.Current.Display;
      }
      return text;
    }
  }
}
