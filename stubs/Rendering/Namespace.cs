// Stand-in for the host's Torrimex.Navsuite.Rendering namespace.
namespace Torrimex.Navsuite.Rendering
{
  internal static class PlaceholderMarker { }
}
