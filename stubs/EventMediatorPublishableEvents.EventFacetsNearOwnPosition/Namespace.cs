// Stand-in for the host's Torrimex.Navsuite.EventMediatorPublishableEvents.EventFacetsNearOwnPosition namespace.
namespace Torrimex.Navsuite.EventMediatorPublishableEvents.EventFacetsNearOwnPosition
{
  internal static class PlaceholderMarker { }
}
