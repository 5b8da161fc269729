// Stand-in for the host's Quasaren.Navsuite.Common.Geo namespace.
namespace Quasaren.Navsuite.Common.Geo
{
  internal static class PlaceholderMarker { }
}
