// Stand-in for the host's Torrimex.Navsuite.DeviceHandlers: the mode the host's navigation
// devices run in (normal, or fed by the position simulator). Plain: keeps what is set.
namespace Torrimex.Navsuite.DeviceHandlers
{
  public enum NavDevicesMode
  {
    Normal,
    Simulated
  }

  public static class NavDevices
  {
    public static NavDevicesMode Mode { get; set; }
  }
}
