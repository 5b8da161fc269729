// Stand-in for the host's Torrimex.Navsuite.Fusion: the action sampler that runs a delegate at
// most once per period, with the latest arguments requested.
using System;
using System.Threading;

namespace Torrimex.Navsuite.Fusion
{
  public class ActionSampler
  {
    private readonly Delegate _Action;
    private readonly TimeSpan _Period;
    private readonly object _Sync = new object();
    private object[] _Pending;
    private Timer _Timer;

    public ActionSampler(Delegate action, TimeSpan period)
    {
      _Action = action;
      _Period = period;
    }

    public void RequestExecute(object[] args)
    {
      lock (_Sync)
      {
        bool idle = _Pending == null;
        _Pending = args;
        if (idle)
        {
          _Timer = new Timer(Elapsed, null, _Period, Timeout.InfiniteTimeSpan);
        }
      }
    }

    private void Elapsed(object state)
    {
      object[] args;
      lock (_Sync)
      {
        args = _Pending;
        _Pending = null;
        _Timer.Dispose();
        _Timer = null;
      }
      if (args != null)
      {
        _Action.DynamicInvoke(args);
      }
    }
  }
}
