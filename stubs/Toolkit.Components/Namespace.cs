// Stand-in for the host's Torrimex.Toolkit.Components namespace: src imports it but uses none of its types,
// so it holds only this marker type (a namespace exists in an assembly only through a type).
namespace Torrimex.Toolkit.Components
{
  internal static class PlaceholderMarker { }
}
