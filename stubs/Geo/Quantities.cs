// Stand-in for the host's Torrimex.Navsuite.Geo: the physical quantities (angle, distance, speed,
// duration, depth, temperature, velocity vector) that SharedLocalModules computes with.
using System;
using System.Globalization;

namespace Torrimex.Navsuite.Geo
{
  /// <summary>An angle, held in radians.</summary>
  public struct Angle
  {
    private double _Rad;

    public Angle(int deg, int min, int sec, bool positive)
    {
      double d = Math.Abs(deg) + min / 60.0 + sec / 3600.0;
      _Rad = (positive ? d : -d) * Math.PI / 180.0;
    }

    public static readonly Angle Zero = new Angle();
    public static Angle Deg(double deg) { return new Angle { _Rad = deg * Math.PI / 180.0 }; }
    public static Angle Rad(double rad) { return new Angle { _Rad = rad }; }

    public double InDeg { get { return _Rad * 180.0 / Math.PI; } set { _Rad = value * Math.PI / 180.0; } }
    public double InRad { get { return _Rad; } }
    /// <summary>The angle in 4096ths of a full turn, 0..4095.</summary>
    public int InC4096 { get { return (int)Math.Round(Norm(_Rad) * 4096 / (2 * Math.PI)) & 4095; } }

    /// <summary>Brings the angle into [0, 360) degrees.</summary>
    public void To360() { _Rad = Norm(_Rad); }

    internal static double Norm(double rad)
    {
      double r = rad % (2 * Math.PI);
      return r < 0 ? r + 2 * Math.PI : r;
    }

    public static Angle operator +(Angle a, Angle b) { return Rad(a._Rad + b._Rad); }
    public static Angle operator -(Angle a, Angle b) { return Rad(a._Rad - b._Rad); }
    public static Angle operator -(Angle a) { return Rad(-a._Rad); }
    public override string ToString() { return InDeg.ToString("0.0") + "°"; }
  }

  /// <summary>A distance, held in meters.</summary>
  public struct Distance : IComparable, IComparable<Distance>
  {
    private const double NMm = 1852.0, SMm = 1609.344, FTm = 0.3048, YDm = 0.9144, KMm = 1000.0;
    private double _M;

    public static readonly Distance Zero = new Distance();
    public static Distance Meters(double m) { return new Distance { _M = m }; }
    public static Distance NM(double nm) { return new Distance { _M = nm * NMm }; }
    public static Distance Feet(double ft) { return new Distance { _M = ft * FTm }; }
    public static Distance Yards(double yd) { return new Distance { _M = yd * YDm }; }

    public double InMeters { get { return _M; } set { _M = value; } }
    public double InNM { get { return _M / NMm; } set { _M = value * NMm; } }
    public double InSM { get { return _M / SMm; } set { _M = value * SMm; } }
    public double InKM { get { return _M / KMm; } set { _M = value * KMm; } }
    public double InFeet { get { return _M / FTm; } set { _M = value * FTm; } }
    public double InYards { get { return _M / YDm; } set { _M = value * YDm; } }

    public int CompareTo(Distance other) { return _M.CompareTo(other._M); }
    public int CompareTo(object obj) { return obj is Distance d ? CompareTo(d) : 1; }

    public static Distance operator +(Distance a, Distance b) { return Meters(a._M + b._M); }
    public static Distance operator -(Distance a, Distance b) { return Meters(a._M - b._M); }
    public static Distance operator *(double k, Distance d) { return Meters(k * d._M); }
    public static Distance operator *(Distance d, double k) { return Meters(k * d._M); }
    public static bool operator <(Distance a, Distance b) { return a._M < b._M; }
    public static bool operator >(Distance a, Distance b) { return a._M > b._M; }
    public static bool operator <=(Distance a, Distance b) { return a._M <= b._M; }
    public static bool operator >=(Distance a, Distance b) { return a._M >= b._M; }

    /// <summary>Reads what ToString writes: a number with an optional unit (m, km, nm, sm, ft, yd; meters if none).</summary>
    public static Distance Parse(string s)
    {
      s = s.Trim().ToLowerInvariant();
      string[] units = { "km", "nm", "sm", "ft", "yd", "m" };
      double[] factors = { KMm, NMm, SMm, FTm, YDm, 1.0 };
      for (int i = 0; i < units.Length; i++)
        if (s.EndsWith(units[i]))
          return Meters(double.Parse(s.Substring(0, s.Length - units[i].Length)) * factors[i]);
      return Meters(double.Parse(s));
    }

