// The start: the part of the suite's application (the host) that loads SharedLocalModules.
// It brings up the host's services, initialises every handler, gives them a chart canvas and a
// radar PPI, runs for the given seconds (or until Enter), saves the canvas and shuts down.
using System;
using System.Linq;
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

    /// <summary>The handlers, in the order the host brings them up.</summary>
    static ISharedModule[] Modules
    {
      get
      {
        return new ISharedModule[]
        {
          SharedModuleManager.ChartHandler,
          SharedModuleManager.Chart3DHandler,
          SharedModuleManager.VoyageHandler,
          SharedModuleManager.TrackHandler,
          SharedModuleManager.UserObjectHandler,
          SharedModuleManager.AnchorHandler,
          SharedModuleManager.RadarSpokeHandler,
          SharedModuleManager.RadarHandler,
          SharedModuleManager.RadarTargetHandler,
          SharedModuleManager.RouteHandler,
          SharedModuleManager.VesselSpecHandler,
          SharedModuleManager.NavSettingsHandler,
          SharedModuleManager.SelectionHandler,
          SharedModuleManager.TidesHandler,
          SharedModuleManager.LeaseHandler,
          SharedModuleManager.UserNamedDevicesHandler,
          SharedModuleManager.SounderHandler,
          SharedModuleManager.WeatherHandler,
          SharedModuleManager.AISHandler,
          SharedModuleManager.NMEA2000DataPacketHandler,
          SharedModuleManager.UIModeHandler
        };
      }
    }

    /// <summary>Brings the modules up as the host does; returns false when a handler failed.</summary>
    public static bool Start()
    {
      NetworkAvailabilityHandler.Instance.IsNetworkAvailable = true;
      MasterAvailabilityHandler.Instance.Enabled = true;

      bool ok = true;
      foreach (ISharedModule module in Modules)
        ok &= Report(module.GetType().Name, module.Initialize());

      foreach (ISharedModule module in Modules)
        module.HandleMasterAvailable();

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
      foreach (ISharedModule module in Modules.Reverse())
        module.ShutDown();
      Console.WriteLine("All modules shut down.");
    }

    static bool Report(string name, bool ok)
    {
      Console.WriteLine(name + ".Initialize: " + (ok ? "ok" : "FAILED"));
      return ok;
    }
  }
}
