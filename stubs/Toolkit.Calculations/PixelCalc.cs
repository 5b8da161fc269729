// Stand-in for the host's Torrimex.Toolkit.Calculations: screen-pixel arithmetic.
namespace Torrimex.Toolkit.Calculations
{
  public static class PixelCalc
  {
    /// <summary>Squared distance between two pixels.</summary>
    public static double SqDistance(int x1, int y1, int x2, int y2)
    {
      double dx = x2 - x1, dy = y2 - y1;
      return dx * dx + dy * dy;
    }
  }
}
