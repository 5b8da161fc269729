// Stand-in for the host's Torrimex.Navsuite.Common.ResourcesCommon namespace.
namespace Torrimex.Navsuite.Common.ResourcesCommon
{
  internal static class PlaceholderMarker { }
}
