// Stand-in for the host's Torrimex.Navsuite.NSData namespace.
namespace Torrimex.Navsuite.NSData
{
  internal static class PlaceholderMarker { }
}
