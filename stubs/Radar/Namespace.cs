// Stand-in for the host's Torrimex.Navsuite.Radar namespace.
namespace Torrimex.Navsuite.Radar
{
  internal static class PlaceholderMarker { }
}
