// Stand-in for the host's NavSdkContract namespace.
namespace NavSdkContract
{
  internal static class PlaceholderMarker { }
}
