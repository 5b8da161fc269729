/*
 * Holds one instance of each shared handler in a static field. The static constructor creates all
 * of them in a fixed order while holding a monitor on the class type. Read-only static properties
 * expose the instances, so every caller shares the same handlers. Two helpers raise or clear an
 * alarm by sending a command through the model server facade.
 */
using System.Threading;

using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.SharedLocalModules.Nmea2000;

using Torrimex.Navsuite.AlarmManagement;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Logging;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.RadarNetwork;
using Torrimex.Navsuite.SharedLocalModules.AIS;
using Torrimex.Navsuite.SharedLocalModules.Sounder;
using Torrimex.Navsuite.SharedLocalModules.SpokeGen;
using Torrimex.Navsuite.TraceLoggingFilters;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Constructs the centralised Local shared module architecture, and presents the approrpiate
  /// interfaces that various devices class can utilise in order to remain loosely coupled to the
  /// implementation of this shared local architecture.
  /// </summary>
  public static class SharedModuleManager
  {
    #region Constants
    /// <summary>
    /// Name of the settings group used for the shared local modules.
    /// </summary>
    public const string SettingsGroup = "SharedLocal";

    /// <summary>
    /// Settings path for waypoints, nested under routes.
    /// </summary>
    public const string WptGroup = @"Routes/Wpts";
    #endregion

    #region Handlers references
    static NMEA2000DataPacketHandler _NMEA2000DataPacketHandler;
    static AISHandler _AISHandler;
    static WeatherHandler _WeatherHandler;
    static ChartHandler _ChartHandler;
    static Chart3DHandler _Chart3DHandler;
    static VoyageHandler _VoyageHandler;
    static TrackHandler _TrackHandler;
    static UserObjectHandler _UserObjectHandler;
    static AnchorHandler _AnchorHandler;
    static RadarSpokeHandler _RadarSpokeHandler;
    static RadarHandler _RadarHandler;
    static SounderHandler _SounderHandler;
    static RadarTargetHandler _RadarTargetHandler;
    static RouteHandler _RouteHandler;
    static VesselSpecHandler _VesselSpecHandler;
    static NavSettingsHandler _NavSettingsHandler;
    static SelectionHandler _SelectionHandler;
    static TidesHandler _TidesHandler;
    static LeaseHandler _LeaseHandler;
    static UIModeHandler _UIModeHandler;
    static UserNamedDevicesHandler _UserNamedDevicesHandler;

    #endregion

    /// <summary>
    /// Trace filter for this class, assigned when the type is initialised.
    /// </summary>
    public static TraceLogFilter TraceLogFilter = TraceLogFilters.SharedModuleManager;

    #region Construction
    /// <summary>
    /// The static constructor runs once, before the first use of any member. If a handler
    /// constructor throws, the type fails to initialise and every later access throws too. A
    /// handler that reads these properties while it is being built sees null for handlers created
    /// after it.
    /// </summary>
    static SharedModuleManager()
    {
      try
      {
        // The monitor is released in the finally block, even when a handler constructor throws.
        Monitor.Enter(typeof(SharedModuleManager));

        // Settings panel conversions are set up before any handler is built.
        SettingsPanelConversions.Initialize();
        
        // Create the required handlers
        //
        _ChartHandler = new ChartHandler();

        _Chart3DHandler = new Chart3DHandler();

        _VoyageHandler = new VoyageHandler();

        _TrackHandler = new TrackHandler();

        _UserObjectHandler = new UserObjectHandler();

        _AnchorHandler = new AnchorHandler();

        _RadarSpokeHandler = new RadarSpokeHandler();

        _RadarHandler = new RadarHandler();

        _RadarTargetHandler = new RadarTargetHandler();

        _RouteHandler = new RouteHandler();

        _VesselSpecHandler = new VesselSpecHandler();

        _NavSettingsHandler = new NavSettingsHandler();

        _SelectionHandler = new SelectionHandler();

        _TidesHandler = new TidesHandler();

        _LeaseHandler = new LeaseHandler();

        _UserNamedDevicesHandler = new UserNamedDevicesHandler();

        // The test pattern generator's field is declared further down, next to its property.
        _Gen = new SpokeGenerator();

        _SounderHandler = new SounderHandler();

        _WeatherHandler = new WeatherHandler();

        // AISRemoteShipInfoList reads this handler's DangerousOnly flag through the AISHandler
        // property whenever it filters.
        _AISHandler = new AIS.AISHandler();

        _NMEA2000DataPacketHandler = new NMEA2000DataPacketHandler();

        _UIModeHandler = new UIModeHandler();
      }
      finally 
      {
        Monitor.Exit(typeof(SharedModuleManager));
      }
    }
    #endregion

    #region Utility Methods
    /// <summary>
    /// Wraps the id and arguments in a raise command and runs it through the model server facade.
    /// </summary>
    public static void RaiseAlarm(string id, params string[] args)
    {
        ICommand cmd = new RaiseAlarmCmd(id, args);

        ModelServerFacade.ExecuteCommand(cmd);
    }
    /// <summary>
    /// Wraps the id in a clear command and runs it the same way.
    /// </summary>
    public static void ClearAlarm(string id)
    {
        ICommand cmd = new ClearAlarmCmd(id);

        ModelServerFacade.ExecuteCommand(cmd);
    }
    #endregion

    #region Public access properties
    /// <summary>
    /// Each property returns the instance built in the static constructor; none of them creates a
    /// new one.
    /// </summary>
    public static NMEA2000DataPacketHandler NMEA2000DataPacketHandler
    {
      get { return _NMEA2000DataPacketHandler; }
    }

    public static AISHandler AISHandler
    {
      get { return _AISHandler; }
    }

    public static SounderHandler SounderHandler
    {
      get { return _SounderHandler; }
    }

    public static RadarTargetHandler RadarTargetHandler
    {
      get { return _RadarTargetHandler; }
    }

    public static RadarHandler RadarHandler
    {
      get { return _RadarHandler; }
    }

    public static WeatherHandler WeatherHandler
    {
      get { return _WeatherHandler; }
    }

    public static ChartHandler ChartHandler
    {
      get { return _ChartHandler; }
    }

    public static Chart3DHandler Chart3DHandler
    {
      get { return _Chart3DHandler; }
    }

    public static VoyageHandler VoyageHandler
    {
      get { return _VoyageHandler; }
    }

    public static TrackHandler TrackHandler
    {
      get { return _TrackHandler; }
    }

    public static UserObjectHandler UserObjectHandler
    {
      get { return _UserObjectHandler; }
    }

    public static AnchorHandler AnchorHandler
    {
      get { return _AnchorHandler; }
    }

    public static RadarSpokeHandler RadarSpokeHandler
    {
      get { return _RadarSpokeHandler; }
    }

    /// <summary>
    /// Set in the static constructor, like the handler fields above.
    /// </summary>
    static SpokeGenerator _Gen;
    public static SpokeGenerator RadarTestPatternGenerator
    {
      get { return _Gen; }
    }

    public static RouteHandler RouteHandler
    {
      get { return _RouteHandler; }
    }

    public static UserNamedDevicesHandler UserNamedDevicesHandler
    {
      get { return _UserNamedDevicesHandler; }
    }

    public static VesselSpecHandler VesselSpecHandler
    {
      get { return _VesselSpecHandler; }
    }

    public static NavSettingsHandler NavSettingsHandler
    {
      get { return _NavSettingsHandler; }
    }

    public static SelectionHandler SelectionHandler
    {
      get { return _SelectionHandler; }
    }

    public static TidesHandler TidesHandler
    {
      get { return _TidesHandler; }
    }

    public static LeaseHandler LeaseHandler
    {
      get { return _LeaseHandler; }
    }

    public static UIModeHandler UIModeHandler
    {
      get { return _UIModeHandler; }
    }

    #endregion
  }
}
