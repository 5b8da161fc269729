// Stand-in for the host's Torrimex.Navsuite.Common.Geo namespace.
namespace Torrimex.Navsuite.Common.Geo
{
  internal static class PlaceholderMarker { }
}
