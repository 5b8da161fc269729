// Stand-in for the host's Torrimex.Toolkit.ThreadHelpers namespace.
namespace Torrimex.Toolkit.ThreadHelpers
{
  internal static class PlaceholderMarker { }
}
