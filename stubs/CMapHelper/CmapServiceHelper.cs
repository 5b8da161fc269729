// Stand-in for the host's Torrimex.Navsuite.CMapHelper: control of the C-MAP chart service
// (here nothing runs as a service, so a restart only counts).
namespace Torrimex.Navsuite.CMapHelper
{
  public static class CmapServiceHelper
  {
    public static int RestartCount { get; private set; }

    public static void Restart()
    {
      RestartCount++;
    }
  }
}
