using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SharedLocalModules.Tests
{
  /// <summary>The modules started once, as examples/Host starts them.</summary>
  public class HostFixture
  {
    public HostFixture()
    {
      Started = Host.Program.Start();
    }

    public bool Started { get; private set; }
  }

  /// <summary>Datagrams to the modules' UDP inputs on this machine.</summary>
  public static class Udp
  {
    public static void Send(int port, byte[] data)
    {
      using (var udp = new System.Net.Sockets.UdpClient())
        udp.Send(data, data.Length, "127.0.0.1", port);
    }

    /// <summary>One NMEA 2000 message on the bus: 4-byte little-endian PGN, then its data.</summary>
    public static void SendToBus(uint pgn, byte[] data)
    {
      byte[] datagram = new byte[4 + data.Length];
      System.BitConverter.GetBytes(pgn).CopyTo(datagram, 0);
      data.CopyTo(datagram, 4);
      Send(int.Parse(System.Configuration.ConfigurationManager.AppSettings["SimNetPort"] ?? "50200"), datagram);
    }
  }

  public static class Wait
  {
    /// <summary>Polls the condition until it holds or the time-out passes; false on time-out.</summary>
    public static bool Until(System.Func<bool> condition, int timeoutMs)
    {
      System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
      while (!condition())
      {
        if (watch.ElapsedMilliseconds > timeoutMs)
          return false;
        System.Threading.Thread.Sleep(20);
      }
      return true;
    }
  }

  [CollectionDefinition("Host")]
  public class HostCollection : ICollectionFixture<HostFixture> { }
}
