// Stand-in for the host's Torrimex.Navsuite.Calculations namespace.
namespace Torrimex.Navsuite.Calculations
{
  internal static class PlaceholderMarker { }
}
