// Stand-in for the host's Torrimex.Navsuite.Common.UnitConversion: distance unit kinds and small conversions.
using System;

namespace Torrimex.Navsuite.Common.UnitConversion
{
  public enum DistanceUnitsLarge
  {
    NauticalMiles = 1,
    Miles = 2,
    Kilometers = 3
  }

  public enum DistanceUnitsSmall
  {
    Yards = 1,
    Feet = 2,
    Meters = 3
  }

  public static class Conversion
  {
    // Device byte level (0..255) as a percentage (0..100).
    public static int BytesToPercentage(byte value)
    {
      return (int)Math.Round(value * 100.0 / 255.0);
    }
  }
}
