using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SharedLocalModules.Tests
{
  /// <summary>The modules started once, as examples/Host starts them.</summary>
  public class HostFixture
  {
    /// <summary>
    /// Runs once for every test class in the "Host" collection. A failed start is kept in Started
    /// so that each test class can assert it.
    /// </summary>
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
      // Four bytes of PGN plus the data. For example, 8 data bytes give a 12-byte datagram with
      // the data starting at offset 4.
      byte[] datagram = new byte[4 + data.Length];
      // BitConverter writes in the machine's byte order, which is the little-endian layout the bus
      // expects on little-endian hosts.
      BitConverter.GetBytes(pgn).CopyTo(datagram, 0);
      data.CopyTo(datagram, 4);
      // Uses port 50200 when the SimNetPort app setting is absent.
      Send(int.Parse(System.Configuration.ConfigurationManager.AppSettings["SimNetPort"] ?? "50200"), datagram);
    }

    /// <summary>The port of a radar or sounder client, from its settings ("client" + "Port").</summary>
    public static int Port<TSettings>(string client) where TSettings : SettingsDataSet
    {
      var settings = (SettingsDataSet)DataCache.Instance.GetDataSet(typeof(TSettings));
      // Reads the setting while holding the dataset's lock, so the read cannot overlap other code
      // that locks the same dataset.
      lock (settings)
        return int.Parse(settings.Setting.FindBySettingName(client + "Port").SettingDefaultValue);
    }

    public static byte[] Bytes(Action<BinaryWriter> write)
    {
      var stream = new MemoryStream();
      // Disposing the writer flushes it and closes the stream. MemoryStream.ToArray still works on
      // a closed stream.
      using (var w = new BinaryWriter(stream))
      {
        write(w);
      }
      return stream.ToArray();
    }

    /// <summary>A struct's bytes as the device sends it (a byte[] is taken as it is).</summary>
    public static byte[] StructBytes(object state)
    {
      byte[] body = state as byte[];
      if (body == null)
      {
        // Sized by the marshalled layout, which can differ from the managed size of the struct.
        body = new byte[Marshal.SizeOf(state)];
        // The buffer is pinned so the GC cannot move it while StructureToPtr writes through the
        // raw address.
        GCHandle h = GCHandle.Alloc(body, GCHandleType.Pinned);
        // Passes false because the buffer is new and holds no earlier structure to free.
        try { Marshal.StructureToPtr(state, h.AddrOfPinnedObject(), false); }
        finally { h.Free(); }
      }
      return body;
    }
  }

  /// <summary>A device's control port: the commands a control client sends (2-byte id, then the arguments).</summary>
  public sealed class CommandPort : IDisposable
  {
    readonly UdpClient _Udp;
    readonly List<KeyValuePair<DateTime, byte[]>> _Received = new List<KeyValuePair<DateTime, byte[]>>();

    public CommandPort(int port)
    {
      _Udp = new UdpClient();
      // Lets the bind succeed even when the address is still held by an earlier socket.
      _Udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
      _Udp.Client.Bind(new IPEndPoint(IPAddress.Loopback, port));
      new Thread(() =>
      {
        var from = new IPEndPoint(IPAddress.Any, 0);
        try
        {
          while (true)
          {
            // Blocks until a datagram arrives. Dispose closes the socket, which makes Receive
            // throw and ends the thread through the catch.
            byte[] data = _Udp.Receive(ref from);
            lock (_Received) _Received.Add(new KeyValuePair<DateTime, byte[]>(DateTime.UtcNow, data));
          }
        }
        catch (Exception) { }
      }) { IsBackground = true }.Start();
    }

    // The arguments of the next command with this id, or null.
    public byte[] Expect(int command, int timeoutMs = 3000)
    {
      byte[] found = null;
      Wait.Until(() =>
      {
        lock (_Received)
        {
          // The command id is the first two bytes. Only the first match is taken and removed, so
          // repeated calls see the same id in arrival order.
          int i = _Received.FindIndex(r => BitConverter.ToUInt16(r.Value, 0) == command);
          if (i >= 0)
          {
            found = _Received[i].Value;
            _Received.RemoveAt(i);
          }
        }
        return found != null;
      }, timeoutMs);
      // Drops the 2-byte id. Returns null when nothing arrived within the time-out.
      return found == null ? null : found.Skip(2).ToArray();
    }

    // Arrival times and arguments of the commands with this id received so far.
    public List<KeyValuePair<DateTime, byte[]>> Received(int command)
    {
      // Copies the matches without removing them, so a later Expect can still find them.
      lock (_Received)
        return _Received.Where(r => BitConverter.ToUInt16(r.Value, 0) == command)
          .Select(r => new KeyValuePair<DateTime, byte[]>(r.Key, r.Value.Skip(2).ToArray())).ToList();
    }

    public void Dispose()
    {
      _Udp.Close();
    }
  }

  public static class Wait
  {
    /// <summary>Polls the condition until it holds or the time-out passes; false on time-out.</summary>
    public static bool Until(Func<bool> condition, int timeoutMs)
    {
      var watch = System.Diagnostics.Stopwatch.StartNew();
      while (!condition())
      {
        // The condition is checked before the clock, so it is evaluated at least once even with a
        // zero time-out. Polling is every 20 ms.
        if (watch.ElapsedMilliseconds > timeoutMs)
          return false;
        Thread.Sleep(20);
      }
      return true;
    }
  }

  /// <summary>
  /// Every class marked [Collection("Host")] shares one HostFixture. Test parallelization is off
  /// for the whole assembly.
  /// </summary>
  [CollectionDefinition("Host")]
  public class HostCollection : ICollectionFixture<HostFixture> { }
}
