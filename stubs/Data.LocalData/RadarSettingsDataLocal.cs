// Stand-in for the host's Torrimex.Navsuite.Data.LocalData: this node's radar display settings data set.
using Torrimex.Navsuite.Data.GlobalData;

namespace Torrimex.Navsuite.Data.LocalData
{
  public class RadarSettingsDataLocal : SettingsDataSet
  {
    public RadarSettingsDataLocal()
      : base(new[,]
      {
        { "Range", "1852" }, { "MotionMode", "Relative" }, { "OrientationMode", "0" }, { "PositionMode", "0" },
        { "VectorReference", "TrueVectRef" }, { "SpokePalette", "0" }, { "ActiveWaypoint", "True" },
        { "ActiveRoute", "True" }, { "Details", "False" }, { "Rings", "True" }, { "Heading", "True" },
        { "NorthIndicator", "True" }, { "EBLReference", "0" }, { "VRMEBL1Show", "False" },
        { "VRMEBL2Show", "False" }, { "VRMEBL1DataShow", "False" }, { "VRMEBL2DataShow", "False" },
        { "EBL1AngleInDeg", "0" }, { "EBL2AngleInDeg", "0" }, { "VRM1DistanceInM", "926" },
        { "VRM2DistanceInM", "1852" }, { "EBLVRM1OffsetEnabled", "False" }, { "EBLVRM2OffsetEnabled", "False" },
        { "EBLVRM1OffsetAngleInDeg", "0" }, { "EBLVRM1OffsetDistanceInM", "0" },
        { "EBLVRM2OffsetAngleInDeg", "0" }, { "EBLVRM2OffsetDistanceInM", "0" },
        { "PPIOffsetAngleInDeg", "0" }, { "PPIOffsetDistanceInM", "0" }, { "TargetDetails", "True" },
        { "CPAGraphic", "True" }, { "TargetHistory", "True" }, { "ShowSafeRing", "False" },
        { "TargetType", "0" }, { "TargetTrailEnabled", "False" }, { "TargetTrailValue", "0" },
        { "TargetExpansionEnabled", "False" },
        // read by RadarHandler (RadarLocalSettingsLoader), with the values it has when not loaded
        { "InstrumentedRangeInside", "True" }, { "RangeBlocked", "False" }, { "RangeInMetersBy10", "False" },
        { "SimulateRangeHeighLimit", "40000" }, { "SimulateRangeLowLimit", "0" }, { "RangeHeighLimit", "144000" },
        { "RangeLowLimit", "0" }, { "TestMode", "False" }, { "RangeFactor", "2.5" }, { "OneSweepTime", "2000" }
      })
    {
    }
  }
}
