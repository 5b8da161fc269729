// Stand-in for the host's Torrimex.Navsuite.Common.Geo namespace: src imports it but uses none of its types,
// so it holds only this marker type (a namespace exists in an assembly only through a type).
namespace Torrimex.Navsuite.Common.Geo
{
  internal static class PlaceholderMarker { }
}
