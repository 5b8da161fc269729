// Stand-in for the host's Torrimex.Navsuite.Common.ServicePluginInterfaces namespace.
namespace Torrimex.Navsuite.Common.ServicePluginInterfaces
{
  internal static class PlaceholderMarker { }
}
