/*
 * Integration tests that drive the shared sounder handler over real UDP ports read from the host's
 * sounder network settings. Each test builds ping packets and state messages byte by byte and
 * sends them to the handler's receiver ports, then checks the events it raises and the state it
 * keeps, or listens on the control port and checks the bytes each command writes. All tests use
 * the one handler that SharedModuleManager exposes, so tests that change its state send the saved
 * states back in a finally block. The recorders subscribe on construction and unsubscribe on
 * Dispose, and lock their lists because tests read them while handler events add to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.PackagedEvents.PlatformEvents;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedLocalModules.Sounder;
using Torrimex.Navsuite.SounderCommon;
using Torrimex.Navsuite.UDPChannelDataListener;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>Sounder pings, state, control and watchdog.</summary>
  [Collection("Host")]
  public class SounderTests
  {
    /// <summary>
    /// The "Host" collection fixture is injected here, and no test may run before the host has
    /// started.
    /// </summary>
    public SounderTests(HostFixture host)
    {
      Assert.True(host.Started);
    }

    /// <summary>
    /// Read on each access, so every test and helper uses whatever handler the module manager
    /// holds.
    /// </summary>
    static SounderHandler Sounder => SharedModuleManager.SounderHandler;

    /// <summary>
    /// State message ids. They are above short.MaxValue (50177 is 0xC401), so unchecked makes them
    /// wrap to negative shorts. SendState then writes them as two bytes in machine order, e.g. 01
    /// C4 on little-endian.
    /// </summary>
    const short Mode = unchecked((short)50177), Setup = unchecked((short)50178), Properties = unchecked((short)50179),
      SensorData = unchecked((short)50180), SensorSetupData = unchecked((short)50181);

    #region pings

    [Fact]
    public void PingPacketRaisesAPingEventForEachPing()
    {
      // Frequency byte 0 gives High and 1 gives Low. Data length is samples times bits over 8:
      // 4×8/8 = 4 bytes for the first ping, 6×4/8 = 3 bytes for the second.
      using (var pings = new PingRecorder())
      {
        // high frequency at 8 bits a sample with two fish; low frequency at 4 bits a sample
        SendUdp("SounderSpokeReceiver", PingPacket(
          Ping(5000, 1234, 0, 10, 200, 8, 4, new byte[] { 9, 8, 7, 6 }, 300, 1, 450, 2),
          Ping(10000, 2500, 1, 20, 150, 4, 6, new byte[] { 0x21, 0x43, 0x65 })));
        // Both pings come in one packet, so two events are expected from a single send.
        Assert.True(WaitFor(() => pings.Count == 2));
        object[] high = pings[0], low = pings[1];
        // pingID, depth, maxAmplitude, noiseFloor, reserved, range, samples, frequency, shallow, data, fish
        Assert.Equal(new object[] { 1234, 200, 10, 0, 5000, 4, SounderPingFrequencys.High, false }, high.Skip(1).Take(8));
        Assert.Equal(new byte[] { 9, 8, 7, 6 }, high[9]);
        var fish = (Fish[])high[10];
        // The fish array always has six slots, and slots past the sent pairs read as zero depth
        // and size.
        Assert.Equal(6, fish.Length);
        Assert.Equal(new[] { 300, 450, 0, 0, 0, 0 }, fish.Select(f => f._Depth));
        Assert.Equal(new[] { 1, 2, 0, 0, 0, 0 }, fish.Select(f => f._Size));
        Assert.Equal(new object[] { 2500, 150, 20, 0, 10000, 6, SounderPingFrequencys.Low, false }, low.Skip(1).Take(8));
        Assert.Equal(new byte[] { 0x21, 0x43, 0x65 }, low[9]);
        // The first payload element goes up by one from one ping event to the next.
        Assert.Equal((int)high[0] + 1, (int)low[0]);
      }
    }

    [Fact]
    public void PingWithUnknownFrequencyEndsThePacketWithoutEvent()
    {
      using (var pings = new PingRecorder())
      {
        // Frequency byte 2 matches neither High nor Low. So ping 111 raises nothing, and ping 222
        // after it in the same packet is dropped too.
        SendUdp("SounderSpokeReceiver", PingPacket(
          Ping(5000, 111, 2, 10, 200, 8, 1, new byte[] { 1 }),
          Ping(5000, 222, 0, 10, 200, 8, 1, new byte[] { 1 })));
        // A second packet shows that the handler still takes pings after the bad one.
        SendUdp("SounderSpokeReceiver", PingPacket(Ping(5000, 333, 1, 10, 200, 8, 1, new byte[] { 1 })));
        Assert.True(WaitFor(() => pings.Count == 1));
        // Gives any late events from the first packet time to arrive before only 333 is accepted.
        Thread.Sleep(100);
        Assert.Equal(new[] { 333 }, pings.All.Select(p => (int)p[1]));
      }
    }

    #endregion

    #region state

    [Fact]
    public void StateMessagesAreDecodedIntoTheHandlersState()
    {
      // Saved so the finally block can send these states back for the tests that follow.
      var before = new object[] { Sounder.SounderMode, Sounder.SounderSetup, Sounder.SounderProperties, Sounder.Sensor, Sounder.SensorSetup };
      var changed = new List<object>();
      using (new StateRecorder(changed))
      {
        try
        {
          // Each sent value is one more than the current one, so every message differs from the
          // handler's state and raises a change event.
          byte depthStatus = (byte)(Sounder.SounderMode.DepthStatus + 1);
          // Mode bytes are sonar state, depth status and source type. State byte 1 is asserted
          // below as Running.
          SendState(Mode, new byte[] { 1, depthStatus, 3 });
          int range = Sounder.SounderSetup.RangeValue + 1000;
          // Setup is the int range followed by ten single-byte fields in the order the assertion
          // reads them.
          SendState(Setup, Udp.Bytes(w => { w.Write(range); w.Write(new byte[] { 1, 0, 2, 3, 4, 5, 1, 0, 7, 8 }); }));
          int deviceId = Sounder.SounderProperties.DeviceID + 1;
          // Properties are seven ints, one byte, then eight ints. The assertion checks the 4th to
          // 7th ints, the byte, and some of the later ints, with GWRevision read as a uint.
          SendState(Properties, Udp.Bytes(w =>
          {
            foreach (int v in new[] { deviceId, 2, 3, 20000, 200, 50, 64 }) w.Write(v);
            w.Write((byte)1);
            foreach (int v in new[] { 4, 5, 6, 7, 8, 9, 20240115, 1230 }) w.Write(v);
          }));
          int trip = Sounder.Sensor.TripDistanceInM + 1;
          // Sensor data is a support byte, then water speed, temperature, trip distance and total
          // distance as ints.
          SendState(SensorData, Udp.Bytes(w => { w.Write((byte)1); w.Write(55); w.Write(187); w.Write(trip); w.Write(99000); }));
          int calibration = Sounder.SensorSetup.SpeedCalibration + 1;
          // The temperature offset is sent as -5 to check that the signed value survives.
          SendState(SensorSetupData, Udp.Bytes(w => { w.Write(calibration); w.Write(20); w.Write(-5); }));

          // One event per message, in the order sent, since SendState pauses after each one.
          Assert.True(WaitFor(() => Count(changed) == 5));
          Assert.Equal(new[] { typeof(SounderMode), typeof(SounderSetup), typeof(SounderProperties), typeof(Sensor), typeof(SensorSetup) },
            changed.Select(c => c.GetType()));
          SounderMode mode = Sounder.SounderMode;
          Assert.Equal(new object[] { SonarStateEnum.Running, depthStatus, (byte)3 }, new object[] { mode.SonarState, mode.DepthStatus, mode.SourceType });
          SounderSetup setup = Sounder.SounderSetup;
          Assert.Equal(new object[] { range, (byte)1, (byte)0, (byte)2, (byte)3, (byte)4, (byte)5, (byte)1, (byte)0, (byte)7, (byte)8 },
            new object[] { setup.RangeValue, setup.AutoRange, setup.Frequency, setup.FishFilter, setup.FishSensitivity, setup.InterferenceFilter,
              setup.NoiseFilter, setup.ReceiverFilter, setup.PulseLength, setup.PulsePower, setup.PulseWidth });
          SounderProperties props = Sounder.SounderProperties;
          Assert.Equal(new object[] { deviceId, 20000, 200, 50, (byte)1, 4, 9u, 20240115, 1230 },
            new object[] { props.DeviceID, props.MaxRangeInCm, props.ActualHighFrequencyInKHz, props.ActualLowFrequencyInKHz,
              props.SonarDetailsSupported, props.SWProtocolVersion, props.GWRevision, props.SWBuildDate, props.SWBuildTime });
          Sensor sensor = Sounder.Sensor;
          Assert.Equal(new object[] { (byte)1, 55, 187, trip, 99000 },
            new object[] { sensor.DistanceDataSupported, sensor.WaterSpeedInMBy10, sensor.WaterTemperatureInDegBy10, sensor.TripDistanceInM, sensor.TotalDistanceInM });
          Assert.Equal(new[] { calibration, 20, -5 },
            new[] { Sounder.SensorSetup.SpeedCalibration, Sounder.SensorSetup.SpeedDampingFactor, Sounder.SensorSetup.WaterTemperatureOffset });
        }
        finally
        {
          Restore(before);
        }
      }
    }

    [Fact]
    public void StateMessageEqualToTheLastRaisesNoChange()
    {
      var before = new object[] { Sounder.SounderMode, Sounder.SounderSetup, Sounder.SounderProperties, Sounder.Sensor, Sounder.SensorSetup };
      SounderMode mode = Sounder.SounderMode;
      // One field of each state is changed, so the first Restore differs from the handler's state
      // and raises all five events.
      mode.SonarState = SonarStateEnum.Running;
      mode.SourceType++;
      SounderSetup setup = Sounder.SounderSetup;
      setup.PulseWidth++;
      SounderProperties props = Sounder.SounderProperties;
      props.GWRevision++;
      Sensor sensor = Sounder.Sensor;
      sensor.TotalDistanceInM++;
      SensorSetup sensorSetup = Sounder.SensorSetup;
      sensorSetup.WaterTemperatureOffset++;
      var states = new object[] { mode, setup, props, sensor, sensorSetup };
      var changed = new List<object>();
      using (new StateRecorder(changed))
      {
        try
        {
          Restore(states);
          Assert.True(WaitFor(() => Count(changed) == 5));
          // Cleared so that only events from the repeated sends below are counted.
          lock (changed) changed.Clear();
          // the same states again, then a changed sensor setup to know they were all handled
          Restore(states);
          // The altered sensor setup is sent last as a marker. Once its event arrives, the five
          // identical messages sent before it have been handled, so their lack of events is
          // meaningful.
          sensorSetup.SpeedDampingFactor++;
          Restore(new object[] { sensorSetup });
          Assert.True(WaitFor(() => Count(changed) == 1));
          Thread.Sleep(100);
          // Only the marker may have raised a change.
          Assert.Equal(sensorSetup, Assert.Single(changed));
        }
        finally
        {
          Restore(before);
        }
      }
    }

    #endregion

    #region control and watchdog

    /// <summary>
    /// Each row holds a name, the handler call, the expected message id, the argument bytes in hex
    /// after any 16-byte client identity, and whether that identity leads the data.
    /// </summary>
    public static IEnumerable<object[]> Commands()
    {
      // command, id, arguments after the client identity (when it has one), with identity
      yield return Cmd("SetDepthRange", s => s.SetDepthRange(true, 4000), 0xC103, "01A00F0000", true);
      yield return Cmd("SetPower", s => s.SetPower(true), 0xC100, "01");
      yield return Cmd("Ping", s => s.Ping(false), 0xC101, "00");
      yield return Cmd("SetFrequency", s => s.SetFrequency(1), 0xC106, "01", true);
      yield return Cmd("SetInterferenceFilter", s => s.SetInterferenceFilter(2), 0xC108, "02");
      yield return Cmd("SetPulsePower", s => s.SetPulsePower(3), 0xC109, "03");
      yield return Cmd("SetPulseLength", s => s.SetPulseLength(true), 0xC10A, "01");
      yield return Cmd("SetNoiseFilter", s => s.SetNoiseFilter(4), 0xC10B, "04");
      yield return Cmd("SetReceiverFilter", s => s.SetReceiverFilter(true), 0xC10C, "01");
      // "Fishing" as ASCII (7 bytes) padded with 25 zero bytes (50 hex digits), so the text field
      // is 32 bytes.
      yield return Cmd("SetUseMode", s => s.SetUseMode("Fishing"), 0xC110, "46697368696E67" + new string('0', 50));
      yield return Cmd("SetOverrangeForAutorange", s => s.SetOverrangeForAutorange(20), 0xC120, "14000000");
      // Both keel depth calls share id 0xC130 and a leading int 1, and differ only in the depth
      // value.
      yield return Cmd("SetSounderDephBelowKeel", s => s.SetSounderDephBelowKeel(150), 0xC130, "0100000096000000");
      yield return Cmd("SounderDepthBelowKeel", s => s.SounderDepthBelowKeel(160), 0xC130, "01000000A0000000");
      yield return Cmd("Set9173Reset", s => s.Set9173Reset(), 0xC302, "");
      // 0x0100007F goes out little-endian as 7F000001, and the mask 0x00FFFFFF goes out as
      // FFFFFF00.
      yield return Cmd("SetNetworkAddress", s => s.SetNetworkAddress(0x0100007F, 0x00FFFFFF), 0xC303, "7F000001FFFFFF00");
      yield return Cmd("QueryAllSounder", s => s.QueryAllSounder(), 0xC201, "");
      yield return Cmd("QueryMode", s => s.QueryMode(), 0xC202, "");
      yield return Cmd("QuerySetup", s => s.QuerySetup(), 0xC203, "");
      yield return Cmd("QueryProperties", s => s.QueryProperties(), 0xC204, "");
      yield return Cmd("QueryConfiguration", s => s.QueryConfiguration(), 0xC205, "");
      yield return Cmd("QueryDiagnostics", s => s.QueryDiagnostics(), 0xC206, "");
      yield return Cmd("QueryMeasurementDiagnostics", s => s.QueryMeasurementDiagnostics(), 0xC207, "");
      yield return Cmd("QueryAdvancedSetup", s => s.QueryAdvancedSetup(), 0xC208, "00");
      yield return Cmd("SetSimulationMode", s => s.SetSimulationMode(true), 0xCC01, "01");
      // Shares 0xCC01 with SetSimulationMode, but writes two ints (selector 2, then the flag)
      // instead of one byte.
      yield return Cmd("DebugConnection", s => s.DebugConnection(true), 0xCC01, "0200000001000000");
      yield return Cmd("SetAlarmStatus", s => s.SetAlarmStatus(5, 2, 1), 0xC2A0, "050200000001000000");
      yield return Cmd("AlarmControl", s => s.AlarmControl(6, 3, 0), 0xC2A0, "060300000000000000");
      // The five calibration calls share 0xC140. A leading int selects 0 to 4, then comes the
      // value, e.g. -15 as F1FFFFFF in two's complement.
      yield return Cmd("SpeedCalibration", s => s.SpeedCalibration(105), 0xC140, "0000000069000000");
      yield return Cmd("SpeedDamping", s => s.SpeedDamping(3), 0xC140, "0100000003000000");
      yield return Cmd("FuelCalibration", s => s.FuelCalibration(98), 0xC140, "0200000062000000");
      yield return Cmd("FuelDamping", s => s.FuelDamping(4), 0xC140, "0300000004000000");
      yield return Cmd("TemperatureOffset", s => s.TemperatureOffset(-15), 0xC140, "04000000F1FFFFFF");
    }

    static object[] Cmd(string name, Action<SounderHandler> call, int id, string args, bool identity = false)
    {
      return new object[] { name, call, id, args, identity };
    }

    [Theory]
    [MemberData(nameof(Commands))]
    public void CommandGoesToTheControlAddress(string name, Action<SounderHandler> call, int id, string args, bool identity)
    {
      // The listener is opened before the call so the command is not missed.
      using (var sounder = new CommandPort(Port("SounderControl")))
      {
        call(Sounder);
        byte[] data = sounder.Expect(id);
        Assert.True(data != null, name + " sent nothing");
        // The identity, when present, is the first 16 bytes, so only the rest is compared with the
        // expected hex.
        Assert.Equal(args, Hex(data.Skip(identity ? 16 : 0)));
        if (identity)
          Assert.Equal(Identity(sounder), new Guid(data.Take(16).ToArray()));
      }
    }

    [Fact]
    public void CommandsGoOnlyWhileTheNetworkIsUp()
    {
      using (var sounder = new CommandPort(Port("SounderControl")))
      {
        NetworkAvailabilityHandler.Instance.IsNetworkAvailable = false;
        try
        {
          // Turning the network off must stop the handler listening before a command is tried.
          Assert.False(Sounder.IsListening);
          Sounder.SetPulsePower(11);
        }
        finally
        {
          NetworkAvailabilityHandler.Instance.IsNetworkAvailable = true;
        }
        Assert.True(Sounder.IsListening);
        Sounder.SetPulsePower(12);
        // The call made while the network was down (11, hex 0B) must not reach the port, and the
        // 0xC109 seen carries 12 (0C).
        Assert.Equal("0C", Hex(sounder.Expect(0xC109)));
      }
    }

    [Fact]
    public void KeepAliveGoesEvery2500ms()
    {
      using (var sounder = new CommandPort(Port("SounderControl")))
      {
        // Taken first so that beats can be told apart by payload. Only beats carrying this
        // handler's GUID are counted.
        Guid identity = Identity(sounder);
        // 5.4 s leaves room for at least two beats at a 2.5 s period.
        Thread.Sleep(5400);
        // each watchdog thread of the handler beats every 2.5 s
        List<DateTime> beats = sounder.Received(0xC1A0).Where(r => new Guid(r.Value) == identity).Select(r => r.Key).ToList();
        Assert.True(beats.Count >= 2);
        // Each beat needs another beat 2500 ± 300 ms from it, e.g. beats at 0.1 s and 2.6 s pass,
        // but a lone beat fails.
        Assert.All(beats, t => Assert.Contains(beats, u => Math.Abs(Math.Abs((u - t).TotalMilliseconds) - 2500) < 300));
      }
    }

    [Fact]
    public void WatchdogReportsStartingWhenModeAndPingsStopAndRunningWhenTheyReturn()
    {
      SounderMode before = Sounder.SounderMode;
      var modes = new List<SounderMode>();
      SounderHandler.SounderModeDelegate record = (s, m) => { lock (modes) modes.Add(m); };
      Sounder.OnSounderModeEventHandler += record;
      try
      {
        // A Running mode and an empty ping packet refresh both the watchdog and the spoke data, so
        // both "no data" flags clear.
        SendState(Mode, new byte[] { (byte)SonarStateEnum.Running, Sounder.SounderMode.DepthStatus, Sounder.SounderMode.SourceType });
        SendUdp("SounderSpokeReceiver", PingPacket());
        Assert.True(WaitFor(() => !Sounder.NoWatchDogDataFromServer && !Sounder.NoSpokeDataFromServer));
        // With nothing more sent, both flags must set within 12 s.
        Assert.True(WaitFor(() => Sounder.NoWatchDogDataFromServer && Sounder.NoSpokeDataFromServer, 12000));
        lock (modes)
          Assert.Contains(modes, m => m.SonarState == SonarStateEnum.Starting);
        // The last watchdog time is not refreshed while nothing arrives.
        Assert.True(DateTime.Now - Sounder.LastServerWatchDogReceivedTime > TimeSpan.FromSeconds(5));
        lock (modes) modes.Clear();
        // A fresh Running mode message must bring the reported state back to Running.
        SendState(Mode, new byte[] { (byte)SonarStateEnum.Running, before.DepthStatus, before.SourceType });   // the sounder is back
        Assert.True(WaitFor(() => { lock (modes) return modes.Any(m => m.SonarState == SonarStateEnum.Running); }));
      }
      finally
      {
        Sounder.OnSounderModeEventHandler -= record;
        Restore(new object[] { before });
      }
    }

    [Fact]
    public void SettingsRefreshMovesTheClientsToTheNewAddresses()
    {
      const int shift = 3100;
      // Moves every port setting up by 3100 in the cache. Port() reads the same settings, so later
      // sends and listens use the new ports.
      DataCache.Instance.AccessDataCache(new PortShift(shift));
      try
      {
        using (var pings = new PingRecorder())
        using (var sounder = new CommandPort(Port("SounderControl")))
        {
          // A ping on the moved receiver port shows that the handler's client followed the change.
          SendUdp("SounderSpokeReceiver", PingPacket(Ping(3000, 777, 0, 1, 2, 8, 1, new byte[] { 5 })));
          Assert.True(WaitFor(() => pings.Count == 1));
          Assert.Equal(777, pings[0][1]);
          Sounder.QueryMode();
          Assert.NotNull(sounder.Expect(0xC202));
          var changed = new List<object>();
          using (new StateRecorder(changed))
          {
            SensorSetup before = Sounder.SensorSetup;
            // Only the temperature offset differs, which forces a change event through the moved
            // state port.
            SendState(SensorSetupData, Udp.Bytes(w => { w.Write(before.SpeedCalibration); w.Write(before.SpeedDampingFactor); w.Write(before.WaterTemperatureOffset + 1); }));
            Assert.True(WaitFor(() => Count(changed) == 1));
            Restore(new object[] { before });
          }
        }
      }
      finally
      {
        // In finally, so the ports go back even if an assertion fails.
        DataCache.Instance.AccessDataCache(new PortShift(-shift));
      }
      // After the shift back, the control client must work on the original port again.
      using (var sounder = new CommandPort(Port("SounderControl")))
      {
        Sounder.QueryMode();
        Assert.NotNull(sounder.Expect(0xC202));
      }
    }

    #endregion

    #region input and helpers

    /// <summary>
    /// Looks up the named client's port in the sounder network settings, so it follows any shift
    /// made by PortShift.
    /// </summary>
    static int Port(string client) => Udp.Port<SounderNetworkSettings>(client);

    static void SendUdp(string client, byte[] data)
    {
      Udp.Send(Port(client), data);
    }

    // A state message: 2-byte id, then the data.
    static void SendState(short id, byte[] data)
    {
      SendUdp("SounderState", BitConverter.GetBytes(id).Concat(data).ToArray());
      // Gives the handler time to take each message before the next one, so events arrive in send
      // order.
      Thread.Sleep(20);
    }

    // Sends the states back as they were (a state equal to the handler's raises nothing).
    static void Restore(object[] states)
    {
      // Maps each state type to its message id. A type not listed here throws
      // KeyNotFoundException.
      var ids = new Dictionary<Type, short>
      {
        { typeof(SounderMode), Mode }, { typeof(SounderSetup), Setup }, { typeof(SounderProperties), Properties },
        { typeof(Sensor), SensorData }, { typeof(SensorSetup), SensorSetupData }
      };
      foreach (object state in states)
        SendState(ids[state.GetType()], Udp.StructBytes(state));
    }

    // A ping packet: 8-byte header (version, server, byte order, ping count, max length), then the pings.
    static byte[] PingPacket(params byte[][] pings)
    {
      return Udp.Bytes(w =>
      {
        // Header fields: version 1, server 1, byte order 0, ping count as one byte (so at most 255
        // pings), and max length 2000.
        w.Write((short)1); w.Write((short)1); w.Write((byte)0); w.Write((byte)pings.Length); w.Write((short)2000);
        foreach (byte[] p in pings) w.Write(p);
      });
    }

    // A ping: header (range, samples, depth, frequency, noise floor, max amplitude, depth status), details
    // (version, sequence, source, bits a sample, mm a sample), 6 fish (depth, size, frequency) and their count,
    // then the samples. fish: depth and size pairs.
    static byte[] Ping(int range, int depth, byte frequency, byte noiseFloor, byte maxAmplitude, byte bits, int samples, byte[] data, params int[] fish)
    {
      return Udp.Bytes(w =>
      {
        // Range, samples and depth are ints. Frequency, noise floor, max amplitude and depth
        // status are single bytes.
        w.Write(range); w.Write(samples); w.Write(depth); w.Write(frequency); w.Write(noiseFloor); w.Write(maxAmplitude); w.Write((byte)0);
        w.Write((short)1); w.Write((short)7); w.Write((byte)0); w.Write(bits); w.Write((short)50);
        // All six fish slots are always written as three ints. Slots past the given pairs, and
        // every fish frequency, are zero.
        for (int f = 0; f < 6; f++)
        {
          w.Write(2 * f < fish.Length ? fish[2 * f] : 0); w.Write(2 * f < fish.Length ? fish[2 * f + 1] : 0); w.Write(0);
        }
        // The fish count is the number of pairs, e.g. four values give 2.
        w.Write(fish.Length / 2);
        // Raw sample bytes. The caller must make their length match samples × bits / 8.
        w.Write(data);
      });
    }

    static string Hex(IEnumerable<byte> data)
    {
      // Two uppercase hex digits per byte, and an empty sequence gives "".
      return string.Concat(data.Select(b => b.ToString("X2")));
    }

    // The handler's client identity, from the depth range command it sends (only this process calls it).
    static Guid Identity(CommandPort sounder)
    {
      // Sends a real depth range command (off, 2000) as a side effect. Its first 16 bytes are the
      // identity.
      Sounder.SetDepthRange(false, 2000);
      return new Guid(sounder.Expect(0xC103).Take(16).ToArray());
    }

    static int Count<T>(List<T> list)
    {
      // Locks on the list itself, the same object that StateRecorder locks when adding.
      lock (list) return list.Count;
    }

    /// <summary>
    /// Polls the condition for up to 3 s by default.
    /// </summary>
    static bool WaitFor(Func<bool> condition, int timeoutMs = 3000) => Wait.Until(condition, timeoutMs);

    // Moves every sounder port (normal and simulator) by shift, as the host's settings would.
    sealed class PortShift : BaseCacheAccessor
    {
      readonly int _Shift;

      public PortShift(int shift)
      {
        _Shift = shift;
        // The required data set name decides which cached data set AccessCache receives.
        _RequiredDataSetName = typeof(SounderNetworkSettings).FullName;
      }

      public override object AccessCache(DataSet dataSet)
      {
        // Only settings whose names end in "Port" are shifted. int.Parse throws if such a value is
        // not numeric.
        foreach (SettingsDataSet.SettingRow row in ((SounderNetworkSettings)dataSet).Setting.Rows)
          if (row.SettingName.EndsWith("Port"))
            row.SettingDefaultValue = (int.Parse(row.SettingDefaultValue) + _Shift).ToString();
        return null;
      }
    }

    // Records the pings the handler raises.
    sealed class PingRecorder : IDisposable
    {
      readonly List<object[]> _Pings = new List<object[]>();

      public PingRecorder() { Sounder.OnSounderPingEvent += OnPing; }

      public void Dispose() { Sounder.OnSounderPingEvent -= OnPing; }

      /// <summary>
      /// Stores the event's payload array, laid out as the ping tests index it.
      /// </summary>
      void OnPing(object sender, SounderPingEventArgs args) { lock (_Pings) _Pings.Add(args.Payload); }

      public int Count { get { lock (_Pings) return _Pings.Count; } }

      public object[] this[int i] { get { lock (_Pings) return _Pings[i]; } }

      /// <summary>
      /// Returns a copy, so callers can enumerate it without holding the lock.
      /// </summary>
      public List<object[]> All { get { lock (_Pings) return _Pings.ToList(); } }
    }

    // Records the state change events the handler raises.
    sealed class StateRecorder : IDisposable
    {
      /// <summary>
      /// The list is owned by the test, which reads it through Count while events add to it.
      /// </summary>
      readonly List<object> _Changed;

      public StateRecorder(List<object> changed)
      {
        _Changed = changed;
        Sounder.OnSounderModeEventHandler += OnMode;
        Sounder.OnSounderSetupEventHandler += OnSetup;
        Sounder.OnSounderPropertiesEventHandler += OnProperties;
        Sounder.OnSounderSensorEventHandler += OnSensor;
        Sounder.OnSounderSensorSetupEventHandler += OnSensorSetup;
      }

      void Add(object state) { lock (_Changed) _Changed.Add(state); }
      // not the watchdog's report (a fresh mode: Starting, nothing else)
      void OnMode(object s, SounderMode m) { if (!m.Equals(new SounderMode())) Add(m); }
      void OnSetup(object s, SounderSetup m) { Add(m); }
      void OnProperties(object s, SounderProperties m) { Add(m); }
      void OnSensor(object s, Sensor m) { Add(m); }
      void OnSensorSetup(object s, SensorSetup m) { Add(m); }

      /// <summary>
      /// Unsubscribes all five handlers, so later tests on the shared handler do not fill this
      /// list.
      /// </summary>
      public void Dispose()
      {
        Sounder.OnSounderModeEventHandler -= OnMode;
        Sounder.OnSounderSetupEventHandler -= OnSetup;
        Sounder.OnSounderPropertiesEventHandler -= OnProperties;
        Sounder.OnSounderSensorEventHandler -= OnSensor;
        Sounder.OnSounderSensorSetupEventHandler -= OnSensorSetup;
      }
    }

    #endregion
  }
}
