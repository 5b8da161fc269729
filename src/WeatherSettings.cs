/*
 * Weather display settings, with an abstract base and two implementations: a read-only default set
 * whose setters all throw, and a mutable local set backed by fields. The base copies settings
 * between any two IWeatherSettings objects by reflecting over the interface's writable public
 * properties. Resetting to defaults is such a copy, from a fresh default object into the current
 * one. The local set also picks the active quick-combo value from its list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Xml.Serialization;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules
{
  [Serializable()]
  [Obfuscation(Feature="renaming")]
  public abstract class AbstractWeatherSettings : IWeatherSettings
  {
		/// <summary>
		/// Reflects on the interface type itself, so only properties declared on IWeatherSettings
		/// are visited and read-only ones are skipped; values are assigned as they are, so a
		/// reference such as a list ends up shared by both objects.
		/// </summary>
		public static void CopyTo(IWeatherSettings s1, IWeatherSettings s2)
		{
			Type t = typeof(IWeatherSettings);
			System.Reflection.BindingFlags bf = BindingFlags.Public | BindingFlags.Instance;
			PropertyInfo[] pi = t.GetProperties(bf);
			foreach (PropertyInfo p in pi)
			{
				// A throwing setter, as in DefaultWeatherSettings, surfaces from SetValue wrapped
				// in a TargetInvocationException and stops the copy midway, with earlier
				// properties already written.
				if (p.CanWrite)
					p.SetValue(s2, p.GetValue(s1, null), null);
			}
		}

		/// <summary>
		/// Builds a new DefaultWeatherSettings on every call and copies it into this object, so
		/// only a subclass with working setters can be reset; on a DefaultWeatherSettings the copy
		/// fails at its throwing setters.
		/// </summary>
		public void SetToDefault()
		{
			DefaultWeatherSettings s = new DefaultWeatherSettings();
			s.CopyTo(this);
		}

    /// <summary>
    /// Subclasses may override this; the base version passes this object as the source to the
    /// static copy.
    /// </summary>
    public virtual void CopyTo(IWeatherSettings settings)
		{
      CopyTo(this, settings);
		}
    
		public abstract byte Opacity { get; set; }
    public abstract bool CityForecastsOverlayEnable { get; set; }
    public abstract bool ObservationOverlayEnable { get; set; }
    public abstract bool WaterTempOverlayEnable { get; set; }
    public abstract bool WaveHeightsOverlayEnable { get; set; }
    public abstract bool WindsForcastOverlayEnable { get; set; }
    public abstract bool NoradOverlayEnable { get; set; }
    public abstract bool EchoTopsOverlayEnable { get; set; }
    public abstract bool CanadianRadarOverlayEnable { get; set; }
    public abstract bool BarometricalOverlayEnable { get; set; }
    public abstract bool LightningOverlayEnable { get; set; }
    public abstract bool StormOverlayEnable { get; set; }

    public abstract bool IsOverlayPaletteVisible { get; set; }
    public abstract bool IsMapAreaVisible { get; set; }

    public abstract bool ShowFront { get; set; }
    public abstract bool ShowIsoBar { get; set; }
    public abstract bool ShowPressureCentre { get; set; }
    public abstract bool ShowStorm { get; set; }
    public abstract bool ShowStormDetails { get; set; }

    [XmlElement("WeatherQuickCombos")]
    public abstract List<WeatherQuickCombo> WeatherQuickCombos { get; set; }
    /// <summary>
    /// The class offers no setter here, so the interface cannot declare one either, and the
    /// reflective copy always skips it.
    /// </summary>
    public abstract Rectangle ActiveMapView { get; }
  }

	/// <summary>
	/// Fixed defaults: opacity 255, fronts, isobars and pressure centres shown, every other overlay
	/// and flag off, and an empty map view; any attempt to set a value throws an
	/// ApplicationException.
	/// </summary>
	public class DefaultWeatherSettings : AbstractWeatherSettings
  {
    private List<WeatherQuickCombo> _WeatherQuickCombos;

    public DefaultWeatherSettings()
      : base()
    {

      // Five quick combos are built on each construction, all disabled, so GetQuickComboValue over
      // this list returns an empty string until one is enabled.
      _WeatherQuickCombos = new List<WeatherQuickCombo>();
      _WeatherQuickCombos.Add(new WeatherQuickCombo(AppSettingsHelper.WeatherQuickCombos1, false));
      _WeatherQuickCombos.Add(new WeatherQuickCombo(AppSettingsHelper.WeatherQuickCombos2, false));
      _WeatherQuickCombos.Add(new WeatherQuickCombo(AppSettingsHelper.WeatherQuickCombos3, false));
      _WeatherQuickCombos.Add(new WeatherQuickCombo(AppSettingsHelper.WeatherQuickCombos4, false));
      _WeatherQuickCombos.Add(new WeatherQuickCombo(AppSettingsHelper.WeatherQuickCombos5, false));
    }

    public override byte Opacity
    {
      get { return 255; }
      set { ThrowException(); }
    }
    public override bool CityForecastsOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool ObservationOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool WaterTempOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool WaveHeightsOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool WindsForcastOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool NoradOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool EchoTopsOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool CanadianRadarOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool BarometricalOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool LightningOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool StormOverlayEnable
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool IsOverlayPaletteVisible
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool IsMapAreaVisible
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool ShowFront
    {
      get { return true; }
      set { ThrowException(); }
    }
    public override bool ShowIsoBar
    {
      get { return true; }
      set { ThrowException(); }
    }
    public override bool ShowPressureCentre
    {
      get { return true; }
      set { ThrowException(); }
    }
    public override bool ShowStorm
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override bool ShowStormDetails
    {
      get { return false; }
      set { ThrowException(); }
    }
    public override Rectangle ActiveMapView
    {
      get { return Rectangle.Empty; }
    }

    /// <summary>
    /// Every setter uses this, and the message is the same for all, so it does not name the
    /// property that was set.
    /// </summary>
    void ThrowException()
    {
      throw new ApplicationException("Cannot change DefaultSettings");
    }

    /// <summary>
    /// The setter throws, but the getter returns the live list, so its entries can still be added,
    /// removed or changed through it.
    /// </summary>
    public override List<WeatherQuickCombo> WeatherQuickCombos
    {
      get { return _WeatherQuickCombos; }
      set { ThrowException(); }
    }
  }

  /// <summary>
  /// Mutable settings backed by plain fields; a new instance has opacity 255, every flag false and
  /// no quick-combo list until one is assigned.
  /// </summary>
  public class LocalWeatherSettings : AbstractWeatherSettings
  {
    /// <summary>
    /// Returns the Value of the first enabled combo in list order, or an empty string if none is
    /// enabled; with combos A off, B on and C on it returns B's value. The list must be assigned
    /// first, because a null list makes the foreach throw.
    /// </summary>
    public string GetQuickComboValue()
    {
      foreach (WeatherQuickCombo combo in _WeatherQuickCombos)
      {
        if (combo.Enabled)
          return combo.Value;
      }
      return string.Empty;
    }

    private byte _Opacity = 255;
    private bool _CityForecastsOverlayEnable;
    private bool _ObservationOverlayEnable;
    private bool _NoradOverlayEnable;
    private bool _WindsForcastOverlayEnable;
    private bool _WaveHeightsOverlayEnable;
    private bool _WaterTempOverlayEnable;
    private bool _EchoTopsOverlayEnable;
    private bool _CanadianRadarOverlayEnable;
    private bool _SurfaceOverlayEnable;
    private bool _LightningOverlayEnable;
    private bool _StormOverlayEnable;
    private bool _IsOverlayPaletteVisible;
    private bool _IsMapAreaVisible;
    private bool _ShowFront;
    private bool _ShowIsoBar;
    private bool _ShowPressureCentre;
    private bool _ShowStorm;
    private bool _ShowStormDetails;
    /// <summary>
    /// Null until WeatherQuickCombos is assigned; nothing in this class creates it.
    /// </summary>
    private List<WeatherQuickCombo> _WeatherQuickCombos;

    public override List<WeatherQuickCombo> WeatherQuickCombos
    {
      get { return _WeatherQuickCombos; }
      set { _WeatherQuickCombos = value; }
    }
    public override byte Opacity
    {
      get { return _Opacity; }
      set { _Opacity = value; }
    }
    public override bool CityForecastsOverlayEnable
    {
      get { return _CityForecastsOverlayEnable; }
      set { _CityForecastsOverlayEnable = value; }
    }
    public override bool ObservationOverlayEnable
    {
      get { return _ObservationOverlayEnable; }
      set { _ObservationOverlayEnable = value; }
    }
    public override bool WaterTempOverlayEnable
    {
      get { return _WaterTempOverlayEnable; }
      set { _WaterTempOverlayEnable = value; }
    }
    public override bool WaveHeightsOverlayEnable
    {
      get { return _WaveHeightsOverlayEnable; }
      set { _WaveHeightsOverlayEnable = value; }
    }
    public override bool WindsForcastOverlayEnable
    {
      get { return _WindsForcastOverlayEnable; }
      set { _WindsForcastOverlayEnable = value; }
    }
    public override bool NoradOverlayEnable
    {
      get { return _NoradOverlayEnable; }
      set { _NoradOverlayEnable = value; }
    }
    public override bool EchoTopsOverlayEnable
    {
      get { return _EchoTopsOverlayEnable; }
      set { _EchoTopsOverlayEnable = value; }
    }
    public override bool CanadianRadarOverlayEnable
    {
      get { return _CanadianRadarOverlayEnable; }
      set { _CanadianRadarOverlayEnable = value; }
    }
    /// <summary>
    /// Reads and writes _SurfaceOverlayEnable; there is no separate field for this property.
    /// </summary>
    public override bool BarometricalOverlayEnable
    {
      get { return _SurfaceOverlayEnable; }
      set { _SurfaceOverlayEnable = value; }
    }
    public override bool LightningOverlayEnable
    {
      get { return _LightningOverlayEnable; }
      set { _LightningOverlayEnable = value; }
    }
    public override bool StormOverlayEnable
    {
      get { return _StormOverlayEnable; }
      set { _StormOverlayEnable = value; }
    }
    public override bool IsOverlayPaletteVisible
    {
      get { return _IsOverlayPaletteVisible; }
      set { _IsOverlayPaletteVisible = value; }
    }
    public override bool IsMapAreaVisible
    {
      get { return _IsMapAreaVisible; }
      set { _IsMapAreaVisible = value; }
    }
    public override bool ShowFront
    {
      get { return _ShowFront; }
      set { _ShowFront = value; }
    }
    public override bool ShowIsoBar
    {
      get { return _ShowIsoBar; }
      set { _ShowIsoBar = value; }
    }
    public override bool ShowPressureCentre
    {
      get { return _ShowPressureCentre; }
      set { _ShowPressureCentre = value; }
    }
    public override bool ShowStorm
    {
      get { return _ShowStorm; }
      set { _ShowStorm = value; }
    }
    public override bool ShowStormDetails
    {
      get { return _ShowStormDetails; }
      set { _ShowStormDetails = value; }
    }

    /// <summary>
    /// Like the default set, this always reports an empty rectangle, with no field behind it.
    /// </summary>
    public override Rectangle ActiveMapView
    {
      get { return Rectangle.Empty; }
    }
  }
}
