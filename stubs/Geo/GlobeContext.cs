// Stand-in for the host's Torrimex.Navsuite.Geo: the drawing context a chart canvas hands to
// shapes (projection between GlobePoint and device pixels, current pen/brush/font, primitives).
// The host's canvas implements IGlobeContext.
using System;
using System.Drawing;

namespace Torrimex.Navsuite.Geo
{
  /// <summary>Saved drawing state of an IGlobeContext (opaque; given back to Restore).</summary>
  public interface IGraphicsSettings
  {
  }

  /// <summary>Arrow head drawn at the end of lines: cap width, height and middle inset in pixels.</summary>
  public class ArrowParam
  {
    public ArrowParam(float width, float height, float middleInset)
    {
      Width = width;
      Height = height;
      MiddleInset = middleInset;
    }

    public float Width { get; }
    public float Height { get; }
    public float MiddleInset { get; }
  }

  public interface IGlobeContext
  {
    Graphics Graphics { get; }
    /// <summary>Pen for outlines; null draws no outline.</summary>
    Pen Pen { get; set; }
    /// <summary>Brush for fills and text; null draws no fill.</summary>
    Brush Brush { get; set; }
    Font Font { get; set; }
    /// <summary>Arrow head for DrawLine; null for none.</summary>
    ArrowParam Arrow { get; set; }

    IGraphicsSettings Save();
    void Restore(IGraphicsSettings settings);

    Point ToDev(GlobePoint pos);
    GlobePoint ToGlobe(Point dev);
    /// <summary>True when the device point lies within radius pixels of the position.</summary>
    bool InCircle(GlobePoint center, int radius, Point dev);

    Pen GetSharedPen(int index);
    Brush GetSharedBrush(int index);

    /// <summary>Line between two positions with the current pen (and Arrow); callers pass variant -1 or 0.</summary>
    void DrawLine(GlobePoint from, GlobePoint to, int variant = 0);
    /// <summary>Text at a position; alignments -1 left/top, 0 centre, 1 right/bottom of the point.</summary>
    void DrawText(GlobePoint pos, string text, int hAlign, int vAlign = 0);
    void DrawCross(GlobePoint pos, int size, bool diagonal);
    void DrawCircle(GlobePoint center, int radiusPixels);
    void DrawCircle(GlobePoint center, Distance radius);
    void DrawPolygon(Point[] devPoints);
  }

  /// <summary>Builds device-pixel polygons around positions of a context.</summary>
  public class PolygonFactory
  {
    private readonly IGlobeContext _Context;

    public PolygonFactory(IGlobeContext context) { _Context = context; }

    /// <summary>Rectangle of the size centred at the position moved by (dx, dy) pixels.</summary>
    public Point[] Rectangle(GlobePoint pos, int dx, int dy, Size size)
    {
      Point c = _Context.ToDev(pos);
      int l = c.X + dx - size.Width / 2, t = c.Y + dy - size.Height / 2;
      return new[] { new Point(l, t), new Point(l + size.Width, t), new Point(l + size.Width, t + size.Height), new Point(l, t + size.Height) };
    }

    /// <summary>Upward equilateral triangle of the side centred at the position.</summary>
    public Point[] Triangle(GlobePoint pos, float side)
    {
      Point c = _Context.ToDev(pos);
      float h = side * (float)Math.Sqrt(3) / 2;
      return new[]
      {
        new Point(c.X, (int)Math.Round(c.Y - 2 * h / 3)),
        new Point((int)Math.Round(c.X + side / 2), (int)Math.Round(c.Y + h / 3)),
        new Point((int)Math.Round(c.X - side / 2), (int)Math.Round(c.Y + h / 3)),
      };
    }
  }
}
