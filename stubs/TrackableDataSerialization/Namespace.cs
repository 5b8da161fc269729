// Stand-in for the host's Torrimex.Navsuite.TrackableDataSerialization namespace.
namespace Torrimex.Navsuite.TrackableDataSerialization
{
  internal static class PlaceholderMarker { }
}
