// Stand-in for the host's Torrimex.Navsuite.UICanvas: the canvas' globe context. It projects
// positions to pixels (spherical Mercator around the canvas Center, scaled to Resolution pixels per
// metre there, rotated so that Azimuth points up) and draws with the current pen and brush.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.UICanvas
{
  internal class GlobeContext : IGlobeContext
  {
    private class Settings : IGraphicsSettings
    {
      public Pen Pen;
      public Brush Brush;
      public Font Font;
      public ArrowParam Arrow;
    }

    private readonly Canvas _Canvas;
    private readonly double _Lat0, _Lon0, _Y0, _Scale, _Sin, _Cos, _Cx, _Cy;

    public GlobeContext(Canvas canvas, Graphics graphics)
    {
      _Canvas = canvas;
      Graphics = graphics;
      Font = canvas.Font;
      _Lat0 = canvas.Center.Lat;
      _Lon0 = canvas.Center.Lon;
      _Y0 = MercatorY(_Lat0);
      _Scale = GlobeCalc.EarthRadius * Math.Cos(_Lat0) * canvas.Resolution;
      _Sin = Math.Sin(canvas.Azimuth.InRad);
      _Cos = Math.Cos(canvas.Azimuth.InRad);
      _Cx = canvas.Width / 2.0;
      _Cy = canvas.Height / 2.0;
    }

    public Graphics Graphics { get; private set; }
    public Pen Pen { get; set; }
    public Brush Brush { get; set; }
    public Font Font { get; set; }
    public ArrowParam Arrow { get; set; }

    private static double MercatorY(double lat)
    {
      lat = Math.Max(-1.5, Math.Min(1.5, lat));
      return Math.Log(Math.Tan(Math.PI / 4 + lat / 2));
    }

    private PointF ToDevF(GlobePoint pos)
    {
      double dLon = GlobeCalc.NormLon(pos.Lon - _Lon0);
      double dx = dLon * _Scale, dy = (MercatorY(pos.Lat) - _Y0) * _Scale;
      return new PointF((float)(_Cx + dx * _Cos - dy * _Sin), (float)(_Cy - (dx * _Sin + dy * _Cos)));
    }

    public Point ToDev(GlobePoint pos)
    {
      PointF p = ToDevF(pos);
      return new Point((int)Math.Round(Clamp(p.X)), (int)Math.Round(Clamp(p.Y)));
    }

    private static double Clamp(double v)
    {
      return Math.Max(-1e8, Math.Min(1e8, v));
    }

    public GlobePoint ToGlobe(Point p)
    {
      double u = p.X - _Cx, v = _Cy - p.Y;
      double dx = (u * _Cos + v * _Sin) / _Scale, dy = (-u * _Sin + v * _Cos) / _Scale;
      double lat = 2 * Math.Atan(Math.Exp(_Y0 + dy)) - Math.PI / 2;
      return new GlobePoint(lat, GlobeCalc.NormLon(_Lon0 + dx));
    }

    public bool InCircle(GlobePoint center, int radius, Point p)
    {
      Point c = ToDev(center);
      double dx = p.X - c.X, dy = p.Y - c.Y;
      return dx * dx + dy * dy <= (double)radius * radius;
    }

    public IGraphicsSettings Save()
    {
      return new Settings { Pen = Pen, Brush = Brush, Font = Font, Arrow = Arrow };
    }

    public void Restore(IGraphicsSettings settings)
    {
      Settings s = settings as Settings;
      if (s == null)
        return;
      Pen = s.Pen;
      Brush = s.Brush;
      Font = s.Font;
      Arrow = s.Arrow;
    }

    public Pen GetSharedPen(int index)
    {
      Pen[] set = _Canvas.PenSet;
      return set[Math.Abs(index) % set.Length];
    }

    public Brush GetSharedBrush(int index)
    {
      Brush[] set = _Canvas.BrushSet;
      return set[Math.Abs(index) % set.Length];
    }

    public void DrawLine(GlobePoint from, GlobePoint to, int variant = 0)
    {
      if (Pen == null)
        return;
      if (Arrow == null)
      {
        Graphics.DrawLine(Pen, ToDevF(from), ToDevF(to));
        return;
      }
      using (Pen pen = (Pen)Pen.Clone())
      {
        pen.CustomEndCap = new AdjustableArrowCap(Math.Abs(Arrow.Width), Math.Abs(Arrow.Height), true) { MiddleInset = Arrow.MiddleInset };
        Graphics.DrawLine(pen, ToDevF(from), ToDevF(to));
      }
    }

    public void DrawCircle(GlobePoint center, int radius)
    {
      PointF c = ToDevF(center);
      RectangleF r = new RectangleF(c.X - radius, c.Y - radius, 2 * radius, 2 * radius);
      if (Brush != null)
        Graphics.FillEllipse(Brush, r);
      if (Pen != null)
        Graphics.DrawEllipse(Pen, r);
    }

    public void DrawCircle(GlobePoint center, Distance radius)
    {
      DrawCircle(center, (int)Math.Round(Clamp(radius.InMeters * _Canvas.Resolution)));
    }

    public void DrawCross(GlobePoint center, int size, bool diagonal)
    {
      if (Pen == null)
        return;
      PointF c = ToDevF(center);
      if (diagonal)
      {
        Graphics.DrawLine(Pen, c.X - size, c.Y - size, c.X + size, c.Y + size);
        Graphics.DrawLine(Pen, c.X - size, c.Y + size, c.X + size, c.Y - size);
      }
      else
      {
        Graphics.DrawLine(Pen, c.X - size, c.Y, c.X + size, c.Y);
        Graphics.DrawLine(Pen, c.X, c.Y - size, c.X, c.Y + size);
      }
    }

    public void DrawPolygon(Point[] dev)
    {
      if (dev == null || dev.Length < 2)
        return;
      if (Brush != null)
        Graphics.FillPolygon(Brush, dev);
      if (Pen != null)
        Graphics.DrawPolygon(Pen, dev);
    }

    /// <summary>Alignments: 1 text right of/below pos, 0 centred, -1 left of/above pos.</summary>
    public void DrawText(GlobePoint pos, string text, int hAlign, int vAlign = 0)
    {
      if (string.IsNullOrEmpty(text))
        return;
      PointF p = ToDevF(pos);
      Font font = Font ?? _Canvas.Font;
      SizeF size = Graphics.MeasureString(text, font);
      float x = hAlign > 0 ? p.X : hAlign < 0 ? p.X - size.Width : p.X - size.Width / 2;
      float y = vAlign > 0 ? p.Y : vAlign < 0 ? p.Y - size.Height : p.Y - size.Height / 2;
      Brush brush = Brush;
      if (brush != null)
        Graphics.DrawString(text, font, brush, x, y);
      else if (Pen != null)
        using (Brush b = new SolidBrush(Pen.Color))
          Graphics.DrawString(text, font, b, x, y);
    }
  }
}
