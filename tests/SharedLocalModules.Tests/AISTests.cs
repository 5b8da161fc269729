/*
 * Drives the shared AIS handler end to end. Helpers build AIS PGN payloads byte by byte and send
 * them to the host's NMEA 2000 bus, and own ship's position and ground vector are published
 * through the event mediator. The tests then poll the handler's lists until the ships or safety
 * messages appear. The handler is one shared instance, so each test changes its settings only
 * inside try and puts them back in finally. Several tests start with ClearShips or ClearMessages
 * so that ships and messages from earlier tests do not count. Targets are laid out from one
 * own-ship point by bearing and nautical miles, which keeps distances, CPA and TCPA easy to work
 * out by hand.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Host;
using Torrimex.Navsuite.AlarmManagement;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedLocalModules.AIS;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.VoyageControl;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>
  /// Puts the class in the xUnit collection that shares HostFixture. xUnit runs the tests of one
  /// collection one after another, and these tests need that because they all change the one AIS
  /// handler and its settings.
  /// </summary>
  [Collection("Host")]
  public class AISTests
  {
    /// <summary>
    /// Own ship's fixed position; At lays out every target position from it.
    /// </summary>
    static readonly GlobePoint Own = GlobePoint.TorrimexNZ;
    static AISHandler Ais { get { return SharedModuleManager.AISHandler; } }

    public AISTests(HostFixture host)
    {
      Assert.True(host.Started);
    }

    // ---- the NMEA 2000 bus: one datagram per message, 4-byte little-endian PGN then the data ----

    static void Send(uint pgn, byte[] data)
    {
      Udp.SendToBus(pgn, data);
    }

    /// <summary>
    /// Writes the low bytes of value in little-endian order: 0x1234 over 2 bytes gives 0x34, 0x12.
    /// A negative value comes out in two's complement, because the shift keeps the sign and the
    /// cast keeps the low 8 bits: -1 over 2 bytes gives 0xFF, 0xFF.
    /// </summary>
    static void Put(byte[] d, int at, long value, int bytes)
    {
      for (int i = 0; i < bytes; i++)
        d[at + i] = (byte)(value >> (8 * i));
    }

    /// <summary>
    /// Fills exactly len bytes. Text longer than len is cut, and shorter text is padded with 0xFF.
    /// Each char is cast to a byte, so only its low 8 bits are sent.
    /// </summary>
    static void PutText(byte[] d, int at, string text, int len)
    {
      for (int i = 0; i < len; i++)
        d[at + i] = i < text.Length ? (byte)text[i] : (byte)0xFF;
    }

    static GlobePoint At(double bearingDeg, double nm)
    {
      // Gives the point reached from Own along the bearing for the distance, using the default
      // GlobeCalc instance.
      return GlobeCalc.Instance().Travel(Own, Angle.Deg(bearingDeg), Distance.NM(nm));
    }

    // Position, COG/SOG, heading as the AIS position PGNs carry them (1e-7 deg, 1e-4 rad, 0.01 m/s).
    static byte[] Position(int size, uint mmsi, GlobePoint pos, double cogDeg, double sogKn, double hdgDeg, bool highAccuracy)
    {
      byte[] d = new byte[size];
      // Byte 0 is set to 1 here; the class B, extended and SAR builders overwrite it. Bytes that
      // are never written stay zero.
      d[0] = 1;
      Put(d, 1, mmsi, 4);
      // Longitude comes before latitude, both in units of 1e-7 degree, so 12.3456789° is sent as
      // 123456789.
      Put(d, 5, (long)Math.Round(pos.LonDeg * 1e7), 4);
      Put(d, 9, (long)Math.Round(pos.LatDeg * 1e7), 4);
      d[13] = (byte)(highAccuracy ? 1 : 0);
      // COG and heading are in units of 1e-4 rad: 180° is pi rad, sent as 31416, and 181° is sent
      // as 31590. SOG is in units of 0.01 m/s: 10 kn is 5.144 m/s, sent as 514.
      Put(d, 14, (long)Math.Round(Angle.Deg(cogDeg).InRad * 1e4), 2);
      Put(d, 16, (long)Math.Round(Speed.Knots(sogKn).InMetersPerSecond * 100), 2);
      Put(d, 21, (long)Math.Round(Angle.Deg(hdgDeg).InRad * 1e4), 2);
      return d;
    }

    static void ClassAPosition(uint mmsi, GlobePoint pos, double cog, double sog, double hdg, AISNavigationStatus status = AISNavigationStatus.UNDER_WAY_USING_ENGINE)
    {
      // Builds 28 bytes with the accuracy flag set. Byte 25 carries the navigation status, and the
      // reporting interval theory shows that the status matters.
      byte[] d = Position(28, mmsi, pos, cog, sog, hdg, true);
      Put(d, 23, 127, 2);   // rate of turn not available
      d[25] = (byte)status;
      Send(129038, d);
    }

    static void ClassBPosition(uint mmsi, GlobePoint pos, double cog, double sog, double hdg, AISCommunicationStateSelectorFlag flag)
    {
      // Builds 27 bytes. Byte 25 carries the communication state selector, which is SOTDMA or
      // ITDMA in these tests.
      byte[] d = Position(27, mmsi, pos, cog, sog, hdg, true);
      d[0] = 18;
      d[25] = (byte)flag;
      Send(129039, d);
    }

    static void ClassBExtended(uint mmsi, GlobePoint pos, double cog, double sog, double hdg, byte type, int lengthDm, int beamDm, string name)
    {
      // Lengths go in decimetres: 120 and 40 give the 12 m by 4 m that the first test expects. The
      // type byte sits at 20, between the SOG and heading fields, and the name starts at 32.
      byte[] d = Position(54, mmsi, pos, cog, sog, hdg, true);
      d[0] = 19;
      d[20] = type;
      Put(d, 24, lengthDm, 2);
      Put(d, 26, beamDm, 2);
      PutText(d, 32, name, 20);
      Send(129040, d);
    }

    static void SarPosition(uint mmsi, GlobePoint pos, double cog, double sog)
    {
      // Sends no heading (0) and leaves the accuracy flag clear. The altitude's 4 bytes at offset
      // 21 overwrite the heading field that Position wrote.
      byte[] d = Position(27, mmsi, pos, cog, sog, 0, false);
      d[0] = 9;
      Put(d, 21, 300, 4);   // altitude
      Send(129798, d);
    }

    // Class A static and voyage data; ETA as days since 1970 and 1e-4 s since midnight.
    static void ClassAStatic(uint mmsi, string name, string callSign, uint imo, byte type, int lengthDm, int beamDm, int draftCm, DateTime eta, string destination)
    {
      byte[] d = new byte[75];
      d[0] = 5;
      Put(d, 1, mmsi, 4);
      Put(d, 5, imo, 4);
      PutText(d, 9, callSign, 7);
      PutText(d, 16, name, 20);
      d[36] = type;
      // Length and beam are in decimetres and draft in centimetres: 1500, 250 and 850 give the 150
      // m, 25 m and 8.5 m that the first test expects.
      Put(d, 37, lengthDm, 2);
      Put(d, 39, beamDm, 2);
      TimeSpan t = eta - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      Put(d, 45, (long)Math.Floor(t.TotalDays), 2);
      // The time of day is sent in units of 1e-4 s. For an ETA at 07:08, which is 25680 s past
      // midnight, 256800000 is sent; the day field holds the whole days only.
      Put(d, 47, (long)(t.TotalSeconds % 86400 * 1e4), 4);
      Put(d, 51, draftCm, 2);
      PutText(d, 53, destination, 20);
      Send(129794, d);
    }

    static void Message24A(uint mmsi, string name)
    {
      byte[] d = new byte[29];
      // Byte 2 is 0 for part A here and 1 for part B below, and both parts go out as PGN 130842.
      // The first test expects the name from part A and the type, callsign and size from part B to
      // end up in one ship.
      d[2] = 0;
      d[4] = 24;
      Put(d, 5, mmsi, 4);
      PutText(d, 9, name, 20);
      Send(130842, d);
    }

    static void Message24B(uint mmsi, byte type, string callSign, int length, int beam)
    {
      byte[] d = new byte[36];
      d[2] = 1;
      d[4] = 24;
      Put(d, 5, mmsi, 4);
      d[9] = type;
      PutText(d, 10, "VENDOR", 7);
      PutText(d, 17, callSign, 7);
      // Length and beam go in whole metres here: 25 and 8 come back as 25.0 and 8.0, unlike the
      // decimetres of the extended report.
      Put(d, 24, length, 2);
      Put(d, 26, beam, 2);
      Send(130842, d);
    }

    // A text field: length (with these 2 bytes), 1 = ASCII or 0 = Unicode (UTF-16 LE), the characters.
    static byte[] Text(byte[] header, string text, bool unicode)
    {
      // ASCII text takes one byte per character and Unicode two (UTF-16 LE). The length byte also
      // counts the two header bytes: ICEBERG AHEAD is 13 ASCII bytes, so its length byte is 15,
      // and a 14-character Unicode text gives 30.
      byte[] chars = unicode ? Encoding.Unicode.GetBytes(text) : Encoding.ASCII.GetBytes(text);
      byte[] d = new byte[header.Length + 2 + chars.Length];
      header.CopyTo(d, 0);
      d[header.Length] = (byte)(chars.Length + 2);
      d[header.Length + 1] = (byte)(unicode ? 0 : 1);
      chars.CopyTo(d, header.Length + 2);
      return d;
    }

    static void SafetyBroadcast(uint source, string text, bool unicode = false)
    {
      byte[] d = new byte[6];
      // The long text format shows byte 0 as the AIS message ID, so 14 here appears as "AIS
      // Message ID:  14". The source MMSI follows at byte 1.
      d[0] = 14;
      Put(d, 1, source, 4);
      Send(129802, Text(d, text, unicode));
    }

    static void SafetyAddressed(uint source, uint destination, bool retransmitted, string text, bool unicode = false)
    {
      byte[] d = new byte[11];
      d[0] = 12;
      Put(d, 1, source, 4);
      Put(d, 6, destination, 4);
      // 0x40 marks a retransmitted message; the safety message test expects it to be read back as
      // RETRANSMITTED.
      d[10] = (byte)(retransmitted ? 0x40 : 0);
      Send(129801, Text(d, text, unicode));
    }

    // Own ship, as the navigation sensors publish it.
    static void OwnShip(double cogDeg, double sogKn)
    {
      EventMediatorFacade.Publish(new PositionChangedEventArgs(Own, PositionStatus.Normal, 0));
      // The ground vector takes speed in m/s, so 5 kn goes in as about 2.572 m/s.
      EventMediatorFacade.Publish(new GroundVectorChangedEventArgs(new Vector(cogDeg, Speed.Knots(sogKn).InMetersPerSecond)));
      EventMediatorFacade.Publish(new UnderwayEventArgs("CHART", true));
    }

    static AISRemoteShipInfo WaitFor(string key, Func<AISRemoteShipInfo, bool> ready)
    {
      AISRemoteShipInfo ship = null;
      // Polls the handler's list for up to 5 s. The result of Wait.Until is not checked, so on
      // timeout the last ship found is returned, possibly null or not yet ready, and the caller's
      // next assertion fails.
      Wait.Until(() => (ship = Ais.GetDataList().Find(s => s.ID == key)) != null && ready(ship), 5000);
      return ship;
    }

    static bool Until(Func<bool> condition) => Wait.Until(condition, 5000);

    // Own ship back to the start's state: no fresh position or ground vector, not underway.
    static void OwnShipGone()
    {
      EventMediatorFacade.Publish(new UnderwayEventArgs("CHART", false));
      EventMediatorFacade.Publish(new GroundVectorChangedEventArgs(Vector.Null));
      EventMediatorFacade.Publish(new GroundVectorAvailableEventArgs(false));
      EventMediatorFacade.Publish(new PositionAvailableEventArgs(false));
    }

    // The handler's lists emptied, as stopping and starting listening does.
    static void ClearShips()
    {
      Ais.Suspend();
      Ais.Resume();
    }

    static bool Alarm(string id, uint mmsi)
    {
      // Dynamic alarms are keyed by the alarm ID and the MMSI joined together, for example
      // AIS.Proximity211000002.
      return AlarmManager.Instance.IsActive(id + mmsi);
    }

    // The AIS position and static PGNs of four ships on the bus, own ship heading north at 5 kn.
    [Fact]
    public void ShipsOnTheBusAreTrackedWithCpaStateAndAlarms()
    {
      List<string> updated = new List<string>();
      // Collects the MMSI of each update event under a lock, because the events may be raised on
      // another thread than the test's.
      AISUpdateDelegate onUpdate = (sender, e) => { lock (updated) updated.Add((string)e.Payload[0]); };
      Ais.AISUpdateEvent += onUpdate;
      // The proximity alarm is switched on before the ships arrive, so the yacht in the guard zone
      // raises one.
      Ais.ProximityAlarmOn = true;
      ClearShips();
      try
      {
        OwnShip(0, 5);
        // Sends, in order, a class A closing head on from 3 NM north, a class B 0.5 NM east
        // heading away, a class B CS 10 NM west and a SAR aircraft 8 NM south.
        ClassAPosition(211000001, At(0, 3), 180, 10, 181);
        ClassAStatic(211000001, "NORTHBOUND", "DABC", 9123456, 70, 1500, 250, 850, new DateTime(2030, 5, 6, 7, 8, 0, DateTimeKind.Utc), "AUCKLAND");
        ClassBPosition(211000002, At(90, 0.5), 90, 5, 91, AISCommunicationStateSelectorFlag.SOTDMA);
        ClassBExtended(211000002, At(90, 0.5), 90, 5, 91, 37, 120, 40, "YACHT B");
        ClassBPosition(211000003, At(270, 10), 0, 0, 0, AISCommunicationStateSelectorFlag.ITDMA);
        Message24A(211000003, "CS BOAT");
        Message24B(211000003, 52, "ZMC", 25, 8);
        SarPosition(111000004, At(180, 8), 270, 100);

        // Waits for the SAR ship because it was sent last; this relies on the bus handling
        // datagrams in order, so the other three ships are in by then.
        AISRemoteShipInfo sar = WaitFor("111000004", s => true);
        AISRemoteShipInfo a = Ais.Find("211000001"), b = Ais.Find("211000002"), cs = Ais.Find("211000003");
        Assert.Equal(new[] { "NORTHBOUND", AISClass.AIS_CLASS_A.ToString(), "DABC", "AUCKLAND" }, new[] { a.Name, a.AISClass.ToString(), a.Callsign, a.Destination });
        Assert.Equal(new DateTime(2030, 5, 6, 7, 8, 0, DateTimeKind.Utc), a.ETA);
        // The decimetres and centimetres of the static report come back in metres: 1500, 250 and
        // 850 become 150, 25 and 8.5.
        Assert.Equal(new double?[] { 150, 25, 8.5, 9123456 }, new double?[] { a.ShipLength, a.ShipBeam, a.Draft, a.IMO });
        Assert.Equal(AISShipType.Cargo, a.ShipType);
        Assert.Equal(3.0, a.Distance.InNM, 3);
        Assert.Equal(180, a.GroundVector.Value.Course.InDeg, 2);
        Assert.Equal(10, a.GroundVector.Value.Speed.InKnots, 1);
        Assert.Equal(181, a.TrueHeading.Value.InDeg, 2);
        // closing at 15 kn from 3 NM: CPA 0 in 12 minutes, inside 1 NM / 30 min: dangerous, alarm raised
        Assert.Equal(12, a.TCPA.Value.InMinutes, 1);
        Assert.True(a.CPA.Value.InMeters < 1);
        Assert.True(a.CurrentState.IsDangerous);
        Assert.True(Alarm("AIS.DangerousAISObject", 211000001));

        // Type 37 is expected to read back as Pleasure, and 120 x 40 dm as 12 x 4 m.
        Assert.Equal(new object[] { "YACHT B", AISClass.AIS_CLASS_B, AISShipType.Pleasure, 12.0, 4.0 }, new object[] { b.Name, b.AISClass, b.ShipType, b.ShipLength, b.ShipBeam });
        Assert.Null(b.CPA);                       // moving apart: no CPA ahead
        // The yacht is half a mile (926 m) away, inside the 1852 m guard zone, so with the
        // proximity alarm on it is in the zone and raises its alarm.
        Assert.True(b.CurrentState.IsActive && b.CurrentState.IsInGZ);
        Assert.True(Alarm("AIS.Proximity", 211000002));
        // The two message 24 parts are expected to be merged into one ship. At 10 NM that ship is
        // outside the guard zone.
        Assert.Equal(new object[] { "CS BOAT", AISClass.AIS_CLASS_B_CS, AISShipType.Tug, "ZMC", 25.0, 8.0 }, new object[] { cs.Name, cs.AISClass, cs.ShipType, cs.Callsign, cs.ShipLength, cs.ShipBeam });
        Assert.True(cs.CurrentState.IsActive && !cs.CurrentState.IsInGZ);
        Assert.Equal(AISClass.AIS_SEARCH_RESCUE, sar.AISClass);
        Assert.Equal(180, sar.Bearing.InDeg, 2);

        // A ship's list text holds the ID and name, the position, the distance (0.5 NM is 926 m),
        // the bearing, SOG and COG, then two fields shown as Not available, and ends with a
        // trailing newline.
        Assert.Equal(string.Join(Environment.NewLine, "211000002 YACHT B", b.Position.Value.ToString(), "926 m", "90°", "5.0 kn", "090°", "Not available", "Not available", ""),
          Ais.GetSortedAISSourcesStrings()["211000002"]);
        string text = string.Format(new AISFormatProvider(), "{0:aislong}", a);
        foreach (string line in new[] { "Vessel NORTHBOUND: 211000001", "Type: Cargo", "Callsign: DABC", "IMO: 9123456", "Length: 150 m", "Dist: 3.00 NM", "Heading: 181°", "COG: 180°", "TCPA: 12:00" })
          Assert.Contains(line, text);
        Assert.Contains("TCPA: 12:00", string.Format(new AISFormatProvider(), "{0:aispopup}", a));

        Assert.Equal(new[] { "211000001" }, Ais.GetDangerousList().ConvertAll(s => s.ID));
        Assert.Equal(new[] { "211000002" }, Ais.GetInGZList().ConvertAll(s => s.ID));
        // Expects one update for each of the class B CS ship's three datagrams: its position
        // report and both parts of message 24.
        lock (updated)
          Assert.Equal(3, updated.FindAll(k => k == "211000003").Count);

        // the dangerous ship turns away, the proximity alarm is switched off: both alarms cleared
        ClassAPosition(211000001, At(0, 3), 0, 10, 1);
        Ais.ProximityAlarmOn = false;
        // At 0.6 NM (1111 m) the yacht is still inside 1852 m, yet with the proximity alarm off
        // the test expects it to be out of the guard zone and its alarm cleared.
        ClassBPosition(211000002, At(90, 0.6), 90, 5, 91, AISCommunicationStateSelectorFlag.SOTDMA);
        Assert.True(Until(() => !Alarm("AIS.Proximity", 211000002)));
        Assert.False(Ais.Find("211000002").CurrentState.IsInGZ);
        Assert.True(Ais.Find("211000001").CurrentState.IsActive);
        // The class A update was sent before the yacht's, so once the proximity alarm has cleared,
        // the dangerous alarm is checked without waiting.
        Assert.False(Alarm("AIS.DangerousAISObject", 211000001));
      }
      finally
      {
        Ais.AISUpdateEvent -= onUpdate;
        Ais.ProximityAlarmOn = false;
        OwnShipGone();
      }
    }

    // Safety messages 129802 (broadcast) and 129801 (addressed, then retransmitted) on the bus.
    [Fact]
    public void SafetyMessagesOnTheBusAreListedAndCleared()
    {
      int events = 0;
      // Counts events with Interlocked because the event may be raised on another thread.
      AISUpdateSafetyMessageDelegate onMessage = (sender, e) => Interlocked.Increment(ref events);
      Ais.AISUpdateSafetyMessageEvent += onMessage;
      try
      {
        Ais.ClearMessages();
        SafetyBroadcast(211000011, "ICEBERG AHEAD");
        SafetyAddressed(211000012, 211000011, false, "KEEP CLEAR");
        SafetyAddressed(211000012, 211000011, true, "KEEP WELL CLEAR");
        SafetyBroadcast(211000010, "GALE WARNING");
        // Four messages are sent but three are listed: the retransmitted addressed message is
        // expected to replace the first one with the same source and destination, while each of
        // the four still raises an event.
        Assert.True(Until(() => Ais.AISMsgCount == 3 && events == 4));

        // Sorted by source MMSI: 211000010 GALE WARNING, 211000011 ICEBERG AHEAD, 211000012 KEEP
        // WELL CLEAR.
        Ais.SafetyMessagesListSortBy = AISMessageSort.AIS_MSG_SORT_SRC;
        List<AISSafetyMessage> list = Ais.GetSortedMessageList();
        Assert.Equal(new[] { "GALE WARNING", "ICEBERG AHEAD", "KEEP WELL CLEAR" }, list.ConvertAll(m => m.SafetyRelatedText));
        AISSafetyMessage addressed = list[2];
        Assert.Equal(new[] { "211000012", "211000011", "RETRANSMITTED" }, new[] { addressed.ID, addressed.DestinationID, addressed.AISRetransmitFlag.ToString() });
        // The message can be found both by its Guid and by that Guid's string form.
        Assert.Same(addressed, Ais.GetMessage(addressed.Guid));
        Assert.Same(addressed, Ais.GetMessage(addressed.Guid.ToString()));

        string text = string.Format(new AISFormatProvider(), "{0:aislong}", list[1]);
        Assert.Contains("AIS Message ID:  14", text);
        Assert.Contains("Src. MMSI:  211000011", text);
        Assert.Contains("Message:  ICEBERG AHEAD", text);
        // The entry text is keyed by the message Guid as a string and holds the update time, the
        // source MMSI, the text and a trailing newline.
        Assert.Equal(string.Join(Environment.NewLine, list[0].UpdateTime.ToLongTimeString(), "211000010", "GALE WARNING", ""),
          Ais.GetSortedAISMessagesStrings()[list[0].Guid.ToString()]);

        Ais.ClearMessages();
        Assert.Empty(Ais.GetMessageList());
      }
      finally
      {
        Ais.AISUpdateSafetyMessageEvent -= onMessage;
        Ais.SafetyMessagesListSortBy = AISMessageSort.AIS_MSG_SORT_DATE;
      }
    }

    // Local settings saved on change and read back at Initialize; restore, enable/disable events.
    [Fact]
    public void SettingsAreSavedReadBackRestoredAndEnableStopsListening()
    {
      // AISSettings.xml in the ECDIS data directory of the current schema, the file in which the
      // handler saves its local settings.
      string path = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.Ecdis), "AISSettings.xml");
      try
      {
        Ais.RangeRings = 3;
        // A setting change is written to the file at once.
        Assert.Contains("<RangeRings>3</RangeRings>", File.ReadAllText(path));
        // the file as a former session left it is what Initialize reads
        File.WriteAllText(path, File.ReadAllText(path).Replace("<RangeRings>3<", "<RangeRings>4<").Replace("<FilterTug>true<", "<FilterTug>false<"));
        // After ShutDown, Initialize reads the edited file, and then the host's canvas is attached
        // again.
        Ais.ShutDown();
        Assert.True(Ais.Initialize());
        Ais.AttachCanvas(Host.Program.Canvas);
        Assert.Equal(4, Ais.RangeRings);
        Assert.False(Ais.FilterTug);

        // Restoring local settings is expected to set RangeRings to 0 and FilterTug to true, and
        // to save them to the file.
        EventMediatorFacade.Publish(new AISRestoreLocalSettingsEventArgs());
        Assert.Equal(0, Ais.RangeRings);
        Assert.True(Ais.FilterTug);
        Assert.Contains("<FilterTug>true</FilterTug>", File.ReadAllText(path));

        ClassAPosition(211000021, At(45, 4), 0, 10, 0);
        Assert.NotNull(WaitFor("211000021", s => true));
        // AIS is switched off both in the global properties and through the event the handler
        // listens for; the ship list is expected to be empty at once.
        GlobalProperties.Instance.AISEnabled = false;
        EventMediatorFacade.Publish(new AISEnabledChangedEventArgs(false));
        Assert.Empty(Ais.GetDataList());
        ClassAPosition(211000022, At(45, 4), 0, 10, 0);     // not listened to
        Thread.Sleep(500);                                  // (the bus has taken it meanwhile)
        GlobalProperties.Instance.AISEnabled = true;
        EventMediatorFacade.Publish(new AISEnabledChangedEventArgs(true));
        // After AIS is switched on again, only the ship sent afterwards is listed: 211000021 was
        // dropped at the switch-off and 211000022 was never taken in.
        ClassAPosition(211000023, At(45, 4), 0, 10, 0);
        Assert.NotNull(WaitFor("211000023", s => true));
        Assert.Equal(new[] { "211000023" }, Ais.GetDataList().ConvertAll(s => s.ID));
      }
      finally
      {
        GlobalProperties.Instance.AISEnabled = true;
        Ais.RestoreToFactoryDefaults();
      }
    }

    // The simulator feeds a ship of each type around own ship and three safety messages.
    [Fact]
    public void SimulatorFeedsShipsAndMessagesThroughTheHandler()
    {
      int updates = 0, messages = 0;
      AISUpdateDelegate onUpdate = (sender, e) => Interlocked.Increment(ref updates);
      AISUpdateSafetyMessageDelegate onMessage = (sender, e) => Interlocked.Increment(ref messages);
      Ais.AISUpdateEvent += onUpdate;
      Ais.AISUpdateSafetyMessageEvent += onMessage;
      try
      {
        // With simulation on but AIS switched off, no ship update is expected within one second,
        // which is two simulator ticks.
        GlobalProperties.Instance.AISEnabled = false;
        Ais.SimulationOn = true;
        EventMediatorFacade.Publish(new AISSimulateChangedEventArgs(true));
        Thread.Sleep(1000);                                 // two ticks of the simulator
        Assert.Equal(0, updates);                           // AIS switched off: not fed
        GlobalProperties.Instance.AISEnabled = true;
        // Publishing the same event again, now with AIS on, starts the feed.
        EventMediatorFacade.Publish(new AISSimulateChangedEventArgs(true));
        // The simulator feeds one ship per AISShipType value, so the test waits for at least that
        // many updates and message events.
        int types = Enum.GetValues(typeof(AISShipType)).Length;
        Assert.True(Until(() => updates >= types && messages >= types));
        Assert.Equal(types, Ais.GetDataList().Count);
        Assert.Equal(new[] { "Iceberg, right ahead!", "Man overboard!", "SOS!" }, Ais.GetMessageList().ConvertAll(m => m.SafetyRelatedText));

        // the high speed craft: type 40, 40 x 10 degrees off own ship at 40/20 x 5 NM, 40 x 0.5 kn
        AISRemoteShipInfo hiSpeed = Ais.Find("40");
        Assert.Equal(new object[] { "Name40", AISShipType.Hi_Speed }, new object[] { hiSpeed.Name, hiSpeed.ShipType });
        Assert.Equal(40, hiSpeed.Bearing.InDeg, 1);
        Assert.Equal(10, hiSpeed.Distance.InNM, 2);
        Assert.Equal(20, hiSpeed.GroundVector.Value.Speed.InKnots, 1);
      }
      finally
      {
        GlobalProperties.Instance.AISEnabled = true;
        Ais.SimulationOn = false;
        EventMediatorFacade.Publish(new AISSimulateChangedEventArgs(false));
        Ais.AISUpdateEvent -= onUpdate;
        Ais.AISUpdateSafetyMessageEvent -= onMessage;
      }
      Thread.Sleep(600);
      int stopped = updates;
      Thread.Sleep(1000);                                   // two ticks of the simulator
      Assert.Equal(stopped, updates);
      // Empties the simulated ships so that later tests do not see them.
      ClearShips();
    }

    static bool HasColor(Bitmap bmp, Point at, int radius, Color color)
    {
      // Scans the square of side 2 radius + 1 around at, cut to the bitmap, for an exact ARGB
      // match. Radius 1 is a 3 x 3 patch, so a line one pixel off still counts.
      for (int x = Math.Max(0, at.X - radius); x <= Math.Min(bmp.Width - 1, at.X + radius); x++)
        for (int y = Math.Max(0, at.Y - radius); y <= Math.Min(bmp.Height - 1, at.Y + radius); y++)
          if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
            return true;
      return false;
    }

    // The "AIS" layer on a canvas of the host, drawn with rings, guard zone and the ships' symbols.
    [Fact]
    public void ChartLayerDrawsShipsAndHitTests()
    {
      HostCanvas canvas = new HostCanvas(800, 600) { Center = Own, Resolution = 0.018 };   // 2 NM = 67 px
      ClearShips();
      try
      {
        // Attaching adds exactly one AISShape to the canvas' AIS layer.
        Ais.AttachCanvas(canvas);
        IShape shape = Assert.Single(canvas.GetLayer("AIS").Shapes);
        Assert.IsType<AISShape>(shape);
        // Two range rings, the proximity alarm (for the guard zone) and tracking history (for the
        // ferry's trail) are switched on before any ship arrives.
        Ais.RangeRings = 2;
        Ais.ProximityAlarmOn = true;
        Ais.TrackingHistoryOn = true;
        OwnShip(0, 5);
        ClassAPosition(211000031, At(0, 3), 180, 10, 180);                   // dangerous
        ClassAStatic(211000031, "CARGO", "C", 1, 70, 1000, 200, 500, DateTime.UtcNow, "X");
        IGlobeCalc calc = GlobeCalc.Instance();
        // The ferry reports three times: 1 NM north-west of its final point, then 0.5 NM
        // north-west of it, then at it, which leaves three positions for the history trail.
        ClassBPosition(211000032, calc.Travel(At(80, 2), Angle.Deg(315), Distance.NM(1)), 0, 5, 270, AISCommunicationStateSelectorFlag.SOTDMA);
        ClassBExtended(211000032, calc.Travel(At(80, 2), Angle.Deg(315), Distance.NM(0.5)), 0, 5, 270, 60, 300, 80, "FERRY");
        ClassBPosition(211000032, At(80, 2), 0, 5, 270, AISCommunicationStateSelectorFlag.SOTDMA);     // heading west, COG north
        ClassAPosition(211000033, At(270, 2), 0, 0, 0);                      // made lost below
        ClassAStatic(211000033, "LOST", "L", 1, 70, 1000, 200, 500, DateTime.UtcNow, "X");
        // Waits for the lost ship's static data because it is the last datagram sent, so the other
        // ships are in too.
        AISRemoteShipInfo lost = WaitFor("211000033", s => s.ShipType == AISShipType.Cargo);
        AISRemoteShipInfo ferry = Ais.Find("211000032");
        Assert.Equal(3, ferry.Positions.Length);
        // Setting the last update a minute back and then checking the state makes the ship lost
        // without any waiting.
        lost.UpdateTime = DateTime.UtcNow.AddSeconds(-60);
        lost.CheckState();
        Ais.SelectedAISSourceKey = "211000032";
        IGlobeContext g = canvas.GetContext();
        Point ferryAt = g.ToDev(ferry.Position.Value), cargoAt = g.ToDev(At(0, 3)), lostAt = g.ToDev(At(270, 2));
        // The cursor placed on the ferry brings up the hover popup that is checked below.
        canvas.CursorLocation = ferryAt;

        Bitmap bmp = canvas.Render();
        // Own ship is at the canvas centre, (400, 300). At 0.018 px per metre, the first ring at 2
        // NM (3704 m) lies 67 px up, and the second at 7408 m lies 133 px up.
        Assert.True(HasColor(bmp, new Point(400, 300 - 67), 1, Color.BlueViolet));     // range rings, 2 NM apart
        Assert.True(HasColor(bmp, new Point(400, 300 - 133), 1, Color.BlueViolet));
        // 1852 m x 0.018 = 33.3, so the guard zone is drawn at 33 px.
        Assert.True(HasColor(bmp, new Point(400, 300 - 33), 1, Color.DarkOliveGreen)); // guard zone, 1852 m
        Assert.True(HasColor(bmp, new Point(cargoAt.X + 20, cargoAt.Y), 1, Color.Red)); // dangerous ring
        Assert.True(HasColor(bmp, cargoAt, 3, Color.Green));                           // cargo colour
        Assert.True(HasColor(bmp, new Point(ferryAt.X - 19, ferryAt.Y), 1, Color.Blue)); // bow by heading
        Assert.True(HasColor(bmp, new Point(ferryAt.X, ferryAt.Y - 14), 1, Color.Blue)); // projected course by COG
        Assert.True(HasColor(bmp, new Point(ferryAt.X + 25, ferryAt.Y + 30), 2, Color.White)); // hover popup
        // The checked point, 0.75 NM north-west of the ferry, lies between its first two reported
        // positions, on the trail drawn between them.
        Assert.True(HasColor(bmp, g.ToDev(calc.Travel(ferry.Position.Value, Angle.Deg(315), Distance.NM(0.75))), 2, Color.Blue)); // history
        Assert.True(HasColor(bmp, lostAt, 3, Color.Green));                            // lost symbol
        Assert.True(lost.CurrentState.IsLost);

        // A point 10 px from the ferry is inside the shape; a point 40 px away is not.
        Assert.True(shape.Contains(g, g.ToGlobe(new Point(ferryAt.X + 10, ferryAt.Y))));
        Assert.False(shape.Contains(g, g.ToGlobe(new Point(ferryAt.X + 40, ferryAt.Y))));
        Assert.Same(ferry, Ais.Find(g, g.ToGlobe(ferryAt)));

        // Detaching removes both the shape and the canvas from the handler. Attaching again gives
        // exactly one shape, not two.
        Ais.DetachCanvas(canvas);
        Assert.Empty(canvas.GetLayer("AIS").Shapes);
        Assert.DoesNotContain(canvas, Ais.CanvasList);
        Ais.AttachCanvas(canvas);
        Assert.IsType<AISShape>(Assert.Single(canvas.GetLayer("AIS").Shapes));
      }
      finally
      {
        Ais.DetachCanvas(canvas);
        Ais.SelectedAISSourceKey = string.Empty;
        Ais.RestoreToFactoryDefaults();
        Ais.ProximityAlarmOn = false;
        OwnShipGone();
      }
    }

    // A ship silent for longer than its reporting rule allows is lost (alarm), a report brings it back
    // (alarm cleared); silent past the gone time-out it is gone and dropped.
    [Fact]
    public void SilentShipIsLostThenGoneAndAReportBringsItBack()
    {
      Ais.LostShipAlarmOn = true;
      try
      {
        ClassAPosition(211000041, At(200, 6), 0, 10, 0);
        AISRemoteShipInfo ship = WaitFor("211000041", s => true);
        // class A under way at 10 kn reports every 10 s: lost after max(30, 3 x 10 + 10) = 40 s
        ship.UpdateTime = DateTime.UtcNow.AddSeconds(-38);
        ship.CheckState();
        Assert.True(ship.CurrentState.IsActive);
        // 41 s is past the 40 s limit.
        ship.UpdateTime = DateTime.UtcNow.AddSeconds(-41);
        ship.CheckState();
        Assert.True(ship.CurrentState.IsLost);
        Assert.True(Alarm("AIS.LostAISObject", 211000041));

        // A new report makes the ship active again and clears its alarm.
        ClassAPosition(211000041, At(200, 6), 0, 10, 0);
        Assert.True(Until(() => ship.CurrentState.IsActive));
        Assert.False(Alarm("AIS.LostAISObject", 211000041));

        // Sets the last update a full gone time-out back; after the state checks the test expects
        // the ship to be gone and out of the list.
        ship.UpdateTime = DateTime.UtcNow.AddSeconds(-Ais.GoneTimeOutInSec);
        ship.CheckState();
        ship.CheckState();
        Assert.True(ship.CurrentState.IsGone);
        Assert.DoesNotContain(ship, Ais.GetDataList());
      }
      finally
      {
        Ais.LostShipAlarmOn = false;
        AlarmManager.Instance.ClearDynamicAlarm("AIS.LostAISObject", "211000041");
      }
    }

    // The reporting intervals (ITU-R M.1371) the lost detection rests on.
    [Theory]
    [InlineData(AISClass.AIS_CLASS_A, AISNavigationStatus.MOORED, 2.9, false, 180)]
    [InlineData(AISClass.AIS_CLASS_A, AISNavigationStatus.AT_ANCHOR, 3.1, false, 10)]
    [InlineData(AISClass.AIS_CLASS_A, AISNavigationStatus.UNDER_WAY_USING_ENGINE, 13.9, false, 10)]
    [InlineData(AISClass.AIS_CLASS_A, AISNavigationStatus.UNDER_WAY_USING_ENGINE, 13.9, true, 3.3)]
    [InlineData(AISClass.AIS_CLASS_A, AISNavigationStatus.UNDER_WAY_SAILING, 22.9, false, 6)]
    [InlineData(AISClass.AIS_CLASS_A, AISNavigationStatus.UNDER_WAY_SAILING, 22.9, true, 2)]
    [InlineData(AISClass.AIS_CLASS_A, AISNavigationStatus.UNDER_WAY_USING_ENGINE, 23.1, false, 2)]
    [InlineData(AISClass.AIS_CLASS_B, AISNavigationStatus.NOT_DEFINED, 1.9, false, 180)]
    [InlineData(AISClass.AIS_CLASS_B, AISNavigationStatus.NOT_DEFINED, 13.9, false, 30)]
    [InlineData(AISClass.AIS_CLASS_B, AISNavigationStatus.NOT_DEFINED, 22.9, false, 15)]
    [InlineData(AISClass.AIS_CLASS_B, AISNavigationStatus.NOT_DEFINED, 23.1, false, 5)]
    [InlineData(AISClass.AIS_CLASS_B_CS, AISNavigationStatus.NOT_DEFINED, 1.9, false, 180)]
    [InlineData(AISClass.AIS_CLASS_B_CS, AISNavigationStatus.NOT_DEFINED, 2.1, false, 30)]
    [InlineData(AISClass.AIS_AIDS_TO_NAVIGATION, AISNavigationStatus.NOT_DEFINED, 0, false, 180)]
    [InlineData(AISClass.AIS_SEARCH_RESCUE, AISNavigationStatus.NOT_DEFINED, 100, false, 10)]
    public void ReportingIntervalFollowsClassStatusSpeedAndTurn(AISClass aisClass, AISNavigationStatus status, double knots, bool turning, double seconds)
    {
      // RateOfTurn 0.1 marks a turning ship, and null a ship with no rate given. Each row's speed
      // lies a tenth of a knot from 2, 3, 14 or 23 kn. For example, class A under way at 13.9 kn
      // gives 10 s, or 3.3 s when turning, and at 23.1 kn gives 2 s.
      AISRemoteShipInfo ship = new AISRemoteShipInfo { AISClass = aisClass, NavigationStatus = status, RateOfTurn = turning ? 0.1 : (double?)null };
      ship.GroundVector = new Vector(Angle.Deg(0), Speed.Knots(knots));
      Assert.Equal(seconds, AISReportingIntervalsManager.GetReportingInterval(ship).Value.InSeconds, 6);
    }

    // Dangerous when CPA and TCPA are both within the limits (global settings); the alarm only when on.
    [Theory]
    [InlineData(211000071, 1000, 30, true, true, true)]
    [InlineData(211000072, 900, 30, true, false, false)]
    [InlineData(211000073, 1000, 17, true, false, false)]
    [InlineData(211000074, 1000, 30, false, true, false)]
    [InlineData(211000075, 1000, 30, true, false, false)]   // own ship's MMSI
    public void DangerousByCpaAndTcpaLimits(uint mmsi, double cpaMinMeters, int tcpaMinMinutes, bool alarmOn, bool dangerous, bool alarm)
    {
      // Own MMSI is set to 211000075, so the last row's ship counts as own ship and is not
      // dangerous.
      GlobalProperties.Instance.AISMMSI = 211000075;
      Ais.CPAMin = cpaMinMeters;
      Ais.TCPAMin = tcpaMinMinutes;
      Ais.DangerousShipAlarmOn = alarmOn;
      try
      {
        OwnShip(0, 0);
        // passes 926 m east of own ship in 18 minutes
        ClassAPosition(mmsi, GlobeCalc.Instance().Travel(At(90, 0.5), Angle.Deg(0), Distance.NM(3)), 180, 10, 180);
        AISRemoteShipInfo ship = WaitFor(mmsi.ToString(), s => true);
        Assert.InRange(ship.CPA.Value.InMeters, 920, 933);
        Assert.Equal(18, ship.TCPA.Value.InMinutes, 1);
        // Row by row: 926 m is under 1000 m and 18 min is under 30 min, so the ship is dangerous.
        // A CPA limit of 900 m or a TCPA limit of 17 min makes it not dangerous. With the alarm
        // off the ship is dangerous but raises no alarm.
        Assert.Equal(dangerous, ship.CurrentState.IsDangerous);
        Assert.Equal(alarm, Alarm("AIS.DangerousAISObject", mmsi));
        // The popup is expected to show the TCPA only for a dangerous ship.
        Assert.Equal(dangerous, string.Format(new AISFormatProvider(), "{0:aispopup}", ship).Contains("TCPA: 18:"));
      }
      finally
      {
        GlobalProperties.Instance.AISMMSI = 0;
        Ais.CPAMin = 1852;
        Ais.TCPAMin = 30;
        Ais.DangerousShipAlarmOn = true;
        AlarmManager.Instance.ClearDynamicAlarm("AIS.DangerousAISObject", mmsi.ToString());
        OwnShipGone();
      }
    }

    // Own ship still; three ships whose every sort key orders them differently.
    [Theory]
    [InlineData(AISDataSort.AIS_SORT_NAME, "ALPHA BRAVO CHARLIE DELTA")]
    [InlineData(AISDataSort.AIS_SORT_MMSI, "BRAVO ALPHA CHARLIE DELTA")]
    [InlineData(AISDataSort.AIS_SORT_DST, "DELTA ALPHA CHARLIE BRAVO")]
    [InlineData(AISDataSort.AIS_SORT_BRG, "DELTA CHARLIE BRAVO ALPHA")]
    [InlineData(AISDataSort.AIS_SORT_SOG, "ALPHA CHARLIE DELTA BRAVO")]
    [InlineData(AISDataSort.AIS_SORT_COG, "DELTA ALPHA CHARLIE BRAVO")]
    [InlineData(AISDataSort.AIS_SORT_CPA, "CHARLIE ALPHA BRAVO DELTA")]
    [InlineData(AISDataSort.AIS_SORT_TCPA, "ALPHA BRAVO CHARLIE DELTA")]
    public void ShipListSortsByTheChosenKey(AISDataSort sortBy, string names)
    {
      ClearShips();
      // Dangerous alarms are switched off for this test.
      Ais.DangerousShipAlarmOn = false;
      try
      {
        OwnShip(0, 0);
        // For DELTA, CHARLIE, ALPHA and BRAVO in that order: distances are 1, 5, 2 and 8 NM;
        // bearings 10, 30, 200 and 100°; SOG 10, 9, 6 and 20 kn; COG 10, 210, 30 and 300°. The
        // MMSIs end in 54, 53, 52 and 51. DELTA has no CPA and sorts last by CPA and by TCPA.
        ClassBExtended(211000054, At(10, 1), 10, 10, 10, 70, 100, 30, "DELTA");      // moving away: no CPA
        ClassBExtended(211000053, At(30, 5), 210, 9, 210, 70, 100, 30, "CHARLIE");
        ClassBExtended(211000052, At(200, 2), 30, 6, 30, 70, 100, 30, "ALPHA");
        ClassBExtended(211000051, At(100, 8), 300, 20, 300, 70, 100, 30, "BRAVO");
        // BRAVO is sent last, so once it is in, all four ships are in.
        WaitFor("211000051", s => true);
        Ais.ShipListSortBy = sortBy;
        List<AISRemoteShipInfo> sorted = Ais.GetFilteredAndSortedList();
        Assert.Equal(names, string.Join(" ", sorted.ConvertAll(s => s.Name)));
        Dictionary<string, string> texts = Ais.GetSortedAISSourcesStrings();
        // The text dictionary keeps the same key order as the sorted list.
        Assert.Equal(sorted.ConvertAll(s => s.ID), new List<string>(texts.Keys));
      }
      finally
      {
        Ais.ShipListSortBy = AISDataSort.AIS_SORT_DST;
        Ais.DangerousShipAlarmOn = true;
        OwnShipGone();
      }
    }

    // The message list keeps the newest messages up to its limit.
    [Fact]
    public void MessageListDropsTheOldestPastItsLimit()
    {
      Ais.ClearMessages();
      // Sends 101 messages, MSG 0 to MSG 100.
      for (int i = 0; i <= 100; i++)
        SafetyBroadcast(211000080, "MSG " + i);
      Assert.True(Until(() => Ais.GetMessageList().Exists(m => m.SafetyRelatedText == "MSG 100")));
      List<AISSafetyMessage> list = Ais.GetMessageList();
      // The limit is 100, so MSG 0, the oldest, has been dropped.
      Assert.Equal(100, list.Count);
      Assert.Equal("MSG 1", list[0].SafetyRelatedText);
      Ais.ClearMessages();
    }

    // The list filters: own MMSI never, then ship type, distance and speed, or dangerous ships only.
    [Fact]
    public void FilteredListAppliesTypeDistanceSpeedAndDangerousOnly()
    {
      ClearShips();
      Ais.DangerousShipAlarmOn = false;
      try
      {
        OwnShip(0, 0);
        // CARGO is type 70, 1 NM ahead and closing at 12 kn. TUG is type 52, 3 NM off at 0.5 kn.
        // OTHER is type 0, 9 NM off at 8 kn. OWN becomes own ship once AISMMSI is set.
        ClassBExtended(211000061, At(0, 1), 180, 12, 180, 70, 100, 30, "CARGO");      // dangerous
        ClassBExtended(211000062, At(90, 3), 0, 0.5, 0, 52, 100, 30, "TUG");
        ClassBExtended(211000063, At(180, 9), 90, 8, 90, 0, 100, 30, "OTHER");
        ClassBExtended(211000064, At(270, 1), 90, 8, 90, 0, 100, 30, "OWN");
        GlobalProperties.Instance.AISMMSI = 211000064;
        Assert.NotNull(WaitFor("211000064", s => true));
        // The names are sorted, so only which ships are visible matters, not the list's order.
        Func<string> visible = () => string.Join(" ", Ais.GetFilteredDataList().ConvertAll(s => s.Name).ToArray().OrderBy(n => n));
        Assert.Equal("CARGO OTHER TUG", visible());
        // Setting FilterCargo to false hides cargo ships.
        Ais.FilterCargo = false;
        Assert.Equal("OTHER TUG", visible());
        Ais.DangerousOnly = true;                          // the other filters are passed by
        Assert.Equal("CARGO", visible());
        Ais.DangerousOnly = false;
        Ais.FilterCargo = true;
        // OTHER, at 9 NM, is beyond the 5 NM limit.
        Ais.FilterDistanceMax = Distance.NM(5).InMeters;
        Assert.Equal("CARGO TUG", visible());
        Ais.FilterDistanceMax = 0;
        // A 1 kn minimum hides TUG at 0.5 kn; OTHER at 9 NM shows again, so a distance limit of 0
        // acts as no limit.
        Ais.FilterSpeedMin = Speed.Knots(1).InMetersPerSecond;
        Assert.Equal("CARGO OTHER", visible());
      }
      finally
      {
        GlobalProperties.Instance.AISMMSI = 0;
        Ais.DangerousShipAlarmOn = true;
        Ais.RestoreToFactoryDefaults();
        OwnShipGone();
      }
    }

    // Safety texts come as ASCII or as Unicode.
    [Theory]
    [InlineData(false, "MAYDAY RELAY")]
    [InlineData(true, "SÉCURITÉ ÅLAND")]
    public void SafetyTextIsDecodedAsciiOrUnicode(bool unicode, string text)
    {
      Ais.ClearMessages();
      // Sends a broadcast and an addressed message with the same text; the Unicode row includes
      // characters outside ASCII.
      SafetyBroadcast(211000090, text, unicode);
      SafetyAddressed(211000091, 211000090, false, text, unicode);
      Assert.True(Until(() => Ais.AISMsgCount == 2));
      Assert.Equal(new[] { text, text }, Ais.GetMessageList().ConvertAll(m => m.SafetyRelatedText));
      Ais.ClearMessages();
    }
  }
}
