// Stand-in for the host's Torrimex.Navsuite.AISSharedUI namespace.
namespace Torrimex.Navsuite.AISSharedUI
{
  internal static class PlaceholderMarker { }
}
