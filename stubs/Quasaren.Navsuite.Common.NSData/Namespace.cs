// Stand-in for the host's Quasaren.Navsuite.Common.NSData namespace.
namespace Quasaren.Navsuite.Common.NSData
{
  internal static class PlaceholderMarker { }
}
