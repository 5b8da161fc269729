// Stand-in for the host's Torrimex.Navsuite.RadarTargetUI namespace.
namespace Torrimex.Navsuite.RadarTargetUI
{
  internal static class PlaceholderMarker { }
}
