/*
 * Holds a tide station's id, position and time zone, and tests whether a point lies near it in
 * device pixels.
 */
using System;
using System.Drawing;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.Calculations;

namespace Torrimex.Navsuite.SharedLocalModules
{
  public class TidePosition : IPosition
  {
    /// <summary>
    /// This is a squared pixel radius. A value of 200 means points within about 14.1 pixels, the
    /// square root of 200, count as near.
    /// </summary>
    private const double _SqRadius = 200d;

    private Guid _Guid;
    private GlobePoint _Pos;
    private float _TimeZone;

    public TidePosition(Guid guid, GlobePoint pos, float tz)
    {
      _Guid = guid;
      _Pos = pos;
      _TimeZone = tz;
    }

    public GlobePoint Position
    {
      get { return _Pos; }
      set { _Pos = value; }
    }

    public Guid ID
    {
      get { return _Guid; }
    }

    public float TimeZone
    {
      get { return _TimeZone; }
    }

    public bool IsNear(IGlobeContext ctx, GlobePoint pos)
    {
      Point own = ctx.ToDev(_Pos);
      Point other = ctx.ToDev(pos);

      // Both points are converted through the same context. The comparison is strict, so a squared
      // distance of exactly 200 is not near.
      return PixelCalc.SqDistance(own.X, own.Y, other.X, other.Y) < _SqRadius;
    }

    public override string ToString()
    {
      // The "B" format writes the GUID in braces, and the time zone is given to one decimal place.
      return "Tide(" + _Guid.ToString("B") + ',' + _Pos + ',' + _TimeZone.ToString("0.0") + ')';
    }
  }
}
