// Stand-in for the host's Torrimex.Navsuite.Logging: a named trace channel writing its messages,
// tagged with the channel name and level, to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Torrimex.Navsuite.Logging
{
  public class TraceLogFilter
  {
    public static readonly TraceLogFilter Default = new TraceLogFilter("Default");

    public TraceLogFilter(string name)
    {
      Name = name;
    }

    public string Name { get; }

    public void WriteLine(string format, params object[] args)
    {
      WriteLine(TraceLevel.Info, format, args);
    }

    public void WriteLine(TraceLevel level, string format, params object[] args)
    {
      string text = args == null || args.Length == 0 ? format : string.Format(format, args);
      Trace.WriteLine(string.Format("[{0}] {1}: {2}", Name, level, text));
    }
  }
}
