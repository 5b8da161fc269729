// Stand-in for the host's Torrimex.Navsuite.AlarmManagement.Remote namespace.
namespace Torrimex.Navsuite.AlarmManagement.Remote
{
  internal static class PlaceholderMarker { }
}
