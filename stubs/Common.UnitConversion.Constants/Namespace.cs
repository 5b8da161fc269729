// Stand-in for the host's Torrimex.Navsuite.Common.UnitConversion.Constants namespace.
namespace Torrimex.Navsuite.Common.UnitConversion.Constants
{
  internal static class PlaceholderMarker { }
}
