// Stand-in for the host's Torrimex.Navsuite.Common: thread helpers. The host has no UI thread here, so
// "GUI" work runs serialized under one lock: synchronously on the caller, or queued on the thread pool.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Torrimex.Navsuite.Common
{
  public static class SingletonApplicationContext
  {
    static readonly object _Gui = new object();

    public static object Invoke(Delegate method, bool synchronous, params object[] args)
    {
      if (!synchronous)
      {
        ThreadPool.QueueUserWorkItem(_ => Run(method, args));
        return null;
      }
      lock (_Gui)
      {
        try
        {
          return method.DynamicInvoke(args);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
          throw e.InnerException;
        }
      }
    }

    // Queues the work; exceptions are traced.
    public static void Invoke(Delegate method)
    {
      Invoke(method, false);
    }

    static void Run(Delegate method, object[] args)
    {
      try
      {
        lock (_Gui)
        {
          method.DynamicInvoke(args);
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine("SingletonApplicationContext: " + (e.InnerException ?? e));
      }
    }
  }

  // The host's monitor of long-running threads; nothing here reads what they register.
  public static class ThreadMonitor
  {
    public static void LogThreadID(Thread thread)
    {
    }
  }

  public static class ThreadKiller
  {
    // Waits a while for the thread to end, aborts it if it doesn't, and clears the reference.
    public static void Kill(ref Thread thread)
    {
      Thread t = thread;
      thread = null;
      if (t == null || t == Thread.CurrentThread || !t.IsAlive)
      {
        return;
      }
      if (!t.Join(5000))
      {
        t.Abort();
      }
    }
  }
}
