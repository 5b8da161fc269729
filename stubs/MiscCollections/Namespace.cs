// Stand-in for the host's Torrimex.Navsuite.MiscCollections namespace.
namespace Torrimex.Navsuite.MiscCollections
{
  internal static class PlaceholderMarker { }
}
