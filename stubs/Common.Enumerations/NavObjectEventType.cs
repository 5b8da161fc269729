// Stand-in for the host's Torrimex.Navsuite.Common.Enumerations: kinds of navigation object events.
namespace Torrimex.Navsuite.Common.Enumerations
{
  public enum NavObjectEventType
  {
    Create,
    Delete,
    Update,
    UserEvent,
    Select,
    Show,
    Hide
  }
}
