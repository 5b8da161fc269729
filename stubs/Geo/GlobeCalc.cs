// Stand-in for the host's Torrimex.Navsuite.Geo: navigation calculations on a spherical earth
// along great circles, rhumb lines or a local flat tangent plane.
using System;

namespace Torrimex.Navsuite.Geo
{
  /// <summary>The kind of line between two points.</summary>
  public enum Curve
  {
    Orthodrome = 0,           // great circle
    Geodetic = 1,             // great circle
    WGS84GeodesicCurve = 2,   // great circle (spherical earth)
    Loxodrome = 3,            // rhumb line
    RhumbLine = 4,            // rhumb line
    Mercator = 5,             // rhumb line (straight on a Mercator chart)
    Tangent = 6,              // flat earth in the local tangent plane
  }

  /// <summary>The calculation the host uses for the earth's shape by default.</summary>
  public static class EllipsoidExtension
  {
    public const Curve Default = Curve.WGS84GeodesicCurve;
  }

  public interface IGlobeCalc
  {
    /// <summary>Distance from a to b along the curve.</summary>
    Distance Length(GlobePoint a, GlobePoint b);
    /// <summary>True course at a for going to b along the curve.</summary>
    Angle Course(GlobePoint a, GlobePoint b);
    /// <summary>Point reached from start going the distance on the course.</summary>
    GlobePoint Travel(GlobePoint start, Angle course, Distance distance);
    /// <summary>Point reached from start moving with the velocity for the time.</summary>
    GlobePoint Travel(GlobePoint start, Vector velocity, Duration time);
    /// <summary>Distance of pos off the leg origin-destin, positive to the right of the leg.</summary>
    Distance CrossTrackDistance(GlobePoint origin, GlobePoint destin, GlobePoint pos);
    /// <summary>Distance from origin along the leg origin-destin to the foot of pos.</summary>
    Distance AlongTrackDistance(GlobePoint origin, GlobePoint destin, GlobePoint pos);
    /// <summary>Closest point of approach of two moving points: where each is then, the time to it
    /// (negative when it is past) and their separation then.</summary>
    void ClosestApproach(GlobePoint pos1, Vector v1, GlobePoint pos2, Vector v2,
      out GlobePoint closest1, out GlobePoint closest2, out Duration time, out Distance separation);
  }

  public class GlobeCalc : IGlobeCalc
  {
    /// <summary>Mean earth radius in meters.</summary>
    public const double EarthRadius = 6371000.0;
    private enum Kind { GreatCircle, Rhumb, Plane }
    private readonly Kind _Kind;

    private GlobeCalc(Curve curve)
    {
      switch (curve)
      {
        case Curve.Loxodrome:
        case Curve.RhumbLine:
        case Curve.Mercator: _Kind = Kind.Rhumb; break;
        case Curve.Tangent: _Kind = Kind.Plane; break;
        default: _Kind = Kind.GreatCircle; break;
      }
    }

    public static IGlobeCalc Instance() { return Instance(Curve.Orthodrome); }
    public static IGlobeCalc Instance(Curve curve) { return new GlobeCalc(curve); }

    internal static double NormLon(double lon)
    {
      return Angle.Norm(lon + Math.PI) - Math.PI;
    }

    // Difference of the Mercator latitudes (isometric latitudes) of two latitudes.
    private static double DeltaPsi(double lat1, double lat2)
    {
      return Math.Log(Math.Tan(Math.PI / 4 + lat2 / 2) / Math.Tan(Math.PI / 4 + lat1 / 2));
    }

    // Stretch factor of rhumb line longitude: delta lat / delta psi, cos(lat) on an east-west line.
    private static double RhumbQ(double lat1, double lat2)
    {
      double dPsi = DeltaPsi(lat1, lat2);
      return Math.Abs(dPsi) > 1e-12 ? (lat2 - lat1) / dPsi : Math.Cos(lat1);
    }

    public Distance Length(GlobePoint a, GlobePoint b)
    {
      double dLat = b.Lat - a.Lat, dLon = NormLon(b.Lon - a.Lon);
      switch (_Kind)
      {
        case Kind.Rhumb:
        {
          double q = RhumbQ(a.Lat, b.Lat);
          return Distance.Meters(Math.Sqrt(dLat * dLat + q * q * dLon * dLon) * EarthRadius);
        }
        case Kind.Plane:
        {
          double e = dLon * Math.Cos((a.Lat + b.Lat) / 2);
          return Distance.Meters(Math.Sqrt(dLat * dLat + e * e) * EarthRadius);
        }
        default:
        {
          double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
            + Math.Cos(a.Lat) * Math.Cos(b.Lat) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
          return Distance.Meters(2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(Math.Max(0, 1 - h))) * EarthRadius);
        }
      }
    }

