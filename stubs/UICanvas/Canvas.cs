// Stand-in for the host's Torrimex.Navsuite.UICanvas: a plain renderer. Named layers of IShapes are
// drawn with System.Drawing into the canvas bitmap through a globe context that projects
// positions (Mercator around Center, Resolution pixels per metre, Azimuth up).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.UICanvas
{
  public class Canvas
  {
    private readonly List<Layer> _Layers = new List<Layer>();
    private readonly Dictionary<string, int> _ResourceGroups = new Dictionary<string, int>();
    private readonly object _Sync = new object();
    private Bitmap _Image;
    private Graphics _Graphics;

    public Canvas(int width, int height)
    {
      ID = Guid.NewGuid();
      Width = width;
      Height = height;
      Font = new Font(FontFamily.GenericSansSerif, 9f);
      BackColor = Color.FromArgb(8, 24, 48);
      Center = GlobePoint.Zero;
      Resolution = 0.01;
      Azimuth = Angle.Zero;
      CursorLocation = new Point(-1, -1);
      PenSet = CreatePenSet(48);
      BrushSet = Array.ConvertAll(PenSet, p => (Brush)new SolidBrush(p.Color));
      _Image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
      _Graphics = Graphics.FromImage(_Image);
    }

    public Guid ID { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public Rectangle ClientRectangle { get { return new Rectangle(0, 0, Width, Height); } }
    public Font Font { get; set; }
    public Color BackColor { get; set; }

    /// <summary>Shared pens by index.</summary>
    public Pen[] PenSet { get; private set; }

    /// <summary>Shared brushes by index, in the colours of the pens.</summary>
    public Brush[] BrushSet { get; private set; }

    /// <summary>Position shown at the middle of the canvas.</summary>
    public GlobePoint Center { get; set; }

    /// <summary>Pixels per metre at Center.</summary>
    public double Resolution { get; set; }

    /// <summary>Direction shown up.</summary>
    public Angle Azimuth { get; set; }

    /// <summary>Mouse position in pixels (off the canvas by default).</summary>
    public Point CursorLocation { get; set; }

    /// <summary>Last state reported by CPACheck.</summary>
    public bool CPAValid { get; private set; }

    /// <summary>True once Redraw was asked for since the last Render.</summary>
    public bool RedrawRequested { get; private set; }

    public Layer[] Layers
    {
      get { lock (_Layers) return _Layers.ToArray(); }
    }

    public void Add(Layer layer)
    {
      lock (_Layers)
        _Layers.Add(layer);
    }

    public Layer GetLayer(string name)
    {
      lock (_Layers)
        return _Layers.Find(l => l.Name == name);
    }

    /// <summary>Resource group of the named resources (0 unless set by the host).</summary>
    public int ResourceGroupNumber(string resourceName)
    {
      lock (_ResourceGroups)
      {
        int group;
        return _ResourceGroups.TryGetValue(resourceName, out group) ? group : 0;
      }
    }

    public void SetResourceGroupNumber(string resourceName, int group)
    {
      lock (_ResourceGroups)
        _ResourceGroups[resourceName] = group;
    }

    public void CPACheck(bool valid)
    {
      CPAValid = valid;
    }

    public void Redraw()
    {
      RedrawRequested = true;
    }

    public IGlobeContext GetContext()
    {
      return new GlobeContext(this, _Graphics);
    }

    public GlobePoint CursorPosition()
    {
      return GetContext().ToGlobe(CursorLocation);
    }

    public bool InCircle(GlobePoint center, int radius, Point p)
    {
      return GetContext().InCircle(center, radius, p);
    }

    /// <summary>Draws every enabled layer into the canvas bitmap and returns it.</summary>
    public Bitmap Render()
    {
      lock (_Sync)
      {
        RedrawRequested = false;
        _Graphics.Clear(BackColor);
        foreach (Layer layer in Layers)
          if (layer.Enabled)
            layer.Draw(GetContext());
        return _Image;
      }
    }

    /// <summary>Renders the canvas and saves it as a PNG file.</summary>
    public void SavePng(string path)
    {
      lock (_Sync)
        Render().Save(path, ImageFormat.Png);
    }

    private static Pen[] CreatePenSet(int count)
    {
      Pen[] pens = new Pen[count];
      for (int i = 0; i < count; i++)
      {
        // Spread hues evenly; even entries bright, odd ones darker.
        pens[i] = new Pen(FromHue(i * 360.0 * 7 / count % 360, i % 2 == 0 ? 1.0 : 0.6));
      }
      return pens;
    }

    private static Color FromHue(double hue, double value)
    {
      double c = value, x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
      double r = 0, g = 0, b = 0;
      switch ((int)(hue / 60))
      {
        case 0: r = c; g = x; break;
        case 1: r = x; g = c; break;
        case 2: g = c; b = x; break;
        case 3: g = x; b = c; break;
        case 4: r = x; b = c; break;
        default: r = c; b = x; break;
      }
      return Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
    }
  }
}
