// Stand-in for the host's Torrimex.Navsuite.UICanvas: the shape and view handler interfaces and
// the rectangle helper symbols use.
using System;
using System.Drawing;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.UICanvas
{
  public interface IShape
  {
    string Label { get; set; }
    void Draw(IGlobeContext g);
    bool Contains(IGlobeContext g, GlobePoint pos);
    void Move(GlobePoint pos);
    void OnRemove();
  }

  public interface IViewHandler
  {
    void ReturnToMainMenu();
  }

  public static class RectUtils
  {
    /// <summary>Location that moves rect inside bounds (as far as it fits).</summary>
    public static Point Fit(Rectangle bounds, Rectangle rect)
    {
      int x = Math.Max(bounds.Left, Math.Min(rect.X, bounds.Right - rect.Width));
      int y = Math.Max(bounds.Top, Math.Min(rect.Y, bounds.Bottom - rect.Height));
      return new Point(x, y);
    }
  }
}
