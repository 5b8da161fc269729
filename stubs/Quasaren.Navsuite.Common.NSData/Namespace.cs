// Stand-in for the host's Quasaren.Navsuite.Common.NSData namespace: src imports it but uses none of its types,
// so it holds only this marker type (a namespace exists in an assembly only through a type).
namespace Quasaren.Navsuite.Common.NSData
{
  internal static class PlaceholderMarker { }
}
