/*
 * Tests that drive the NMEA 2000 module running in the shared host, in two directions. On input, a
 * raw frame goes to the bus with Send, and Poll waits until the SimNet variables it feeds are
 * valid; their decoded values are then compared. On output, client channels are set with
 * navigation values, and the transmit-side integers and status bytes are read back through
 * SimNetDllImport. SimNet variables and channels are process-wide state. So each test first clears
 * or sets the Valid flags it watches, uses instance numbers that other tests do not use, and, on
 * the output side, clears the channels it set in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Torrimex.Navsuite.ClientChannelHandling;
using Torrimex.Navsuite.ClientChannels;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.VoyageControl;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>NMEA 2000 bus frames to SimNet variables, navigation data to the bus.</summary>
  [Collection("Host")]
  public class Nmea2000Tests
  {
    /// <summary>
    /// Bit masks tested against the transmit status byte that Status returns: Valid marks a sent
    /// value as usable, and Magnetic marks a bearing as magnetic rather than true.
    /// </summary>
    const byte Valid = 0x01;
    const byte Magnetic = 0x20;

    /// <summary>
    /// xUnit passes in the collection fixture; the assert makes every test in the class fail at
    /// once if the host did not start.
    /// </summary>
    public Nmea2000Tests(HostFixture host)
    {
      Assert.True(host.Started);
    }

    #region input

    // Frames built as the decoders read them (little-endian, PGN resolutions); expected values as
    // "channel=value", value being raw / Scale (temperatures in °C, rudder in degrees).
    [Theory]
    [InlineData(127488u, "01 70 17 78 00 05 FF FF", "Engine.Speed#1=1500;Engine.BoostPressure#1=120;Engine.TiltTrim#1=5")]
    [InlineData(127488u, "02 70 17 78 00 FB FF FF", "Engine.TiltTrim#2=-5")]
    [InlineData(127489u, "01 5E 01 2F 0E E7 8B 8C 05 7D 00 20 C9 43 00 5A 00 2C 01 FF 03 00 01 00 37 3C",
      "Engine.OilPressure#1=350;Engine.OilTemp#1=89.95;Engine.Temp#1=85;Engine.AlternatorPotential#1=14.2;Engine.FuelRate#1=12.5;" +
      "Engine.TotalHours#1=1234;Engine.CoolantPressure#1=90;Engine.FuelPressure#1=300;Engine.PercentLoad#1=55;Engine.PercentTorque#1=60")]
    [InlineData(127493u, "02 01 08 07 67 0D 04 FF", "Transmission.Gear#2=1;Transmission.OilPressure#2=1800;Transmission.OilTemp#2=69.95;Transmission.Status#2=4")]
    [InlineData(127245u, "00 02 D1 06 97 FC FF FF", "Rudder.DirectionOrder#0=2;Rudder.AngleOrder#0=9.998;Rudder.Position#0=-5.002")]
    [InlineData(127505u, "03 3E 49 D0 07 00 00 FF", "Tank.FuelLevel#3=75;Tank.Capacity#3=200")]
    [InlineData(127505u, "11 D4 30 DC 05 00 00 FF", "Tank.FreshWaterLevel#1=50;Tank.Capacity#1=150")]
    [InlineData(127505u, "42 A8 61 10 27 00 00 FF", "Tank.OilLevel#2=100;Tank.Capacity#2=1000")]
    [InlineData(127505u, "24 C4 09 E8 03 00 00 FF", "Tank.WasteWaterLevel#4=10;Tank.Capacity#4=100")]
    [InlineData(127505u, "55 00 00 64 00 00 00 FF", "Tank.SewageLevel#5=0;Tank.Capacity#5=10")]
    [InlineData(127508u, "00 04 05 37 00 77 74 07", "Battery.Voltage#0=12.84;Battery.Current#0=5.5;Battery.Temp#0=25")]
    public void BusFrameSetsItsSimNetVariables(uint pgn, string frame, string expected)
    {
      // Turns "channel=value" pairs into variable→expected value, for example
      // "Engine.Speed#1=1500" gives Var("Engine.Speed#1") → 1500; a channel listed twice would
      // make ToDictionary throw.
      var vars = expected.Split(';').Select(e => e.Split('=')).ToDictionary(e => Var(e[0]), e => double.Parse(e[1]));
      foreach (var v in vars.Keys)
      {
        // Clearing Valid first means the poll below can only succeed through this frame, not
        // through a value left by an earlier test.
        v.Valid = false;
      }

      // Worked examples: in the first case bytes 70 17 are 0x1770 = 6000, expected 1500 (scale 4);
      // FB is -5 as a signed byte; battery 77 74 is 29815, which is 298.15 K = 25 °C; rudder D1 06
      // is 1745, which is 0.1745 rad = 9.998°. In the tank cases the first byte holds the instance
      // in its low nibble and the fluid type in its high nibble.
      Send(pgn, frame);

      // Poll gives the decoder up to its default 2000 ms to mark every listed variable valid.
      Assert.True(Poll(() => vars.Keys.All(v => v.Valid)), "not all variables set valid");
      foreach (var v in vars)
      {
        // Values are compared to three decimal places, which absorbs the rounding left by scaling,
        // as in 89.95 °C or 9.998°.
        Assert.Equal(v.Value, v.Key.Value, 3);
      }
    }

    [Fact]
    public void SatelliteFrameGivesSatelliteInfosWithStatusText()
    {
      // The satellite list is a single global variable, so its Valid flag is reset before the
      // frame is sent.
      SimVarSatellites sats = SimNetVariables.varSatellites;
      sats.Valid = false;

      // SID 9, mode 1, 2 SVs: PRN 12 elev 0.7854 rad az 1.5708 rad SNR 42 dB status 2 (used);
      // PRN 5 elev 0.1745 rad az 3.4907 rad SNR 20 dB status 0 (tracked, not used)
      Send(129540, "09 01 02 0C AE 1E 5C 3D 68 10 00 00 00 00 02 05 D1 06 5B 88 D0 07 00 00 00 00 00");

      Assert.True(Poll(() => sats.Valid));
      Assert.Equal(2, sats.Value.Length);
      // Each array holds PRN, elevation, azimuth and SNR of one satellite, in the order the frame
      // lists them; SNR bytes 68 10 are 4200, which gives 42 dB.
      Assert.Equal(new[] { 12, 44, 89, 42 }, new[] { sats.Value[0].SatNumber, sats.Value[0].Elevation, sats.Value[0].Azimuth, sats.Value[0].Signal });
      Assert.Equal("_satelliteStatusInUse", sats.Value[0].Status);
      Assert.Equal(new[] { 5, 9, 198, 20 }, new[] { sats.Value[1].SatNumber, sats.Value[1].Elevation, sats.Value[1].Azimuth, sats.Value[1].Signal });
      Assert.Equal("_satelliteStatusSpare", sats.Value[1].Status);
      Assert.True(sats.Value[0].Valid && sats.Value[1].Valid);
    }

    // The "not available" codes (and values out of range) leave the variable invalid, while the
    // other fields of the same frame are valid.
    [Theory]
    [InlineData(127488u, "06 FF FF 78 00 05 FF FF", "Engine.Speed#6", "Engine.BoostPressure#6")]
    [InlineData(127488u, "07 70 17 78 00 7F FF FF", "Engine.TiltTrim#7", "Engine.Speed#7")]
    [InlineData(127489u, "06 5E 01 2F 0E E7 8B 8C 05 FF 7F 20 C9 43 00 5A 00 2C 01 FF 03 00 01 00 7F 3C", "Engine.FuelRate#6", "Engine.AlternatorPotential#6")]
    [InlineData(127489u, "07 5E 01 2F 0E E7 8B 8C 05 7D 00 20 C9 43 00 5A 00 2C 01 FF 03 00 01 00 37 FF", "Engine.PercentTorque#7", "Engine.PercentLoad#7")]
    [InlineData(127489u, "08 5E 01 2F 0E E7 8B 8C 05 7D 00 FF FF FF FF 5A 00 2C 01 FF 03 00 01 00 37 3C", "Engine.TotalHours#8", "Engine.OilPressure#8")]
    [InlineData(127508u, "05 04 05 37 00 FF FF 07", "Battery.Temp#5", "Battery.Voltage#5")]
    [InlineData(127245u, "06 02 FF 7F 97 FC FF FF", "Rudder.AngleOrder#6", "Rudder.Position#6")]
    [InlineData(127505u, "06 FF 7F D0 07 00 00 FF", "Tank.FuelLevel#6", "Tank.Capacity#6")]
    [InlineData(127508u, "06 FF 7F 37 00 77 74 07", "Battery.Voltage#6", "Battery.Current#6")]
    public void NotAvailableFieldIsInvalid(uint pgn, string frame, string invalid, string valid)
    {
      // Each frame puts a not-available pattern in one field, such as FF FF in an unsigned word,
      // 7F in a signed byte or FF 7F in a signed word, and a real value in another. The two
      // variables start in the opposite state to the one expected.
      SimVarNumMultyInstance bad = Var(invalid), good = Var(valid);
      bad.Valid = true;
      good.Valid = false;

      Send(pgn, frame);

      // The valid field is awaited first, as proof that the frame has been decoded, before the
      // invalid one is checked.
      Assert.True(Poll(() => good.Valid));
      Assert.True(Poll(() => !bad.Valid));   // the decoder may set the fields in either order
    }

    // A satellite frame with a null/error mode or fewer bytes than its SV count needs is refused.
    [Theory]
    [InlineData("09 03 01 0C AE 1E 5C 3D 68 10 00 00 00 00 02")]
    [InlineData("09 02 01 0C AE 1E 5C 3D 68 10 00 00 00 00 02")]
    [InlineData("09 01 02 0C AE 1E 5C 3D 68 10 00 00 00 00 02")]
    public void BadSatelliteFrameIsInvalid(string frame)
    {
      // The battery frame for instance 8 serves as a marker: once it has been handled, the
      // satellite frame sent before it is taken to have been handled as well.
      SimVarSatellites sats = SimNetVariables.varSatellites;
      SimVarNumMultyInstance marker = Var("Battery.Voltage#8");
      sats.Valid = true;
      marker.Valid = false;

      // SV records are 12 bytes after a 3-byte header. The first two frames carry modes 3 and 2,
      // and the last one declares 2 SVs but carries the bytes of only one (15 bytes instead of
      // 27).
      Send(129540, frame);
      Send(127508, "08 04 05 37 00 77 74 07");

      Assert.True(Poll(() => marker.Valid));
      // This is checked once, without polling, because the marker has already shown that the frame
      // was processed.
      Assert.False(sats.Valid);
    }

    // A fluid type without a variable (live well) sets neither level nor capacity.
    [Fact]
    public void UnhandledFluidTypeSetsNothing()
    {
      SimVarNumMultyInstance capacity = Var("Tank.Capacity#7"), marker = Var("Battery.Voltage#7");
      capacity.Valid = false;
      marker.Valid = false;

      // The first byte 37 gives instance 7 with fluid type 3.
      Send(127505, "37 3E 49 D0 07 00 00 FF");
      Send(127508, "07 04 05 37 00 77 74 07");

      Assert.True(Poll(() => marker.Valid));
      Assert.False(capacity.Valid);
    }

    // The handler hands a PGN only to a decoder of its frame kind: 127488 is a single frame.
    [Fact]
    public void FramePassedOnlyToDecoderOfItsKind()
    {
      SimVarNumMultyInstance speed = Var("Engine.Speed#9"), marker = Var("Battery.Voltage#9");
      speed.Valid = false;
      marker.Valid = false;

      // The frame is 9 bytes instead of the 8 of a single frame, so the handler does not pass it
      // to the 127488 decoder and Engine.Speed#9 stays invalid.
      Send(127488, "09 70 17 78 00 05 FF FF FF");
      Send(127508, "09 04 05 37 00 77 74 07");

      Assert.True(Poll(() => marker.Valid));
      Assert.False(speed.Valid);
    }

    [Fact]
    public void VariableNotRefreshedFor5sBecomesInvalid()
    {
      // Instance 10 is used only here, so no other frame can refresh the variable while its expiry
      // is being timed.
      SimVarNumMultyInstance current = Var("Battery.Current#10");
      double lasted = 0;
      for (int frame = 0; frame < 2; frame++)   // the second frame comes just after a time-out check
      {
        Send(127508, "0A 04 05 37 00 77 74 07");
        Assert.True(Poll(() => current.Valid));
        DateTime set = DateTime.Now;
        // The wait allows up to 12 s for the variable to lapse, well beyond the expected 5 s
        // lifetime.
        Assert.True(Poll(() => !current.Valid, 12000));
        lasted = (DateTime.Now - set).TotalMilliseconds;
      }
      // Only the second measured lifetime is checked. It must fall between 4.9 and 6.5 s, which
      // leaves room for the interval of the time-out check.
      Assert.InRange(lasted, 4900, 6500);
    }

    [Fact]
    public void SuspendStopsAndResumeRestartsListening()
    {
      SimVarNumMultyInstance voltage = Var("Battery.Voltage#11");
      voltage.Valid = false;
      try
      {
        // While suspended, the handler must not decode the frame below; 300 ms without the
        // variable becoming valid is taken as proof.
        SharedModuleManager.NMEA2000DataPacketHandler.Suspend();
        Send(127508, "0B 04 05 37 00 77 74 07");
        Thread.Sleep(300);
        Assert.False(voltage.Valid);
      }
      finally
      {
        // Resuming in finally keeps a failed assert from leaving the handler suspended for the
        // other tests in the Host collection.
        SharedModuleManager.NMEA2000DataPacketHandler.Resume();
      }

      // The voltage here (0x051E = 1310 → 13.1 V) differs from the frame sent while suspended
      // (12.84 V), so the value checked below can only come from this frame.
      Send(127508, "0B 1E 05 37 00 77 74 07");
      Assert.True(Poll(() => voltage.Valid));
      Assert.Equal(13.1, voltage.Value, 3);
    }

    #endregion

    #region output

    /// <summary>
    /// Channel key → value set by Channels. Distances and speeds are in metres and m/s: 3704 m is 2
    /// NM, 185.2 m is 0.1 NM, 5.144444 m/s is 10 kn, and 3.0 m/s is about 5.83 kn, which is sent as
    /// 583.
    /// </summary>
    static readonly Dictionary<string, object> Navigation = new Dictionary<string, object>
    {
      { "Nav.Waypoint.Next.Name", "W17: HARBOUR ENTRANCE" },
      { "Nav.Waypoint.Prev.Name", "W16" },
      { "Nav.Dest.WP.Bearing+True", 45.0 },
      { "Nav.Dest.Bearing+True", 90.0 },
      { "Nav.Waypoint.Next.XTE", 185.2 },
      { "Nav.Waypoint.Next.Distance", 3704.0 },
      { "Nav.Waypoint.Lat", 59.5 },
      { "Nav.Waypoint.Lon", 10.25 },
      { "Nav.Waypoint.Next.VMG.Calc", 5.144444 },
      { "Nav.Waypoint.Next.ETA", new DateTime(2024, 6, 1, 12, 30, 15) },
      { "Nav.Waypoint.Next.TTG", 1800.4 },
      { "Depth+Transducer-Sounder", 12.34 },
      { "Temperature.Water-Sounder", 15.5 },
      { "Vessel.Speed.Water-Sounder", 3.0 },
    };

    [Fact]
    public void NavigationDataWrittenToTransmitVariables()
    {
      // Output is switched by App.config, so without that setting every later assert would fail
      // for an unrelated reason.
      Assert.True(AppSettingsHelper.EnableNmea2000Output, "EnableNmea2000Output must be on (App.config)");
      Channels(Navigation);
      try
      {
        var sent = new[] { SimNetVariables.varDestWptIdNumber, SimNetVariables.varDestWptBearing, SimNetVariables.varXte,
          SimNetVariables.varDestEtaDate, SimNetVariables.varDepth, SimNetVariables.varSpeedWat };
        // The poll ends on the water speed reaching 583 (3 m/s ≈ 5.83 kn in hundredths) together
        // with all six sampled variables flagged valid; the exact values are then read without
        // waiting.
        Assert.True(Poll(() => Tx(SimNetVariables.varSpeedWat) == 583 && sent.All(v => (Status(v) & Valid) != 0), 3000));
        Assert.True(sent.All(v => (Status(v) & Magnetic) == 0));
        // The waypoint number comes from the digits of "W17", and the name from the text after ":
        // ", cut to 8 characters ("HARBOUR ").
        Assert.Equal(17, Tx(SimNetVariables.varDestWptIdNumber));
        Assert.Equal("HARBOUR ", System.Text.Encoding.ASCII.GetString(SimNetDllImport.GetForegByteVar(SimNetVariables.varDestWptIdName.Number)));
        Assert.Equal(16, Tx(SimNetVariables.varDestWptIdOrigin));
        Assert.Equal(8191, Tx(SimNetVariables.varDestWptBearingOrigin));   // 45° * 182.042
        Assert.Equal(16383, Tx(SimNetVariables.varDestWptBearing));        // 90° * 182.042
        Assert.Equal(10, Tx(SimNetVariables.varXte));                      // 0.1 NM
        Assert.Equal(2, Tx(SimNetVariables.varXteMode));
        Assert.Equal(200, Tx(SimNetVariables.varDtw));                     // 2 NM
        // Latitude and longitude are sent in units of 1e-7 degree: 59.5 → 595000000, 10.25 →
        // 102500000.
        Assert.Equal(595000000, Tx(SimNetVariables.varDestWptLat));
        Assert.Equal(102500000, Tx(SimNetVariables.varDestWptLon));
        Assert.Equal(1000, Tx(SimNetVariables.varWcv));                    // 10 kn
        Assert.Equal(45015, Tx(SimNetVariables.varDestEtaHms));            // 12:30:15
        Assert.Equal(19875, Tx(SimNetVariables.varDestEtaDate));           // days since 1970
        // A TTG of 1800.4 s is sent as whole seconds.
        Assert.Equal(1800, Tx(SimNetVariables.varDestTtg));
        Assert.Equal(1234, Tx(SimNetVariables.varDepth));
        // Depth 12.34 m and water temperature 15.5 °C are both sent in hundredths.
        Assert.Equal(1550, Tx(SimNetVariables.varSeaTemp));
      }
      finally
      {
        Channels(Navigation, true);
      }
    }

    [Fact]
    public void UnavailableChannelClearsValidFlag()
    {
      Channels(Navigation);
      try
      {
        Assert.True(Poll(() => Tx(SimNetVariables.varDepth) == 1234 && (Status(SimNetVariables.varDepth) & Valid) != 0, 3000));
        // A null channel value and an empty name both count as unavailable, so the valid flags of
        // the variables they feed must clear.
        Channel("Depth+Transducer-Sounder").Set(null);
        Channel("Nav.Waypoint.Next.Name").Set("");

        Assert.True(Poll(() => (Status(SimNetVariables.varDepth) & Valid) == 0, 3000));
        Assert.True(Poll(() => (Status(SimNetVariables.varDestWptIdNumber) & Valid) == 0, 3000));
        // Water temperature has not been touched, so its flag stays set; only the variables fed by
        // the cleared channels lose validity.
        Assert.NotEqual(0, Status(SimNetVariables.varSeaTemp) & Valid);
      }
      finally
      {
        Channels(Navigation, true);
      }
    }

    // A name without ": " gives its number and is sent whole (up to 8 characters).
    [Fact]
    public void WaypointNameWithoutSeparator()
    {
      Channels(Navigation);
      // The name is overridden after Channels, so this value replaces "W17: HARBOUR ENTRANCE".
      Channel("Nav.Waypoint.Next.Name").Set("W123456789");
      try
      {
        // Without ": ", all digits after the W give the number (123456789), while the name is the
        // first 8 characters of the whole string.
        Assert.True(Poll(() => Tx(SimNetVariables.varDestWptIdNumber) == 123456789, 3000));
        Assert.Equal("W1234567", System.Text.Encoding.ASCII.GetString(SimNetDllImport.GetForegByteVar(SimNetVariables.varDestWptIdName.Number)));
      }
      finally
      {
        Channels(Navigation, true);
      }
    }

    // With the autopilot in magnetic mode the magnetic bearing channels are sent, flagged magnetic.
    [Fact]
    public void MagneticAutopilotModeSendsMagneticBearings()
    {
      // The autopilot mode is global, so it is saved here and restored in finally.
      BearingMode mode = GlobalProperties.Instance.PositionAutopilotMode;
      Channels(Navigation);
      Channel("Nav.Dest.WP.Bearing+Mag").Set(40.0);
      Channel("Nav.Dest.Bearing+Mag").Set(85.0);
      try
      {
        GlobalProperties.Instance.PositionAutopilotMode = BearingMode.Magnetic;
        // 85° × 182.042 = 15473.6, sent as 15473; the origin bearing of 40° gives 7281.7 → 7281,
        // with the fraction dropped the same way.
        Assert.True(Poll(() => Tx(SimNetVariables.varDestWptBearing) == 15473 && (Status(SimNetVariables.varDestWptBearing) & Magnetic) != 0, 3000));
        Assert.Equal(7281, Tx(SimNetVariables.varDestWptBearingOrigin));
        // Masking with both bits checks that the status has Valid and Magnetic set together.
        Assert.Equal(Valid | Magnetic, Status(SimNetVariables.varDestWptBearing) & (Valid | Magnetic));

        GlobalProperties.Instance.PositionAutopilotMode = BearingMode.True;
        Assert.True(Poll(() => Tx(SimNetVariables.varDestWptBearing) == 16383 && (Status(SimNetVariables.varDestWptBearing) & Magnetic) == 0, 3000));
        // Back in true mode, the true bearing (90° → 16383) is sent again with the Magnetic bit
        // cleared.
        Assert.Equal(Valid, Status(SimNetVariables.varDestWptBearing) & (Valid | Magnetic));
      }
      finally
      {
        GlobalProperties.Instance.PositionAutopilotMode = mode;
        Channel("Nav.Dest.WP.Bearing+Mag").Set(null);
        Channel("Nav.Dest.Bearing+Mag").Set(null);
        Channels(Navigation, true);
      }
    }

    // Only a voyage state that ends the voyage terminates the navigation output (an abort is
    // followed by Cancelled). Published as the model server does, with the route's id.
    [Theory]
    [InlineData(VoyageState.Cancelled, true)]
    [InlineData(VoyageState.Completed, true)]
    [InlineData(VoyageState.Finalised, true)]
    [InlineData(VoyageState.VoyageAborted, false)]
    public void VoyageEndTerminatesNavigation(VoyageState state, bool terminated)
    {
      Channels(Navigation);
      try
      {
        // Navigation output must first be running, so that a cleared Valid flag can only come from
        // the published voyage state.
        Assert.True(Poll(() => Tx(SimNetVariables.varXte) == 10 && (Status(SimNetVariables.varXte) & Valid) != 0, 3000));

        // The event carries the route id as its only argument, a fresh Guid.
        EventMediatorFacade.Publish(new VoyageStateEventArgs(state, new object[] { Guid.NewGuid() }));

        // The flag is read right after Publish, with no polling.
        Assert.Equal(!terminated, (Status(SimNetVariables.varXte) & Valid) != 0);
      }
      finally
      {
        Channels(Navigation, true);
      }
    }

    #endregion

    #region helpers

    static SimVarNumMultyInstance Var(string channelId)
    {
      // Scans the public fields of SimNetVariables for dictionaries keyed by channel id and takes
      // the first that holds the key; First throws if no dictionary has it.
      return typeof(SimNetVariables).GetFields()
        .Select(f => f.GetValue(null) as Dictionary<string, SimVarNumMultyInstance>)
        .First(d => d != null && d.ContainsKey(channelId))[channelId];
    }

    static void Send(uint pgn, string frame)
    {
      // The frame text must be hex byte pairs separated by single spaces, such as "0A 04"; a
      // doubled space would give an empty token and Convert.ToByte would throw.
      byte[] data = frame.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
      Udp.SendToBus(pgn, data);
    }

    /// <summary>
    /// Default time-out is 2000 ms; the output tests pass 3000.
    /// </summary>
    static bool Poll(Func<bool> condition, int timeoutMs = 2000) => Wait.Until(condition, timeoutMs);

    static ClientChannel Channel(string key)
    {
      // The cast gives access to Get on the concrete store behind ClientChannels.
      return ((ClientChannelStore)ClientChannelHandler.Instance.ClientChannels).Get(key);
    }

    static void Channels(Dictionary<string, object> values, bool clear = false)
    {
      foreach (var v in values)
      {
        // With clear set, each channel is set to null, which the output side treats as
        // unavailable.
        Channel(v.Key).Set(clear ? null : v.Value);
      }
    }

    static int Tx(SimVar v)
    {
      // Reads the integer currently staged for transmission on the bus, in the variable's own
      // units.
      return SimNetDllImport.lGetTxBitVar(v.Number);
    }

    static int Status(SimVar v)
    {
      // Reads the transmit status byte, which is tested against the Valid and Magnetic masks.
      return SimNetDllImport.ubGetTxStatusVar(v.Number);
    }

    #endregion
  }
}
