// Stand-in for the host's Torrimex.Navsuite.NSRadarServer namespace.
namespace Torrimex.Navsuite.NSRadarServer
{
  internal static class PlaceholderMarker { }
}
