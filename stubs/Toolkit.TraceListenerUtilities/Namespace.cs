// Stand-in for the host's Torrimex.Toolkit.TraceListenerUtilities namespace.
namespace Torrimex.Toolkit.TraceListenerUtilities
{
  internal static class PlaceholderMarker { }
}
