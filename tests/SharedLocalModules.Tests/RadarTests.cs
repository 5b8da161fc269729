/*
 * Tests the shared radar modules end to end: radar video decoding into attached PPIs, radar state
 * and control over UDP, and saving and loading of radar settings. Each test feeds hand-built UDP
 * packets or publishes mediator events into the running host, then waits until the shared handlers
 * show the result. The Recorder collects published events under short names and RecordingPpi
 * copies the spokes it is given, so the assertions can run after those callbacks return. All tests
 * act on the same static handlers and datasets, so each one puts back what it changes, mostly in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.Data.LocalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RadarNetwork;
using Torrimex.Navsuite.RadarNetwork.Radar;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedLocalModules.Radar;
using Torrimex.Navsuite.SharedLocalModules.RequestResponce;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>Radar video, scanner state and control, radar settings.</summary>
  [Collection("Host")]
  public class RadarTests
  {
    /// <summary>
    /// xUnit gives every test in the "Host" collection the same HostFixture and runs them one after
    /// another. These tests need that, because they all drive the shared static handlers; the
    /// assertion stops a test at once if the host never started.
    /// </summary>
    public RadarTests(HostFixture host)
    {
      Assert.True(host.Started);
    }

    /// <summary>
    /// Both properties read the shared module singletons on each access, so every test works on one
    /// spoke handler and one radar handler and must undo its own changes.
    /// </summary>
    static RadarSpokeHandler Spokes => SharedModuleManager.RadarSpokeHandler;
    static RadarHandler Radar => SharedModuleManager.RadarHandler;

    #region radar video

    [Fact]
    public void SpokePacketReceivedGoesDecodedToEveryPpi()
    {
      var ppi = new RecordingPpi();
      // The PPI count and the host PPI's spoke total are read first, so the asserts compare
      // against whatever the host already had.
      int before = Spokes.CountPPIs, hostSpokes = Host.Program.Ppi.SpokesProcessed;
      Spokes.ProcessSpokes = true;
      Spokes.Attach(ppi);
      try
      {
        Assert.Equal(before + 1, Spokes.CountPPIs);
        using (var events = new Recorder())
        {
          // two spokes, true heading 1024 (0x4000 | 1024), 6 bytes = 12 samples each
          SendUdp("RadarSpokeReceiver", SpokePacket(
            Spoke(100, 0x4000 | 1024, 2000, 3, 0x21, 0x43, 0x65, 0x87, 0xA9, 0xCB),
            Spoke(102, 0x4000 | 1030, 2000, 3, 0xF0, 0, 0, 0, 0, 0)));
          Assert.True(WaitFor(() => ppi.Sweeps.Count == 1));
          SpokeInfo[] sweep = ppi.Sweeps[0];
          Assert.Equal(2, sweep.Length);
          Assert.Equal(new[] { 100, 102 }, sweep.Select(s => s.Number));
          // 30 is the 24-byte header plus the 6 sample bytes that Spoke writes.
          Assert.All(sweep, s => Assert.Equal(30, s.Length));
          // Each sample byte packs two samples, so 6 bytes give 12.
          Assert.All(sweep, s => Assert.Equal(12, s.NumSamples));
          // Range is the clock times twice the range field: 2000 * (3 << 1) = 12000.
          Assert.All(sweep, s => Assert.Equal(2000 * (3 << 1), s.Range));
          // Samples come low nibble first: 0x21 gives 1 then 2, and so on up to 0xCB, which gives
          // 11 then 12.
          Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, sweep[0].Samples);
          // In the same way, 0xF0 gives 0 then 15.
          Assert.Equal(new[] { 0, 15 }, sweep[1].Samples.Take(2));
          // The 0x4000 bit in the heading field marks the heading as present and true, and the
          // heading reads back without that bit, as 1024.
          Assert.True(sweep[0].HeadingValid && sweep[0].TrueHeading);
          Assert.Equal(new[] { 1024, 1030 }, sweep.Select(s => s.Heading));
          Assert.Equal(BearingMode.True, Spokes.HeadingMode);
          // The host's own PPI must also count both spokes, which shows that the packet reached
          // every attached processor.
          Assert.True(WaitFor(() => Host.Program.Ppi.SpokesProcessed >= hostSpokes + 2));

          // relative heading: the mode change is published
          SendUdp("RadarSpokeReceiver", SpokePacket(Spoke(104, 512, 2000, 3, 0, 0)));
          Assert.True(WaitFor(() => ppi.Sweeps.Count == 2));
          Assert.False(ppi.Sweeps[1][0].TrueHeading);
          Assert.Equal(BearingMode.Relative, Spokes.HeadingMode);
          // A heading without the 0x4000 bit is taken as relative. That change of mode publishes a
          // bearing-mode event whose first value the test expects to be true.
          Assert.Contains(events.Of("BearingMode"), e => (bool)e[0]);

          // no heading in the spokes: mode unknown
          SendUdp("RadarSpokeReceiver", SpokePacket(Spoke(106, 0x8000, 2000, 3, 0, 0)));
          Assert.True(WaitFor(() => ppi.Sweeps.Count == 3));
          Assert.False(ppi.Sweeps[2][0].HeadingValid);
          Assert.Equal(BearingMode.Unknown, Spokes.HeadingMode);
        }
      }
      finally
      {
        // Detach has to run even when an assert fails, or the recording PPI would stay attached
        // for later tests. The checks after the finally show that the PPI count is back and that
        // the PPI was told to clear its buffers.
        Spokes.Detach(ppi);
        Spokes.ProcessSpokes = false;
      }
      Assert.Equal(before, Spokes.CountPPIs);
      Assert.True(ppi.Cleared);
    }

    [Fact]
    public void SpokesAreDroppedWhileProcessingIsOffAndTakenWhenOnAgain()
    {
      var ppi = new RecordingPpi();
      Spokes.Attach(ppi);
      try
      {
        Spokes.ProcessSpokes = false;
        SendUdp("RadarSpokeReceiver", SpokePacket(Spoke(1, 0x4000, 2000, 3, 0, 0)));
        // An absence cannot be waited on, so a fixed pause gives a dropped spoke time to arrive.
        // An empty list afterwards means the spoke was not passed on.
        Thread.Sleep(300);
        Assert.Empty(ppi.Sweeps);
        // switched on again: received and processed
        Spokes.ProcessSpokes = true;
        SendUdp("RadarSpokeReceiver", SpokePacket(Spoke(3, 0x4000, 2000, 3, 0, 0)));
        Assert.True(WaitFor(() => ppi.Sweeps.Count == 1));
        Assert.Equal(3, ppi.Sweeps[0][0].Number);
        // switched on while the network is down (no receiver): taken once it is back
        Spokes.ProcessSpokes = false;
        // Processing is switched on while the network is marked unavailable, and then the network
        // is restored. Spoke 5 arriving shows that processing resumes once the network is back.
        NetworkAvailabilityHandler.Instance.IsNetworkAvailable = false;
        Spokes.ProcessSpokes = true;
        NetworkAvailabilityHandler.Instance.IsNetworkAvailable = true;
        SendUdp("RadarSpokeReceiver", SpokePacket(Spoke(5, 0x4000, 2000, 3, 0, 0)));
        Assert.True(WaitFor(() => ppi.Sweeps.Count == 2));
        Assert.Equal(5, ppi.Sweeps[1][0].Number);
      }
      finally
      {
        // Both flags are reset in the finally, so a failed assert does not leave the shared
        // handler offline for the next test.
        NetworkAvailabilityHandler.Instance.IsNetworkAvailable = true;
        Spokes.Detach(ppi);
        Spokes.ProcessSpokes = false;
      }
    }

    [Fact]
    public void SimulatedSpokeHeadingIsStampedFromVesselHeading()
    {
      var ppi = new RecordingPpi();
      Spokes.ProcessSpokes = true;
      Spokes.SimulateSpokeHdg = true;
      Spokes.Attach(ppi);
      try
      {
        // One spoke has no heading (0x8000) and one has a relative heading of 100. With simulation
        // on, both are expected to carry the vessel's true heading.
        SendUdp("RadarSpokeReceiver", SpokePacket(Spoke(1, 0x8000, 2000, 3, 0, 0), Spoke(3, 100, 2000, 3, 0, 0)));
        Assert.True(WaitFor(() => ppi.Sweeps.Count == 1));
        // The vessel heading is read after the sweep arrives and compared with the value stamped
        // on every spoke.
        int heading = SharedModuleManager.VoyageHandler.Heading.InC4096;
        Assert.All(ppi.Sweeps[0], s => Assert.True(s.HeadingValid && s.TrueHeading && s.Heading == heading));
      }
      finally
      {
        Spokes.Detach(ppi);
        Spokes.SimulateSpokeHdg = false;
        Spokes.ProcessSpokes = false;
      }
    }

    [Fact]
    public void SpokeGeneratorFeedsThePpis()
    {
      var gen = SharedModuleManager.RadarTestPatternGenerator;
      var ppi = new RecordingPpi();
      Spokes.ProcessSpokes = true;
      Spokes.Attach(ppi);
      try
      {
        gen.HeadingInSpokes = true;
        gen.Heading = 2048;
        gen.Range = 1852;
        gen.Enabled = true;
        Assert.True(WaitFor(() => ppi.Sweeps.Count > 0));
        gen.Enabled = false;
        SpokeInfo[] sweep = ppi.Sweeps[0];
        // Each generated sweep holds 32 spokes of 536 bytes: the 24-byte header plus 512 sample
        // bytes, which give 1024 samples.
        Assert.Equal(32, sweep.Length);
        Assert.All(sweep, s => Assert.Equal(536, s.Length));
        Assert.All(sweep, s => Assert.Equal(1024, s.NumSamples));
        // range field 1852 * 1000 / (3590 * 2) = 257 clock units: 3590 * 257 * 2
        Assert.All(sweep, s => Assert.Equal(3590 * 514, s.Range));
        Assert.All(sweep, s => Assert.True(s.HeadingValid && s.TrueHeading && s.Heading == 2048));
        Assert.Equal(BearingMode.True, Spokes.HeadingMode);
      }
      finally
      {
        // The generator is a shared singleton, so every setting changed above is reset here.
        gen.Enabled = false;
        gen.HeadingInSpokes = false;
        gen.Heading = 0;
        Spokes.Detach(ppi);
        Spokes.ProcessSpokes = false;
      }
    }

    [Fact]
    public void OverscanEventSetsEveryPpisOverscan()
    {
      var ppi = new RecordingPpi();
      double before = Spokes.OverscanFactor;
      Spokes.Attach(ppi);
      try
      {
        // The event carries a percentage, so 150 becomes a factor of 1.5 on the handler, on the
        // attached PPI and on the host's PPI.
        EventMediatorFacade.Publish(new ChartingRadarOverscanChangedEventArgs(150));
        Assert.Equal(1.5, Spokes.OverscanFactor);
        Assert.Equal(1.5, ppi.OverscanFactor);
        Assert.Equal(1.5, Host.Program.Ppi.OverscanFactor);
      }
      finally
      {
        // The old factor is turned back into a percentage (1.0 gives 100) and published, so later
        // tests see the overscan they started with.
        EventMediatorFacade.Publish(new ChartingRadarOverscanChangedEventArgs((int)Math.Round(before * 100)));
        Spokes.Detach(ppi);
      }
    }

    #endregion

    #region scanner state and control

    [Fact]
    public void StateMessagesSetValuesAndPublishLocalEvents()
    {
      using (var events = new Recorder())
      {
        var props = Properties();
        props.WarmUpTime = 120;
        props.SWRevisionMajor = 3;
        props.SWRevisionMinor = 7;
        // The first short of each state message picks its kind: 3 for properties, 1 for scanner
        // state, 2 for setup, 4 for configuration and 5 for diagnostics.
        SendState(3, props);
        // Messages are handled asynchronously, so the test waits on one value. Once it appears,
        // the other values from the same message are checked directly.
        Assert.True(WaitFor(() => Radar.WarmingUpTime == 120));
        Assert.Equal(88896, Radar.MaxRangeInM);
        // Software major 3 and minor 7 are joined with an underscore.
        Assert.Equal("3_7", Radar.SWVersion);

        SendState(1, new ScannerSettings { State = (int)RadarStatusEnum.Warming, WarmRemainInSec = 45 });
        Assert.True(WaitFor(() => Radar.Status == RadarStatusEnum.Warming));
        Assert.Equal(45, Radar.WarmRemainInSec);
        Assert.Contains(events.Of("WarmRemain"), e => I(e[0]) == 45);
        Assert.Contains(events.Of("Status"), e => (RadarStatusEnum)e[0] == RadarStatusEnum.Warming);

        SendState(1, new ScannerSettings { State = (int)RadarStatusEnum.Transmit });
        Assert.True(WaitFor(() => Radar.Status == RadarStatusEnum.Transmit));
        Assert.True(Radar.Active);

        // the setup as the radar sends it, then with every value changed
        SendState(2, Setup());
        // The setup's 4630 m radar range shows as 1852 m. Waiting on GZ1On == 0 as well confirms
        // that this message, not an earlier one, was applied.
        Assert.True(WaitFor(() => Radar.Range == 1852 && Radar.GZ1On == 0));
        RadarSetup setup = new RadarSetup
        {
          Range = 9260, Gain = 200, ControlGain = 3, STCSea = 100, ControlSTCSea = 4, STCRain = 60, ControlSTCRain = 2,
          FTC = 7, ControlFTC = 3, CoarseTune = 10, FineTune = 20, ControlTune = 1, InterferenceReject = 3,
          TargetExpansion = 0, GZSensitivity = 100, GZ1On = 1, GuardZone1AlarmSetup = 1,
          GZ1 = new GuardZone { NorthRel = 1, RangeStart = 600, RangeEnd = 1700, Azimuth = 100, Width = 300 }
        };
        SendState(2, setup);
        Assert.True(WaitFor(() => Radar.GZ1On == 1));
        // radar range 9260 m is 3704 m on the display (range factor 2.5)
        Assert.Equal(3704, Radar.Range);
        Assert.Equal(200, Radar.GainValue);
        Assert.Equal(3, Radar.GainMode);
        Assert.Equal(100, Radar.STCSeaValue);
        Assert.Equal(4, Radar.STCSeaMode);
        Assert.Equal(60, Radar.STCRainValue);
        Assert.Equal(2, Radar.STCRainMode);
        Assert.Equal(7, Radar.FTCValue);
        Assert.Equal(3, Radar.FTCMode);
        Assert.Equal(3, Radar.IR);
        Assert.Equal(0, Radar.TargetExpansion);
        Assert.Equal(100, Radar.GZSensitivity);
        Assert.Equal(1700, Radar.GZ1RangeEnd);
        Assert.True(Radar.IsGZ1NothRelative());
        Assert.Equal(1, Radar.GuardZone1AlarmSetup);
        // values in percent of 255
        Assert.Contains(events.Of("Range"), e => I(e[0]) == 3704);
        // Gain 200 of 255 is about 78 %.
        Assert.Contains(events.Of("Gain"), e => I(e[0]) == 78);
        Assert.Contains(events.Of("ControlGain"), e => I(e[0]) == 3);
        // 100 of 255 gives 39, the same as the guard zone sensitivity below.
        Assert.Contains(events.Of("STCSea"), e => I(e[0]) == 39);
        Assert.Contains(events.Of("ControlSTCSea"), e => I(e[0]) == 4);
        Assert.Contains(events.Of("FTC"), e => I(e[0]) == 24);
        Assert.Contains(events.Of("ControlFTC"), e => I(e[0]) == 2);
        Assert.Contains(events.Of("ControlFTC"), e => I(e[0]) == 3);
        Assert.Contains(events.Of("IR"), e => I(e[0]) == 3);
        Assert.Contains(events.Of("TargetExpansion"), e => I(e[0]) == 0);
        Assert.Contains(events.Of("FineTune"), e => I(e[0]) == 20);
        Assert.Contains(events.Of("ControlTune"), e => I(e[0]) == 1);
        Assert.Contains(events.Of("CoarseTune"), e => I(e[0]) == 10);
        // Guard zone 1 is reported with index 0, the same zero-based zone number that the guard
        // zone commands use.
        Assert.Contains(events.Of("GZSetup"), e => I(e[0]) == 0 && I(e[1]) == 1 && I(e[2]) == 1 && I(e[4]) == 1700);
        Assert.Contains(events.Of("GZAlarm"), e => I(e[0]) == 0 && I(e[1]) == 1);
        Assert.Contains(events.Of("GZSensitivity"), e => I(e[0]) == 39);

        SendState(4, new RadarConfiguration { ZeroBearingOffset = 50, ZeroRangeOffset = 7, ParkPosition = 900 });
        Assert.True(WaitFor(() => Radar.ParkPosition == 900));
        Assert.Equal(50, Radar.ZeroBearingOffset);
        // The configuration message also writes the global zero azimuth and range offset, which is
        // why the test resets the configuration at its end.
        Assert.Equal(50, GlobalProperties.Instance.RadarZeroAzimuth);
        Assert.Equal(7, GlobalProperties.Instance.RadarRangeOffset);
        Assert.Contains(events.Of("BearingOffset"), e => I(e[0]) == 50);
        Assert.Contains(events.Of("RangeOffset"), e => I(e[0]) == 7);

        // diagnostics: tracked targets active; a message of another length is not diagnostics
        bool marpa = Radar.IsMARPASupported;
        // The tracked-target flag is set opposite to the current support, so that a change is
        // visible. The 100-byte message goes first and must be ignored, because only a 562-byte
        // message counts as diagnostics.
        SendState(5, Diagnostics(marpa ? (byte)0 : (byte)1, 100));
        SendState(5, Diagnostics(marpa ? (byte)0 : (byte)1, 562));
        Assert.True(WaitFor(() => Radar.IsMARPASupported != marpa));
        // Exactly one TTEnabled event shows that only the 562-byte message was treated as
        // diagnostics.
        Assert.Single(events.Of("TTEnabled"));
        SendState(5, Diagnostics(marpa ? (byte)1 : (byte)0, 562));
        Assert.True(WaitFor(() => Radar.IsMARPASupported == marpa));
      }
      // Outside the recorder, a default configuration puts the park position and offsets back for
      // the tests that follow.
      SendState(4, new RadarConfiguration());
      Assert.True(WaitFor(() => Radar.ParkPosition == 0));
    }

    [Fact]
    public void SetupIsIgnoredWhileWarmingUp()
    {
      SendState(1, new ScannerSettings { State = (int)RadarStatusEnum.Warming, WarmRemainInSec = 30 });
      Assert.True(WaitFor(() => Radar.Status == RadarStatusEnum.Warming));
      RadarSetup setup = Setup();
      setup.InterferenceReject = 3;
      SendState(2, setup);
      // The properties message sent after the setup serves as a marker. Once its max range shows
      // up, the setup sent before it has been handled, so IR can be checked.
      SendState(3, Properties());
      Assert.True(WaitFor(() => Radar.MaxRangeInM == 88896));
      Assert.NotEqual(3, Radar.IR);
      // Transmit is restored so that later tests do not start in the warming state.
      SendState(1, new ScannerSettings { State = (int)RadarStatusEnum.Transmit });
      Assert.True(WaitFor(() => Radar.Status == RadarStatusEnum.Transmit));
    }

    [Theory]
    [InlineData("Range")]
    [InlineData("RangeOverMax")]
    [InlineData("RangeUp")]
    [InlineData("RangeDown")]
    [InlineData("UnitChanged")]
    [InlineData("Standby")]
    [InlineData("Off")]
    [InlineData("Gain")]
    [InlineData("GainMode")]
    [InlineData("Sea")]
    [InlineData("SeaMode")]
    [InlineData("Rain")]
    [InlineData("RainMode")]
    [InlineData("IR")]
    [InlineData("GuardZone")]
    [InlineData("GuardZoneOn")]
    [InlineData("GuardZoneOnOutOfRange")]
    [InlineData("GZSensitivity")]
    [InlineData("GZAlarm")]
    [InlineData("ZeroBearingWraps")]
    [InlineData("ZeroRangeWraps")]
    [InlineData("CancelZeroBearing")]
    [InlineData("Park")]
    [InlineData("Antenna")]
    [InlineData("FactoryDefaults")]
    public void ControlCallSendsTheRadarCommand(string call)
    {
      // the radar: transmitting, 48 NM max range, range 4630 m (display 1852 m), zero offsets 50 and 0
      SendState(3, Properties());
      SendState(1, new ScannerSettings { State = (int)RadarStatusEnum.Transmit });
      Assert.True(WaitFor(() => Radar.Status == RadarStatusEnum.Transmit && Radar.MaxRangeInM == 88896));
      SendState(2, Setup());
      // Park position 1 differs from the default, so the wait below can tell that this message was
      // applied.
      SendState(4, new RadarConfiguration { ZeroBearingOffset = 50, ParkPosition = 1 });
      Assert.True(WaitFor(() => Radar.Range == 1852 && Radar.ParkPosition == 1 && Radar.GZ1On == 0));

      // Each Expect call names the command id whose payload the case checks. Where a second
      // argument is given, the case asserts a null result, meaning no such command was sent within
      // that many milliseconds.
      using (var radar = new CommandPort(Port("RadarControl")))
      using (var events = new Recorder())
      {
        switch (call)
        {
          case "Range":
            Radar.Range = 3704;
            // 3704 m on the display goes to the radar as 9260 m, the factor of 2.5 that the state
            // test shows.
            Assert.Equal(Int(9260), radar.Expect(12));
            break;
          case "RangeOverMax":
            Radar.Range = 96 * 1852;
            // 96 NM is above the 88896 m maximum, so the maximum is sent instead.
            Assert.Equal(Int(88896), radar.Expect(12));
            break;
          case "RangeUp":
            Radar.RangeUp();
            // 6945 is 2.5 times a display range of 2778 m, the range step above 1852 m.
            Assert.Equal(Int(6945), radar.Expect(12));
            break;
          case "RangeDown":
            Radar.RangeDown();
            // Stepping down is likewise sent at the radar's scale, 2.5 times the display value.
            Assert.Equal(Int(3472), radar.Expect(12));
            break;
          case "UnitChanged":
            // 2000 m on display: to the nearest step of the current unit (1 NM)
            RadarSetup setup = Setup();
            setup.Range = 5000;
            SendState(2, setup);
            Assert.True(WaitFor(() => Radar.Range == 2000));
            // A change of the speed unit must not move the range. Only the large-distance unit
            // change does, and it must produce exactly one range command.
            EventMediatorFacade.Publish(new LocalUnitFormatChangedEventArgs("Speed"));
            EventMediatorFacade.Publish(new LocalUnitFormatChangedEventArgs("DistanceLarge"));
            // 2000 m on the display snaps to the nearest 1 NM step, 1852 m, which is sent as 4630.
            Assert.Equal(Int(4630), radar.Expect(12));
            Assert.Null(radar.Expect(12, 300));
            break;
          case "Standby":
            Radar.Status = RadarStatusEnum.Standby;
            // Standby sends command 10 with 1 and then 11 with 0. Off sends 11 first and then 10
            // with 0, so the two ids go out in opposite orders.
            Assert.Equal(new byte[] { 1 }, radar.Expect(10));
            Assert.Equal(new byte[] { 0 }, radar.Expect(11));
            break;
          case "Off":
            Radar.Status = RadarStatusEnum.Off;
            Assert.Equal(new byte[] { 0 }, radar.Expect(11));
            Assert.Equal(new byte[] { 0 }, radar.Expect(10));
            break;
          case "Gain":
            Radar.GainValue = 200;
            // Gain is sent as the current gain mode from Setup (1) followed by the value.
            Assert.Equal(new byte[] { 1, 200 }, radar.Expect(13));
            break;
          case "GainMode":
            // manual gain: with the last manual gain of the radar settings (128)
            Radar.GainMode = 2;
            // Switching to manual sends the new mode together with the setup's last manual gain.
            Assert.Equal(new byte[] { 2, 128 }, radar.Expect(13));
            break;
          case "Sea":
            Radar.STCSeaValue = 90;
            // The sea value goes out with the setup's sea mode, 2.
            Assert.Equal(new byte[] { 2, 90 }, radar.Expect(14));
            break;
          case "SeaMode":
            Radar.STCSeaMode = 3;
            // A new sea mode is sent with the last sea value, 64 from Setup.
            Assert.Equal(new byte[] { 3, 64 }, radar.Expect(14));
            break;
          case "Rain":
            Radar.STCRainValue = 40;
            Assert.Equal(new byte[] { 0, 40 }, radar.Expect(15));
            break;
          case "RainMode":
            Radar.STCRainMode = 2;
            // Rain mode 2 is sent with the setup's rain value, 32.
            Assert.Equal(new byte[] { 2, 32 }, radar.Expect(15));
            break;
          case "IR":
            Radar.IR = 3;
            Assert.Equal(new byte[] { 3 }, radar.Expect(16));
            break;
          case "GuardZone":
            Radar.SetGuardZone(1, 1, 100, 900, 450, 300);
            // Command 30 carries the zone setup as two bytes, two ints and two shorts, in the same
            // order as SetGuardZone's arguments.
            Assert.Equal(Udp.Bytes(w => { w.Write((byte)1); w.Write((byte)1); w.Write(100); w.Write(900); w.Write((short)450); w.Write((short)300); }), radar.Expect(30));
            break;
          case "GuardZoneOn":
            // zone 1 ends at 1500 m, inside the 1852 m range: switched on as it is
            Radar.GZ1On = 1;
            Assert.Equal(new byte[] { 0, 1 }, radar.Expect(31));
            // The zone already fits inside the range, so only the switch-on may be sent and no
            // zone setup.
            Assert.Null(radar.Expect(30, 300));
            break;
          case "GuardZoneOnOutOfRange":
            // zone 2 is empty: its default (60 % to 70 % of the range, 60 degrees wide) is set and switched on
            Radar.GZ2On = 1;
            // At a display range of 1852 m, 60 % is 1111 m and 70 % is 1296 m, and the width goes
            // out as 600. The zone setup is sent before the switch-on.
            Assert.Equal(Udp.Bytes(w => { w.Write((byte)1); w.Write((byte)0); w.Write(1111); w.Write(1296); w.Write((short)0); w.Write((short)600); }), radar.Expect(30));
            Assert.Equal(new byte[] { 1, 1 }, radar.Expect(31));
            break;
          case "GZSensitivity":
            Radar.GZSensitivity = 100;
            Assert.Equal(new byte[] { 100 }, radar.Expect(33));
            break;
          case "GZAlarm":
            Radar.GuardZone2AlarmSetup = 1;
            // Zone 2's alarm goes out as zone byte 1 followed by the setting as an int.
            Assert.Equal(Udp.Bytes(w => { w.Write((byte)1); w.Write(1); }), radar.Expect(32));
            break;
          case "ZeroBearingWraps":
            Radar.ZeroBearingChanged(false, 6);
            // From offset 50, six steps down are expected to wrap to 3590. The expected values
            // here and in the cancel case fit steps of 10 in a circle of 3600 (50 - 60 = -10, plus
            // 3600).
            Assert.Equal(BitConverter.GetBytes((ushort)3590), radar.Expect(21));
            break;
          case "ZeroRangeWraps":
            Radar.ZeroRangeOffsetChanged(false, 1);
            // From a range offset of 0, one step down wraps to 255.
            Assert.Equal(Int(255), radar.Expect(22));
            break;
          case "CancelZeroBearing":
            // After the preset call and one step up to 60, cancelling must send back 50, the
            // offset from before the step.
            Radar.SetZeroBearingOffsetPresetValue();
            Radar.ZeroBearingChanged(true, 1);
            Assert.Equal(BitConverter.GetBytes((ushort)60), radar.Expect(21));
            // The changed zero bearing is also mirrored into the global properties.
            Assert.Equal(60, GlobalProperties.Instance.RadarZeroAzimuth);
            Radar.CancelZeroBearingOffset();
            Assert.Equal(BitConverter.GetBytes((ushort)50), radar.Expect(21));
            break;
          case "Park":
            Radar.ParkPosition = 900;
            Assert.Equal(Int(900), radar.Expect(20));
            break;
          case "Antenna":
            Radar.AntennaHeight = 5;
            Assert.Equal(Int(5), radar.Expect(23));
            break;
          case "FactoryDefaults":
            Radar.SetFactoryDefaults();
            // Factory defaults send command 6 with an empty payload and publish exactly one
            // local-defaults event.
            Assert.Equal(new byte[0], radar.Expect(6));
            Assert.Single(events.Of("LocalDefaults"));
            break;
        }
      }
      // The default configuration clears the park position and zero azimuth so the next theory
      // case starts from the same state.
      SendState(4, new RadarConfiguration());
      Assert.True(WaitFor(() => Radar.ParkPosition == 0 && GlobalProperties.Instance.RadarZeroAzimuth == 0));
    }

    [Fact]
    public void WatchdogReportsNoSpokesThenServerOffLine()
    {
      using (var events = new Recorder())
      {
        SendState(1, new ScannerSettings { State = (int)RadarStatusEnum.Transmit });
        Assert.True(WaitFor(() => Radar.Status == RadarStatusEnum.Transmit));
        // transmitting without spokes for over 5 s
        Assert.True(WaitFor(() => events.Of("NoSpokes").Any(), 12000));
        Assert.True(Radar.NoSpokesData);
        // no state from the radar for over 10 s (RadarWatchDogFromServerTimeOutInSeconds)
        Assert.True(WaitFor(() => Radar.Status == RadarStatusEnum.SpokeServerOffLine, 12000));
        Assert.Contains(events.Of("Status"), e => (RadarStatusEnum)e[0] == RadarStatusEnum.SpokeServerOffLine);
      }
    }

    [Fact]
    public void SimulateModeChangeReopensTheRadarAndPublishes()
    {
      using (var events = new Recorder())
      {
        try
        {
          EventMediatorFacade.Publish(new SimulateModeChangedEventArgs(SimulateModeEnum.Instrumented));
          Assert.True(Radar.IsInSimulateMode);
          Assert.Contains(events.Of("Simulate"), e => (bool)e[0]);
          // the state client listens again
          SendState(3, Properties(33336));
          Assert.True(WaitFor(() => Radar.MaxRangeInM == 33336));
        }
        finally
        {
          // Simulate mode is shared state, so it is set back to Normal even if an assert fails.
          EventMediatorFacade.Publish(new SimulateModeChangedEventArgs(SimulateModeEnum.Normal));
        }
        Assert.False(Radar.IsInSimulateMode);
        Assert.Contains(events.Of("Simulate"), e => !(bool)e[0]);
      }
    }

    [Fact]
    public void MultipleInstancesManagerAsksAndAnswersOtherInstances()
    {
      var manager = Radar.GetMultyClientsManager();
      using (var events = new Recorder())
      {
        // another instance showing a PPI answers
        using (var other = new RadarMultipleInstancesManager())
        {
          manager.Request("first");
          Assert.True(WaitFor(() => events.Of("Instances").Any()));
        }
        // The two flags read true/false when an answer came and false/true when the request timed
        // out. The last element echoes the request's text.
        Assert.Equal(new object[] { typeof(RadarSpokeHandler), true, false, "first" }, events.Of("Instances").Single());

        // nobody answers: time out (RadarMultyClientsRequestTimeoutPeriod)
        manager.Request("second");
        // 6000 ms allows for the request timeout before the second response is published.
        Assert.True(WaitFor(() => events.Of("Instances").Count() == 2, 6000));
        Assert.Equal(new object[] { typeof(RadarSpokeHandler), false, true, "second" }, events.Of("Instances").Last());

        // two PPIs here: answered at once, nobody asked
        var ppi = new RecordingPpi();
        Spokes.Attach(ppi);
        try
        {
          // With the host's PPI and this one attached, the request is answered at once without
          // being published. That is why only the first two requests appear as InstancesRequest
          // events.
          manager.Request("third");
        }
        finally
        {
          Spokes.Detach(ppi);
        }
        Assert.Equal(new object[] { typeof(RadarSpokeHandler), true, false, "third" }, events.Of("Instances").Last());
        Assert.Equal(2, events.Of("InstancesRequest").Count());
      }
    }

    #endregion

    #region radar settings

    [Fact]
    public void RadarSettingsSaveToAndLoadFromTheLocalSettings()
    {
      // A snapshot of the local last-set values lets the finally write back only the entries this
      // test changed.
      var saved = LocalLastSet();
      try
      {
        using (var settings = new RadarSettings())
        {
          // A fresh load is expected to give the stock values checked below.
          settings.LoadSettingsFromConfig();
          Assert.Equal(MotionEnum.Relative, settings.MotionMode);
          Assert.True(settings.RingsOn);
          Assert.Equal(926, settings.VRM1DistanceInM);
          Assert.Equal(1852, settings.VRM2DistanceInM);
          Assert.Equal(1852, settings.RangeLocal);

          settings.RingsOn = false;
          settings.RangeLocal = 3704;
          settings.EBLVRM2OffsetEnabled = true;
          settings.EBLVRM2OffsetAngleInDeg = 45;
          settings.TargetExpansion = true;
        }
        // After the first settings object is disposed, the loader must read the changed values
        // back as strings.
        var local = new RadarLocalSettingsLoader();
        Assert.Equal("False", local.GetLastSetValue("Rings"));
        Assert.Equal("3704", local.GetLastSetValue("Range"));
        Assert.Equal("True", local.GetLastSetValue("EBLVRM2OffsetEnabled"));
        // EBLVRM1OffsetEnabled was never changed and must still read False.
        Assert.Equal("False", local.GetLastSetValue("EBLVRM1OffsetEnabled"));

        using (var loaded = new RadarSettings())
        {
          loaded.LoadSettingsFromConfig();
          Assert.False(loaded.RingsOn);
          Assert.Equal(3704, loaded.RangeLocal);
          Assert.True(loaded.EBLVRM2OffsetEnabled);
          Assert.False(loaded.EBLVRM1OffsetEnabled);
          Assert.Equal(45, loaded.EBLVRM2OffsetAngleInDeg);
          Assert.True(loaded.TargetExpansion);
        }
        // Default settings stay untouched by the values saved above.
        using (var defaults = new RadarDefaultSettings())
        {
          Assert.True(defaults.RingsOn);
          Assert.Equal(1852, defaults.RangeLocal);
          Assert.False(defaults.EBLVRM2OffsetEnabled);
          Assert.Equal(1852, defaults.VRM2DistanceInM);
        }
      }
      finally
      {
        RestoreLocal(saved);
      }
    }

    [Fact]
    public void LocalSettingsAreNotUpdatedWhileOffline()
    {
      var updater = new RadarLocalSettingsUpdater();
      NodeStatusRegister.Instance.Online = false;
      try
      {
        // While the node is offline, Update reports false and the global accessor returns null.
        Assert.False(updater.Update("Rings", "False"));
        Assert.Null(new RadarGlobalRadarSettingsAccessor().GetLastSetSetting("GainManual"));
      }
      finally
      {
        NodeStatusRegister.Instance.Online = true;
      }
      // Back online, Rings still reads True, so the offline update left no trace.
      Assert.Equal("True", new RadarLocalSettingsLoader().GetLastSetValue("Rings"));
    }

    [Fact]
    public void GlobalSettingsAccessorReadsTheRadarSettings()
    {
      var accessor = new RadarGlobalRadarSettingsAccessor();
      Assert.Equal("128", accessor.GetLastSetSetting("GainManual"));
      Assert.Equal("18520", accessor.GetDefaultSetting("Range"));
      // Unknown names behave differently: the last-set lookup returns null and the default lookup
      // returns an empty string.
      Assert.Null(accessor.GetLastSetSetting("NoSuchSetting"));
      Assert.Equal(string.Empty, accessor.GetDefaultSetting("NoSuchSetting"));
    }

    [Fact]
    public void RangeRiderActivateSavesAndPublishes()
    {
      var accessor = new RadarGlobalRadarSettingsAccessor();
      using (var rider = new RangeRiderController())
      using (var events = new Recorder())
      {
        try
        {
          rider.Activate("Gain", true);
          Assert.Equal("True", accessor.GetLastSetSetting("RangeRiderGainActive"));
          Assert.True(Radar.IsGainRangeRiderSet);
          Assert.Contains(events.Of("GainRider"), e => (bool)e[0]);

          // Activating again with the same value publishes nothing new, so only one GainRider
          // event remains.
          rider.Activate("Gain", true);
          Assert.Single(events.Of("GainRider"));

          rider.Activate("Sea", true);
          Assert.Equal("True", accessor.GetLastSetSetting("RangeRiderSeaActive"));
          Assert.True(Radar.IsSeaRangeRiderSet);
        }
        finally
        {
          // Both riders are switched off in the finally so the radar handler's flags start cleared
          // in other tests.
          rider.Activate("Gain", false);
          rider.Activate("Sea", false);
        }
        Assert.Equal("False", accessor.GetLastSetSetting("RangeRiderGainActive"));
        Assert.False(Radar.IsGainRangeRiderSet);
        Assert.False(Radar.IsSeaRangeRiderSet);
      }
    }

    #endregion

    #region input and helpers

    static int Port(string client) => Udp.Port<RadarSettingsData>(client);

    static void SendUdp(string client, byte[] data)
    {
      Udp.Send(Port(client), data);
    }

    // A radar state message: 2-byte id, then the struct's bytes.
    static void SendState(short id, object state)
    {
      // The 2-byte id goes ahead of the struct bytes. The 20 ms pause after each send spaces
      // consecutive state messages apart.
      SendUdp("RadarState", BitConverter.GetBytes(id).Concat(Udp.StructBytes(state)).ToArray());
      Thread.Sleep(20);
    }

    static RadarProperties Properties(int maxRange = 88896)
    {
      // The build-date and build-time arrays are given 12 and 9 bytes. The default max range is
      // the value most tests wait for.
      return new RadarProperties { MaxRangeInM = maxRange, SWBuildDate = new byte[12], SWBuildTime = new byte[9] };
    }

    static RadarSetup Setup()
    {
      // This is the baseline setup: a radar range of 4630 m (1852 m shown), the values 128, 64 and
      // 32 that the mode-change cases echo back, and guard zone 1 from 500 m to 1500 m, inside the
      // shown range, with GZ1On left at 0.
      return new RadarSetup
      {
        Range = 4630, Gain = 128, ControlGain = 1, STCSea = 64, ControlSTCSea = 2, STCRain = 32, ControlSTCRain = 1,
        FTC = 5, ControlFTC = 1, InterferenceReject = 2, TargetExpansion = 1, GZSensitivity = 200,
        GZ1 = new GuardZone { RangeStart = 500, RangeEnd = 1500, Azimuth = 100, Width = 300 }
      };
    }

    static byte[] Diagnostics(byte ttActive, int length)
    {
      // Only the first byte, the tracked-target flag, is set. The length decides whether the
      // handler treats the message as diagnostics.
      var data = new byte[length];
      data[0] = ttActive;
      return data;
    }

    // A spoke: 24-byte header (length, samples, clock, number, heading, range field), then 2 samples a byte.
    static byte[] Spoke(int number, int heading, int clock, int rangeField, params byte[] samples)
    {
      // The header is 24 bytes; bytes 2 to 3 and 14 to 23 stay zero. Each field is cast to ushort,
      // so a value such as 0x4000 | 1024 = 17408 fits in its two bytes.
      var spoke = new byte[24 + samples.Length];
      Array.Copy(BitConverter.GetBytes((ushort)spoke.Length), 0, spoke, 0, 2);
      // The sample count is twice the byte count, because each byte packs two samples.
      Array.Copy(BitConverter.GetBytes((ushort)(samples.Length * 2)), 0, spoke, 4, 2);
      Array.Copy(BitConverter.GetBytes((ushort)clock), 0, spoke, 6, 2);
      Array.Copy(BitConverter.GetBytes((ushort)number), 0, spoke, 8, 2);
      Array.Copy(BitConverter.GetBytes((ushort)heading), 0, spoke, 10, 2);
      Array.Copy(BitConverter.GetBytes((ushort)rangeField), 0, spoke, 12, 2);
      Array.Copy(samples, 0, spoke, 24, samples.Length);
      return spoke;
    }

    // A spoke packet: 8-byte header with the spoke count at offset 5, then the spokes.
    static byte[] SpokePacket(params byte[][] spokes)
    {
      var header = new byte[8];
      // Byte 5 holds the spoke count as one byte, so at most 255 spokes can be counted. The other
      // header bytes stay zero.
      header[5] = (byte)spokes.Length;
      return header.Concat(spokes.SelectMany(s => s)).ToArray();
    }

    static int I(object value)
    {
      // Boxed event values of any integral type are converted so they compare as int.
      return Convert.ToInt32(value);
    }

    static byte[] Int(int value)
    {
      // Commands with an int payload are compared against the four bytes of that int.
      return BitConverter.GetBytes(value);
    }

    /// <summary>
    /// The default wait is 3000 ms; tests that need longer pass their own timeout.
    /// </summary>
    static bool WaitFor(Func<bool> condition, int timeoutMs = 3000) => Wait.Until(condition, timeoutMs);

    static Dictionary<string, string> LocalLastSet()
    {
      // The dataset is locked while its rows are read, so the snapshot never reflects a
      // half-finished update.
      var local = (RadarSettingsDataLocal)DataCache.Instance.GetDataSet(typeof(RadarSettingsDataLocal));
      lock (local)
      {
        // ToDictionary throws if a setting name appears twice.
        return local.Setting.Rows.Cast<RadarSettingsDataLocal.SettingRow>().ToDictionary(r => r.SettingName, r => r.SettingLastSetValue);
      }
    }

    static void RestoreLocal(Dictionary<string, string> saved)
    {
      var updater = new RadarLocalSettingsUpdater();
      foreach (var kv in saved)
      {
        // Only entries that differ from the snapshot are written back, so unchanged settings get
        // no update.
        if (LocalLastSet()[kv.Key] != kv.Value)
        {
          updater.Update(kv.Key, kv.Value);
        }
      }
    }

    // Records the events the radar handlers publish, by short name, with their payload.
    sealed class Recorder : IDisposable
    {
      readonly List<KeyValuePair<string, object[]>> _Events = new List<KeyValuePair<string, object[]>>();

      /// <summary>
      /// Subscribing registers the attributed handlers below. Each handler maps one event type to
      /// the short name the tests query.
      /// </summary>
      public Recorder() { EventMediatorFacade.Subscribe(this); }

      /// <summary>
      /// Unsubscribing stops collection once the test's using block ends.
      /// </summary>
      public void Dispose() { EventMediatorFacade.Unsubscribe(this); }

      public IEnumerable<object[]> Of(string name)
      {
        // A copied list is returned under the lock, so a caller can enumerate it while handler
        // threads keep adding events.
        lock (_Events) { return _Events.Where(e => e.Key == name).Select(e => e.Value).ToList(); }
      }

      void Add(string name, object[] payload) { lock (_Events) { _Events.Add(new KeyValuePair<string, object[]>(name, payload)); } }

      [EventHandler(typeof(RadarBearingModeEventArgs))] void OnBearingMode(object[] p) { Add("BearingMode", p); }
      [EventHandler(typeof(LocalStatusEventArgs))] void OnStatus(object[] p) { Add("Status", p); }
      [EventHandler(typeof(LocalRangeEventArgs))] void OnRange(object[] p) { Add("Range", p); }
      [EventHandler(typeof(LocalGainEventArgs))] void OnGain(object[] p) { Add("Gain", p); }
      [EventHandler(typeof(LocalControlGainEventArgs))] void OnControlGain(object[] p) { Add("ControlGain", p); }
      [EventHandler(typeof(LocalControlSTCSeaEventArgs))] void OnControlSTCSea(object[] p) { Add("ControlSTCSea", p); }
      [EventHandler(typeof(LocalSTCSeaEventArgs))] void OnSTCSea(object[] p) { Add("STCSea", p); }
      [EventHandler(typeof(LocalFTCEventArgs))] void OnFTC(object[] p) { Add("FTC", p); }
      [EventHandler(typeof(LocalControlFTCEventArgs))] void OnControlFTC(object[] p) { Add("ControlFTC", p); }
      [EventHandler(typeof(LocalInterferenceRejectEventArgs))] void OnIR(object[] p) { Add("IR", p); }
      [EventHandler(typeof(LocalTargetExpansionEventArgs))] void OnTargetExpansion(object[] p) { Add("TargetExpansion", p); }
      [EventHandler(typeof(LocalCoarseTuneEventArgs))] void OnCoarseTune(object[] p) { Add("CoarseTune", p); }
      [EventHandler(typeof(LocalFineTuneEventArgs))] void OnFineTune(object[] p) { Add("FineTune", p); }
      [EventHandler(typeof(LocalControlTuneEventArgs))] void OnControlTune(object[] p) { Add("ControlTune", p); }
      [EventHandler(typeof(LocalGZSetupEventArgs))] void OnGZSetup(object[] p) { Add("GZSetup", p); }
      [EventHandler(typeof(LocalGZAlarmEventArgs))] void OnGZAlarm(object[] p) { Add("GZAlarm", p); }
      [EventHandler(typeof(LocalGZSensetivityEventArgs))] void OnGZSensitivity(object[] p) { Add("GZSensitivity", p); }
      [EventHandler(typeof(LocalBearingOffsetChangedEventArgs))] void OnBearingOffset(object[] p) { Add("BearingOffset", p); }
      [EventHandler(typeof(LocalRangeOffsetChangedEventArgs))] void OnRangeOffset(object[] p) { Add("RangeOffset", p); }
      [EventHandler(typeof(LocalWarmRemainInSecChangedEventArgs))] void OnWarmRemain(object[] p) { Add("WarmRemain", p); }
      [EventHandler(typeof(RadarTTEnabledEventArgs))] void OnTTEnabled(object[] p) { Add("TTEnabled", p); }
      [EventHandler(typeof(LocalNoSpokesDataEventArgs))] void OnNoSpokes(object[] p) { Add("NoSpokes", p); }
      [EventHandler(typeof(LocalSimulateModeChangedEventArgs))] void OnSimulate(object[] p) { Add("Simulate", p); }
      [EventHandler(typeof(LocalMultipleInstancesResponseEventArgs))] void OnInstances(object[] p) { Add("Instances", p); }
      [EventHandler(typeof(MultipleInstancesRequestEventArgs))] void OnInstancesRequest(object[] p) { Add("InstancesRequest", p); }
      [EventHandler(typeof(LocalGainRangeRiderModeChangedEventArgs))] void OnGainRider(object[] p) { Add("GainRider", p); }
      [EventHandler(typeof(RadarSetLocalDefaultSettingsEventArgs))] void OnLocalDefaults(object[] p) { Add("LocalDefaults", p); }
    }

    /// <summary>
    /// Holds the fields of one spoke copied out of the collection, so assertions can run after
    /// Process has returned.
    /// </summary>
    struct SpokeInfo
    {
      public int Number, Length, NumSamples, Range, Heading;
      public bool HeadingValid, TrueHeading;
      public int[] Samples;
    }

    // A PPI that copies what it is given while the packet is pinned.
    sealed class RecordingPpi : ISpokeProcessor
    {
      readonly List<SpokeInfo[]> _Sweeps = new List<SpokeInfo[]>();

      /// <summary>
      /// Returns a copy under the lock for the same reason as Recorder.Of.
      /// </summary>
      public List<SpokeInfo[]> Sweeps { get { lock (_Sweeps) return _Sweeps.ToList(); } }
      public bool Cleared { get; private set; }

      public void Process(ISpokeCollection spokes)
      {
        var sweep = new SpokeInfo[spokes.NumSpokes];
        for (int i = 0; i < sweep.Length; i++)
        {
          ISpoke s = spokes.Spoke(i);
          int heading;
          bool trueHeading;
          // The return value says whether a heading is present. The heading and its
          // true-or-relative flag are recorded either way.
          bool valid = s.GetHeading(out trueHeading, out heading);
          // Only the first 12 samples are kept, which covers every decoded value the tests check.
          sweep[i] = new SpokeInfo
          {
            Number = s.Number, Length = s.Length, NumSamples = s.NumSamples, Range = s.Range, Heading = heading,
            HeadingValid = valid, TrueHeading = trueHeading,
            Samples = Enumerable.Range(0, Math.Min(s.NumSamples, 12)).Select(s.Sample).ToArray()
          };
        }
        lock (_Sweeps) _Sweeps.Add(sweep);
      }

      /// <summary>
      /// Only records that a clear was requested; the video test checks this after Detach.
      /// </summary>
      public void ClearBuffers() { Cleared = true; }
      public double OverscanFactor { get; set; }
      /// <summary>
      /// Redraw settings are accepted and ignored, since only the spokes matter to these tests.
      /// </summary>
      public int RedrawParam { set { } }
      public bool RedrawEnabled { get; set; }
      public bool IsOverlay { get { return false; } }
      public void Dispose() { }
    }

    #endregion
  }
}
