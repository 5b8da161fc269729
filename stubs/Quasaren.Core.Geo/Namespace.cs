// Stand-in for the host's Quasaren.Core.Geo namespace.
namespace Quasaren.Core.Geo
{
  internal static class PlaceholderMarker { }
}