    public override string ToString() { return _M.ToString() + " m"; }
  }

  /// <summary>A speed, held in meters per second.</summary>
  public struct Speed
  {
    private const double Kn = 1852.0 / 3600.0;
    private double _Mps;

    public static readonly Speed Zero = new Speed();
    public static Speed Knots(double kn) { return new Speed { _Mps = kn * Kn }; }
    public static Speed MetersPerSecond(double mps) { return new Speed { _Mps = mps }; }

    public double InKnots { get { return _Mps / Kn; } }
    public double InMetersPerSecond { get { return _Mps; } }

    /// <summary>Knots with the "kn" unit, as the settings panel reads it back.</summary>
    public override string ToString() { return InKnots.ToString() + " kn"; }
  }

  /// <summary>A time span, held in seconds.</summary>
  public struct Duration
  {
    private double _S;

    public static Duration Seconds(double s) { return new Duration { _S = s }; }
    public static Duration Minutes(double min) { return new Duration { _S = min * 60.0 }; }

    public double InSeconds { get { return _S; } }
    public double InMinutes { get { return _S / 60.0; } }

    /// <summary>Reads what ToString writes ("90 s"); also "h:mm:ss", "5 min" and "2 h".</summary>
    public static Duration Parse(string s)
    {
      s = s.Trim().ToLowerInvariant();
      if (s.Contains(":")) return Seconds(TimeSpan.Parse(s, CultureInfo.InvariantCulture).TotalSeconds);
      if (s.EndsWith("min")) return Minutes(double.Parse(s.Substring(0, s.Length - 3)));
      if (s.EndsWith("h")) return Seconds(double.Parse(s.Substring(0, s.Length - 1)) * 3600.0);
      if (s.EndsWith("s")) return Seconds(double.Parse(s.Substring(0, s.Length - 1)));
      return Seconds(double.Parse(s));
    }

    /// <summary>"m:ss", or "h:mm:ss" from an hour on; a leading '-' when negative.</summary>
    public string ToShortString()
    {
      TimeSpan t = TimeSpan.FromSeconds(Math.Round(Math.Abs(_S)));
      string s = t.TotalHours >= 1 ? string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds)
        : string.Format("{0}:{1:00}", t.Minutes, t.Seconds);
      return _S < 0 ? "-" + s : s;
    }

    public override string ToString() { return _S.ToString() + " s"; }
  }

  /// <summary>A water depth, held in meters.</summary>
  public struct Depth
  {
    private double _M;
    public static Depth Meters(double m) { return new Depth { _M = m }; }
    public double InMeters { get { return _M; } }
    public override string ToString() { return _M.ToString("0.0") + " m"; }
  }

  /// <summary>A temperature, held in kelvin.</summary>
  public struct Temperature
  {
    private double _K;
    public static Temperature Kelvin(double k) { return new Temperature { _K = k }; }
    public static Temperature Fahrenheit(double f) { return new Temperature { _K = (f - 32.0) * 5.0 / 9.0 + 273.15 }; }
    public double InCelsius { get { return _K - 273.15; } }
  }

  /// <summary>A Loran time-difference pair kept with a user object.</summary>
  [Serializable]
  public struct TDPair
  {
  }

  /// <summary>A velocity: course over a true north reference and speed.</summary>
  public struct Vector
  {
    public Vector(Angle course, Speed speed)
    {
      Course = course;
      Speed = speed;
    }

    /// <summary>Course in degrees, speed in meters per second.</summary>
    public Vector(double courseDeg, double speedMps) : this(Angle.Deg(courseDeg), Speed.MetersPerSecond(speedMps)) { }

    public static readonly Vector Null = new Vector();

    public Angle Course;
    public Speed Speed;

    internal double North { get { return Speed.InMetersPerSecond * Math.Cos(Course.InRad); } }
    internal double East { get { return Speed.InMetersPerSecond * Math.Sin(Course.InRad); } }

    internal static Vector FromNorthEast(double n, double e)
    {
      return new Vector(Angle.Rad(Angle.Norm(Math.Atan2(e, n))), Speed.MetersPerSecond(Math.Sqrt(n * n + e * e)));
    }

    public static Vector operator +(Vector a, Vector b) { return FromNorthEast(a.North + b.North, a.East + b.East); }
    public static Vector operator -(Vector a, Vector b) { return FromNorthEast(a.North - b.North, a.East - b.East); }
    public override string ToString() { return Course + " " + Speed; }
  }
}
