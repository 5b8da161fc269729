// Stand-in for the host's Torrimex.Navsuite.TraceLoggingFilters: the named trace channels src uses.
using Torrimex.Navsuite.Logging;

namespace Torrimex.Navsuite.TraceLoggingFilters
{
  public static class TraceLogFilters
  {
    public static readonly TraceLogFilter ChartHandler = new TraceLogFilter("ChartHandler");
    public static readonly TraceLogFilter RadarConfig = new TraceLogFilter("RadarConfig");
    public static readonly TraceLogFilter RadarGainRangeRider = new TraceLogFilter("RadarGainRangeRider");
    public static readonly TraceLogFilter SharedModuleManager = new TraceLogFilter("SharedModuleManager");
    public static readonly TraceLogFilter SounderUDPLogger = new TraceLogFilter("SounderUDPLogger");
  }
}
