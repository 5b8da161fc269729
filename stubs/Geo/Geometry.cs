// Stand-in for the host's Torrimex.Navsuite.Geo: areas on the globe (user object geometry,
// warning zones) with containment and a text descriptor the model server stores.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Torrimex.Navsuite.Geo
{
  public interface IGeometry
  {
    /// <summary>Reference position (centre); moving it moves the geometry.</summary>
    GlobePoint Position { get; set; }
    /// <summary>Text from which GeometryDescriptor rebuilds the geometry.</summary>
    string Descriptor { get; }
    bool Contains(GlobePoint pos);
  }

  [Serializable]
  public abstract class GlobeArea : IGeometry
  {
    public abstract GlobePoint Position { get; set; }
    public abstract string Descriptor { get; }
    public abstract bool Contains(GlobePoint pos);
  }

  /// <summary>A circle around a centre (great-circle distance).</summary>
  [Serializable]
  public class Circle : GlobeArea
  {
    private GlobePoint _Center;
    private Distance _Radius;
    private bool _Filled;

    public Circle(GlobePoint center, Distance radius) : this(center, radius, true) { }

    public Circle(GlobePoint center, Distance radius, bool filled)
    {
      _Center = center;
      _Radius = radius;
      _Filled = filled;
    }

    public override GlobePoint Position { get { return _Center; } set { _Center = value; } }
    public Distance Radius { get { return _Radius; } }
    public bool Filled { get { return _Filled; } }

    public override bool Contains(GlobePoint pos)
    {
      return GlobeCalc.Instance(Curve.Orthodrome).Length(_Center, pos).InMeters <= _Radius.InMeters;
    }

    public override string Descriptor
    {
      get
      {
        return string.Format(CultureInfo.InvariantCulture, "Circle {0:R} {1:R} {2:R} {3}",
          _Center.Lat, _Center.Lon, _Radius.InMeters, _Filled ? 1 : 0);
      }
    }

    public override string ToString() { return "Circle(" + _Center + ", " + _Radius + ")"; }
  }

  /// <summary>Rebuilds geometries from descriptors; several are joined by ';'.</summary>
  public class GeometryDescriptor
  {
    private readonly string _Text;

    public GeometryDescriptor(string text) { _Text = text ?? string.Empty; }

    public IGeometry Create()
    {
      IGeometry[] all = CreateMulti();
      return all.Length > 0 ? all[0] : null;
    }

    public IGeometry[] CreateMulti()
    {
      List<IGeometry> list = new List<IGeometry>();
      foreach (string part in _Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] f = part.Trim().Split(' ');
        if (f[0] == "Circle" && f.Length >= 4)
        {
          double[] v = new double[3];
          for (int i = 0; i < 3; i++) v[i] = double.Parse(f[i + 1], CultureInfo.InvariantCulture);
          list.Add(new Circle(new GlobePoint(v[0], v[1]), Distance.Meters(v[2]), f.Length < 5 || f[4] != "0"));
        }
        else
          throw new FormatException("Unknown geometry descriptor: " + part);
      }
      return list.ToArray();
    }
  }
}
