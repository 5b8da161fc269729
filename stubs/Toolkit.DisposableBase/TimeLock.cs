// Stand-in for the host's Torrimex.Toolkit TimeLock: a Monitor lock taken with a time limit,
// released by Dispose (used as `using (TimeLock.Try(sync)) { ... }`).
using System;
using System.Threading;

namespace Torrimex.Toolkit.DisposableBase
{
  public struct TimeLock : IDisposable
  {
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    private object _Target;

    public static TimeLock Try(object target)
    {
      return Try(target, DefaultTimeout);
    }

    public static TimeLock Try(object target, TimeSpan timeout)
    {
      if (!Monitor.TryEnter(target, timeout))
      {
        throw new TimeoutException("TimeLock: lock not obtained within " + timeout);
      }
      return new TimeLock { _Target = target };
    }

    public void Dispose()
    {
      if (_Target != null)
      {
        Monitor.Exit(_Target);
        _Target = null;
      }
    }
  }
}
