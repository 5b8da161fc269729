// Stand-in for the host's Quasaren.Navsuite.Common.ServicePluginInterfaces namespace.
namespace Quasaren.Navsuite.Common.ServicePluginInterfaces
{
  internal static class PlaceholderMarker { }
}
