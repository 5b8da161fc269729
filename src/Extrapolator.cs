/*
 * Dead-reckons a position between fixes. The setters store the latest position, its timestamp and
 * the ground vector under a lock. A timer, firing every Interval (1000 ms by default), moves that
 * position along the vector for the time elapsed and publishes the result through the event
 * mediator. Disabling clears the position, so later ticks publish nothing until a new one is set.
 */
using System;
using System.Timers;

using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
  public class Extrapolator : IDisposable
	{
    #region constructors
    public Extrapolator()
    {
      _Timer = new System.Timers.Timer();
      _Timer.Elapsed += new ElapsedEventHandler(Elapsed);
      _Timer.Interval = 1000.0; //milliseconds
    }
    #endregion

    #region system methods
    #endregion

    #region internal methods
    #endregion
		
    #region properties
    public double Interval
    {
      get { return _Timer.Interval; }
      set { _Timer.Interval = value; }
    }
    public Vector GroundVector { set { lock (_SyncRoot) _GroundVector = value; } }
    public GlobePoint Position 
    { 
      set 
      { 
        lock (_SyncRoot)
        {
          // A position equal to the stored one, at the precision given to Equals, keeps the old
          // timestamp, so extrapolation keeps running from when it was first seen.
          if (_Position.Equals(value, 4)) return;
          _Position = value;
          _PositionTime = System.DateTime.Now.Ticks;
        }
      } 
    }
    #region IEnabled Members
    public bool Enabled
    {
      get { return _Timer.Enabled; }
      set 
      { 
        _Timer.Enabled = value; 
        if (!value) _Position = GlobePoint.Zero;
      } 
    }

    #endregion
    #endregion

    #region event handlers

    private void Elapsed(object sender, ElapsedEventArgs e)
    {
      if (_Position.IsZero) return;
      GlobePoint position = _Position;
      lock (_SyncRoot)
      {
        long delta = System.DateTime.Now.Ticks - _PositionTime;
        // Ticks are 100 ns units, so dividing by 10,000,000 gives seconds; for example, 15,000,000
        // ticks is 1.5 s.
        double dtime = delta / 10000000.0;
        // Under 0.05 s since the fix, the tick publishes nothing.
        if (dtime > 0.05)
        {
          position = _Calc.Travel(_Position, _GroundVector, Duration.Seconds(dtime));
          // A result with NaN latitude or longitude is dropped, not published.
          if (double.IsNaN(position.Lat) || double.IsNaN(position.Lon)) 
            return;
          EventMediatorFacade.Publish(new ExtraPositionEventArgs(position));
        }
      }
    }
    #endregion
    #region private variables

    private bool _Disposed = false;
    private Timer _Timer;
    private long _PositionTime;

    private GlobePoint _Position;
    private Vector _GroundVector;
    private IGlobeCalc _Calc = GlobeCalc.Instance(Curve.Mercator);
    private object _SyncRoot = new object();
    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The flag makes repeated calls do nothing after the first.
    /// </summary>
    private void Dispose(bool appCall)
    {
      if ( !_Disposed )
      {
        if ( appCall )
        {
          _Timer.Enabled = false;
          _Timer = null;
        }
        _Disposed = true;
      }
    }
    #endregion
  }
}
