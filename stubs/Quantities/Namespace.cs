// Stand-in for the host's Torrimex.Navsuite.Quantities namespace.
namespace Torrimex.Navsuite.Quantities
{
  internal static class PlaceholderMarker { }
}
