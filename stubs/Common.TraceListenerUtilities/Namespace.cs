// Stand-in for the host's Torrimex.Navsuite.Common.TraceListenerUtilities namespace.
namespace Torrimex.Navsuite.Common.TraceListenerUtilities
{
  internal static class PlaceholderMarker { }
}
