// The start: the part of the suite's application (the host) that loads SharedLocalModules.
// It brings up the host's services, initialises every handler, gives them a chart canvas and a
// radar PPI, runs for the given seconds (or until Enter), saves the canvas and shuts down.
using System;
using System.Threading;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Navsuite.SharedLocalModules;

namespace Host
{
  public static class Program
  {
    public static HostCanvas Canvas { get; private set; }
    public static HostPpi Ppi { get; private set; }

    public static int Main(string[] args)
    {
      Start();
      if (args.Length > 0)
        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[0])));
      else
      {
        Console.WriteLine("Running; press Enter to stop.");
        Console.ReadLine();
      }
      Canvas.Center = SharedModuleManager.VoyageHandler.Position;   // the chart view follows own ship
      Canvas.SavePng("canvas.png");
      Console.WriteLine("Canvas saved to canvas.png; spokes processed: " + Ppi.SpokesProcessed);
      Stop();
      return 0;
    }

    /// <summary>Brings the modules up as the host does; returns false when a handler failed.</summary>
    public static bool Start()
    {
      NetworkAvailabilityHandler.Instance.IsNetworkAvailable = true;
      MasterAvailabilityHandler.Instance.Enabled = true;

      bool ok = true;
      ok &= Report("ChartHandler", SharedModuleManager.ChartHandler.Initialize());
      ok &= Report("Chart3DHandler", SharedModuleManager.Chart3DHandler.Initialize());
      ok &= Report("VoyageHandler", SharedModuleManager.VoyageHandler.Initialize());
      ok &= Report("TrackHandler", SharedModuleManager.TrackHandler.Initialize());
      ok &= Report("UserObjectHandler", SharedModuleManager.UserObjectHandler.Initialize());
      ok &= Report("AnchorHandler", SharedModuleManager.AnchorHandler.Initialize());
      ok &= Report("RadarSpokeHandler", SharedModuleManager.RadarSpokeHandler.Initialize());
      ok &= Report("RadarHandler", SharedModuleManager.RadarHandler.Initialize());
      ok &= Report("RadarTargetHandler", SharedModuleManager.RadarTargetHandler.Initialize());
      ok &= Report("RouteHandler", SharedModuleManager.RouteHandler.Initialize());
      ok &= Report("VesselSpecHandler", SharedModuleManager.VesselSpecHandler.Initialize());
      ok &= Report("NavSettingsHandler", SharedModuleManager.NavSettingsHandler.Initialize());
      ok &= Report("SelectionHandler", SharedModuleManager.SelectionHandler.Initialize());
      ok &= Report("TidesHandler", SharedModuleManager.TidesHandler.Initialize());
      ok &= Report("LeaseHandler", SharedModuleManager.LeaseHandler.Initialize());
      ok &= Report("UserNamedDevicesHandler", SharedModuleManager.UserNamedDevicesHandler.Initialize());
      ok &= Report("SounderHandler", SharedModuleManager.SounderHandler.Initialize());
      ok &= Report("WeatherHandler", SharedModuleManager.WeatherHandler.Initialize());
      ok &= Report("AISHandler", SharedModuleManager.AISHandler.Initialize());
      ok &= Report("NMEA2000DataPacketHandler", SharedModuleManager.NMEA2000DataPacketHandler.Initialize());
      ok &= Report("UIModeHandler", SharedModuleManager.UIModeHandler.Initialize());

      SharedModuleManager.ChartHandler.HandleMasterAvailable();
      SharedModuleManager.Chart3DHandler.HandleMasterAvailable();
      SharedModuleManager.VoyageHandler.HandleMasterAvailable();
      SharedModuleManager.TrackHandler.HandleMasterAvailable();
      SharedModuleManager.UserObjectHandler.HandleMasterAvailable();
      SharedModuleManager.AnchorHandler.HandleMasterAvailable();
      SharedModuleManager.RadarSpokeHandler.HandleMasterAvailable();
      SharedModuleManager.RadarHandler.HandleMasterAvailable();
      SharedModuleManager.RadarTargetHandler.HandleMasterAvailable();
      SharedModuleManager.RouteHandler.HandleMasterAvailable();
      SharedModuleManager.VesselSpecHandler.HandleMasterAvailable();
      SharedModuleManager.NavSettingsHandler.HandleMasterAvailable();
      SharedModuleManager.SelectionHandler.HandleMasterAvailable();
      SharedModuleManager.TidesHandler.HandleMasterAvailable();
      SharedModuleManager.LeaseHandler.HandleMasterAvailable();
      SharedModuleManager.UserNamedDevicesHandler.HandleMasterAvailable();
      SharedModuleManager.SounderHandler.HandleMasterAvailable();
      SharedModuleManager.WeatherHandler.HandleMasterAvailable();
      SharedModuleManager.AISHandler.HandleMasterAvailable();
      SharedModuleManager.NMEA2000DataPacketHandler.HandleMasterAvailable();
      SharedModuleManager.UIModeHandler.HandleMasterAvailable();

      Canvas = new HostCanvas(800, 600);
      SharedModuleManager.AISHandler.AttachCanvas(Canvas);
      SharedModuleManager.RadarTargetHandler.AttachCanvas(Canvas);
      WeatherOverlaysFactory.CreateAll(Canvas);
      Ppi = new HostPpi();
      SharedModuleManager.RadarSpokeHandler.Attach(Ppi);
      SharedModuleManager.RadarSpokeHandler.ProcessSpokes = true;   // the radar pane is shown
      return ok;
    }

    public static void Stop()
    {
      SharedModuleManager.RadarSpokeHandler.Detach(Ppi);
      SharedModuleManager.UIModeHandler.ShutDown();
      SharedModuleManager.NMEA2000DataPacketHandler.ShutDown();
      SharedModuleManager.AISHandler.ShutDown();
      SharedModuleManager.WeatherHandler.ShutDown();
      SharedModuleManager.SounderHandler.ShutDown();
      SharedModuleManager.UserNamedDevicesHandler.ShutDown();
      SharedModuleManager.LeaseHandler.ShutDown();
      SharedModuleManager.TidesHandler.ShutDown();
      SharedModuleManager.SelectionHandler.ShutDown();
      SharedModuleManager.NavSettingsHandler.ShutDown();
      SharedModuleManager.VesselSpecHandler.ShutDown();
      SharedModuleManager.RouteHandler.ShutDown();
      SharedModuleManager.RadarTargetHandler.ShutDown();
      SharedModuleManager.RadarHandler.ShutDown();
      SharedModuleManager.RadarSpokeHandler.ShutDown();
      SharedModuleManager.AnchorHandler.ShutDown();
      SharedModuleManager.UserObjectHandler.ShutDown();
      SharedModuleManager.TrackHandler.ShutDown();
      SharedModuleManager.VoyageHandler.ShutDown();
      SharedModuleManager.Chart3DHandler.ShutDown();
      SharedModuleManager.ChartHandler.ShutDown();
      Console.WriteLine("All modules shut down.");
    }

    static bool Report(string name, bool ok)
    {
      Console.WriteLine(name + ".Initialize: " + (ok ? "ok" : "FAILED"));
      return ok;
    }
  }
}
