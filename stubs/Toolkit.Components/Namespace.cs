// Stand-in for the host's Torrimex.Toolkit.Components namespace.
namespace Torrimex.Toolkit.Components
{
  internal static class PlaceholderMarker { }
}