    public Angle Course(GlobePoint a, GlobePoint b)
    {
      double dLon = NormLon(b.Lon - a.Lon);
      double c;
      switch (_Kind)
      {
        case Kind.Rhumb: c = Math.Atan2(dLon, DeltaPsi(a.Lat, b.Lat)); break;
        case Kind.Plane: c = Math.Atan2(dLon * Math.Cos((a.Lat + b.Lat) / 2), b.Lat - a.Lat); break;
        default:
          c = Math.Atan2(Math.Sin(dLon) * Math.Cos(b.Lat),
            Math.Cos(a.Lat) * Math.Sin(b.Lat) - Math.Sin(a.Lat) * Math.Cos(b.Lat) * Math.Cos(dLon));
          break;
      }
      return Angle.Rad(Angle.Norm(c));
    }

    public GlobePoint Travel(GlobePoint start, Angle course, Distance distance)
    {
      double d = distance.InMeters / EarthRadius, c = course.InRad, lat1 = start.Lat;
      switch (_Kind)
      {
        case Kind.Rhumb:
        {
          double lat2 = Math.Max(-Math.PI / 2 + 1e-9, Math.Min(Math.PI / 2 - 1e-9, lat1 + d * Math.Cos(c)));
          double dLon = d * Math.Sin(c) / RhumbQ(lat1, lat2);
          return new GlobePoint(lat2, NormLon(start.Lon + dLon));
        }
        case Kind.Plane:
        {
          double lat2 = lat1 + d * Math.Cos(c);
          return new GlobePoint(lat2, NormLon(start.Lon + d * Math.Sin(c) / Math.Cos((lat1 + lat2) / 2)));
        }
        default:
        {
          double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(c));
          double dLon = Math.Atan2(Math.Sin(c) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
          return new GlobePoint(lat2, NormLon(start.Lon + dLon));
        }
      }
    }

    public GlobePoint Travel(GlobePoint start, Vector velocity, Duration time)
    {
      return Travel(start, velocity.Course, Distance.Meters(velocity.Speed.InMetersPerSecond * time.InSeconds));
    }

    // Distance and angle of pos off the leg, both seen from origin.
    private void LegOffset(GlobePoint origin, GlobePoint destin, GlobePoint pos, out double d13, out double off)
    {
      d13 = Length(origin, pos).InMeters;
      off = Course(origin, pos).InRad - Course(origin, destin).InRad;
    }

    public Distance CrossTrackDistance(GlobePoint origin, GlobePoint destin, GlobePoint pos)
    {
      LegOffset(origin, destin, pos, out double d13, out double off);
      if (_Kind != Kind.GreatCircle) return Distance.Meters(d13 * Math.Sin(off));
      return Distance.Meters(Math.Asin(Math.Sin(d13 / EarthRadius) * Math.Sin(off)) * EarthRadius);
    }

    public Distance AlongTrackDistance(GlobePoint origin, GlobePoint destin, GlobePoint pos)
    {
      LegOffset(origin, destin, pos, out double d13, out double off);
      if (_Kind != Kind.GreatCircle) return Distance.Meters(d13 * Math.Cos(off));
      double xt = Math.Asin(Math.Sin(d13 / EarthRadius) * Math.Sin(off));
      double at = Math.Acos(Math.Max(-1, Math.Min(1, Math.Cos(d13 / EarthRadius) / Math.Cos(xt))));
      return Distance.Meters(Math.Sign(Math.Cos(off)) * at * EarthRadius);
    }

    public void ClosestApproach(GlobePoint pos1, Vector v1, GlobePoint pos2, Vector v2,
      out GlobePoint closest1, out GlobePoint closest2, out Duration time, out Distance separation)
    {
      // Relative position and velocity of point 2 seen from point 1, north/east in meters.
      double r = Length(pos1, pos2).InMeters, brg = Course(pos1, pos2).InRad;
      double rn = r * Math.Cos(brg), re = r * Math.Sin(brg);
      Vector rel = v2 - v1;
      double vn = rel.North, ve = rel.East, vv = vn * vn + ve * ve;
      double t = vv < 1e-12 ? 0.0 : -(rn * vn + re * ve) / vv;
      time = Duration.Seconds(t);
      closest1 = Travel(pos1, v1, time);
      closest2 = Travel(pos2, v2, time);
      double sn = rn + vn * t, se = re + ve * t;
      separation = Distance.Meters(Math.Sqrt(sn * sn + se * se));
    }
  }
}
