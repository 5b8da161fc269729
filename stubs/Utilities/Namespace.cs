// Stand-in for the host's Torrimex.Navsuite.Utilities namespace.
namespace Torrimex.Navsuite.Utilities
{
  internal static class PlaceholderMarker { }
}
