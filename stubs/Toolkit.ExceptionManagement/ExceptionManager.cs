// Stand-in for the host's Torrimex.Toolkit.ExceptionManagement: reports caught exceptions to
// System.Diagnostics.Trace.
using System;

namespace Torrimex.Toolkit.ExceptionManagement
{
  public static class ExceptionManager
  {
    public static void Publish(Exception exception)
    {
      if (exception != null)
      {
        System.Diagnostics.Trace.WriteLine("Exception: " + exception);
      }
    }
  }
}
