// Stand-in for the host's Torrimex.Navsuite.Geo: a position on the globe (latitude/longitude in
// radians) and the interface of objects that have one.
using System;

namespace Torrimex.Navsuite.Geo
{
  /// <summary>Anything placed at a position on the globe.</summary>
  public interface IPosition
  {
    GlobePoint Position { get; set; }
  }

  /// <summary>A point on the globe; Lat/Lon in radians, north and east positive. Settable, so it round-trips through XML.</summary>
  [Serializable]
  public struct GlobePoint : IPosition, IEquatable<GlobePoint>
  {
    private double _Lat, _Lon;

    public GlobePoint(double latRad, double lonRad)
    {
      _Lat = latRad;
      _Lon = lonRad;
    }

    public GlobePoint(Angle lat, Angle lon) : this(lat.InRad, lon.InRad) { }

    public static readonly GlobePoint Zero = new GlobePoint();
    /// <summary>Torrimex's home waters (Auckland, New Zealand): the start position of the voyage.</summary>
    public static readonly GlobePoint TorrimexNZ = new GlobePoint(Angle.Deg(-36.8406), Angle.Deg(174.7400));
    /// <summary>Waitemata Harbour, Auckland: the default chart centre.</summary>
    public static readonly GlobePoint WaitemataHarbour = new GlobePoint(Angle.Deg(-36.8350), Angle.Deg(174.7800));

    public double Lat { get { return _Lat; } set { _Lat = value; } }
    public double Lon { get { return _Lon; } set { _Lon = value; } }
    public double LatDeg { get { return _Lat * 180.0 / Math.PI; } }
    public double LonDeg { get { return _Lon * 180.0 / Math.PI; } }
    public bool IsZero { get { return _Lat == 0 && _Lon == 0; } }

    GlobePoint IPosition.Position { get { return this; } set { this = value; } }

    /// <summary>Equal when latitude and longitude in degrees agree to the given decimals.</summary>
    public bool Equals(GlobePoint other, int decimals)
    {
      return Math.Round(LatDeg, decimals) == Math.Round(other.LatDeg, decimals)
        && Math.Round(LonDeg, decimals) == Math.Round(other.LonDeg, decimals);
    }

    public bool ExactlyEquals(GlobePoint other) { return _Lat == other._Lat && _Lon == other._Lon; }
    public bool Equals(GlobePoint other) { return ExactlyEquals(other); }
    public override bool Equals(object obj) { return obj is GlobePoint p && ExactlyEquals(p); }
    public override int GetHashCode() { return _Lat.GetHashCode() * 31 + _Lon.GetHashCode(); }
    public static bool operator ==(GlobePoint a, GlobePoint b) { return a.ExactlyEquals(b); }
    public static bool operator !=(GlobePoint a, GlobePoint b) { return !a.ExactlyEquals(b); }

    public override string ToString()
    {
      return string.Format("{0:0.000000}{1} {2:0.000000}{3}", Math.Abs(LatDeg), _Lat < 0 ? 'S' : 'N',
        Math.Abs(LonDeg), _Lon < 0 ? 'W' : 'E');
    }
  }
}
