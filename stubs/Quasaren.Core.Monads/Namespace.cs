// Stand-in for the host's Quasaren.Core.Monads namespace.
namespace Quasaren.Core.Monads
{
  internal static class PlaceholderMarker { }
}
