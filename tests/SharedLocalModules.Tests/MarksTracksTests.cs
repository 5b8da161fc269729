/*
 * Tests that drive the shared modules that HostFixture starts once and check both the handlers'
 * state and the events they publish. xUnit makes a new instance for each test, so each test gets
 * its own Recorder, which is subscribed to the event mediator, and its own list of created marks.
 * Each test starts with the vessel at Home. Dispose unsubscribes the recorder, deletes the marks
 * still cached, clears the selection and puts the vessel back where it was. The handlers live for
 * the whole collection and tests run one at a time, so this cleanup is what keeps one test's
 * marks, selection and position out of the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrimex.Navsuite.Common.Enumerations;
using Torrimex.Navsuite.DataCacheServer;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.LeaseManagement;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.VoyageControl;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>Waypoints and marks, tracks, selection, anchor and the edit lease.</summary>
  [Collection("Host")]
  public class MarksTracksTests : IDisposable
  {
    // What the handlers publish to the rest of the application.
    public class Recorder
    {
      /// <summary>
      /// Each mark event as id, event type and settings id; the settings id is the one given to
      /// Hide or Show, or null.
      /// </summary>
      public readonly List<Tuple<Guid, LocalUserObjectEventTypeEnum, string>> Marks = new List<Tuple<Guid, LocalUserObjectEventTypeEnum, string>>();
      public readonly List<Tuple<Guid, LocalTrackEventTypeEnum>> Tracks = new List<Tuple<Guid, LocalTrackEventTypeEnum>>();
      public readonly List<System.Collections.Hashtable> Unlinked = new List<System.Collections.Hashtable>();

      /// <summary>
      /// Adds lock the same list that MarkEvents and TrackEvents read under lock, so a query never
      /// sees a list half-updated.
      /// </summary>
      [EventHandler(typeof(LocalUserObjectEventArgs))]
      void OnMark(Guid id, LocalUserObjectEventTypeEnum type, string settingsID)
      {
        lock (Marks) Marks.Add(Tuple.Create(id, type, settingsID));
      }

      [EventHandler(typeof(LocalTrackEventArgs))]
      void OnTrack(Guid id, LocalTrackEventTypeEnum type)
      {
        lock (Tracks) Tracks.Add(Tuple.Create(id, type));
      }

      /// <summary>
      /// The published table is checked only for its keys; the selection test expects the route
      /// point id among them.
      /// </summary>
      [EventHandler(typeof(UnlinkRoutePointShapeEventArgs))]
      void OnUnlink(System.Collections.Hashtable shapes)
      {
        Unlinked.Add(shapes);
      }

      /// <summary>
      /// Event types for one id in arrival order, so tests can compare exact sequences such as Add,
      /// BeginEdit, EndEdit.
      /// </summary>
      public LocalUserObjectEventTypeEnum[] MarkEvents(Guid id)
      {
        lock (Marks) return Marks.Where(m => m.Item1 == id).Select(m => m.Item2).ToArray();
      }

      public LocalTrackEventTypeEnum[] TrackEvents(Guid id)
      {
        lock (Tracks) return Tracks.Where(t => t.Item1 == id).Select(t => t.Item2).ToArray();
      }
    }

    /// <summary>
    /// Shortcuts to the handlers the host started; every test shares them, so state left behind
    /// carries over to later tests.
    /// </summary>
    static UserObjectHandler Marks => SharedModuleManager.UserObjectHandler;
    static TrackHandler Tracks => SharedModuleManager.TrackHandler;
    static SelectionHandler Selection => SharedModuleManager.SelectionHandler;

    // The tests' own sea area, away from the other tests' positions.
    static readonly GlobePoint Home = new GlobePoint(Angle.Deg(-41.0), Angle.Deg(174.0));

    /// <summary>
    /// _VesselBefore is read in the field initializer, which runs before the constructor moves the
    /// vessel to Home, so Dispose can restore the earlier position.
    /// </summary>
    readonly Recorder _Rec = new Recorder();
    readonly List<Guid> _Created = new List<Guid>();
    readonly GlobePoint _VesselBefore = SharedModuleManager.VoyageHandler.Position;

    /// <summary>
    /// The collection fixture is injected here; if the host failed to start, every test in the
    /// class fails at this line.
    /// </summary>
    public MarksTracksTests(HostFixture host)
    {
      Assert.True(host.Started);
      EventMediatorFacade.Subscribe(_Rec);
      MoveVessel(Home);
    }

    /// <summary>
    /// Only ids still cached are deleted, because some tests delete their marks themselves (the
    /// first test deletes its mark before Dispose).
    /// </summary>
    public void Dispose()
    {
      EventMediatorFacade.Unsubscribe(_Rec);
      foreach (Guid id in _Created)
        if (Marks.UserObject(id) != null)
          Marks.Delete(id);
      Selection.Deselect();
      MoveVessel(_VesselBefore);
    }

    /// <summary>
    /// Rhumb-line offset from Home: first northM along bearing 0, then eastM along bearing 90;
    /// At(500, 500) is 500 m north, then 500 m east.
    /// </summary>
    static GlobePoint At(double northM, double eastM)
    {
      return GlobeCalc.Instance(Curve.RhumbLine).Travel(GlobeCalc.Instance(Curve.RhumbLine).Travel(Home, Angle.Deg(0), Distance.Meters(northM)), Angle.Deg(90), Distance.Meters(eastM));
    }

    // The position from the navigation devices, as the host's position source hands it on.
    static void MoveVessel(GlobePoint pos)
    {
      // Each call goes in as a position fix, so it also drives zone warnings, anchor watch and
      // track recording, as the tests below rely on.
      SharedModuleManager.VoyageHandler.HandlePositionChanged(pos, Vector.Null, Vector.Null);
    }

    Guid NewMark(GlobePoint pos, string name, GlobeArea zone = null, ZoneFlags zoneFlags = ZoneFlags.None)
    {
      // The created id is recorded at once, so Dispose removes the mark even if a later assertion
      // fails.
      Guid id = Marks.Create(pos, name, "notes of " + name, SpecialUserObject.Unknown, zone, zoneFlags, UserObjectFlags.SharedWithAll, false);
      Assert.NotEqual(Guid.Empty, id);
      _Created.Add(id);
      return id;
    }

    // ---- waypoints and marks ----

    [Fact]
    public void MarkCreatedEditedAndDeletedThroughModelServer()
    {
      GlobePoint pos = At(500, 500);
      Guid id = NewMark(pos, "Harbour mark");

      UserObject uo = Marks.UserObject(id);
      Assert.NotNull(uo);
      Assert.Equal("Harbour mark", uo.Name);
      Assert.Equal("notes of Harbour mark", uo.Notes);
      // A mark created with no image gets "Waypoint" and is displayed, and exactly one Add event
      // is published for it.
      Assert.Equal("Waypoint", uo.ImageID);
      Assert.True(uo.Display);
      Assert.Equal(new[] { LocalUserObjectEventTypeEnum.Add }, _Rec.MarkEvents(id));

      Assert.Equal(RenamingResult.OK, Marks.Rename(id, "Marks renamed"));
      Marks.SetNotes(id, "new notes");
      Marks.SetImage(id, "Fish", 3);
      // A 50 m circle around the mark's first position; the Contains checks below show it follows
      // the mark when it moves.
      Marks.SetGeometry(id, new Circle(pos, Distance.Meters(50)));
      GlobePoint moved = At(600, 400);
      Marks.Move(id, moved);      // the geometry moves with it
      Marks.SetMeasurements(id, Depth.Meters(12), Temperature.Kelvin(288.15));
      Marks.SaveFlags(id, UserObjectFlags.SetMask, UserObjectFlags.Display | UserObjectFlags.Locked);

      uo = Marks.UserObject(id);
      Assert.Equal("Marks renamed", uo.Name);
      Assert.Equal("new notes", uo.Notes);
      Assert.Equal("Fish", uo.ImageID);
      Assert.Equal(3, uo.ColorID);
      Assert.Equal(moved, uo.Position);
      Assert.Equal(12, uo.Depth.InMeters, 6);
      // 288.15 K is 15 °C, so this checks the temperature round-trips in Kelvin.
      Assert.Equal(15, uo.WaterTemperature.InCelsius, 6);
      // After the move the circle is centred on At(600, 400): At(620, 400) is 20 m away (inside)
      // and At(700, 400) is 100 m away (outside).
      Assert.True(uo.Contains(At(620, 400)));
      Assert.False(uo.Contains(At(700, 400)));
      Assert.True(uo.AllOf(UserObjectFlags.Locked | UserObjectFlags.Display));
      // Seven Update events, one for each edit call above: Rename, SetNotes, SetImage,
      // SetGeometry, Move, SetMeasurements, SaveFlags.
      Assert.Equal(7, _Rec.MarkEvents(id).Count(e => e == LocalUserObjectEventTypeEnum.Update));

      Marks.Hide(id, "chart1");
      Marks.Show(id, "chart2");
      // Hide and Show publish Remove and Add carrying the settings id they were given, not a plain
      // update.
      Assert.Contains(_Rec.Marks, m => m.Item1 == id && m.Item2 == LocalUserObjectEventTypeEnum.Remove && m.Item3 == "chart1");
      Assert.Contains(_Rec.Marks, m => m.Item1 == id && m.Item2 == LocalUserObjectEventTypeEnum.Add && m.Item3 == "chart2");

      Marks.Delete(id);
      Assert.Null(Marks.UserObject(id));
      Assert.Equal(LocalUserObjectEventTypeEnum.Delete, _Rec.MarkEvents(id).Last());
    }

    [Fact]
    public void WarningZoneCrossingsSetAndClearTheMarksWarning()
    {
      GlobePoint pos = At(0, 2000);
      // The vessel starts at Home, 2000 m from the centre of this 300 m zone, so the mark is not
      // warning yet.
      Guid id = NewMark(pos, "Marks zone", new Circle(pos, Distance.Meters(300)), ZoneFlags.Enabled | ZoneFlags.Alarm | ZoneFlags.Display);
      UserObject uo = Marks.UserObject(id);
      Assert.Equal(300, uo.WarningZonesRadius.InMeters, 6);
      Assert.False(uo.Warn);

      // At(0, 1800) is 200 m from the centre, inside the zone, so Warn is set; At(0, 1500) is 500
      // m away, outside, so it clears.
      MoveVessel(At(0, 1800));
      Assert.True(Marks.UserObject(id).Warn);
      Assert.Equal(LocalUserObjectEventTypeEnum.Update, _Rec.MarkEvents(id).Last());

      MoveVessel(At(0, 1500));
      Assert.False(Marks.UserObject(id).Warn);

      // A zone the vessel is already in warns as soon as the mark is cached.
      Guid around = NewMark(At(0, 1400), "Marks zone around", new Circle(At(0, 1400), Distance.Meters(300)), ZoneFlags.Enabled);
      // The vessel is still at At(0, 1500), 100 m from this zone's centre, so the mark warns as
      // soon as it is created.
      Assert.True(Marks.UserObject(around).Warn);
    }

    [Fact]
    public void ModelServerEventsSelectShowAndEditMarks()
    {
      Guid id = NewMark(At(-600, 600), "Marks events");
      EventMediatorFacade.Publish(new UserObjectEventArgs(id, NavObjectEventType.Select));
      Assert.Equal(id, Selection.SelectedWaypoint);
      Assert.Equal(At(-600, 600), Selection.SelectedPosition);

      // A UserEvent with true begins an edit and with false ends it; each publishes BeginEdit or
      // EndEdit for the mark.
      EventMediatorFacade.Publish(new UserObjectEventArgs(id, NavObjectEventType.UserEvent, true));
      Assert.Equal(id, Selection.Edited);
      EventMediatorFacade.Publish(new UserObjectEventArgs(id, NavObjectEventType.UserEvent, false));
      Assert.Equal(Guid.Empty, Selection.Edited);
      Assert.Equal(new[] { LocalUserObjectEventTypeEnum.Add, LocalUserObjectEventTypeEnum.BeginEdit, LocalUserObjectEventTypeEnum.EndEdit },
        _Rec.MarkEvents(id));

      // A hidden mark is dropped from the cache once refreshed; shown again, it is loaded.
      Marks.Hide(id, null);
      Assert.Equal(Tuple.Create(id, LocalUserObjectEventTypeEnum.Remove, (string)null), _Rec.Marks.Last());
      // The refresh reloads the hidden mark with Display off; dropping the hidden marks from the
      // cache also clears the waypoint selection.
      Assert.True(Marks.RefreshUserObject(id));
      Assert.False(Marks.UserObject(id).Display);
      Marks.UncacheHiddenUserObjects();
      Assert.Null(Marks.UserObject(id));
      Assert.Equal(Guid.Empty, Selection.SelectedWaypoint);
      Marks.Show(id, "chart2");
      Assert.True(Marks.UserObject(id).Display);
      Assert.Equal(Tuple.Create(id, LocalUserObjectEventTypeEnum.Add, "chart2"), _Rec.Marks.Last());
    }

    [Fact]
    public void ImportRenameClashAndTheEventMark()
    {
      // An imported mark keeps the image it is given instead of the default.
      Guid a = Marks.Import(At(-200, 0), "Marks import A", null, "Diver", null, ZoneFlags.None, UserObjectFlags.SharedWithAll, false);
      _Created.Add(a);
      Assert.Equal("Diver", Marks.UserObject(a).ImageID);
      Guid b = NewMark(At(-300, 0), "Marks import B");
      // "marks import a" clashes with "Marks import A", so the check ignores case, and a refused
      // rename leaves the old name.
      Assert.Equal(RenamingResult.DuplicateName, Marks.Rename(b, "marks import a"));
      Assert.Equal("Marks import B", Marks.UserObject(b).Name);
      Assert.Equal(RenamingResult.CannotRename, Marks.Rename(Guid.NewGuid(), "nothing"));

      // The new mark's id is the set difference of the cached ids before and after; Single fails
      // unless exactly one mark was added.
      Guid[] before = Marks.GetCachedUserObjectIDs();
      Marks.SaveEventMark();
      Guid mark = Marks.GetCachedUserObjectIDs().Except(before).Single();
      _Created.Add(mark);
      UserObject uo = Marks.UserObject(mark);
      // The event mark is placed at the vessel's position, which the constructor set to Home.
      Assert.Equal(Home, uo.Position);
      Assert.Equal("EventMark", uo.ImageID);
      Assert.StartsWith("_PrefixEvent ", uo.Name);
    }

    [Fact]
    public void MobMarksThePositionAndStartsAGotoToIt()
    {
      GlobePoint pos = At(300, -300);
      // A mark is selected first so the test can show that MOB clears the waypoint selection.
      Selection.Select(Guid.Empty, Guid.Empty, NewMark(At(250, -300), "Marks selected"));
      Guid[] before = Marks.GetCachedUserObjectIDs();
      try
      {
        // MOB makes a temporary, locked mark and starts a goto on a temporary route whose current
        // point is that mark's position.
        Marks.MOB(pos);
        Guid mob = Marks.GetCachedUserObjectIDs().Except(before).Single();
        _Created.Add(mob);
        UserObject uo = Marks.UserObject(mob);
        Assert.Equal(pos, uo.Position);
        Assert.Equal("MOB", uo.ImageID);
        Assert.True(uo.AllOf(UserObjectFlags.Temporary | UserObjectFlags.Locked | UserObjectFlags.HideIfPossible));
        Assert.Equal(Guid.Empty, Selection.SelectedWaypoint);

        VoyageHandler voyage = SharedModuleManager.VoyageHandler;
        Assert.True(voyage.HasActiveRoute);
        Route route = SharedModuleManager.RouteHandler.Route(voyage.CurrentRouteID);
        Assert.True(route.IsTemporary);
        Assert.Equal(pos, route.Point(voyage.CurrentRoutePointID).Position);
      }
      finally
      {
        // The voyage is aborted even on failure, so later tests do not start with an active route.
        SharedModuleManager.VoyageHandler.AbortVoyage();
      }
    }

    [Fact]
    public void GeneratedWaypointsRingTheSelectedPosition()
    {
      GlobePoint centre = At(-3000, 0);
      Selection.MarkerPosition = centre;
      Guid[] before = Marks.GetCachedUserObjectIDs();
      // The test expects exactly four new marks after these two assignments, each 0.2 NM from the
      // marker position by great-circle distance.
      Marks.WaypointsToGenerate = 4;
      Marks.WaypointsToGenerate = 0;
      Guid[] made = Marks.GetCachedUserObjectIDs().Except(before).ToArray();
      _Created.AddRange(made);
      Assert.Equal(4, made.Length);
      IGlobeCalc calc = GlobeCalc.Instance(Curve.Orthodrome);
      foreach (Guid id in made)
      {
        Assert.Equal(0.2, calc.Length(centre, Marks.UserObject(id).Position).InNM, 3);
        Assert.Equal(new[] { LocalUserObjectEventTypeEnum.Add }, _Rec.MarkEvents(id));
      }
    }

    // ---- tracks ----

    [Fact]
    public void RecordedPointsExtendTheLiveTrack()
    {
      // CreateTrack makes the new track current in the voyage handler and publishes Add, then
      // UpdateDialog.
      Tracks.CreateTrack();
      Guid id = SharedModuleManager.VoyageHandler.CurrentTrackID;
      Assert.NotEqual(Guid.Empty, id);
      try
      {
        TrackLocal track = Tracks.CurrentTrack;
        Assert.Equal(id, track.ID);
        Assert.True(track.Display);
        Assert.Equal(new[] { LocalTrackEventTypeEnum.Add, LocalTrackEventTypeEnum.UpdateDialog }, _Rec.TrackEvents(id));

        var moves = new[] { At(100, 0), At(200, 0), At(300, 0) };
        foreach (GlobePoint p in moves)
          MoveVessel(p);
        // Moves 100 m apart are recorded; the 3 m step is not, but CreateTrackPoint then records
        // At(303, 0), giving points at 100, 200, 300 and 303 m.
        MoveVessel(At(303, 0));       // under the recording step: not recorded
        Tracks.CreateTrackPoint(TrackPointCause.EventMark);   // recorded where the vessel is

        Assert.Equal(4, track.CachedCount);
        // The iterator runs newest first and stops after the number of points asked for.
        TrackPointIterator it = track.GetIterator(3);
        var newest = new List<GlobePoint>();
        while (it.MoveNext())
          newest.Add(it.CurrentGlobePoint);
        Assert.Equal(new[] { At(303, 0), At(300, 0), At(200, 0) }, newest);

        Assert.Equal(RenamingResult.OK, Tracks.RenameTrack(id, "Marks track " + id));
        Assert.Equal(RenamingResult.CannotRename, Tracks.RenameTrack(Guid.NewGuid(), "Marks no track"));
        Assert.Equal("Marks track " + id, track.Name);
        Tracks.ShowDirection(id, true);
        Assert.True(track.ShowDirection);

        // The export lands in the temp folder, named after the track, with one line more than the
        // four points.
        Tracks.ExportTrack(id);
        string csv = Path.Combine(Path.GetTempPath(), "Marks track " + id + ".csv");
        Assert.Equal(1 + 4, File.ReadAllLines(csv).Length);
        File.Delete(csv);

        Tracks.Display(id, false);
        Assert.DoesNotContain(id, Tracks.GetDisplayedTrackIDs());
        Tracks.Display(id, true);
        Assert.Contains(id, Tracks.GetDisplayedTrackIDs());
        // Hiding and showing the track keeps its four cached points.
        Assert.Equal(4, Tracks.Track(id).CachedCount);

        // A new track stops this one; names stay unique.
        Tracks.CreateTrack();
        Guid second = SharedModuleManager.VoyageHandler.CurrentTrackID;
        Assert.NotEqual(id, second);
        // Renaming to the first track's name in capitals is refused, so track names are also
        // compared without regard to case.
        Assert.Equal(RenamingResult.DuplicateName, Tracks.RenameTrack(second, "MARKS TRACK " + id));
        Tracks.DeleteTrack(second);
      }
      finally
      {
        Tracks.DeleteTrack(id);
      }
      Assert.Null(Tracks.Track(id));
      Assert.Equal(Guid.Empty, SharedModuleManager.VoyageHandler.CurrentTrackID);
      // After deleting, the second-to-last event for the first track is Remove.
      Assert.Equal(LocalTrackEventTypeEnum.Remove, _Rec.TrackEvents(id)[_Rec.TrackEvents(id).Length - 2]);
    }

    [Fact]
    public void LiveTrackKeepsTheNewestPointsUpToTheMaximum()
    {
      int max = Tracks.MaxTrackPoints;
      Tracks.CreateTrack();
      Guid id = SharedModuleManager.VoyageHandler.CurrentTrackID;
      try
      {
        // The maximum is changed through the published event, not set directly, and restored the
        // same way in finally.
        EventMediatorFacade.Publish(new TracksMaxTrackPointsChangedEventArgs(5));
        Assert.Equal(5, Tracks.MaxTrackPoints);
        // 35 positions 20 m apart heading south, so the total distance over 34 gaps is 680 m.
        var moves = Enumerable.Range(1, 35).Select(i => At(-2000 - 20 * i, 0)).ToArray();
        foreach (GlobePoint p in moves)
          MoveVessel(p);

        TrackLocal track = Tracks.Track(id);
        Assert.Equal(35, track.TotalCount);
        // Trimmed to max + 1 once over max + CacheOverflow (31 points), then grown again.
        Assert.Equal(5 + 1 + 4, track.CachedCount);
        Assert.Equal(moves[34], track[track.CachedCount - 1]);
        Assert.Equal(20 * 34, track.TotalDistance.InMeters, 0);

        var all = new List<GlobePoint>();
        TrackPointIterator it = track.GetIterator(-1);
        while (it.MoveNext())
          all.Add(it.CurrentGlobePoint);
        // Trace: at 31 points the cache drops to the newest 6 (moves[25] to moves[30]), then
        // moves[31] to moves[34] bring it to 10; iterating all yields moves[34] down to moves[25].
        Assert.Equal(moves.Skip(25).Reverse(), all);
        it = track.GetIterator(5);
        int n = 0;
        while (it.MoveNext())
          n++;
        Assert.Equal(5, n);
      }
      finally
      {
        EventMediatorFacade.Publish(new TracksMaxTrackPointsChangedEventArgs(max));
        Tracks.DeleteTrack(id);
      }
    }

    // ---- selection, anchor and edit lease ----

    [Fact]
    public void AnchorWatchFollowsTheVesselAroundTheAnchorZone()
    {
      AnchorHandler anchor = SharedModuleManager.AnchorHandler;
      MoveVessel(At(-5000, 5000));
      // The anchor mark is placed at the vessel's position with a 100 m warning zone.
      anchor.AnchorPointCreate(100);
      Guid id = anchor.AnchorID;
      Assert.NotEqual(Guid.Empty, id);
      try
      {
        UserObject uo = Marks.UserObject(id);
        Assert.Equal(100, uo.WarningZonesRadius.InMeters, 6);
        Assert.True(uo.AllOf(UserObjectFlags.Anchor | UserObjectFlags.SavedWithMap));

        // 50 m from the anchor is inside the zone and 200 m is outside, so only the second move
        // sets dragging.
        MoveVessel(At(-4950, 5000));
        Assert.False(anchor.AnchorIsDragging);
        MoveVessel(At(-4800, 5000));
        Assert.True(anchor.AnchorIsDragging);

        anchor.SetAnchorZone(id, 500);
        Assert.Equal(500, Marks.UserObject(id).WarningZonesRadius.InMeters, 6);
        // With a 500 m zone, 210 m from the anchor is inside again, so dragging clears.
        MoveVessel(At(-4790, 5000));
        Assert.False(anchor.AnchorIsDragging);

        anchor.SetAnchorZone(id, 0.5);     // under a meter: no zone
        Assert.Null(Marks.UserObject(id).WarningZones);
      }
      finally
      {
        // Deleting the anchor clears AnchorID and removes its mark from the cache.
        anchor.AnchorPointDelete();
      }
      Assert.Equal(Guid.Empty, anchor.AnchorID);
      Assert.Null(Marks.UserObject(id));
    }

    [Fact]
    public void SelectedRoutePointGetsAWaypointThatItLosesOnDelete()
    {
      RouteHandler routes = SharedModuleManager.RouteHandler;
      Guid rid = routes.ImportRoute("Marks selection route");
      GlobePoint pos = At(-1000, -1000);
      Guid rpid = routes.ImportRoutePoint(rid, pos, Guid.Empty);
      try
      {
        // The selected route point has no waypoint, so its position is still known,
        // GetSelectedUserObject(false) returns null and Flags reads -1.
        Selection.Select(rid, rpid, Guid.Empty);
        Assert.Equal(pos, Selection.SelectedPosition);
        Assert.Null(Selection.GetSelectedUserObject(false));
        Assert.Equal(-1, Selection.Flags);

        // Passing true creates a waypoint at the point's position and links it to both the
        // selection and the route point.
        UserObject uo = Selection.GetSelectedUserObject(true);
        Assert.NotNull(uo);
        _Created.Add(uo.ID);
        Assert.Equal(pos, uo.Position);
        Assert.Equal(uo.ID, Selection.SelectedWaypoint);
        Assert.Equal(uo.ID, routes.Route(rid).Point(rpid).WaypointID);
        Selection.Flags = (int)(UserObjectFlags.Display | UserObjectFlags.Locked);
        Assert.Equal((int)(UserObjectFlags.Display | UserObjectFlags.Locked), Selection.Flags & (int)UserObjectFlags.SetMask);

        // Deleting that waypoint unlinks it from the selection and the route point and publishes
        // the route point id in an unlink event.
        Marks.Delete(uo.ID);
        Assert.Equal(Guid.Empty, Selection.SelectedWaypoint);
        Assert.Equal(Guid.Empty, routes.Route(rid).Point(rpid).WaypointID);
        Assert.Contains(_Rec.Unlinked, h => h.ContainsKey(rpid));
      }
      finally
      {
        routes.DeleteRoute(rid, false);
      }
    }

    [Fact]
    public void EditLeaseIsHeldByOneNodeAtATime()
    {
      LeaseHandler lease = SharedModuleManager.LeaseHandler;
      // Another node holds the "Edit" lease for 10 s, so this node sees it held elsewhere and
      // cannot get it.
      var other = new LeaseClient("OtherNode");
      Assert.NotNull(other.HoldLease("Edit", TimeSpan.FromSeconds(10)));
      try
      {
        Assert.True(lease.OtherHoldsEditLease());
        Assert.False(lease.RequestEditLease());
        Assert.False(lease.ThisHoldsEditLease());
        Guid route = Guid.NewGuid();
        // Any route id works here: selecting and editing it while the other node holds the lease
        // counts as the other node editing the selected route.
        Selection.Select(route, Guid.Empty, Guid.Empty);
        Selection.Edited = route;
        Assert.True(lease.IsOtherEditingSelectedRoute());
        Selection.Edited = Guid.Empty;
      }
      finally
      {
        other.RevokeHeldLease("Edit");
      }
      // Once the other node revokes, this node's request succeeds, and cancelling releases the
      // lease again.
      Assert.True(lease.RequestEditLease());
      Assert.True(lease.ThisHoldsEditLease());
      Assert.False(lease.OtherHoldsEditLease());
      lease.CancelEditLease();
      Assert.False(lease.ThisHoldsEditLease());
    }
  }
}
