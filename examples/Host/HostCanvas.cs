// The host's chart canvas, as far as SharedLocalModules sees it: a canvas with the own ship's
// position, the radar overlay's settings and the weather overlay's settings.
using System.Collections.Generic;
using System.Drawing;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;

namespace Host
{
  /// <summary>
  /// Presents the canvas to the shared modules in three roles. The radar and weather settings are
  /// plain auto-properties kept on the canvas itself, while own-ship data and the map view are
  /// computed on every read.
  /// </summary>
  public class HostCanvas : Canvas, IVesselInfo, IRadarSettings, IWeatherSettings
  {
    /// <summary>
    /// The order matters: a History layer is added first, then the radar defaults and then the
    /// weather defaults fill in the settings properties. Any default that is meant to win must be
    /// applied last.
    /// </summary>
    public HostCanvas(int width, int height) : base(width, height)
    {
      Add(new Layer("History") { Enabled = true });
      // Passes this canvas as the target of CopyTo on a fresh RadarDefaultSettings, so the radar
      // settings start from those defaults rather than from the zero values of the
      // auto-properties.
      new RadarDefaultSettings().CopyTo(this);
      // The weather half of the initial state, which runs DefaultWeatherSettings.CopyTo with this
      // canvas as the target.
      SetToDefault();
    }

    // IVesselInfo: own ship as the voyage handler knows it.
    public GlobePoint VesselPosition { get { return SharedModuleManager.VoyageHandler.Position; } }
    /// <summary>
    /// Each own-ship property reads the voyage handler on every access, so the canvas holds no
    /// stale copy. A value read here is only a snapshot of that moment.
    /// </summary>
    public Angle VesselHeading { get { return SharedModuleManager.VoyageHandler.Heading; } }
    public Vector VesselVector { get { return SharedModuleManager.VoyageHandler.Ground; } }

    // IRadarSettings
    public void CopyTo(IRadarSettings settings) { }
    /// <summary>
    /// None of the radar properties checks its value. An EBL angle of 400 or a negative VRM
    /// distance is stored exactly as given.
    /// </summary>
    public bool ShowMarpaTargetData { get; set; }
    public bool ShowMarpaTargets { get; set; }
    public bool ShowCPA { get; set; }
    public bool ShowTargetHistory { get; set; }
    public MotionEnum MotionMode { get; set; }
    public OrientationEnum Orientation { get; set; }
    public PositionEnum PositionMode { get; set; }
    public RadarPaletteEnum SpokePalette { get; set; }
    public bool ActiveWaypointOn { get; set; }
    public bool ActiveRouteOn { get; set; }
    public bool ActiveRouteDetailsOn { get; set; }
    public bool RingsOn { get; set; }
    public bool HeadingOn { get; set; }
    public bool NorthIndicatorOn { get; set; }
    public EBLReferenceEnum EBLRef { get; set; }
    public bool EBLVRM1On { get; set; }
    public bool EBLVRM2On { get; set; }
    public bool EBLVRM1DetailsOn { get; set; }
    public bool EBLVRM2DetailsOn { get; set; }
    public double EBL1AngleInDeg { get; set; }
    public double EBL2AngleInDeg { get; set; }
    public double VRM1DistanceInM { get; set; }
    public double VRM2DistanceInM { get; set; }
    public bool EBLVRM1OffsetEnabled { get; set; }
    public bool EBLVRM2OffsetEnabled { get; set; }
    public double EBLVRM1OffsetAngleInDeg { get; set; }
    public double EBLVRM1OffsetDistanceInM { get; set; }
    public double EBLVRM2OffsetAngleInDeg { get; set; }
    public double EBLVRM2OffsetDistanceInM { get; set; }
    public double PPIOffsetAngleInDeg { get; set; }
    public double PPIOffsetDistanceInM { get; set; }
    public bool EnableTargetTrail { get; set; }
    public int TargetTrailValue { get; set; }
    public bool TargetExpansion { get; set; }
    public VectorRefEnum VectorRef { get; set; }
    public bool ShowSafeRing { get; set; }
    public TargetTypeEnum TargetType { get; set; }
    public int RangeLocal { get; set; }

    // IWeatherSettings
    public void SetToDefault() { new DefaultWeatherSettings().CopyTo(this); }
    /// <summary>
    /// Hands this canvas and the target to AbstractWeatherSettings.CopyTo, so the copy logic lives
    /// there and not in the canvas.
    /// </summary>
    public void CopyTo(IWeatherSettings settings) { AbstractWeatherSettings.CopyTo(this, settings); }
    /// <summary>
    /// Being a byte, opacity can only range from 0 to 255.
    /// </summary>
    public byte Opacity { get; set; }
    public bool CityForecastsOverlayEnable { get; set; }
    public bool ObservationOverlayEnable { get; set; }
    public bool WaterTempOverlayEnable { get; set; }
    public bool WaveHeightsOverlayEnable { get; set; }
    public bool WindsForcastOverlayEnable { get; set; }
    public bool NoradOverlayEnable { get; set; }
    public bool EchoTopsOverlayEnable { get; set; }
    public bool CanadianRadarOverlayEnable { get; set; }
    public bool BarometricalOverlayEnable { get; set; }
    public bool LightningOverlayEnable { get; set; }
    public bool StormOverlayEnable { get; set; }
    public bool IsOverlayPaletteVisible { get; set; }
    public bool IsMapAreaVisible { get; set; }
    /// <summary>
    /// Has no setter and no stored value. It returns the canvas's current ClientRectangle, so the
    /// view follows any resize.
    /// </summary>
    public Rectangle ActiveMapView { get { return ClientRectangle; } }
    public bool ShowFront { get; set; }
    public bool ShowIsoBar { get; set; }
    public bool ShowPressureCentre { get; set; }
    public bool ShowStorm { get; set; }
    public bool ShowStormDetails { get; set; }
    public List<WeatherQuickCombo> WeatherQuickCombos { get; set; }
  }
}
