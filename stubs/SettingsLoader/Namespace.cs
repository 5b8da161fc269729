// Stand-in for the host's Torrimex.Navsuite.SettingsLoader namespace.
namespace Torrimex.Navsuite.SettingsLoader
{
  internal static class PlaceholderMarker { }
}
