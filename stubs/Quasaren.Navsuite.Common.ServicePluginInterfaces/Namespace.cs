// Stand-in for the host's Quasaren.Navsuite.Common.ServicePluginInterfaces namespace: src imports it but uses none of its types,
// so it holds only this marker type (a namespace exists in an assembly only through a type).
namespace Quasaren.Navsuite.Common.ServicePluginInterfaces
{
  internal static class PlaceholderMarker { }
}
