// Stand-in for the host's Torrimex.Navsuite.SetupProperties: the suite-wide setup values src reads
// (and a few it writes). A plain in-memory store the host fills; the defaults are ordinary values.
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RadarNetwork;

namespace Torrimex.Navsuite.SetupProperties
{
  // A default chart icon: symbol id and colour index (from 1: a user object refuses colour 0).
  public class IconSetting
  {
    public IconSetting(string iconID, byte colorID)
    {
      IconID = iconID;
      ColorID = colorID;
    }

    public string IconID { get; set; }

    public byte ColorID { get; set; }
  }

  public class GlobalProperties
  {
    public static readonly GlobalProperties Instance = new GlobalProperties();

    // AIS: CPA and proximity radius in meters, TCPA in minutes.
    public bool AISEnabled { get; set; } = true;
    public uint AISMMSI { get; set; }
    public bool AISDangerousShipAlarm { get; set; } = true;
    public double AISCPAMin { get; set; } = 1852;
    public int AISTCPAMin { get; set; } = 30;
    public double AISProximityRadius { get; set; } = 1852;
    public bool AISProximityAlarmOn { get; set; }
    public bool AISLostShipAlarmOn { get; set; }
    public bool AISSimulationOn { get; set; }

    // Charting: guard zone angle in degrees, prediction time in minutes, overscan in percent.
    public Depth ChartingSafetyContour { get; set; } = Depth.Meters(10);
    public Depth ChartingDeepContour { get; set; } = Depth.Meters(30);
    public bool ChartingHighlightDanger { get; set; } = true;
    public int ChartingGuardZoneAngle { get; set; } = 30;
    public int ChartingGuardZonePredictionTime { get; set; } = 6;
    public int ChartingRadarOverscan { get; set; } = 100;
    public IconSetting ChartingDefaultWaypointIcon { get; set; } = new IconSetting("Waypoint", 1);
    public IconSetting ChartingDefaultEventMarkIcon { get; set; } = new IconSetting("EventMark", 1);

    // Navigation: predictor length in minutes, circle and look-ahead in percent of the view.
    public Angle NavigationAngleDelay { get; set; } = Angle.Deg(5);
    public int NavigationCenterCircleToUpdate { get; set; } = 30;
    public int NavigationLookAheadDistance { get; set; } = 50;
    public int NavigationPredictorLength { get; set; } = 6;

    public Angle PositionManualVariation { get; set; } = Angle.Deg(0);
    public VariationSource PositionVariationSource { get; set; } = VariationSource.Auto;
    public BearingMode PositionBearingMode { get; set; } = BearingMode.True;
    public BearingMode PositionAutopilotMode { get; set; } = BearingMode.True;

    public ushort RadarZeroAzimuth { get; set; }
    public int RadarRangeOffset { get; set; }

    public SimulateModeEnum SimulateMode { get; set; } = SimulateModeEnum.Normal;

    // Vessel: length in meters.
    public Speed VesselStatisticsCruisingSpeed { get; set; } = Speed.Knots(8);
    public Depth VesselStatisticsDraft { get; set; } = Depth.Meters(2);
    public double VesselStatisticsLength { get; set; } = 12;
  }
}
