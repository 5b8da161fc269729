/*
 * A serializable pair of a text value and an enabled flag; the parameterless constructor gives an
 * empty value and false, and lets serializers such as XmlSerializer create instances.
 */
using System;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
  [Serializable()]
  [Obfuscation(Feature = "renaming")]
  public class WeatherQuickCombo : IWeatherQuickCombo
  {
    public WeatherQuickCombo() 
      : this(string.Empty, false) { }

    bool _Enabled = false;
    string _Value = string.Empty;

		public WeatherQuickCombo(string value, bool enabled)
		{
      _Enabled = enabled;
      _Value = value;
    }

    public bool Enabled
    {
      get { return _Enabled; }
      set { _Enabled = value; }
    }

    public string Value
    {
      get { return _Value; }
      set { _Value = value; }
    }
	}
}
