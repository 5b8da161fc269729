// Stand-in for the host's Quasaren.Data namespace.
namespace Quasaren.Data
{
  internal static class PlaceholderMarker { }
}
