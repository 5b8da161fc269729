/*
 * Tests for the radar target module in the shared host. Tracked-target records are sent as UDP
 * datagrams to the handler's receiver port, and the resulting Target objects, position histories,
 * canvas symbols and published events are checked. For commands and settings, a local UdpClient
 * bound to the control port plays the radar server; RadarSide reads what the handler sends and
 * reports settings back. Own-ship position lives in the shared VoyageHandler: the constructor
 * saves it and Dispose restores it. Tests that create targets send an invalid record for them at
 * the end, so later tests start without them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Torrimex.Navsuite.Alarm.Common;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RadarNetwork.Radar;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;
using Xunit;
using Target = Torrimex.Navsuite.SharedLocalModules.Target;

namespace SharedLocalModules.Tests
{
  [Collection("Host")]
  public class RadarTargetTests : IDisposable
  {
    /// <summary>
    /// Fixed own-ship point, placed by OwnShip and used as the origin for distance and course
    /// checks.
    /// </summary>
    static readonly GlobePoint Own = new GlobePoint(Angle.Deg(-36.8), Angle.Deg(174.8));
    /// <summary>
    /// Held as an int because Record and the target status field take plain ints.
    /// </summary>
    const int AutoAcquire = (int)TargetEnum.Auto_acquire;

    static RadarTargetHandler Handler { get { return SharedModuleManager.RadarTargetHandler; } }

    /// <summary>
    /// xUnit makes a new instance for each test, so these fields hold the own-ship state from just
    /// before that test.
    /// </summary>
    readonly VoyageHandler _Voyage = SharedModuleManager.VoyageHandler;
    readonly GlobePoint _Position;
    readonly Vector _Ground, _Water;
    /// <summary>
    /// Set by OwnShip; Dispose restores the saved position only if it was changed.
    /// </summary>
    bool _Moved;

    public RadarTargetTests(HostFixture host)
    {
      _Position = _Voyage.Position;
      _Ground = _Voyage.Ground;
      _Water = _Voyage.Water;
    }

    // Own ship back where the test found it.
    public void Dispose()
    {
      if (_Moved)
        _Voyage.HandlePositionChanged(_Position, _Ground, _Water);
    }

    // Events the handlers publish, as a subscriber of the host sees them.
    class Listener : IDisposable
    {
      /// <summary>
      /// Each entry is {event name, value}; the locks are needed because events arrive while Poll
      /// reads the list.
      /// </summary>
      public readonly List<object[]> Seen = new List<object[]>();
      public Listener() { EventMediatorFacade.Subscribe(this); }
      public void Dispose() { EventMediatorFacade.Unsubscribe(this); }
      void Add(params object[] e) { lock (Seen) Seen.Add(e); }
      public bool Has(string name, object value) { lock (Seen) return Seen.Any(e => (string)e[0] == name && Equals(e[1], value)); }
      public object[] Of(string name) { lock (Seen) return Seen.Where(e => (string)e[0] == name).Select(e => e[1]).ToArray(); }
      /// <summary>
      /// The first four bytes of an update are the target id, as Record writes it first.
      /// </summary>
      [EventHandler(typeof(UpdateTargetEventArgs))] void OnUpdate(byte[] data) { Add("Update", BitConverter.ToInt32(data, 0)); }
      [EventHandler(typeof(DeleteTargetEventArgs))] void OnDelete(int id) { Add("Delete", id); }
      [EventHandler(typeof(LocalDurationEventArgs))] void OnVector(int s) { Add("Vector", s); }
      [EventHandler(typeof(LocalHistoryDurationEventArgs))] void OnHistory(int s) { Add("History", s); }
      [EventHandler(typeof(LocalDangerZoneDistanceEventArgs))] void OnDzM(int m) { Add("DangerM", m); }
      [EventHandler(typeof(LocalDangerZoneTimeEventArgs))] void OnDzS(int s) { Add("DangerS", s); }
      [EventHandler(typeof(ExtraPositionEventArgs))] void OnExtra(GlobePoint p) { Add("Extra", p); }
    }

    /// <summary>
    /// Looks up the UDP port configured for the named client in RadarSettingsData.
    /// </summary>
    static int Port(string client) => Udp.Port<RadarSettingsData>(client);

    /// <summary>
    /// Target handling goes through the network and the UI, so waits here allow up to 15 s.
    /// </summary>
    static bool Poll(Func<bool> done) => Wait.Until(done, 15000);

    // One 64-byte tracked target record as the radar sends it.
    static byte[] Record(int id, int status, int relDist, int relBrg, int relSpeed, int relCourse, byte valid = 1,
      byte trueTarget = 0, int trueDist = 0, int trueBrg = 0, int tcpa = 0, bool towards = false)
    {
      // 15 int32 fields (60 bytes) plus 4 single bytes give the 64-byte record. Bearings and
      // courses are in tenths of degrees (450 = 45.0°) and speeds in tenths of m/s (30 = 3 m/s),
      // and the fixed 500 comes back later as a CPA of 500 m.
      MemoryStream m = new MemoryStream();
      BinaryWriter w = new BinaryWriter(m);
      foreach (int v in new[] { id, id % 100, 0, status, 1, relDist, relBrg, relSpeed, relCourse, trueDist, trueBrg, 0, 0, 500, tcpa })
        w.Write(v);
      w.Write(valid); w.Write(trueTarget); w.Write((byte)0); w.Write(towards);
      return m.ToArray();
    }

    static void Send(string client, params byte[][] datagram)
    {
      // All records are joined into one datagram, so the handler sees them as a single packet.
      Udp.Send(Port(client), datagram.SelectMany(d => d).ToArray());
    }

    // Sends records in one datagram; returns when the handler has published the outcome for target id.
    static void Feed(int id, params byte[][] records)
    {
      // The listener subscribes before sending, so an update or delete published at once is not
      // missed.
      using (Listener l = new Listener())
      {
        Send("TargetTrackedReceiver", records);
        Assert.True(Poll(() => l.Has("Update", id) || l.Has("Delete", id)));
      }
    }

    // Own ship as its position source gives it: heading 090, 4 m/s over ground when underway.
    void OwnShip(bool underway)
    {
      // Ground and water vectors are set equal; Vector.Null models a stopped ship with no usable
      // heading.
      Vector v = underway ? new Vector(90, 4) : Vector.Null;
      _Moved = true;
      _Voyage.HandlePositionChanged(Own, v, v);
    }

    // The radar server's side of the target control channel.
    class RadarSide : IDisposable
    {
      /// <summary>
      /// Binding to the target-control port lets the test receive what the handler sends to the
      /// radar; Receive fails after 3 s if nothing comes.
      /// </summary>
      readonly UdpClient _Control = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port("TargetControl")));
      public RadarSide() { _Control.Client.ReceiveTimeout = 3000; }
      public void Dispose() { _Control.Close(); }
      public int[] Next()
      {
        IPEndPoint from = null;
        byte[] d = _Control.Receive(ref from);
        List<int> r = new List<int> { BitConverter.ToInt16(d, 0) };
        for (int i = 2; i + 4 <= d.Length; i += 4) r.Add(BitConverter.ToInt32(d, i));
        return r.ToArray();
      }
      public byte[] Raw()
      {
        IPEndPoint from = null;
        return _Control.Receive(ref from);
      }
      /// <summary>
      /// Sends a settings message as the radar server would: an int16 message code and two int32
      /// values, to the target-state port.
      /// </summary>
      public void Report(short message, int a, int b)
      {
        Send("TargetState", BitConverter.GetBytes(message), BitConverter.GetBytes(a), BitConverter.GetBytes(b));
      }
    }

    static IShape Symbol(string layer, string id, Type type)
    {
      return Host.Program.Canvas.GetLayer(layer).FindFirst(new SearchBySymbolIdentity(id, type));
    }

    [Fact]
    public void TargetRecordsBecomeTargetsOnTheCanvasAndAnInvalidRecordDeletesIt()
    {
      // Underway with heading 090, so relative bearing 0 lies along 090 true, which is stored as
      // 900 in tenths.
      OwnShip(true);
      using (Listener events = new Listener())
      {
        // 1852 m dead ahead (heading 090), moving 3 m/s relative towards 000; own ship 4 m/s over ground to 090.
        Feed(101, Record(101, AutoAcquire, 1900, 0, 30, 0));
        // The second record, at 1852 m, is the one the assertions check; the first one (1900 m)
        // comes before it.
        Feed(101, Record(101, AutoAcquire, 1852, 0, 30, 0));

        Target t = Handler["101"];
        Assert.Equal(new[] { 900, 900, 1852, 50 },
          new[] { t.TargetStruct.TrueBearing, t.TargetStruct.TrueCourse, t.TargetStruct.TrueDistance, t.TargetStruct.TrueSpeed });
        IGlobeCalc gc = GlobeCalc.Instance(Curve.Loxodrome);
        // Target position is projected from own ship, so along a rhumb line it lies 1852 m away on
        // course 090.
        Assert.Equal(1852, gc.Length(Own, t.Position).InMeters, 0);
        Assert.Equal(90, gc.Course(Own, t.Position).InDeg, 1);
        Assert.Equal(t.Position, Handler.GetPositionsHistory("101").Last());
        Assert.Same(t, ((TargetSymbol)Symbol("Target", "101", typeof(TargetSymbol))).GetTarget());
        Assert.NotNull(Symbol("History", "101", typeof(HistorySymbol)));
        Assert.True(events.Has("Update", 101));

        // An invalid record removes the target, its history and both of its canvas symbols.
        Feed(101, Record(101, AutoAcquire, 0, 0, 0, 0, valid: 0));
        Assert.True(events.Has("Delete", 101));
        Assert.Null(Handler["101"]);
        Assert.Null(Handler.GetPositionsHistory("101"));
        Assert.Null(Symbol("Target", "101", typeof(TargetSymbol)));
        Assert.Null(Symbol("History", "101", typeof(HistorySymbol)));
      }
    }

    [Theory]
    // true target: bearing and distance as the radar gives them
    [InlineData(true, 1, AutoAcquire, 1234, 2000)]
    // no reliable heading: relative bearing taken as true
    [InlineData(false, 0, AutoAcquire, 300, 1500)]
    // a state that is not shown is not taken
    [InlineData(true, 0, (int)TargetEnum.Safe, -1, -1)]
    public void TrueBearingAndDistanceFollowTheRecordKindAndHeading(bool underway, byte trueTarget, int status, int bearing, int distance)
    {
      // Underway gives a heading, so the true bearing is taken from the radar; when stopped, the
      // relative bearing 300 is taken as true.
      OwnShip(underway);
      // A packet that is not whole records is refused; the next datagram is the marker that it was handled.
      Send("TargetTrackedReceiver", Record(102, AutoAcquire, 1500, 300, 0, 0).Concat(new byte[1]).ToArray());
      // Target 103 is last in the datagram; Feed waits for it, so target 102, which comes before
      // it, has been handled too.
      Feed(103, Record(102, status, 1500, 300, 0, 0, trueTarget: trueTarget, trueDist: 2000, trueBrg: 1234),
        Record(103, AutoAcquire, 100, 0, 0, 0));
      Target t = Handler["102"];
      Assert.Equal(bearing, t == null ? -1 : t.TargetStruct.TrueBearing);
      Assert.Equal(distance, t == null ? -1 : t.TargetStruct.TrueDistance);
      // Both targets are deleted so later cases start clean.
      Feed(103, Record(102, 0, 0, 0, 0, 0, valid: 0), Record(103, 0, 0, 0, 0, 0, valid: 0));
    }

    [Fact]
    public void CommandsGoToTheRadarAndItsSettingsComeBackWithLocalEvents()
    {
      OwnShip(true);
      using (RadarSide radar = new RadarSide())
      using (Listener events = new Listener())
      {
        // Bytes of the expected packet: code 20 as int16, an int 0, 1500 and 450 as ints, the flag
        // as one byte, then 2 as an int (19 bytes).
        Handler.AcquireTarget(1500, 450, true, 2);
        Assert.Equal(new byte[] { 20, 0, 0, 0, 0, 0, 0xDC, 5, 0, 0, 0xC2, 1, 0, 0, 1, 2, 0, 0, 0 }, radar.Raw());
        // 1852 m to 135 true with heading 090: relative bearing 45.0
        Handler.AcquireTarget(GlobeCalc.Instance(Curve.Orthodrome).Travel(Own, Angle.Deg(135), Distance.Meters(1852)));
        // Acquiring by position turns the point into range 1852 and a bearing relative to heading:
        // 135 − 90 = 45.0°, sent as 450.
        Assert.Equal(new[] { 20, 0, 1852, 450 }, radar.Next().Take(4));
        Handler.DeleteTarget(7);
        Assert.Equal(new[] { 21, 7 }, radar.Next());
        Handler.DeleteAllTargets();
        Assert.Equal(new[] { 22 }, radar.Next());

        int vector = Handler.VectorLength, history = Handler.HistoryLength, m = Handler.DangerZoneInM, s = Handler.DangerZoneInSec;
        Handler.VectorLength = vector;   // unchanged: nothing sent
        Handler.VectorLength = vector + 60;
        // Setting codes 10–13 carry vector length, history length, danger zone in metres and
        // danger zone in seconds.
        Assert.Equal(new[] { 10, vector + 60 }, radar.Next());
        Handler.HistoryLength = history + 60;
        Assert.Equal(new[] { 11, history + 60 }, radar.Next());
        Handler.DangerZoneInM = m + 100;
        Assert.Equal(new[] { 12, m + 100 }, radar.Next());
        Handler.DangerZoneInSec = s + 30;
        Assert.Equal(new[] { 13, s + 30 }, radar.Next());
        Assert.Equal(vector, Handler.VectorLength);   // until the radar reports it

        // Message 1 carries vector and history lengths, message 2 the danger zone in metres and
        // seconds; each is published as a local event and taken as the new value.
        radar.Report(1, vector + 60, history + 60);
        radar.Report(2, m + 100, s + 30);
        // DangerS comes from the last report, so once it is seen the other three events are
        // checked without waiting.
        Assert.True(Poll(() => events.Has("DangerS", s + 30)));
        Assert.True(events.Has("Vector", vector + 60) && events.Has("History", history + 60) && events.Has("DangerM", m + 100));
        Assert.Equal(new[] { vector + 60, history + 60, m + 100, s + 30 },
          new[] { Handler.VectorLength, Handler.HistoryLength, Handler.DangerZoneInM, Handler.DangerZoneInSec });

        // The radar's original values are reported back so later tests start from the same
        // settings.
        radar.Report(1, vector, history);
        radar.Report(2, m, s);
        Assert.True(Poll(() => Handler.DangerZoneInSec == s && Handler.HistoryLength == history));
      }
    }

    [Theory]
    [InlineData("Radar.TargetLost", State.Active, "104", true)]
    [InlineData("Radar.TargetLostOutOfRange", State.Active, "104", true)]
    [InlineData("Radar.UnableToAcquireTarget", State.Active, "104", true)]
    [InlineData("Radar.TargetLost", State.Inactive, "104", false)]
    [InlineData("Radar.TargetLost", State.Active, "-10", false)]
    [InlineData("Radar.Other", State.Active, "104", false)]
    public void TargetAlarmsRemoveLostTargets(string alarm, State state, string value, bool removed)
    {
      // Target 104 must exist before the alarm, so removal can be observed.
      Feed(104, Record(104, AutoAcquire, 800, 100, 0, 0));
      // A target is removed only for the three lost or unable-to-acquire alarms, when active, and
      // only when the value names an existing id.
      EventMediatorFacade.Publish(new AlarmEventArgs(Guid.NewGuid(), alarm, AlarmLevel.Alarm, state, "", new[] { value }));
      Assert.Equal(removed, Handler["104"] == null);
      Assert.Equal(removed, Symbol("Target", "104", typeof(TargetSymbol)) == null);
      // Deletes target 104 in case the alarm left it.
      Feed(104, Record(104, 0, 0, 0, 0, 0, valid: 0));
    }

    [Fact]
    public void RefreshReloadsTheTargetsFromTheDataCache()
    {
      OwnShip(true);
      Feed(105, Record(105, AutoAcquire, 900, 0, 0, 0, trueTarget: 1, trueDist: 900, trueBrg: 1800));
      // the target gets lost here only; the radar server still has it
      EventMediatorFacade.Publish(new AlarmEventArgs(Guid.NewGuid(), "Radar.TargetLost", AlarmLevel.Alarm, State.Active, "", new[] { "105" }));
      Assert.Null(Handler["105"]);

      EventMediatorFacade.Publish(new RadarRefreshTargetsEventArgs());
      Target t = Handler["105"];
      Assert.NotNull(t);
      // The reloaded target carries the cached record's true distance, bearing and state.
      Assert.Equal(new[] { 900, 1800, AutoAcquire }, new[] { t.TargetStruct.TrueDistance, t.TargetStruct.TrueBearing, (int)t.StateType });
      Assert.Equal(900, GlobeCalc.Instance(Curve.Loxodrome).Length(Own, t.Position).InMeters, 0);

      Feed(105, Record(105, 0, 0, 0, 0, 0, valid: 0));
    }

    [Fact]
    public void TargetTextsGiveItsIdAndDetails()
    {
      Target t = new Target(StructConvertor.BytesToTrackedTarget(Record(106, AutoAcquire, 1852, 450, 30, 900,
        trueTarget: 1, trueDist: 3704, trueBrg: 1350, tcpa: 600, towards: true)));
      string nl = Environment.NewLine;
      // Plain ToString gives only the ID line, with label and value padded to 10 characters each.
      Assert.Equal("ID        106       " + nl, t.ToString());
      // True distance 3704 m gives 2.00 NM and true bearing 1350 gives 135°; CPA and TCPA come
      // from the record's 500 and tcpa fields.
      Assert.Equal("ID        106       " + nl + "Range     2.00 NM" + nl + "Bearing   135°" + nl + "Speed     0.0 kn" + nl +
        "Course    000°" + nl + "CPA       500 m" + nl + "TCPA      600 s" + nl, t.ToString(MotionEnum.True, VectorRefEnum.TrueVectRef));
    }

    [Theory]
    [InlineData(MotionEnum.True, VectorRefEnum.TrueVectRef, "2.00 NM|135°|0.0 kn|000°|500 m|600 s|")]
    [InlineData(MotionEnum.True, VectorRefEnum.RelVectRef, "1.00 NM|045°R|5.8 kn|090°R|500 m|600 s|")]
    [InlineData(MotionEnum.Stabilised, VectorRefEnum.RadVectRef, "1.00 NM|045°R|5.8 kn|090°R|500 m|600 s|")]
    [InlineData(MotionEnum.True, VectorRefEnum.RadVectRef, "2.00 NM|135°|0.0 kn|000°|500 m|600 s|")]
    [InlineData(MotionEnum.True, VectorRefEnum.Ground, "")]
    public void TargetDetailValuesFollowMotionAndVectorReference(MotionEnum motion, VectorRefEnum vref, string details)
    {
      Target t = new Target(StructConvertor.BytesToTrackedTarget(Record(106, AutoAcquire, 1852, 450, 30, 900,
        trueTarget: 1, trueDist: 3704, trueBrg: 1350, tcpa: 600, towards: true)));
      // Relative rows use the radar fields: 1852 m → 1.00 NM, 450 → 045°R, 30 (3 m/s) → 5.8 kn,
      // 900 → 090°R. The Ground reference gives no details after the id and state.
      Assert.Equal("106|Auto_acquire|" + details, t.DetailValuesToString(motion, vref));
    }

    [Fact]
    public void CpaSymbolAndLayerSearchesFindTargets()
    {
      OwnShip(true);
      // The target is moving away (towards is false), so drawing the CPA symbol must not flag a
      // CPA on the canvas.
      Feed(107, Record(107, AutoAcquire, 1852, 0, 30, 0, tcpa: 600, towards: false));
      Target t = Handler["107"];
      GlobePoint away = GlobeCalc.Instance(Curve.Loxodrome).Travel(t.Position, Angle.Deg(0), Distance.Meters(5000));

      // A separate 400×400 canvas centred on the target keeps the symbol geometry independent of
      // the host's view.
      Canvas canvas = new Canvas(400, 400) { Center = t.Position };
      IGlobeContext g = canvas.GetContext();
      CPASymbol cpa = new CPASymbol(canvas) { On = true };
      cpa.SetTarget(t);
      cpa.Draw(g);
      Assert.False(canvas.CPAValid);
      Assert.True(cpa.Contains(g, t.Position));
      Assert.False(cpa.Contains(g, away));
      TargetDetailsSymbol details = new TargetDetailsSymbol(canvas) { On = true };
      details.SetTarget(t);
      details.Draw(g);
      Layer layer = new Layer("CPA");
      layer.Add(details);
      layer.Add(cpa);
      Assert.Same(cpa, layer.FindFirst(new TargetCPAShapeExistanceSearch()));
      Assert.Same(details, layer.FindFirst(new TargetDetailsShapeExistanceSearch()));
      // the details box hangs below right of the target
      System.Drawing.Point inBox = g.ToDev(t.Position);
      // A point 8 device pixels right of and below the target falls inside the details box.
      inBox.Offset(8, 8);
      Assert.Same(details, layer.FindFirst(new TargetDetailsShapeSearch(g, g.ToGlobe(inBox))));
      Assert.Null(layer.FindFirst(new TargetDetailsShapeSearch(g, away)));

      g = Host.Program.Canvas.GetContext();
      Layer targets = Host.Program.Canvas.GetLayer("Target");
      // Searching the host's target layer at the target position finds the same symbol that Symbol
      // looks up by id.
      Assert.Same(Symbol("Target", "107", typeof(TargetSymbol)), targets.FindFirst(new TargetShapeSearch(g, t.Position)));
      Assert.Null(targets.FindFirst(new TargetShapeSearch(g, away)));

      // closing in: the canvas is told of a CPA
      Feed(107, Record(107, AutoAcquire, 1852, 0, 30, 0, tcpa: 600, towards: true));
      cpa.Draw(g);
      Assert.True(canvas.CPAValid);
      Feed(107, Record(107, 0, 0, 0, 0, 0, valid: 0));
    }

    [Fact]
    public void GuardZonesFollowRangeAndHeadingAndAreSetAndSwitched()
    {
      GZManager gz = new GZManager();
      List<GZChangedEventArgs> changed = new List<GZChangedEventArgs>();
      List<GZStateChangedEventArgs> states = new List<GZStateChangedEventArgs>();
      gz.GZChangedEvent += (s, e) => changed.Add(e);
      gz.GZStateChangedEvent += (s, e) => states.Add(e);
      // Returns inner and outer radius, bearing and width of guard zone n as one array, for
      // comparison with Tolerance.
      Func<int, double[]> zone = n => new[] { gz.GetGuardZone(n).Inner, gz.GetGuardZone(n).Outer, gz.GetGuardZone(n).Bearing, gz.GetGuardZone(n).Width };
      try
      {
        EventMediatorFacade.Publish(new LocalRangeEventArgs(144000));   // both zones on the screen: kept
        Assert.Empty(changed);
        // Defaults are fractions of the range: 463 and 833.4 are 25 % and 45 % of 1852, and 1203.8
        // and 1574.2 are 65 % and 85 %.
        EventMediatorFacade.Publish(new LocalRangeEventArgs(1852));     // both beyond the range: defaults
        Assert.Equal(new[] { 0, 1 }, changed.Select(e => e.Number));
        Assert.Equal(new double[] { 463, 833.4, 0, 60 }, zone(0), new Tolerance());
        Assert.Equal(new double[] { 1203.8, 1574.2, 0, 45 }, zone(1), new Tolerance());
        changed.Clear();
        EventMediatorFacade.Publish(new LocalRangeEventArgs(5000));     // zone 0 too close to the centre: default
        Assert.Equal(new[] { 0 }, changed.Select(e => e.Number));
        Assert.Equal(new double[] { 1250, 2250, 0, 60 }, zone(0), new Tolerance());

        // A heading change moves the bearing of both zones to 30°.
        EventMediatorFacade.Publish(new HeadingChangedEventArgs(Angle.Deg(30), BearingMode.TrueBearing, false));
        Assert.Equal(new double[] { 30.0, 30.0 }, new[] { zone(0)[2], zone(1)[2] }, new Tolerance());

        gz.SetGuardZone(0, 100, 400, 10, 20, false);
        Assert.Equal(new double[] { 100, 400, 10, 20.0 }, zone(0), new Tolerance());
        Assert.False(gz.GetGuardZone(0).On);
        // Switching a zone's state raises a single state event, for zone 1 off.
        gz.SetGuardZoneState(1, false);
        Assert.Equal(new double[] { 3250, 4250, 30, 45.0 }, zone(1), new Tolerance());
        Assert.False(gz.GetGuardZone(1).On);
        Assert.Equal(1, states.Single().Number);
        Assert.False(states.Single().On);
        // Only zones 0 and 1 exist; index 2 throws for both get and set.
        Assert.Throws<ArgumentException>(() => gz.GetGuardZone(2));
        Assert.Throws<ArgumentException>(() => gz.SetGuardZoneState(2, true));
      }
      finally
      {
        gz.Dispose();
      }
    }

    class Tolerance : IEqualityComparer<double>
    {
      /// <summary>
      /// Equals uses a 1e-6 tolerance; GetHashCode returns 0 for every value so that nearly equal
      /// doubles are never split by their hash.
      /// </summary>
      public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-6; }
      public int GetHashCode(double d) { return 0; }
    }

    [Fact]
    public void SwitchingGuardZoneOneOnOutOfRangeSendsItsDefault()
    {
      // the radar reports transmitting, then range 4630 m (1852 m shown) with guard zone 1 off and empty
      Send("RadarState", BitConverter.GetBytes((short)1), BitConverter.GetBytes((int)RadarStatusEnum.Transmit), new byte[12]);
      // The reported range of 4630 m is shown as 1852 m, as the poll below expects.
      RadarSetup setup = new RadarSetup { Range = 4630 };
      Send("RadarState", BitConverter.GetBytes((short)2), Udp.StructBytes(setup));
      RadarHandler radar = SharedModuleManager.RadarHandler;
      Assert.True(Poll(() => radar.Range == 1852 && radar.GZ1On == 0 && radar.GZ1RangeEnd == 0));
      using (UdpClient control = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port("RadarControl"))))
      {
        control.Client.ReceiveTimeout = 3000;
        radar.GZ1On = 1;
        List<byte[]> sent = new List<byte[]>();
        IPEndPoint from = null;
        // The switch command (code 31) follows the set command (code 30), so reading until a 31
        // arrives collects both.
        while (sent.Count == 0 || sent.Last()[0] != 31)
          sent.Add(control.Receive(ref from));
        // 25 % to 45 % of the range, 60 degrees wide, ahead
        byte[] set = sent.Single(d => d[0] == 30);
        // 463 and 833 are 25 % and 45 % of the shown 1852 m, dropping the fraction; width 600 is
        // 60° in tenths.
        Assert.Equal(new object[] { (byte)0, (byte)0, 463, 833, (short)0, (short)600 },
          new object[] { set[2], set[3], BitConverter.ToInt32(set, 4), BitConverter.ToInt32(set, 8), BitConverter.ToInt16(set, 12), BitConverter.ToInt16(set, 14) });
        // The switch command names zone 0 and sets it on.
        Assert.Equal(new byte[] { 31, 0, 0, 1 }, sent.Last());
      }
    }

    [Fact]
    public void ExtrapolatorDeadReckonsFromTheLastPositionEverySecond()
    {
      IGlobeCalc gc = GlobeCalc.Instance(Curve.Mercator);
      using (Listener events = new Listener())
      using (Extrapolator x = new Extrapolator())
      {
        // 10 m/s due east, so each one-second extrapolation should move about 10 m along course
        // 090.
        x.GroundVector = new Vector(90, 10);
        x.Enabled = true;
        x.Position = Own;
        Assert.True(Poll(() => events.Of("Extra").Length == 1));
        GlobePoint p = (GlobePoint)events.Of("Extra")[0];
        Assert.Equal(90, gc.Course(Own, p).InDeg, 1);
        // One second at 10 m/s gives about 10 m; the 8–13 m range allows for timing.
        Assert.InRange(gc.Length(Own, p).InMeters, 8, 13);
        x.Position = Own;   // the same position keeps its time
        Assert.True(Poll(() => events.Of("Extra").Length == 2));
        // Because the position time was kept, the second extrapolation covers about two seconds,
        // about 20 m.
        Assert.InRange(gc.Length(Own, (GlobePoint)events.Of("Extra")[1]).InMeters, 18, 23);
        x.Enabled = false;
      }
    }
  }
}
