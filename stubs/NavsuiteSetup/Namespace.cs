// Stand-in for the host's Torrimex.Navsuite.NavsuiteSetup namespace.
namespace Torrimex.Navsuite.NavsuiteSetup
{
  internal static class PlaceholderMarker { }
}
