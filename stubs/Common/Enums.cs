// Stand-in for the host's Torrimex.Navsuite.Common: enumerations shared by the suite's modules.
namespace Torrimex.Navsuite.Common
{
  public enum BearingMode
  {
    True,
    Magnetic,
    Perpendicular,
    Manual,
    TrueBearing,
    Relative,
    RelativeMotion,
    Unknown
  }

  // Position acceptance: lower values accept positions of lower quality.
  public enum PosAccept
  {
    Ideal,
    Degraded
  }

  public enum VariationSource
  {
    Auto,
    Manual
  }

  public enum DepthUnits
  {
    Feet,
    Meters,
    Fathoms
  }
}
