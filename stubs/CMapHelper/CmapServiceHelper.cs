// Stand-in for the host's Torrimex.Navsuite.CMapHelper: control of the C-MAP chart service
// (here nothing runs as a service, so a restart does nothing).
namespace Torrimex.Navsuite.CMapHelper
{
  public static class CmapServiceHelper
  {
    public static void Restart()
    {
    }
  }
}
