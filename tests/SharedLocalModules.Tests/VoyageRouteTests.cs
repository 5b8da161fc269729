/*
 * Exercises the voyage and route handlers against a running host. The tests drive them by
 * publishing mediator events, sending model-server commands and calling handler methods directly.
 * The handlers are read from SharedModuleManager, so every test works on the same live state. The
 * constructor snapshots own-ship values. Dispose aborts any voyage, removes the ids collected in
 * _Created, and republishes the snapshot with availability switched off. A nested Recorder
 * subscribes to the mediator and collects route events, voyage states, fixes, ground vectors and
 * waypoint ids. Tests clear it just before the step they check, then compare what it collected in
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.LeaseManagement;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.RoutesTracks;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.VoyageControl;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>Own ship and voyage (VoyageHandler) and routes (RouteHandler) against the model server.</summary>
  [Collection("Host")]
  public class VoyageRouteTests : IDisposable
  {
    /// <summary>
    /// B lies 0.05° of longitude east of A, about 4452 m on course 90°. C lies 0.05° of latitude
    /// north of B, about 5560 m on course 0°. The distance, course and cross-track windows asserted
    /// below rest on this layout.
    /// </summary>
    static readonly GlobePoint A = P(-36.80, 174.80), B = P(-36.80, 174.85), C = P(-36.75, 174.85);
    /// <summary>
    /// Read from SharedModuleManager on each use. What these handlers hold outlives a single test,
    /// which is why Dispose puts it back.
    /// </summary>
    static VoyageHandler Voyage => SharedModuleManager.VoyageHandler;
    static RouteHandler Routes => SharedModuleManager.RouteHandler;

    /// <summary>
    /// Created per test instance, so it subscribes before the test body runs and sees every event
    /// the test causes.
    /// </summary>
    readonly Recorder _Events = new Recorder();
    /// <summary>
    /// Routes and waypoints share one list because Dispose tries each id both as a route and as a
    /// user object.
    /// </summary>
    readonly List<Guid> _Created = new List<Guid>();
    readonly GlobePoint _Position;
    readonly Vector _Ground, _Water;
    readonly HeadingSource _Source;
    readonly bool _Underway;
    readonly Depth _Depth;

    /// <summary>
    /// The values read here are exactly what Dispose republishes once the test ends.
    /// </summary>
    public VoyageRouteTests(HostFixture host)
    {
      _Position = Voyage.Position;
      _Ground = Voyage.Ground;
      _Water = Voyage.Water;
      _Source = Voyage.HeadingSource;
      _Underway = Voyage.UnderwayForChart;
      _Depth = Voyage.Depth;
    }

    public void Dispose()
    {
      // Ending the voyage first also removes a temporary goto route, which tests never add to
      // _Created.
      Voyage.AbortVoyage();
      foreach (Guid id in _Created)
      {
        // With true the handler also removes linked waypoints that no other route uses. A waypoint
        // id that is not a route then falls through to the user-object check below.
        Routes.DeleteRoute(id, true);
        // Checked first because a linked waypoint may already have gone with its route.
        if (SharedModuleManager.UserObjectHandler.UserObject(id) != null)
          SharedModuleManager.UserObjectHandler.Delete(id);
      }
      // Unsubscribes before the restoring events below, so this recorder is not left registered
      // with the mediator.
      _Events.Dispose();
      // own ship as found: the values, no fresh fix, no fresh vectors
      Publish(new PositionChangedEventArgs(_Position, PositionStatus.Ready, 0));
      Publish(new GroundVectorChangedEventArgs(_Ground));
      Publish(new WaterVectorChangedEventArgs(_Water, false));
      Publish(new DepthChangedEventArgs(_Depth));
      // Heading is not part of the snapshot, so a zero true heading with the last flag false is
      // published instead.
      Publish(new HeadingChangedEventArgs(Angle.Zero, Torrimex.Navsuite.Common.BearingMode.TrueBearing, false));
      // Availability is switched off after the values are set, so the next test starts with no
      // reliable position, ground vector or heading.
      Publish(new PositionAvailableEventArgs(false));
      Publish(new GroundVectorAvailableEventArgs(false));
      Publish(new HeadingAvailableEventArgs(false));
      // These are set after the events because received vectors and availability changes move
      // HeadingSource, which would overwrite a value set earlier.
      Voyage.HeadingSource = _Source;
      Voyage.UnderwayForChart = _Underway;
    }

    /// <summary>
    /// Latitude and longitude are given in degrees: south and west are negative, east is positive.
    /// </summary>
    static GlobePoint P(double lat, double lon) => new GlobePoint(Angle.Deg(lat), Angle.Deg(lon));
    static void Publish(PublishableEventArgs e) => EventMediatorFacade.Publish(e);
    // A GPS fix as the host's model server takes it and publishes it.
    static void Fix(GlobePoint p)
    {
      // The command alone does not reach the handlers; the event that follows moves
      // Voyage.Position. Status Normal with info 1 is what GetPositionStatus later returns.
      ModelServerFacade.ExecuteCommand(new PositionCmd(p));
      Publish(new PositionChangedEventArgs(p, PositionStatus.Normal, 1));
    }

    // A saved route through the given points, made as the route editor makes it.
    Guid MakeRoute(params GlobePoint[] points)
    {
      // The unique "N" suffix of 32 hex digits keeps names from clashing, which matters because
      // renaming rejects duplicates regardless of case.
      Guid id = Routes.CreateRoute("Rt " + Guid.NewGuid().ToString("N"));
      Assert.NotEqual(Guid.Empty, id);
      // Registered before the points are inserted, so cleanup still finds the route if a later
      // step fails.
      _Created.Add(id);
      for (int i = 0; i < points.Length; i++)
        Routes.InsertRoutePoint(id, i, points[i], Guid.Empty);
      // Saving ends the edit and releases the edit lease, which lets the route be followed
      // afterwards. Every caller passes at least two points, because fewer turn the save into a
      // waypoint or a deletion.
      Routes.SaveRoute(Routes.Route(id));
      return id;
    }

    Guid MakeWaypoint(GlobePoint p)
    {
      // A visible, non-special user object with a unique name; its id can be linked to route
      // points as a waypoint.
      Guid id = SharedModuleManager.UserObjectHandler.Create(p, "Wp " + Guid.NewGuid().ToString("N"), null,
        SpecialUserObject.NotApplicable, null, ZoneFlags.None, UserObjectFlags.IsVisible, false);
      Assert.NotEqual(Guid.Empty, id);
      _Created.Add(id);
      return id;
    }

    static GlobePoint[] Points(Guid routeID)
    {
      Route r = Routes.Route(routeID);
      // Reads the route from the handler's cache at call time, so the result reflects inserts,
      // moves and swaps made so far, in index order.
      return Enumerable.Range(0, r.Count).Select(i => r.Point(i).Position).ToArray();
    }

    // ---- own ship and voyage ----

    [Fact]
    public void OwnShipEvents_SetPositionVectorsAndTheirReliability()
    {
      // Good GPS quality comes first, so the fix that follows is reported as Normal and reliable.
      Publish(new GPSQualityChangedEventArgs(GPSQuality.CanNavigateNoDegradation));
      Fix(A);
      // Underway is set before the ground vector, because the ground vector is not kept as
      // reliable while the vessel is not underway.
      Publish(new UnderwayEventArgs("CHART", true));
      Publish(new GroundVectorChangedEventArgs(new Vector(Angle.Deg(80), Speed.Knots(6))));
      Publish(new WaterVectorChangedEventArgs(new Vector(Angle.Deg(75), Speed.Knots(5)), true));
      Publish(new HeadingChangedEventArgs(Angle.Deg(75), Torrimex.Navsuite.Common.BearingMode.True, true));
      // Voyage.Heading below reads 70, the magnetic value published last, not the 75 of the true
      // heading.
      Publish(new MagneticHeadingChangedEventArgs(Angle.Deg(70)));
      Publish(new DepthChangedEventArgs(Depth.Meters(12.5)));

      Assert.Equal(A, Voyage.Position);
      Assert.True(Voyage.HasReliablePosition());
      int info;
      Assert.Equal(PositionStatus.Normal, Voyage.GetPositionStatus(out info));
      Assert.Equal(1, info);
      Assert.Equal(6, Voyage.Ground.Speed.InKnots, 6);
      Assert.True(Voyage.HasReliableGroundVector());
      Assert.Equal(HeadingSource.Sensor, Voyage.HeadingSource);
      Assert.Equal(70, Voyage.Heading.InDeg, 6);
      Assert.Equal(5, Voyage.Water.Speed.InKnots, 6);
      Assert.True(Voyage.HasHighQualityHeading());
      Assert.Equal(12.5, Voyage.Depth.InMeters);

      // Switching availability off drops reliability: position status becomes NotReceiving and the
      // heading source Unknown.
      Publish(new PositionAvailableEventArgs(false));
      Publish(new HeadingAvailableEventArgs(false));
      Publish(new GroundVectorAvailableEventArgs(false));
      Assert.False(Voyage.HasReliablePosition());
      Assert.Equal(PositionStatus.NotReceiving, Voyage.GetPositionStatus(out info));
      Assert.Equal(HeadingSource.Unknown, Voyage.HeadingSource);
      Assert.False(Voyage.HasReliableHeading());
    }

    /// <summary>
    /// Only an Error fix is refused, leaving the earlier position A in place. Status and info 7 are
    /// stored in every case, including when the position is not taken.
    /// </summary>
    [Theory]
    [InlineData(PositionStatus.Normal, true)]
    [InlineData(PositionStatus.Ready, true)]
    [InlineData(PositionStatus.Warning, true)]
    [InlineData(PositionStatus.Error, false)]
    public void PositionStatus_DecidesWhetherAFixIsUsed(PositionStatus status, bool used)
    {
      Fix(A);
      Publish(new PositionChangedEventArgs(B, status, 7));
      Assert.Equal(used ? B : A, Voyage.Position);
      int info;
      Assert.Equal(status, Voyage.GetPositionStatus(out info));
      Assert.Equal(7, info);
    }

    [Theory]
    [InlineData(GPSQuality.Disabled, PositionStatus.Ready)]
    [InlineData(GPSQuality.NotReadyToNavigate, PositionStatus.Warning)]
    [InlineData(GPSQuality.CanNavigateSimulation, PositionStatus.Normal)]
    public void GpsQuality_SetsThePositionStatus(GPSQuality quality, PositionStatus status)
    {
      // The Normal fix comes first, so any change of status comes from the quality event alone.
      Fix(A);
      Publish(new GPSQualityChangedEventArgs(quality));
      int info;
      Assert.Equal(status, Voyage.GetPositionStatus(out info));
      // Only Normal counts as reliable; Ready and Warning keep a position that is not reliable.
      Assert.Equal(status == PositionStatus.Normal, Voyage.HasReliablePosition());
    }

    [Fact]
    public void HeadingSource_FollowsTheVectorsReceived()
    {
      // Set by hand first, to show that a water vector does not override it.
      Voyage.HeadingSource = HeadingSource.Radar;
      Publish(new WaterVectorChangedEventArgs(new Vector(Angle.Deg(10), Speed.Knots(3)), false));
      Assert.Equal(HeadingSource.Radar, Voyage.HeadingSource);     // a course is no heading for the radar
      Assert.NotEqual(10, Voyage.Heading.InDeg, 3);

      Publish(new UnderwayEventArgs("CHART", true));
      Publish(new GroundVectorChangedEventArgs(new Vector(Angle.Deg(20), Speed.Knots(4))));
      Assert.Equal(HeadingSource.COG, Voyage.HeadingSource);       // underway: ground course stands in

      Publish(new UnderwayEventArgs("CHART", false));
      Assert.False(Voyage.HasReliableGroundVector());              // not underway: not used, COG dropped
      Assert.Equal(HeadingSource.Unknown, Voyage.HeadingSource);
    }

    [Fact]
    public void MagneticVariation_ComesFromTheSourceSetUp()
    {
      // The variation in effect before the test, published again at the end.
      Angle found = Voyage.MagneticVariation;
      try
      {
        // With the Auto source a received variation is used as it stands.
        Publish(new MagneticVariationEventArgs(Angle.Deg(5)));
        Assert.Equal(5, Voyage.MagneticVariation.InDeg, 6);
        // Both the handler property and a published source change are used here. The manual −3°
        // then wins over the 6° received next. That 6° is still held, and it returns once Auto is
        // restored, as the assertion after finally shows.
        Voyage.MagVariationSource = Torrimex.Navsuite.Common.VariationSource.Manual;
        Publish(new PositionVariationSourceChangedEventArgs(Torrimex.Navsuite.Common.VariationSource.Manual));
        Publish(new PositionManualVariationChangedEventArgs(Angle.Deg(-3)));
        Publish(new MagneticVariationEventArgs(Angle.Deg(6)));
        Assert.Equal(-3, Voyage.MagneticVariation.InDeg, 6);
      }
      finally
      {
        Voyage.MagVariationSource = Torrimex.Navsuite.Common.VariationSource.Auto;
        Publish(new PositionVariationSourceChangedEventArgs(Torrimex.Navsuite.Common.VariationSource.Auto));
        // MagVariationManual is a plain number of degrees, wrapped in Angle.Deg. Republishing it
        // replaces the −3° sent above.
        Publish(new PositionManualVariationChangedEventArgs(Angle.Deg(Voyage.MagVariationManual)));
      }
      Assert.Equal(6, Voyage.MagneticVariation.InDeg, 6);
      Publish(new MagneticVariationEventArgs(found));
    }

    [Fact]
    public void FollowRoute_LegsAdvanceOnArrivalUntilTheFinalWaypoint()
    {
      Guid rid = MakeRoute(A, B, C);
      Route route = Routes.Route(rid);
      Guid a = route.Point(0).ID, b = route.Point(1).ID, c = route.Point(2).ID;
      // 0.02° west of A. The first leg starts from this fix, not from A, because the vessel is
      // sent straight to B.
      GlobePoint start = P(-36.80, 174.78);
      Fix(start);
      // Cleared so the recorded states below are those of FollowRoute alone.
      _Events.Clear();

      // Targeting B skips A. The leg runs from the fix to B on the same latitude, which gives the
      // course of 90°.
      Assert.True(Voyage.FollowRoute(rid, b));
      Assert.Equal(rid, Voyage.CurrentRouteID);
      Assert.Equal(b, Voyage.CurrentRoutePointID);
      Assert.Equal(start, Voyage.Origin);
      Assert.Equal(B, Voyage.Destination);
      Assert.Equal(90, Voyage.LegCourse().InDeg, 3);
      Assert.Equal(b, Routes.ActiveRoutePoint().ID);
      Assert.Contains(Tuple.Create(rid, LocalRouteEventTypeEnum.LegChanged), _Events.Routes);
      Assert.Equal(new[] { VoyageState.FollowedRouteStarted, VoyageState.EnableActiveVoyage, VoyageState.NewLegAchieved },
        _Events.States);
      // The skipped point a counts as Previous, b as Current and c as Next.
      Assert.Equal(new[] { RoutePointRank.Previous, RoutePointRank.Current, RoutePointRank.Next },
        new[] { Voyage.Rank(a), Voyage.Rank(b), Voyage.Rank(c) });
      Assert.Equal(c, Voyage.RoutePointOffset(1));

      // the vessel reaches B (within the arrival distance given by the host), then C
      _Events.Clear();
      // 0.2 NM is about 370 m. The fix at 174.848 is 0.002° of longitude short of B: 0.002 × 60 ×
      // cos 36.8° ≈ 0.096 NM, about 178 m, so it lies inside. The later fix at −36.752 is 0.002°
      // of latitude from C, 0.12 NM, also inside.
      Publish(new NavigationWaypointArrivalDistanceChangedEventArgs(Distance.NM(0.2)));
      try
      {
        // The position is passed to the handler directly with null vectors, not published as a
        // fix.
        Voyage.HandlePositionChanged(P(-36.80, 174.848), Vector.Null, Vector.Null);
        Assert.Equal(c, Voyage.CurrentRoutePointID);
        // The next leg starts at waypoint B itself, not at the vessel's position.
        Assert.Equal(B, Voyage.Origin);
        Assert.Equal(C, Voyage.Destination);
        Assert.Equal(RoutePointRank.Past, Voyage.Rank(a));
        Assert.Contains(Tuple.Create(rid, LocalRouteEventTypeEnum.Update), _Events.Routes);

        Voyage.HandlePositionChanged(P(-36.752, 174.85), Vector.Null, Vector.Null);
      }
      finally
      {
        // Runs even when an assertion fails, so later tests get 0.05 NM back.
        Publish(new NavigationWaypointArrivalDistanceChangedEventArgs(Distance.NM(0.05)));
      }
      Assert.Equal(Guid.Empty, Voyage.CurrentRouteID);
      Assert.Equal(RoutePointRank.NotInActiveRoute, Voyage.Rank(c));
      Assert.Equal(Guid.Empty, Voyage.RoutePointOffset(0));
      Assert.Contains(Tuple.Create(rid, LocalRouteEventTypeEnum.EndActive), _Events.Routes);
      // One PassingWaypoint per point reached. Only the last point adds ArrivedAtFinalWaypoint and
      // Completed, which end the voyage.
      Assert.Equal(new[] { VoyageState.PassingWaypoint, VoyageState.NewLegAchieved, VoyageState.PassingWaypoint,
        VoyageState.ArrivedAtFinalWaypoint, VoyageState.Completed }, _Events.States);
      Assert.NotNull(Routes.Route(rid));                           // a saved route stays
    }

    [Fact]
    public void LegCommands_MoveTheLegAndMeasureTheVesselAgainstIt()
    {
      Guid rid = MakeRoute(A, B, C);
      Route route = Routes.Route(rid);
      Fix(A);
      // Starts at A with B as target. The bool result is not checked here.
      Voyage.FollowRoute(rid, route.Point(1).ID);

      Fix(P(-36.79, 174.825));                                    // 0.01° north of the leg A-B, half way
      // 0.01° of latitude is 0.6 NM, about 1112 m, hence the XTE window. The along-track distance
      // is half of A–B's 4452 m, about 2226 m.
      Assert.InRange(Voyage.XTE().InMeters, -1117, -1107);         // port side
      Assert.InRange(Voyage.ATD().InMeters, 2220, 2235);

      // The current fix becomes the new origin, so the cross-track error falls to zero.
      Voyage.ResetXTE();
      Assert.Equal(P(-36.79, 174.825), Voyage.Origin);
      Assert.Equal(0, Voyage.XTE().InMeters, 3);

      // The leg B–C runs due north, hence a course of 0°.
      Voyage.FollowNext();
      Assert.Equal(route.Point(2).ID, Voyage.CurrentRoutePointID);
      Assert.Equal(0, Voyage.LegCourse().InDeg, 3);
      Voyage.FollowPrevious();
      Assert.Equal(B, Voyage.Destination);
      // With the first point current, b becomes Next and c Future.
      Voyage.Follow(route.Point(0).ID);
      Assert.Equal(A, Voyage.Destination);
      Assert.Equal(RoutePointRank.Future, Voyage.Rank(route.Point(2).ID));
      // Nothing lies before the first point, so an offset of −1 gives an empty id.
      Assert.Equal(Guid.Empty, Voyage.RoutePointOffset(-1));

      _Events.Clear();
      // Deleting the active route aborts the voyage, in the recorded order of states.
      Assert.True(Routes.DeleteRoute(rid, false));                // the active route
      Assert.Equal(Guid.Empty, Voyage.CurrentRouteID);
      Assert.Null(Routes.Route(rid));
      Assert.Equal(new[] { VoyageState.RouteAboutToBeDeleted, VoyageState.VoyageAborted, VoyageState.Cancelled },
        _Events.States);
    }

    [Fact]
    public void GotoKeptNavigating_PassesTheFinalWaypointAndGoesOn()
    {
      Fix(A);
      // A temporary route to a position starts the voyage at once. It is not added to _Created
      // because ending the voyage removes it.
      Guid tmp = Routes.CreateTempRoute(B, true);
      Assert.Equal(tmp, Voyage.CurrentRouteID);
      _Events.Clear();
      // Under the distance rule this fix is too far from B: 0.005° of latitude is 0.3 NM. Its
      // longitude 174.851 lies just past B's 174.85, so only the perpendicular rule counts it as
      // arrived.
      Voyage.SetArrivalCondition(false, "Perpendicular");
      try
      {
        Voyage.HandlePositionChanged(P(-36.795, 174.851), Vector.Null, Vector.Null);   // across B's line, 0.3 NM off
      }
      finally
      {
        // Puts the distance rule back even when the call above throws.
        Voyage.SetArrivalCondition(false, "Distance");
      }
      // Unlike the followed route, passing the final waypoint here reports PassedFinalWaypoint
      // with no Completed, and the temporary route stays active.
      Assert.True(Voyage.NavigatingBeyond);
      Assert.Equal(tmp, Voyage.CurrentRouteID);
      Assert.Equal(new[] { VoyageState.PassingWaypoint, VoyageState.PassedFinalWaypoint }, _Events.States);

      // Aborting clears the beyond flag and deletes the temporary route.
      Voyage.AbortVoyage();
      Assert.False(Voyage.NavigatingBeyond);
      Assert.Null(Routes.Route(tmp));
    }

    [Fact]
    public void GoToPosition_UsesOneTemporaryRouteThatGoesWhenTheVoyageEnds()
    {
      Fix(A);
      Voyage.GoToPosition(B);
      Guid tmp = Voyage.CurrentRouteID;
      Assert.True(Routes.Route(tmp).IsTemporary);
      Assert.Equal(A, Voyage.Origin);
      Assert.Equal(B, Voyage.Destination);

      Fix(P(-36.80, 174.81));
      Voyage.GoToPosition(C);                                      // moves the destination of the same route
      Assert.Equal(tmp, Voyage.CurrentRouteID);
      // The single point is replaced by C rather than added to.
      Assert.Equal(new[] { C }, Points(tmp));
      Assert.Equal(C, Voyage.Destination);
      Assert.Equal(P(-36.80, 174.81), Voyage.Origin);

      // Cleared so only the end of this voyage is checked: EndActive for the route, then its
      // deletion.
      _Events.Clear();
      Voyage.AbortVoyage();
      Assert.Equal(Guid.Empty, Voyage.CurrentRouteID);
      Assert.Null(Routes.Route(tmp));
      Assert.Contains(Tuple.Create(tmp, LocalRouteEventTypeEnum.EndActive), _Events.Routes);
      Assert.Contains(Tuple.Create(tmp, LocalRouteEventTypeEnum.Delete), _Events.Routes);
    }

    [Fact]
    public void GoToPosition_FromAGotoToANoGoToObject_StartsANewGoto()
    {
      Fix(A);
      // The NoGoTo flag on this mark is what sets the case apart from the previous test.
      Guid mark = SharedModuleManager.UserObjectHandler.Create(B, "NoGo " + Guid.NewGuid().ToString("N"), null,
        SpecialUserObject.NotApplicable, null, ZoneFlags.None, UserObjectFlags.IsVisible | UserObjectFlags.NoGoTo, false);
      _Created.Add(mark);
      // A goto towards the user object, started by its id rather than by a position.
      Guid first = Routes.CreateTempRoute(mark, false);
      Assert.Equal(first, Voyage.CurrentRouteID);

      // Here the destination is not moved. A fresh temporary route replaces the first one, which
      // is deleted.
      Voyage.GoToPosition(C);
      Assert.NotEqual(first, Voyage.CurrentRouteID);
      Assert.Null(Routes.Route(first));
      Assert.Equal(new[] { C }, Points(Voyage.CurrentRouteID));
    }

    [Fact]
    public void MasterAvailable_RefreshesTheVoyageFromTheModelServer()
    {
      Guid rid = MakeRoute(A, B);
      Fix(A);
      // Guid.Empty leaves the starting point to the handler. FollowNext then moves one leg on, and
      // that point id must survive the refresh.
      Voyage.FollowRoute(rid, Guid.Empty);
      Voyage.FollowNext();
      Guid rp = Voyage.CurrentRoutePointID;
      try
      {
        // Both handlers are told the server is gone, which clears the voyage and empties the route
        // cache.
        Voyage.HandleMasterUnavailable();
        Routes.HandleMasterUnavailable();
        Assert.Equal(Guid.Empty, Voyage.CurrentRouteID);
        Assert.Null(Routes.Route(rid));
        _Events.Clear();

        // Only the voyage handler is told. The assertions expect it to restore route, point,
        // origin and destination, to bring the route back into the route cache with both points,
        // and to publish BeginActive.
        Voyage.HandleMasterAvailable();
        Assert.Equal(rid, Voyage.CurrentRouteID);
        Assert.Equal(rp, Voyage.CurrentRoutePointID);
        Assert.Equal(A, Voyage.Origin);
        Assert.Equal(B, Voyage.Destination);
        Assert.Equal(2, Routes.Route(rid).Count);
        Assert.Contains(Tuple.Create(rid, LocalRouteEventTypeEnum.BeginActive), _Events.Routes);
      }
      finally
      {
        // Reloads the route cache even when an assertion fails.
        Routes.RefreshCache();
      }
    }

    [Fact]
    public void PositionGenerator_PlaysAnNmeaFileIntoPositionAndVectors()
    {
      // A unique temporary file, deleted in finally.
      string file = Path.Combine(Path.GetTempPath(), "voyage-nmea-" + Guid.NewGuid().ToString("N") + ".txt");
      // HDT sets heading 45 and VTG a ground course of 90 at 10 knots. GGA gives 36°48'S 174°48'E.
      // Each RMC moves one minute further south and east at 12 knots, and the first of them
      // carries a variation of 2.5 E.
      File.WriteAllLines(file, new[]
      {
        "$GPHDT,45.0,T*00",
        "$GPVTG,90.0,T,88.0,M,10.0,N,18.5,K*00",
        "$GPGGA,120000,3648.000,S,17448.000,E,1,08,0.9,10.0,M,,M,,*00",
        "$GPRMC,120001,A,3649.000,S,17449.000,E,12.0,180.0,010124,2.5,E*00",
        "$GPRMC,120002,A,3650.000,S,17450.000,E,12.0,180.0,010124,,*00",   // no variation: the last is kept
        "$GPRMC,120003,A,3651.000,S,17451.000,E,12.0,,010124,,*00",        // no course
      });
      // The last RMC, 3651.000 S 17451.000 E, is 36° 51' south and 174° 51' east, that is
      // P(−36.85, 174.85).
      GlobePoint rmc = P(-(36 + 51.0 / 60), 174 + 51.0 / 60);
      // The file is chosen before the generator is switched on.
      Voyage.NMEAFile = file;
      try
      {
        Voyage.PositionGenerator = true;
        Voyage.PlaybackInterval = 50;
        // Waits for the last RMC and for four ground vectors, one from VTG and three from RMC. The
        // test fails by assertion if they have not arrived before the timeout.
        Wait.Until(() => Voyage.Position.Equals(rmc, 7) && _Events.Grounds.Length == 4, 5000);
        Assert.True(Voyage.Position.Equals(rmc, 7), "position " + Voyage.Position);
        Assert.Equal("2.5°E", Voyage.PosGenMagneticVariation);
        // The status the model server holds, showing the generator also sent the position and the
        // 12-knot speed to it.
        VoyageStatus sent = (VoyageStatus)ModelServerFacade.ExecuteCommand(new GetVoyageStatusCmd());
        Assert.True(sent.Position.Equals(rmc, 7));
        Assert.Equal(12, sent.GroundVector.Speed.InKnots, 6);
      }
      finally
      {
        // Switched off before the file name is reset and the file deleted, so playback has stopped
        // first.
        Voyage.PositionGenerator = false;
        Voyage.NMEAFile = "NMEA.txt";
        File.Delete(file);
      }
      // The first recorded fix is the one from GGA.
      Assert.True(_Events.Fixes.First().Equals(P(-36.8, 174.8), 7));   // GGA
      Vector[] ground = _Events.Grounds.ToArray();
      // VTG gives 90, the two RMC with a course give 180, and the RMC with an empty course field
      // gives 0.
      Assert.Equal(new[] { 90.0, 180.0, 180.0, 0.0 }, ground.Select(v => Math.Round(v.Course.InDeg, 6)));
      Assert.Equal(new[] { 10.0, 12.0, 12.0, 12.0 }, ground.Select(v => Math.Round(v.Speed.InKnots, 6)));   // VTG, RMC: knots
      Assert.Equal(45, Voyage.Heading.InDeg, 6);                       // HDT
      Assert.Equal(12, Voyage.Water.Speed.InKnots, 6);
      Assert.Equal(HeadingSource.Sensor, Voyage.HeadingSource);
    }

    // ---- routes ----

    [Fact]
    public void Route_IsCreatedEditedAndSaved()
    {
      Guid id = Routes.CreateRoute("Rt " + Guid.NewGuid().ToString("N"));
      _Created.Add(id);
      // Creating a route also opens it for editing: it becomes the selection's edited route and
      // this station takes the edit lease.
      Assert.Equal(id, SharedModuleManager.SelectionHandler.Edited);
      Assert.True(SharedModuleManager.LeaseHandler.ThisHoldsEditLease());
      // Filtered to this id because the recorder also collects events of other routes.
      Assert.Equal(new[] { LocalRouteEventTypeEnum.Add, LocalRouteEventTypeEnum.BeginEdit },
        _Events.Routes.Where(e => e.Item1 == id).Select(e => e.Item2).ToArray());

      Guid pa = Routes.InsertRoutePoint(id, 0, A, Guid.Empty);
      Guid pc = Routes.InsertRoutePoint(id, 1, C, Guid.Empty);
      // Inserted at index 1, this point pushes C to index 2. It is then moved onto B, keeping its
      // id.
      Guid pb = Routes.InsertRoutePoint(id, 1, P(-36.81, 174.85), Guid.Empty);
      Assert.True(Routes.MoveRoutePoint(id, pb, B));
      Assert.Equal(new[] { A, B, C }, Points(id));
      Assert.Equal(new[] { pa, pb, pc }, new[] { 0, 1, 2 }.Select(i => Routes.Route(id).Point(i).ID));
      // A–B is about 4452 m and B–C about 5560 m, so the total lies about 10012 m ± 10.
      Assert.InRange(Routes.Route(id).TotalDistance().InMeters, 4452 + 5560 - 10, 4452 + 5560 + 10);
      // From the position B to the point at index 2, which is the B–C leg of about 5560 m.
      Assert.InRange(Routes.Route(id).PartialDistance(B, 2).InMeters, 5549, 5569);

      Assert.True(Routes.SwapRoutePoints(Routes.Route(id), 0, 2));
      Assert.Equal(new[] { C, B, A }, Points(id));
      // Removed by point id rather than index; after the swap B sits in the middle.
      Routes.DeleteRoutePoint(id, pb);
      Assert.Equal(new[] { C, A }, Points(id));

      _Events.Clear();
      RouteSaveInfo saved = Routes.SaveRoute(null);                 // the route being edited
      // Two points remain, so the route is saved as a route. Saving ends the edit and releases the
      // lease.
      Assert.Equal(RouteType.MultiWaypoint, saved.RouteType);
      Assert.Equal(id, saved.ID);
      Assert.Equal(Guid.Empty, SharedModuleManager.SelectionHandler.Edited);
      Assert.False(SharedModuleManager.LeaseHandler.ThisHoldsEditLease());
      Assert.Contains(Tuple.Create(id, LocalRouteEventTypeEnum.EndEdit), _Events.Routes);
      Assert.Contains(id, Routes.GetCachedRouteIDs(false));
    }

    [Fact]
    public void SaveRoute_OnePointBecomesAWaypoint_NoPointDeletesTheRoute()
    {
      Guid one = Routes.CreateRoute("Rt " + Guid.NewGuid().ToString("N"));
      _Created.Add(one);
      Routes.InsertRoutePoint(one, 0, C, Guid.Empty);
      // With one point the save yields a user object with a new id, which is added to _Created.
      // The route itself is deleted.
      RouteSaveInfo saved = Routes.SaveRoute(Routes.Route(one));
      _Created.Add(saved.ID);
      Assert.Equal(RouteType.UserObject, saved.RouteType);
      UserObject wp = SharedModuleManager.UserObjectHandler.UserObject(saved.ID);
      Assert.Equal(C, wp.Position);
      // The waypoint name starts with a fixed prefix and the current day in yyyy-MM-dd form.
      Assert.StartsWith("_PrefixWaypoint " + DateTime.Now.ToString("yyyy-MM-dd"), wp.Name);
      Assert.Null(Routes.Route(one));

      Guid none = Routes.CreateRoute("Rt " + Guid.NewGuid().ToString("N"));
      _Created.Add(none);
      _Events.Clear();
      // With no points the save reports Empty and deletes the route, publishing Delete.
      Assert.Equal(RouteType.Empty, Routes.SaveRoute(Routes.Route(none)).RouteType);
      Assert.Null(Routes.Route(none));
      Assert.Contains(Tuple.Create(none, LocalRouteEventTypeEnum.Delete), _Events.Routes);
    }

    [Fact]
    public void EditLeaseHeldByAnotherStation_BlocksCreatingAndChangingTheRouteItEdits()
    {
      Guid rid = MakeRoute(A, B);
      Guid other = MakeRoute(B, C);
      // Holding the Edit lease for 30 seconds under another name stands in for a second station.
      LeaseClient station = new LeaseClient("OtherStation");
      Assert.NotNull(station.HoldLease("Edit", TimeSpan.FromSeconds(30)));
      SelectionHandler sel = SharedModuleManager.SelectionHandler;
      try
      {
        // With the foreign lease held, every change to the edited route is refused, as is creating
        // a route or starting to edit another one.
        sel.Edited = rid;
        sel.SelectedRoute = rid;
        Assert.Equal(Guid.Empty, Routes.CreateRoute("Rt " + Guid.NewGuid().ToString("N")));
        Assert.False(Routes.BeginEditRoute(other));
        Assert.False(Routes.DeleteRoute(rid, false));
        Assert.False(Routes.ReverseRoute(rid));
        Assert.False(Routes.MoveRoutePoint(rid, Routes.Route(rid).Point(0).ID, C));
        Assert.Equal(Guid.Empty, Routes.InsertRoutePoint(rid, 0, C, Guid.Empty));
        Assert.Equal(RenamingResult.CannotRename, Routes.ChangeRouteName(rid, "Taken"));
        Assert.False(Voyage.FollowRoute(rid, Guid.Empty));
        Assert.Equal(new[] { A, B }, Points(rid));
        // Routes outside the edit can still be changed.
        Assert.True(Routes.ReverseRoute(other));                  // the routes it does not edit
        Assert.Equal(new[] { C, B }, Points(other));
      }
      finally
      {
        // The selection is cleared before the lease is revoked, so no route stays marked as
        // edited.
        sel.Edited = sel.SelectedRoute = Guid.Empty;
        station.RevokeHeldLease("Edit");
      }
    }

    [Fact]
    public void RenameCopyImport_ReportTheirResults()
    {
      Guid rid = MakeRoute(A, B);
      string name = "Rt " + Guid.NewGuid().ToString("N");
      // Leading and trailing spaces are trimmed from the new name.
      Assert.Equal(RenamingResult.OK, Routes.ChangeRouteName(rid, "  " + name + " "));
      Assert.Equal(name, Routes.Route(rid).Name);

      Guid copy = Routes.CopyRoute(rid, "Rt " + Guid.NewGuid().ToString("N"));
      _Created.Add(copy);
      Assert.Equal(new[] { A, B }, Points(copy));
      // The copy has the same positions under new point ids.
      Assert.NotEqual(Routes.Route(rid).Point(0).ID, Routes.Route(copy).Point(0).ID);
      // Duplicate names are detected regardless of case.
      Assert.Equal(RenamingResult.DuplicateName, Routes.ChangeRouteName(copy, name.ToUpper()));

      _Events.Clear();
      // Imported routes are filled without starting an edit, so no BeginEdit is published.
      Guid imported = Routes.ImportRoute("Rt " + Guid.NewGuid().ToString("N"));
      _Created.Add(imported);
      Routes.ImportRoutePoint(imported, C, Guid.Empty);
      Routes.ImportRoutePoint(imported, A, Guid.Empty);
      Assert.Equal(new[] { C, A }, Points(imported));
      Assert.DoesNotContain(Tuple.Create(imported, LocalRouteEventTypeEnum.BeginEdit), _Events.Routes);

      Guid padded = Routes.ImportRoute(" " + name + "x ");
      _Created.Add(padded);
      // After normalising, the imported name has lost its outer spaces.
      Routes.NormalizeRouteLib();
      Assert.Equal(name + "x", Routes.Route(padded).Name);
    }

    [Fact]
    public void Waypoints_LinkedToRoutePoints_AreSharedShownAndDeletedWithTheRoute()
    {
      Guid rid = MakeRoute(A, B);
      Guid wp = MakeWaypoint(C);
      Guid rp = Routes.Route(rid).Point(1).ID;
      Routes.LinkWayPoint(rid, rp, wp);
      Assert.Equal(wp, Routes.Route(rid).Point(rp).WaypointID);
      Guid second = MakeRoute(B, A);
      // Passing wp as the last argument links the new point at insertion. The waypoint is then
      // referenced by two routes.
      Guid rp2 = Routes.InsertRoutePoint(second, 2, C, wp);
      Assert.Equal(wp, Routes.Route(second).Point(rp2).WaypointID);
      Assert.Equal(2, Routes.CountWaypointReferences(wp));

      _Events.Clear();
      // Show and hide events carry the settings id they were meant for. Showing the routes that
      // share wp adds both to chart1 and publishes a user-object event naming wp.
      Routes.Hide(rid, "chart1");
      Routes.Show(second, "chart2");
      Routes.ShowRoutesSharingWaypoint(wp, "chart1");
      Assert.Contains(Tuple.Create(rid, LocalRouteEventTypeEnum.Remove, "chart1"), _Events.RoutesFor);
      Assert.Contains(Tuple.Create(second, LocalRouteEventTypeEnum.Add, "chart2"), _Events.RoutesFor);
      Assert.Contains(Tuple.Create(rid, LocalRouteEventTypeEnum.Add, "chart1"), _Events.RoutesFor);
      Assert.Contains(Tuple.Create(second, LocalRouteEventTypeEnum.Add, "chart1"), _Events.RoutesFor);
      Assert.Contains(wp, _Events.Waypoints);

      // Unlinking leaves the point in place, and the waypoint is referenced by one route only.
      Routes.UnlinkWayPoint(rid, rp);
      Assert.Equal(Guid.Empty, Routes.Route(rid).Point(rp).WaypointID);
      Assert.Equal(1, Routes.CountWaypointReferences(wp));
      Assert.True(Routes.DeleteRoute(second, true));               // its waypoint used by no other route
      Assert.Null(Routes.Route(second));
      Assert.Null(SharedModuleManager.UserObjectHandler.UserObject(wp));
    }

    [Fact]
    public void ServerRouteEvents_FillTheCacheAndPublishLocalEvents()
    {
      Guid id = Guid.NewGuid();
      // Points with fresh ids, no linked waypoint and the current UTC time.
      var points = new[] { new SRoutePoint(Guid.NewGuid(), Guid.Empty, A, DateTime.UtcNow),
        new SRoutePoint(Guid.NewGuid(), Guid.Empty, C, DateTime.UtcNow) };
      // A route known only from the server's content event goes straight into the cache.
      Publish(new RouteContentEventArgs(new SRoute(id, "Sent", points, false, Curve.Loxodrome, false, true, false)));
      Assert.Equal(new[] { A, C }, Points(id));

      Publish(new RouteEventArgs(RouteEventType.Rename, id, "Renamed"));
      Assert.Equal("Renamed", Routes.Route(id).Name);
      // Selecting by point id sets both the selected route and the selected point's position.
      Publish(new RouteEventArgs(RouteEventType.SelectionChanged, id, points[1].RoutePointID));
      Assert.Equal(id, SharedModuleManager.SelectionHandler.SelectedRoute);
      Assert.Equal(C, Routes.SelectedRoutePointPosition);
      // A SetGoto with a position replaces the position of the route's first point.
      Publish(new RouteEventArgs(RouteEventType.SetGoto, id, B));
      Assert.Equal(B, Routes.Route(id).Point(0).Position);

      _Events.Clear();
      // The server's delete empties the cache entry, clears the selection and publishes a single
      // local Delete.
      Publish(new RouteEventArgs(RouteEventType.Delete, id));
      Assert.Null(Routes.Route(id));
      Assert.Equal(Guid.Empty, SharedModuleManager.SelectionHandler.SelectedRoute);
      Assert.Equal(new[] { Tuple.Create(id, LocalRouteEventTypeEnum.Delete) }, _Events.Routes);

      Guid rid = MakeRoute(A, B);
      Fix(C);
      // A server Goto starts the voyage from the current fix C towards the route's first point A.
      Publish(new RouteEventArgs(RouteEventType.Goto, rid));
      Assert.Equal(rid, Voyage.CurrentRouteID);
      Assert.Equal(C, Voyage.Origin);
      Assert.Equal(A, Voyage.Destination);
    }

    /// <summary>Collects what the handlers publish.</summary>
    sealed class Recorder : IDisposable
    {
      /// <summary>
      /// Position-generator events can arrive while the test thread reads, so each list is touched
      /// only under this lock.
      /// </summary>
      readonly object _Sync = new object();
      readonly List<Tuple<Guid, LocalRouteEventTypeEnum, string>> _Routes = new List<Tuple<Guid, LocalRouteEventTypeEnum, string>>();
      readonly List<VoyageState> _States = new List<VoyageState>();
      readonly List<GlobePoint> _Fixes = new List<GlobePoint>();
      readonly List<Vector> _Grounds = new List<Vector>();
      readonly List<Guid> _Waypoints = new List<Guid>();

      /// <summary>
      /// Subscribing here collects events from the start of each test until Dispose.
      /// </summary>
      public Recorder() { EventMediatorFacade.Subscribe(this); }
      public void Dispose() { EventMediatorFacade.Unsubscribe(this); }

      /// <summary>
      /// Returns a snapshot, so callers can enumerate it while events keep arriving.
      /// </summary>
      T[] Copy<T>(List<T> l) { lock (_Sync) return l.ToArray(); }
      /// <summary>
      /// Routes drops the settings id, while RoutesFor keeps it for the show and hide checks.
      /// </summary>
      public Tuple<Guid, LocalRouteEventTypeEnum>[] Routes => Copy(_Routes).Select(e => Tuple.Create(e.Item1, e.Item2)).ToArray();
      public Tuple<Guid, LocalRouteEventTypeEnum, string>[] RoutesFor => Copy(_Routes);
      public VoyageState[] States => Copy(_States);
      public GlobePoint[] Fixes => Copy(_Fixes);
      public Vector[] Grounds => Copy(_Grounds);
      public Guid[] Waypoints => Copy(_Waypoints);

      public void Clear()
      {
        lock (_Sync) { _Routes.Clear(); _States.Clear(); _Fixes.Clear(); _Grounds.Clear(); _Waypoints.Clear(); }
      }

      [EventHandler(typeof(LocalRouteEventArgs))]
      void OnRoute(Guid id, LocalRouteEventTypeEnum type, string settingsID) { lock (_Sync) _Routes.Add(Tuple.Create(id, type, settingsID)); }

      [EventHandler(typeof(LocalVoyageStateEventArgs))]
      void OnState(VoyageState state, object[] args) { lock (_Sync) _States.Add(state); }

      /// <summary>
      /// Records every position event, including those published by Fix and by Dispose before
      /// unsubscribing; the status is ignored.
      /// </summary>
      [EventHandler(typeof(PositionChangedEventArgs))]
      void OnFix(GlobePoint p, PositionStatus status, int info) { lock (_Sync) _Fixes.Add(p); }

      [EventHandler(typeof(GroundVectorChangedEventArgs))]
      void OnGround(Vector v) { lock (_Sync) _Grounds.Add(v); }

      /// <summary>
      /// Only the ids are kept; the event type and settings id are ignored.
      /// </summary>
      [EventHandler(typeof(LocalMultiUserObjectEventArgs))]
      void OnWaypoints(Guid[] ids, LocalUserObjectEventTypeEnum type, string settingsID) { lock (_Sync) _Waypoints.AddRange(ids); }
    }
  }
}
