// Stand-in for the host's NavSdkContract namespace: src imports it but uses none of its types,
// so it holds only this marker type (a namespace exists in an assembly only through a type).
namespace NavSdkContract
{
  internal static class PlaceholderMarker { }
}
