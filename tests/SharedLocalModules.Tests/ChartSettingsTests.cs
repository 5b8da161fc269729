/*
 * Exercises the shared local modules reached through SharedModuleManager against a running host:
 * the chart handler and its per-mode settings, the 3D chart, tides, vessel and navigation
 * settings, UI mode, user-named devices, settings-panel conversions and alarms. Each test drives a
 * module through its public calls or by publishing events on EventMediatorFacade, then checks the
 * module's state, the events it publishes (recorded by Listener), and what it wrote to files or to
 * the model server. The handlers are shared singletons, so every test puts back in a finally block
 * what it changed, often by deleting the files it wrote and calling ShutDown and Initialize again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using CMapSDKInterop.CMGeo3DView;
using Torrimex.Navsuite.Alarm.Common;
using Torrimex.Navsuite.AlarmManagement;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Toolkit.SettingsPanel;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>Charts, 3D charts, tides, vessel and navigation settings, UI mode, device names, alarms.</summary>
  [Collection("Host")]
  public class ChartSettingsTests
  {
    /// <summary>
    /// Reads SharedModuleManager.ChartHandler on each use rather than caching it, so every test
    /// talks to the host's own handler instance.
    /// </summary>
    static ChartHandler Charts { get { return SharedModuleManager.ChartHandler; } }

    /// <summary>
    /// xUnit supplies the HostFixture for the "Host" collection; tests in one collection do not run
    /// in parallel, which matters because they all change the same singleton handlers.
    /// </summary>
    public ChartSettingsTests(HostFixture host)
    {
    }

    /// <summary>The host's map canvas as the chart handler sees it: it records what it is given.</summary>
    class MapCanvas : IMapCanvas, IViewHandler
    {
      /// <summary>
      /// Implementation is given a non-null object so any code that reads it finds a value.
      /// </summary>
      public MapCanvas(string name) { ViewName = name; Implementation = new object(); }
      /// <summary>
      /// The settings object the chart handler writes into through Settings; tests read it to see
      /// which changes reached the canvas.
      /// </summary>
      public ChartSettings Own = new ChartSettings();
      public DepthUnits Depth;
      public Depth Shallow;
      public bool Registered, CleanedUp, NavObjectsCleared, ReturnedToMenu;
      public Angle Azimuth { get { return Angle.Zero; } }
      public GlobePoint Center { get { return GlobePoint.Zero; } }
      /// <summary>
      /// Follows Own, so the canvas reports whatever scale the handler last copied into its
      /// settings.
      /// </summary>
      public double MapScale { get { return Own.MapScale; } }
      public void SetView(double scale, GlobePoint center, Angle azimuth) { }
      public string ViewName { get; private set; }
      public object Implementation { get; set; }
      public void RegisterEvents() { Registered = true; }
      public void UnregisterEvents() { Registered = false; }
      public IChartSettings Settings { get { return Own; } }
      public string SettingsID { get; set; }
      public void CleanUp() { CleanedUp = true; }
      public void Redraw() { }
      public void SetDepthUnits(DepthUnits units) { Depth = units; }
      public void SetShallowContour(Depth depth) { Shallow = depth; }
      public void SetSafetyContour(Depth depth) { }
      public void SetDeepContour(Depth depth) { }
      public void SetAngleDelay(Angle angle) { }
      public void SetCenterRadius(double pct) { }
      public void SetLookAheadRadius(double pct) { }
      public void ClearNavObjects() { NavObjectsCleared = true; }
      public IViewHandler ViewHandler { get { return this; } }
      public bool ShowTrackPoints { get { return false; } }
      public void ReturnToMainMenu() { ReturnedToMenu = true; }
    }

    /// <summary>Records the events the modules publish.</summary>
    class Listener : IDisposable
    {
      /// <summary>
      /// Each entry is group, name and value, in the order the ChartSettingChangedEventArgs handler
      /// receives them.
      /// </summary>
      public readonly List<object[]> ChartChanges = new List<object[]>();
      /// <summary>
      /// Each entry is name and value, the shape of LocalChartSettingChangedEventArgs.
      /// </summary>
      public readonly List<object[]> LocalChartChanges = new List<object[]>();
      public readonly List<UIMode> Modes = new List<UIMode>();
      public readonly List<string> Refreshed = new List<string>();
      public readonly List<State> Alarms = new List<State>();
      /// <summary>
      /// Counted with Interlocked rather than under the lock, since it is a plain int field.
      /// </summary>
      public int GuardZoneChanges;

      /// <summary>
      /// Subscribing the object lets the mediator find the [EventHandler] methods below; Dispose
      /// unsubscribes, so a listener only records events published inside its using block.
      /// </summary>
      public Listener() { EventMediatorFacade.Subscribe(this); }
      public void Dispose() { EventMediatorFacade.Unsubscribe(this); }

      /// <summary>
      /// Handlers lock the listener because events can arrive on other threads; tests that wait
      /// read the lists under the same lock.
      /// </summary>
      [EventHandler(typeof(ChartSettingChangedEventArgs))]
      void OnChart(string group, string name, object val) { lock (this) ChartChanges.Add(new[] { group, name, val }); }

      [EventHandler(typeof(LocalChartSettingChangedEventArgs))]
      void OnLocalChart(string name, object val) { lock (this) LocalChartChanges.Add(new[] { name, val }); }

      [EventHandler(typeof(UIModeChangedEventArgs))]
      void OnMode(UIMode mode) { lock (this) Modes.Add(mode); }

      [EventHandler(typeof(LocalGuardZoneChangedEventArgs))]
      void OnGuardZone() { Interlocked.Increment(ref GuardZoneChanges); }

      [EventHandler(typeof(LocalRefreshRouteShapes))]
      void OnRoutes() { lock (this) Refreshed.Add("Routes"); }

      [EventHandler(typeof(LocalRefreshUserObjectShapes))]
      void OnUserObjects() { lock (this) Refreshed.Add("UserObjects"); }

      [EventHandler(typeof(LocalRefreshTrackShapes))]
      void OnTracks() { lock (this) Refreshed.Add("Tracks"); }

      /// <summary>
      /// Takes every alarm argument but keeps only the state, so a test can check the order of
      /// raise and clear.
      /// </summary>
      [EventHandler(typeof(AlarmEventArgs))]
      void OnAlarm(Guid eventID, string alarmID, AttributeSetting major, AttributeSetting minor, AttributeSetting clears,
        int timeOut, AlarmLevel level, Audible audible, State state)
      {
        // Other alarms raised in the host are ignored, so only the test's own alarm is recorded.
        if (alarmID == "ChartsTestAlarm")
          lock (this) Alarms.Add(state);
      }
    }

    /// <summary>
    /// Returns Wait.Until's result for the condition with a limit of 10000; used where results come
    /// later, such as the refresh events after HandleMasterAvailable and stations loaded on the
    /// tides thread.
    /// </summary>
    static bool WaitFor(Func<bool> condition) => Wait.Until(condition, 10000);

    static string ChartOptions(string file)
    {
      // Chart option files live in the ChartOptions folder of the current schema, where the chart
      // handler reads them.
      return Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.ChartOptions), file);
    }

    static ChartSettings Stored(string id)
    {
      // Asks the model server for the stored settings of one mode, so a test sees what was saved
      // rather than the handler's cached copy.
      byte[] data = (byte[])ModelServerFacade.ExecuteCommand(new LoadChartSettingsCmd(id));
      // The command returns XML bytes that deserialize straight into ChartSettings.
      return (ChartSettings)new XmlSerializer(typeof(ChartSettings)).Deserialize(new MemoryStream(data));
    }

    static void Reinitialize()
    {
      // ShutDown first so Initialize starts over and reads the option files again.
      Charts.ShutDown();
      Assert.True(Charts.Initialize());
    }

    // The chart database is chosen, the layers listed in ChartOverlaySettings.xml are switched,
    // InitializeSucceeded is raised.
    [Fact]
    public void ChartInitializeChoosesDatabaseSwitchesListedLayersAndRaisesSucceeded()
    {
      string path = ChartOptions("ChartOverlaySettings.xml");
      // The file lists 183, 185 and -186; the assertions below expect 185 enabled, 186 disabled
      // and 183 absent from the supplementary databases.
      new ChartOverlaySettings { VADs = new List<int> { 183, 185, -186 } }.Save(path);
      int succeeded = 0;
      EventHandler onSucceeded = delegate { succeeded++; };
      // Subscribed before Reinitialize so the one event raised during it is counted.
      Charts.InitializeSucceeded += onSucceeded;
      try
      {
        Reinitialize();

        Assert.Equal(1, succeeded);
        Assert.True(Charts.Available);
        Assert.NotNull(Charts.Database);
        Assert.True(Charts.ChartDetailAvailable);
        Assert.True(Charts.IsLayerEnabled(185));
        Assert.False(Charts.IsLayerEnabled(186));
        Assert.Contains(Charts.GetSupplementaryDatabases(), v => v.ID == 185 && v.Enabled);
        // A listed ID can still be left out of the supplementary databases, as 183 is here.
        Assert.DoesNotContain(Charts.GetSupplementaryDatabases(), v => v.ID == 183);

        // A layer switched on later is kept in the file.
        Assert.True(Charts.SetLayerEnabled(186, true));
        // Reloads the file from disk, so the check is on what SetLayerEnabled saved and not on the
        // handler's memory.
        Assert.Contains(186, ChartOverlaySettings.Load(path).GetEnabled());
      }
      finally
      {
        // Unhooks the counter and deletes the file before reinitializing, so the handler is left
        // running without the overlay file.
        Charts.InitializeSucceeded -= onSucceeded;
        File.Delete(path);
        Reinitialize();
      }
    }

    // Chart settings per mode seeded from DefaultSettings, loaded through the load chart
    // settings command when the model server holds them.
    [Fact]
    public void ChartSettingsPerModeAreSeededFromDefaultsAndLoadedFromTheModelServer()
    {
      IChartSettings planning = Charts.Settings(ChartHandler.Planning);
      // The seeded defaults differ per mode: planning starts at 150000 and north-up, underway
      // course-up with look-ahead offset, fishing head-up, anchored north-up with two shades.
      Assert.Equal(150000, planning.MapScale);
      Assert.Equal(Orientation.NorthUp, planning.Orientation);
      Assert.False(planning.TwoShades);
      Assert.True(planning.SafeSoundings);
      IChartSettings underway = Charts.Settings(ChartHandler.Underway);
      Assert.Equal(Orientation.CourseUp, underway.Orientation);
      Assert.Equal(ChartDetail.Standard, underway.Detail);
      Assert.Equal(VesselOffsetEnum.LookAhead, underway.VesselOffset);
      Assert.True(underway.RadarOverlay && underway.GuardZone && underway.ShowTrack);
      Assert.False(underway.SafeSoundings || underway.TideInfo || underway.ObjectInfo);
      IChartSettings fishing = Charts.Settings(ChartHandler.Fishing);
      Assert.True(fishing.RadarOverlay);
      Assert.Equal(Orientation.HeadUp, fishing.Orientation);
      IChartSettings anchored = Charts.Settings(ChartHandler.Anchored);
      Assert.Equal(Orientation.NorthUp, anchored.Orientation);
      Assert.True(anchored.PredictorLine);
      Assert.True(anchored.TwoShades);
      IChartSettings unshared = Charts.Settings(ChartHandler.Unshared);
      // A null settings ID gives back the very same object as Unshared, not a copy.
      Assert.Same(unshared, Charts.Settings(null));
      Assert.False(unshared.TwoShades || unshared.SafeContour);
      Assert.Equal(20000, unshared.MapScale);

      // Setting through the dispatcher saves to the model server, so after Reinitialize the value
      // is read back from there.
      Charts.Dispatcher(ChartHandler.Anchored).LatLonGrid = true;
      try
      {
        Reinitialize();
        Assert.True(Charts.Settings(ChartHandler.Anchored).LatLonGrid);
        // Fields not changed keep their seeded value after the reload, here north-up.
        Assert.Equal(Orientation.NorthUp, Charts.Settings(ChartHandler.Anchored).Orientation);
      }
      finally
      {
        // Setting it back through the dispatcher saves false again, so later runs start from the
        // seeded value.
        Charts.Dispatcher(ChartHandler.Anchored).LatLonGrid = false;
      }
    }

    // The dispatcher publishes and saves each change; attached canvases follow; Detach.
    [Fact]
    public void DispatcherPublishesAndSavesChangesAndAttachedCanvasFollowsUntilDetached()
    {
      var canvas = new MapCanvas("ChartsTestUnderway");
      // Taken before Attach so the count check works whatever canvases the host already has.
      int count = Charts.CanvasCount;
      using (var listener = new Listener())
      {
        Charts.Attach(canvas, ChartHandler.Underway);
        try
        {
          Assert.Equal(count + 1, Charts.CanvasCount);
          Assert.Equal(ChartHandler.Underway, canvas.SettingsID);
          // Attach copies the underway settings, depth units and a shallow contour equal to the
          // vessel draft into the canvas, then registers its events.
          Assert.Equal(Orientation.CourseUp, canvas.Own.Orientation);
          Assert.Equal(DepthUnits.Meters, canvas.Depth);
          Assert.Equal(GlobalProperties.Instance.VesselStatisticsDraft.InMeters, canvas.Shallow.InMeters);
          Assert.True(canvas.Registered);

          Charts.Dispatcher(ChartHandler.Underway).LightsInfo = true;

          // A change made through the dispatcher is published with the mode as group, copied into
          // attached canvases, cached and saved to the model server.
          Assert.Contains(listener.ChartChanges, c => (string)c[0] == ChartHandler.Underway && (string)c[1] == "LightsInfo" && (bool)c[2]);
          Assert.True(canvas.Own.LightsInfo);
          Assert.True(Charts.Settings(ChartHandler.Underway).LightsInfo);
          Assert.True(Stored(ChartHandler.Underway).LightsInfo);

          // MapScale and ShowBoat are saved without being published.
          listener.ChartChanges.Clear();
          Charts.Dispatcher(ChartHandler.Underway).MapScale = 40000;
          // ShowBoat is changed by publishing ShowBoatEventArgs for the mode rather than through
          // the dispatcher.
          EventMediatorFacade.Publish(new ShowBoatEventArgs(false, ChartHandler.Underway));
          Assert.Empty(listener.ChartChanges);
          Assert.Equal(40000, Charts.Settings(ChartHandler.Underway).MapScale);
          Assert.False(Charts.Settings(ChartHandler.Underway).ShowBoat);
          Assert.Equal(40000, Stored(ChartHandler.Underway).MapScale);
          Assert.False(Stored(ChartHandler.Underway).ShowBoat);
          // The new scale is stored but not pushed into the attached canvas.
          Assert.NotEqual(40000, canvas.Own.MapScale);
        }
        finally
        {
          // Detach runs in finally so a failed assertion never leaves the test canvas attached to
          // the shared handler.
          Charts.Detach(canvas);
        }
        Assert.Equal(count, Charts.CanvasCount);
        Assert.True(canvas.CleanedUp);
        Assert.False(canvas.Registered);

        // Changes after Detach reach the handler's settings but not the canvas, which keeps
        // LightsInfo true; ShowBoat is also put back to true here.
        Charts.Dispatcher(ChartHandler.Underway).LightsInfo = false;
        Charts.Dispatcher(ChartHandler.Underway).ShowBoat = true;
        Assert.False(Charts.Settings(ChartHandler.Underway).LightsInfo);
        Assert.True(canvas.Own.LightsInfo);
      }
    }

    // The unshared settings are published locally, saved to ChartSettings.xml and loaded from
    // it when a canvas is attached.
    [Fact]
    public void UnsharedSettingsArePublishedLocallySavedToFileAndLoadedOnAttach()
    {
      string path = ChartOptions("ChartSettings.xml");
      var canvas = new MapCanvas("ChartsTestUnshared");
      using (var listener = new Listener())
      {
        try
        {
          // Unshared changes are published as LocalChartSettingChangedEventArgs only, with no
          // group, and written to ChartSettings.xml.
          Charts.Dispatcher(ChartHandler.Unshared).Soundings = true;

          Assert.Contains(listener.LocalChartChanges, c => (string)c[0] == "Soundings" && (bool)c[1]);
          Assert.Empty(listener.ChartChanges);
          Assert.True(Charts.Settings(ChartHandler.Unshared).Soundings);
          ChartSettings saved;
          using (var file = File.OpenRead(path))
            saved = (ChartSettings)new XmlSerializer(typeof(ChartSettings)).Deserialize(file);
          Assert.True(saved.Soundings);

          // The file is edited by hand to a scale the handler never set, so finding 12345 after
          // Attach proves the file was read at that point.
          saved.MapScale = 12345;
          using (var file = File.Create(path))
            new XmlSerializer(typeof(ChartSettings)).Serialize(file, saved);
          Charts.Attach(canvas, ChartHandler.Unshared);
          Assert.Equal(12345, Charts.Settings(ChartHandler.Unshared).MapScale);
          Assert.Equal(12345, canvas.Own.MapScale);
          Assert.True(canvas.Own.Soundings);

          // An attached unshared canvas follows later dispatcher changes as the shared modes do.
          Charts.Dispatcher(ChartHandler.Unshared).Soundings = false;
          Assert.False(canvas.Own.Soundings);
        }
        finally
        {
          Charts.Detach(canvas);
          // Puts back the seeded unshared scale of 20000 and Soundings, then removes the file
          // written during the test.
          Charts.Settings(ChartHandler.Unshared).MapScale = 20000;
          Charts.Settings(ChartHandler.Unshared).Soundings = false;
          File.Delete(path);
        }
      }
    }

    // Master unavailable clears the attached canvases; master available refreshes the caches.
    [Fact]
    public void MasterUnavailableClearsCanvasesAndMasterAvailableRefreshesCaches()
    {
      var canvas = new MapCanvas("ChartsTestMaster");
      // Any attached canvas serves here; planning mode is used.
      Charts.Attach(canvas, ChartHandler.Planning);
      try
      {
        // Master loss clears each attached canvas's navigation objects and sends it back to the
        // main menu.
        Charts.HandleMasterUnavailable();
        Assert.True(canvas.NavObjectsCleared);
        Assert.True(canvas.ReturnedToMenu);
      }
      finally
      {
        Charts.Detach(canvas);
      }

      using (var listener = new Listener())
      {
        Charts.HandleMasterAvailable();
        // The three refresh events arrive on other threads, so the test waits for all of them
        // under the listener's lock.
        Assert.True(WaitFor(() => { lock (listener) return listener.Refreshed.Count == 3; }));
        // Sorted before comparing because the events can arrive in any order.
        Assert.Equal(new[] { "Routes", "Tracks", "UserObjects" }, listener.Refreshed.OrderBy(r => r).ToArray());
      }
    }

    // 3D view settings from 3DSettings.xml, Get3DView, factory defaults.
    [Fact]
    public void Chart3DLoadsSettingsFileBuildsViewAndRestoresFactoryDefaults()
    {
      Chart3DHandler handler = SharedModuleManager.Chart3DHandler;
      // The 3D settings file sits in the User data folder, not with the chart options.
      string path = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.User), "3DSettings.xml");
      try
      {
        // A file holding non-default values shows that Initialize reads it: ZScale 5.5 against the
        // factory 3.0.
        using (var file = File.Create(path))
          new XmlSerializer(typeof(Chart3DSettings)).Serialize(file, new Chart3DSettings { ZScale = 5.5, PhotoOverlay = true });
        Assert.True(handler.Initialize());
        Assert.Equal(5.5, handler.Settings.ZScale);

        // The window handle value is only passed through; the check is that the view keeps it.
        var view = (CMGeo3DViewClass)handler.Get3DView(new IntPtr(42));
        Assert.Equal(new IntPtr(42), view.WindowHandle);
        Assert.NotNull(view.Databases);
        // Get3DView copies the handler's settings into the view's properties, including ZScale and
        // the notify message the handler exposes.
        Assert.Equal(5.5, view.GetProperty(eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_ZSCALE));
        Assert.Equal(true, view.GetProperty(eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_SHOWTOPO));
        Assert.Equal(Chart3DHandler.NotifyMessage, view.GetProperty(eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_NOTIFY_MSG));

        // A factory-defaults event for the User data type leaves the 3D settings as they are; only
        // the Settings data type resets them to ZScale 3.0 and no photo overlay.
        EventMediatorFacade.Publish(new FactoryDefaultsRestoredEventArgs(DataType.User));
        Assert.Equal(5.5, handler.Settings.ZScale);
        EventMediatorFacade.Publish(new FactoryDefaultsRestoredEventArgs(DataType.Settings));
        Assert.Equal(3.0, handler.Settings.ZScale);
        Assert.False(handler.Settings.PhotoOverlay);
      }
      finally
      {
        File.Delete(path);
        // Deleting the file alone would leave the loaded 5.5 in memory, so the factory defaults
        // are restored as well.
        handler.SetFactoryDefaults();
      }
    }

    // A chart centre comes back from 3DSettings.xml and from the settings saved per mode.
    [Fact]
    public void ChartCentreIsKeptThroughSaveAndLoad()
    {
      // A centre with fractional degrees checks that both save paths keep the position to the
      // precision given to Equals.
      GlobePoint centre = new GlobePoint(Angle.Deg(-36.835), Angle.Deg(174.78));
      Chart3DHandler handler = SharedModuleManager.Chart3DHandler;
      IChartSettings underway = Charts.Settings(ChartHandler.Underway);
      // Kept so the underway centre can be saved back afterwards.
      GlobePoint before = underway.Center;
      var canvas = new MapCanvas("ChartsTestCentre");
      try
      {
        handler.Settings.Center = centre;
        // Saves to 3DSettings.xml, then Initialize reads it back into handler.Settings.
        handler.SaveLocalSettings();
        Assert.True(handler.Initialize());
        Assert.True(centre.Equals(handler.Settings.Center, 7), "3D centre " + handler.Settings.Center);

        underway.Center = centre;
        // The underway centre is saved, reloaded from the model server and then copied into a
        // canvas on Attach, so the check covers the whole path.
        Charts.SaveSettings(ChartHandler.Underway);
        Assert.True(Charts.LoadGlobalSettings(ChartHandler.Underway));
        Charts.Attach(canvas, ChartHandler.Underway);
        Assert.True(centre.Equals(canvas.Own.Center, 7), "canvas centre " + canvas.Own.Center);
      }
      finally
      {
        Charts.Detach(canvas);
        Charts.Settings(ChartHandler.Underway).Center = before;
        Charts.SaveSettings(ChartHandler.Underway);
        // Removes the 3D file written above and restores factory defaults so later tests see the
        // host's starting 3D settings.
        File.Delete(Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.User), "3DSettings.xml"));
        handler.SetFactoryDefaults();
      }
    }

    // Tides.bin (written here: it is chart data) is loaded on the tides thread; Find returns
    // the station near a point; DeleteTidesFile removes the file.
    [Fact]
    public void TidesLoadsTideFileFindsNearStationAndDeletesFile()
    {
      TidesHandler tides = SharedModuleManager.TidesHandler;
      string path = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.Tides), "Tides.bin");
      var stations = new[]
      {
        new TidePosition(Guid.NewGuid(), new GlobePoint(Angle.Deg(-36.80), Angle.Deg(174.70)), 12f),
        new TidePosition(Guid.NewGuid(), new GlobePoint(Angle.Deg(-36.90), Angle.Deg(174.80)), 12f),
        new TidePosition(Guid.NewGuid(), new GlobePoint(Angle.Deg(-36.85), Angle.Deg(174.75)), 12f),
        new TidePosition(Guid.NewGuid(), new GlobePoint(Angle.Deg(-36.85), Angle.Deg(174.85)), 12f),
        new TidePosition(Guid.NewGuid(), new GlobePoint(Angle.Deg(-36.85), Angle.Deg(174.65)), 12f),
      };
      // Each record is the ID's 16 bytes followed by latitude, longitude and time zone, written in
      // the order Tides.bin is read.
      using (var w = new BinaryWriter(File.Create(path)))
        foreach (TidePosition tp in stations)
        {
          w.Write(tp.ID.ToByteArray());
          w.Write(tp.Position.Lat);
          w.Write(tp.Position.Lon);
          w.Write(tp.TimeZone);
        }
      try
      {
        // Stations load on the tides thread, so Find is polled below until it returns a station.
        Assert.True(tides.Initialize());
        foreach (TidePosition tp in stations)
        {
          var ctx = new Canvas(400, 400) { Center = tp.Position, Resolution = 0.01 }.GetContext();
          // The probe point is 0.005° of latitude from the station; the offset is added in radians
          // to match the stored latitude.
          GlobePoint near = new GlobePoint(tp.Position.Lat + Angle.Deg(0.005).InRad, tp.Position.Lon);
          Assert.True(WaitFor(() => tides.Find(ctx, near) != null), "station " + tp);
          TidePosition found = tides.Find(ctx, near);
          Assert.Equal(tp.ID, found.ID);
          Assert.Equal(12f, found.TimeZone);
        }
        // This point is 0.025° of latitude from the nearest station, (-36.85, 174.75), and at this
        // canvas resolution Find must return nothing.
        var far = new GlobePoint(Angle.Deg(-36.875), Angle.Deg(174.75));
        Assert.Null(tides.Find(new Canvas(400, 400) { Center = far, Resolution = 0.01 }.GetContext(), far));

        tides.DeleteTidesFile();
        Assert.False(File.Exists(path));
      }
      finally
      {
        // Deletes the file again in case the test stopped before DeleteTidesFile, then restarts
        // tides so they run with no file and no stations.
        File.Delete(path);
        // As the host left it: no tide file (and no tide generator), so no stations.
        tides.ShutDown();
        Assert.True(tides.Initialize());
      }
    }

    // The vessel length follows the setup event; the picture size is a saved setting.
    [Fact]
    public void VesselSpecFollowsLengthEventAndKeepsPictureSize()
    {
      VesselSpecHandler vessel = SharedModuleManager.VesselSpecHandler;
      int pictureSize = vessel.PictureSize;
      try
      {
        // The handler takes the length straight from the setup event.
        EventMediatorFacade.Publish(new VesselStatisticsLengthChangedEventArgs(25));
        Assert.Equal(25, vessel.Length);

        vessel.PictureSize = 45;
        vessel.ShutDown();
        // After a restart PictureSize comes from the saved setting, while Length comes from
        // GlobalProperties and not from the event published above.
        Assert.True(vessel.Initialize());
        Assert.Equal(45, vessel.PictureSize);
        Assert.Equal(GlobalProperties.Instance.VesselStatisticsLength, vessel.Length);
      }
      finally
      {
        // Restores the saved picture size and restarts the handler so it is set up as before the
        // test.
        vessel.PictureSize = pictureSize;
        vessel.ShutDown();
        vessel.Initialize();
      }
    }

    // The five settings events set the navigation settings; guard zone changes are published.
    [Fact]
    public void NavSettingsFollowTheFiveSettingsEventsAndPublishGuardZoneChanges()
    {
      NavSettingsHandler nav = SharedModuleManager.NavSettingsHandler;
      using (var listener = new Listener())
      {
        try
        {
          EventMediatorFacade.Publish(new VesselStatisticsCruisingSpeedChangedEventArgs(Speed.Knots(12.5)));
          Assert.Equal(12.5, nav.CruisingSpeed.InKnots, 9);
          // A zero cruising speed is stored as 1 knot, not 0.
          EventMediatorFacade.Publish(new VesselStatisticsCruisingSpeedChangedEventArgs(Speed.Zero));
          Assert.Equal(1, nav.CruisingSpeed.InKnots, 9);
          EventMediatorFacade.Publish(new ChartingHighlightDangerChangedEventArgs(false));
          Assert.False(nav.ShowGZObjects);
          EventMediatorFacade.Publish(new NavigationPredictorLengthChangedEventArgs(8));
          // The predictor length is in minutes: 8 gives 8 × 60 = 480 seconds.
          Assert.Equal(480, nav.PredictorLineTime.InSeconds, 9);
          // The three events above change no guard zone value, so nothing has been published yet.
          Assert.Equal(0, listener.GuardZoneChanges);

          EventMediatorFacade.Publish(new ChartingGuardZoneAngleChangedEventArgs(45));
          // The event carries the full angle; the handler keeps half, so 45 gives 22.5°, and each
          // guard zone change publishes one event.
          Assert.Equal(22.5, nav.GuardZoneHalfAngle.InDeg, 9);
          Assert.Equal(1, listener.GuardZoneChanges);
          EventMediatorFacade.Publish(new ChartingGuardZonePredictionTimeChangedEventArgs(10));
          // The prediction time is in minutes as well: 10 gives 600 seconds.
          Assert.Equal(600, nav.LookAheadTime.InSeconds, 9);
          Assert.Equal(2, listener.GuardZoneChanges);
        }
        finally
        {
          // Initialize runs again so the handler is set up anew after the events published here.
          nav.Initialize();
        }
      }
    }

    // Mode changes publish UIModeChangedEventArgs.
    [Fact]
    public void UIModeChangesArePublished()
    {
      UIModeHandler ui = SharedModuleManager.UIModeHandler;
      // Kept so the mode can be put back afterwards.
      UIMode mode = ui.Mode;
      using (var listener = new Listener())
      {
        try
        {
          // Setting menu mode with notify publishes it even if the handler was already in menu
          // mode, which makes the four-event sequence below exact.
          ui.SetMenuModeAndNotify();
          // ToggleMode flips between Menu and Pane, publishes the new mode and returns it.
          Assert.Equal(UIMode.Pane, ui.ToggleMode());
          Assert.Equal(UIMode.Menu, ui.ToggleMode());
          ui.SetPaneModeAndNotify();
          Assert.Equal(UIMode.Pane, ui.Mode);
          Assert.Equal(new[] { UIMode.Menu, UIMode.Pane, UIMode.Menu, UIMode.Pane }, listener.Modes.ToArray());
        }
        finally
        {
          ui.Mode = mode;
        }
      }
    }

    // Device names and order per device, saved to UserNamedDevices.xml, loaded at Initialize.
    [Fact]
    public void UserNamedDevicesAreSavedAndLoadedAtInitialize()
    {
      UserNamedDevicesHandler devices = SharedModuleManager.UserNamedDevicesHandler;
      string path = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.User), "UserNamedDevices.xml");
      byte[] before = File.Exists(path) ? File.ReadAllBytes(path) : null;
      try
      {
        // UpdateDevice sets name and order for a category and device ID; the same ID under another
        // category is a separate entry.
        devices.UpdateDevice(DeviceCategoryType.Radar, "ChartsTest-1", "Mast radar", 2);
        devices.UpdateDevice(DeviceCategoryType.Sounder, "ChartsTest-1", "Transducer", 1);
        devices.ChangeDeviceName(DeviceCategoryType.Radar, "ChartsTest-1", "Bow radar");
        devices.ChangeDevicePrefferedOrder(DeviceCategoryType.Radar, "ChartsTest-1", 3);
        // The file exists before Initialize, so it was written by the update calls and not at
        // reload.
        Assert.True(File.Exists(path));

        // Reloads from UserNamedDevices.xml, so the checks below read the saved values.
        Assert.True(devices.Initialize());

        DeviceSaveInfo radar = devices.GetDevice(DeviceCategoryType.Radar, "ChartsTest-1");
        Assert.Equal("Bow radar", radar.DeviceName);
        Assert.Equal(3, radar.PrefferedOrder);
        Assert.Equal("Transducer", devices.GetDevice(DeviceCategoryType.Sounder, "ChartsTest-1").DeviceName);
        // A device ID known only under other categories gives null for a category it was never
        // given.
        Assert.Null(devices.GetDevice(DeviceCategoryType.AIS, "ChartsTest-1"));
        Assert.Contains(devices.GetDevicesByCategory(DeviceCategoryType.Radar), d => d.DeviceID == "ChartsTest-1");
      }
      finally
      {
        // Restores the file's previous bytes, or removes it if there was none, then reloads so the
        // handler matches the file.
        if (before == null)
          File.Delete(path);
        else
          File.WriteAllBytes(path, before);
        devices.Initialize();
      }
    }

    /// <summary>Saved settings of the types SettingsPanelConversions converts.</summary>
    class SavedQuantities
    {
      [Setting] public Angle Angle { get; set; }
      [Setting] public Speed Speed { get; set; }
      [Setting] public Duration Duration { get; set; }
      [Setting] public Distance Distance { get; set; }
    }

    // Angle, Speed, Duration and Distance settings are saved as text and read back.
    [Fact]
    public void SettingsPanelConversionsSaveAndReadBackQuantities()
    {
      // Values with fractions and a negative angle check that the text round trip keeps sign and
      // decimals.
      double deg = -12.5, knots = 7.25, seconds = 90, meters = 1234.5;
      var saved = new SavedQuantities();
      // Properties are assigned after Register so the manager records them; Unregister ends that.
      SettingsManager.Instance.Register(saved);
      saved.Angle = Angle.Deg(deg);
      saved.Speed = Speed.Knots(knots);
      saved.Duration = Duration.Seconds(seconds);
      saved.Distance = Distance.Meters(meters);
      SettingsManager.Instance.Unregister(saved);

      var read = new SavedQuantities();
      // Registering a fresh instance fills its [Setting] properties from the stored text.
      SettingsManager.Instance.Register(read);
      SettingsManager.Instance.Unregister(read);

      Assert.Equal(deg, read.Angle.InDeg, 9);
      Assert.Equal(knots, read.Speed.InKnots, 9);
      Assert.Equal(seconds, read.Duration.InSeconds, 9);
      Assert.Equal(meters, read.Distance.InMeters, 9);
    }

    // RaiseAlarm/ClearAlarm send the alarm commands to the model server.
    [Fact]
    public void RaiseAndClearAlarmGoThroughTheModelServer()
    {
      using (var listener = new Listener())
      {
        try
        {
          // The raise goes to the model server, which makes the alarm active in AlarmManager.
          SharedModuleManager.RaiseAlarm("ChartsTestAlarm", "3");
          Assert.True(AlarmManager.Instance.IsActive("ChartsTestAlarm"));
        }
        finally
        {
          // Cleared in finally so a failed check does not leave the alarm active for later tests.
          SharedModuleManager.ClearAlarm("ChartsTestAlarm");
        }
        Assert.False(AlarmManager.Instance.IsActive("ChartsTestAlarm"));
        // The listener sees exactly one active state followed by one inactive state for this
        // alarm.
        Assert.Equal(new[] { State.Active, State.Inactive }, listener.Alarms.ToArray());
      }
    }
  }
}
