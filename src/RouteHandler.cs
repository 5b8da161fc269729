/*
 * Keeps a local cache of routes keyed by route Guid and links the model server, the event mediator
 * and the selection state for route work. Routes enter the cache only through CacheRoute, which
 * runs for query results from RetrieveRoutes and for pushed RouteContentEventArgs. Changes go out
 * as commands through ModelServerFacade. Incoming RouteEventArgs and VoyageStateEventArgs update
 * the cache and selection, and are republished as LocalRouteEventArgs for local views. Selection
 * and edit state live on SelectionHandler, and edit permission comes from LeaseHandler. Initialize
 * must run first because it creates the cache table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Common.DateTimeProvider;
using Torrimex.Navsuite.Core;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.RoutesTracks;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Toolkit.SettingsPanel;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class RouteHandler : SharedModule
    {
        #region Private variables

        /// <summary>
        /// Cache of Route objects keyed by route Guid. It is created in Initialize, replaced in
        /// RefreshCache and cleared in HandleMasterUnavailable. CacheRoute overwrites entries, so
        /// fetching a route again replaces the older object.
        /// </summary>
        private Hashtable _Routes;
        /// <summary>
        /// Id of the last route this handler asked to create, copy or start as a temporary goto.
        /// OnRouteEvent compares it with the id of a NewRoute event to decide whether to begin
        /// editing. It is Guid.Empty after a refused or failed CreateRoute, or after
        /// HandleMasterUnavailable.
        /// </summary>
        private Guid _NewRoute;
        /// <summary>
        /// Set when BeginEditRoute got the edit lease and sent StartEdit. EndEditRoute sends
        /// StopEdit only while it is set.
        /// </summary>
        private bool _EditingRoute;
        /// <summary>
        /// Mode sent by NormalizeRouteLib, exposed as a setting through RouteNormalization.
        /// </summary>
        private RouteLibNormalization _RouteLibNormalization = RouteLibNormalization.Standardise;

        #endregion


        #region Private Properties

        /// <summary>
        /// Read from VoyageHandler on each access, never stored here. ShowCachedRoutes uses it to
        /// keep the active temporary route in the cache.
        /// </summary>
        private Guid Active
        {
            get { return SharedModuleManager.VoyageHandler.CurrentRouteID; }
        }

        /// <summary>
        /// This and the following properties forward to SelectionHandler, so selection and edit
        /// state is shared with other modules instead of held in this class.
        /// </summary>
        private Guid Edited
        {
            get { return SharedModuleManager.SelectionHandler.Edited; }
            set { SharedModuleManager.SelectionHandler.Edited = value; }
        }

        private Guid SelectedRoute
        {
            get { return SharedModuleManager.SelectionHandler.SelectedRoute; }
            set { SharedModuleManager.SelectionHandler.SelectedRoute = value; }
        }

        private Guid SelectedRoutePoint
        {
            get { return SharedModuleManager.SelectionHandler.SelectedRoutePoint; }
            set { SharedModuleManager.SelectionHandler.SelectedRoutePoint = value; }
        }

        private IViewHandler EditedBy
        {
            get { return SharedModuleManager.SelectionHandler.EditedBy; }
            set { SharedModuleManager.SelectionHandler.EditedBy = value; }
        }

        private bool LocallySelected
        {
            get { return SharedModuleManager.SelectionHandler.LocallySelected; }
            set { SharedModuleManager.SelectionHandler.LocallySelected = value; }
        }

        #endregion // Private Properties
        #region Navigation/Seatrek functionality - no model server 

        public string GenerateName(string prefix)
        {
            // Index 0 gives a name with no "/n" suffix.
            return GenerateIndexedName(prefix, 0);
        }

        public string GenerateIndexedName(string prefix, int i)
        {
            // With index 0 there is no suffix. With index 3 the suffix "/3" is appended straight
            // after the seconds of the timestamp, which keeps names apart when several are made
            // within the same second.
            string ending = (i == 0) ? string.Empty : "/" + i;
            // The name is built from the result of LT.Get for the prefix, a space, the current
            // NSDateTime time as year-month-day hour:minute:second, and then the suffix.
            return String.Format("{0} {1:yyyy-MM-dd HH:mm:ss}{2}", LT.Get(prefix), NSDateTime.Instance.Now, ending);
        }

        #endregion
        public Route Route(Guid id)
        {
            // Hashtable returns null for a missing key, so this gives null for a route that is not
            // cached. Callers that dereference the result directly need the route to have been
            // fetched first.
            return (Route)_Routes[id];
        }

        public RoutePoint ActiveRoutePoint()
        {
            // Gives null when the active route is not in the cache. Otherwise the current route
            // point id from VoyageHandler is looked up in that route.
            Route r = Route(Active);
            if (r != null)
                return r.Point(SharedModuleManager.VoyageHandler.CurrentRoutePointID);
            else
                return null;
        }

        [Setting("SharedLocal")]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public RouteLibNormalization RouteNormalization
        {
            get { return _RouteLibNormalization; }
            set { _RouteLibNormalization = value; }
        }

        [Setting("SharedLocal")]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public int RouteCount { get { return _Routes.Count; } }

        [System.Reflection.Obfuscation(Feature = "renaming")]
        [Setting("Routes/Wpts")]
        public bool GetRoutesInArea
        {
            // This is a write-only setting, and the assigned value is ignored. Any assignment runs
            // a WithinArea query over a circle around the selected position, using the search
            // radius from SelectionHandler. Results land in the cache through RetrieveRoutes.
            set
            {
                SelectionHandler sd = SharedModuleManager.SelectionHandler;
                Circle area = new Circle(sd.SelectedPosition, sd.SearchAreaRadius);
                RetrieveRoutes(RouteQueryType.WithinArea, area);
            }
        }

        [Setting("Routes/Wpts")]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public bool ShowAllCachedRoutes { set { ShowCachedRoutes(null); } } 

        public void Show(Guid routeID, string settingsID)
        {
            // Sends a Show command through TryExecuteCommand. The captured exception is not
            // inspected, so this method reports nothing back.
            ICommand cmd = new RouteCmd(RouteAction.Show, routeID, settingsID);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
        }

        public void Hide(Guid routeID, string settingsID)
        {
            ICommand cmd = new RouteCmd(RouteAction.Hide, routeID, settingsID);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
        }

        public void ShowCachedRoutes(string chartSettingsID)
        {
            // Temporary routes are included, but GetCachedRouteIDs leaves out routes with no
            // points, so such routes are neither removed nor republished here.
            Guid[] cached = GetCachedRouteIDs(true);
            foreach (Guid id in cached)
            {
                Route r = Route(id);
                // A temporary route other than the active one is dropped from the cache instead of
                // shown. Every other listed route gets an Add event for the given chart settings
                // id. Removing entries inside the loop is allowed because the loop walks the
                // copied array, not the table.
                if (r.IsTemporary && (Active != id))
                    _Routes.Remove(id);
                else
                    EventMediatorFacade.Publish(
                        new LocalRouteEventArgs(id, LocalRouteEventTypeEnum.Add, chartSettingsID));
            }
        }

        public GlobePoint SelectedRoutePointPosition
        {
            get
            {
                // Gives GlobePoint.Zero when the selected route is not cached or when the selected
                // point is not found in it.
                Route r = Route(SelectedRoute);
                if (r != null)
                {
                    RoutePoint rp = r.Point(SelectedRoutePoint);
                    if (rp != null)
                        return rp.Position;
                }
                return GlobePoint.Zero;
            }
        }

        public Guid[] GetCachedRouteIDs(bool includeTemporary)
        {
            // A snapshot array is returned, so callers may remove entries from _Routes while
            // looping over it.
            List<Guid> a = new List<Guid>();
            foreach (Guid id in _Routes.Keys)
            {
                Route r = SharedModuleManager.RouteHandler.Route(id);
                // Routes with zero points are always left out, and temporary routes are left out
                // only when includeTemporary is false. Example: a stored route with 3 points and a
                // temporary one with 2 points give both ids for true and only the stored id for
                // false.
                if ((r.IsTemporary == false || includeTemporary == true) && r.Count > 0)
                    a.Add(id);
            }
            return a.ToArray();
        }

        public IEnumerable<Guid> GetDisplayedRouteIDs()
        {
            // Evaluated lazily, when the caller enumerates it. It yields cached non-empty routes
            // whose Display flag is set at that moment.
            foreach (Guid id in GetCachedRouteIDs(true))
            {
                Route r = Route(id);
                if (r.Display == true)
                    yield return r.ID;
            }
        }

        public void UncacheHiddenRoutes()
        {
            // Only routes with Display false are removed from the cache. The route is not deleted
            // anywhere else.
            Guid[] cached = GetCachedRouteIDs(true);
            SelectionHandler sh = SharedModuleManager.SelectionHandler;
            for (int i = 0; i < cached.Length; i++)
            {
                Guid id = cached[i];
                Route r = Route(id);
                if (r != null && r.Display == false)
                {
                    _Routes.Remove(id);
                    if (sh.SelectedRoute == id)
                    {
                        // Route and point selection are reset together, so no point stays selected
                        // for a route that is no longer cached.
                        sh.SelectedRoute = sh.SelectedRoutePoint = Guid.Empty;
                    }
                }
            }
        }

        public void RefreshCache()
        {
            // A fresh table replaces the cache before the synchronous reload of all routes. Routes
            // the query does not return are gone afterwards, and views are then told to redraw
            // shapes.
            _Routes = new Hashtable();
            RetrieveRoutes(RouteQueryType.All, true); 
            EventMediatorFacade.Publish(new LocalRefreshRouteShapes());
        }
        #region EventHandlers

        [EventHandler(typeof(RouteEventArgs), true)]
        public void OnRouteEvent(RouteEventType type, Guid routeID, params object[] details)
        {
            string settingsID;
            Route route;
            switch (type)
            {
                case RouteEventType.SelectionChanged:
                    // With no point id, the route is selected with Guid.Empty as its point.
                    Guid routePointID = details.Length > 0 ? (Guid)details[0] : Guid.Empty;
                    SharedModuleManager.SelectionHandler.Select(routeID, routePointID, Guid.Empty);
                    break;
                case RouteEventType.Show:
                    // RetrieveWaypointsForRoute reads the cached route directly, so the route must
                    // be cached by the time the lookup below runs.
                    if (!_Routes.ContainsKey(routeID))
                        // SeaTrek only request stored routes ! All other requests e.g. UseCases etc. are requested by UseCase
                        RetrieveRoutes(RouteQueryType.ByID, routeID);
                    RetrieveWaypointsForRoute(routeID);
                    settingsID = (details.Length > 0) ? (string)details[0] : null;
                    EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.Add, settingsID));
                    break;
                case RouteEventType.Hide:
                    // Remove is published only for routes that are cached, and the route itself
                    // stays in the cache.
                    if (_Routes.ContainsKey(routeID))
                    {
                        settingsID = (details.Length > 0) ? (string)details[0] : null;
                        EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.Remove, settingsID));
                    }
                    break;
                case RouteEventType.IsEditing:
                    bool editing = (bool)details[0];
                    if (editing)
                    {
                        // Edited is set before BeginEdit is published and cleared only after
                        // EndEdit is published, so handlers of either event still see the route as
                        // edited.
                        Edited = routeID;
                        EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.BeginEdit));
                    }
                    else
                    {
                        EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.EndEdit));
                        Edited = Guid.Empty;
                    }
                    break;
                case RouteEventType.Goto:
                    // Goto always fetches the route again, then starts following it from its first
                    // point. This requires the fetch to have cached a route with at least one
                    // point.
                    RetrieveRoutes(RouteQueryType.ByID, routeID);
                    route = Route(routeID);
                    EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.Add));
                    SharedModuleManager.VoyageHandler.FollowRoute(routeID, route.Point(0).ID);
                    break;
                case RouteEventType.SetGoto:
                    // Moves the first point of a cached route to the GlobePoint in details[0]. The
                    // change is local only, and no command is sent.
                    route = Route(routeID);
                    if (route != null)
                    {
                        RoutePoint rp = route.Point(0);
                        rp.Position = (GlobePoint)details[0];
                    }
                    break;
                case RouteEventType.NewRoute:
                case RouteEventType.Add:
                    // NewRoute and Add share one path: fetch the route, then publish Add for a
                    // displayed route or CopiedHidden for a hidden one. Editing begins only for a
                    // NewRoute event whose id matches _NewRoute, that is, a route this handler
                    // asked to create.
                    RetrieveRoutes(RouteQueryType.ByID, routeID);
                    route = Route(routeID);
                    if (route != null)
                    {
                        if (route.Display)
                        {
                            EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.Add));
                            if (_NewRoute == routeID)
                            {
                                if (type == RouteEventType.NewRoute)
                                    BeginEditRoute(routeID);
                            }
                        }
                        else
                            EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.CopiedHidden));
                    }
                    break;
                case RouteEventType.Update:
                    // RefreshRoute fetches only routes already cached, so Update is published only
                    // for those. Other routes are ignored.
                    if (RefreshRoute(routeID))
                    {
                        EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.Update));
                    }
                    break;
                case RouteEventType.Delete:
                    DeleteRouteLocally(routeID);
                    break;
                case RouteEventType.Rename:
                    route = Route(routeID);
                    if (route != null)
                    {
                        // Changes the cached name directly from details[0], with no command. A
                        // server-side rename goes through ChangeRouteName instead.
                        route.Name = (string)details[0];
                        EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.Update));
                    }
                    break;
            }
        }

        [EventHandler(typeof(VoyageStateEventArgs), true)]
        private void OnVoyageState(VoyageState state, object[] args)
        {
            // If route is the current activated route and active voyage is enabled then emit event BeginActive
            if (state == VoyageState.EnableActiveVoyage)
            {
                // For EnableActiveVoyage, args[0] must be the route id. Other voyage states are
                // ignored.
                Guid id = (Guid)args[0];
                if (!_Routes.ContainsKey(id))
                   // SeaTrek only request stored routes ! All other requests e.g. UseCases etc. are requested by UseCase
                   RetrieveRoutes(RouteQueryType.ByID, id);
                // Published after any needed fetch, so handlers can find the route in the cache.
                EventMediatorFacade.Publish(new LocalRouteEventArgs(id, LocalRouteEventTypeEnum.BeginActive));
            }
        }

        private void RetrieveWaypointsForRoute(Guid routeID)
        {
            // The route must be cached, because route.Count is read without a null check.
            Route route = Route(routeID);
            List<Guid> wptIDs = new List<Guid>();
            UserObjectHandler uoh = SharedModuleManager.UserObjectHandler;
            // Waypoint ids are collected in point order, and unlinked points with Guid.Empty are
            // skipped.
            for (int i = 0; i < route.Count; i++)
            {
                Guid wpID = route.Point(i).WaypointID;
                if (wpID != Guid.Empty)
                    wptIDs.Add(wpID);
            }
            // All linked waypoints are loaded through UserObjectHandler and announced in one
            // multi-object Add event. Nothing is loaded or published when no point is linked.
            if (wptIDs.Count > 0)
            {
                Guid[] ids = wptIDs.ToArray();
                uoh.RetrieveUserObjects(ids, true);
                EventMediatorFacade.Publish(new LocalMultiUserObjectEventArgs(ids, LocalUserObjectEventTypeEnum.Add));
            }
        }


        [EventHandler(typeof(RouteContentEventArgs), true)]
        public void OnRouteContentEvent(SRoute sroute)
        {
            // Null content is ignored, so the cache is left unchanged.
            if (sroute == null)
            {
                return;
            }
            CacheRoute(sroute);
        }

        private void CacheRoute(SRoute sroute)
        {
            // The name and temporary flag go into the constructor, and KeepNavigating and Display
            // are copied afterwards.
            Route r = new Route(sroute.ID, sroute.Name, sroute.IsTemporary);
            r.KeepNavigating = sroute.KeepNavigating;
            r.Display = sroute.Display;
            int length = sroute.Points.Length;
            RoutePoint[] points = new RoutePoint[length];
            for (int i = 0; i < length; i++)
            {
                SRoutePoint srp = sroute.Points[i];
                // Each point gets a back-reference to the new route plus its id, position,
                // waypoint id and creation time.
                points[i] = new RoutePoint(r, srp.RoutePointID, srp.Position, srp.WaypointID, srp.TimeCreated);
            }
            // Points are set in one call after all are built, in the order the server sent them.
            r.InitRoutePoints(points);
            // Indexer assignment adds the route or replaces one with the same id.
            _Routes[r.ID] = r;

        }

        #endregion

        /// <summary>
        /// Refuses an update only when another party holds the edit lease and the route is the one
        /// being edited. Example: with Edited = A and the lease held elsewhere, A is refused and B
        /// is allowed. With the lease not held elsewhere, every route is allowed.
        /// </summary>
        private bool CanUpdate(Guid routeID)
        {
            Guid edited = SharedModuleManager.SelectionHandler.Edited;
            if (SharedModuleManager.LeaseHandler.OtherHoldsEditLease() && (edited == routeID))
            {
                if (edited != Guid.Empty)    // else is read only
                    return false;
            }
            return true;
        }

        #region No ModelHandler


        internal void DeleteRouteLocally(Guid routeID)
        {
            // Clears route selection, point selection and the local-selection flag only when this
            // route was selected.
            if (routeID == SelectedRoute)
            {
                SelectedRoute = Guid.Empty;
                SelectedRoutePoint = Guid.Empty;
                SharedModuleManager.SelectionHandler.LocallySelected = false;
            }
            if (routeID == Edited)
            {
                Edited = Guid.Empty;
                EditedBy = null;
            }

            // Delete is published before the route leaves the cache, so handlers can still look it
            // up.
            EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.Delete));
            _Routes.Remove(routeID);
        }

        /// <summary>
        /// returns: have we fetched what we were asked to fetch?
        /// </summary>
        public bool RetrieveRoutes(RouteQueryType queryType, object key)
        {
            // The command runs synchronously. The key is read according to queryType, such as a
            // route Guid for ByID or a Circle for WithinArea.
            ICommand cmd = new LoadRouteCmd(queryType, key, true);

            // execute command synchronously
            Exception ex;
            object interimResults = ModelServerFacade.TryExecuteCommand(cmd, out ex);

            // Any exception gives false with nothing cached. A null result with no exception still
            // counts as success.
            if (ex != null)
                return false;

            if (interimResults != null)
            {
                // The result is cast to SRoute[], and each route is cached through CacheRoute,
                // replacing older copies.
                SRoute[] sroutes = (SRoute[])interimResults;
                foreach (SRoute sroute in sroutes)
                    CacheRoute(sroute);
            }
            return true;
        }

        public bool RefreshRoute(Guid key)
        {
            // The return value tells whether the route was cached. It does not say whether the
            // fetch succeeded, since the result of RetrieveRoutes is not checked.
            if (_Routes.ContainsKey(key))
            {
                RetrieveRoutes(RouteQueryType.ByID, key);
                return true;
            }
            return false;
        }

        #endregion
        #region ModelHandler

        public RouteSaveInfo SaveRoute(Route route)
        {
            // A null argument means the route in Edited. Editing ends first, and the edit lease is
            // cancelled in any case.
            if (route == null)
                route = Route(Edited);

            EndEditRoute(route.ID);

            // make type appropriate
            int count = route.Count;
            // The outcome depends on the point count. Two or more points are saved as a route,
            // zero points delete it, and exactly one point turns into a waypoint.
            if (count > 1)
            {
                // Points are converted in order, keeping their ids, linked waypoint, position and
                // creation time. Curve, flags and MOB of the route travel with the saved SRoute.
                SRoutePoint[] points = new SRoutePoint[count];
                for (int i = 0; i < count; i++)
                {
                    RoutePoint rp = route.Point(i);
                    points[i] = new SRoutePoint(rp.ID, rp.WaypointID, rp.Position, rp.TimeCreated);
                }
                SRoute r = new SRoute(route.ID, route.Name, points, route.IsTemporary, route.Curve, route.KeepNavigating, route.Display, route.MOB);
                ICommand cmd = new SaveRouteCmd(r);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                return new RouteSaveInfo(RouteType.MultiWaypoint, route.ID);
            }
            else if (count == 0)
            {
                // An empty route that the voyage is following aborts the voyage before the route
                // is deleted.
                if (route.ID == SharedModuleManager.VoyageHandler.CurrentRouteID)
                {
                    SharedModuleManager.VoyageHandler.AbortVoyage();
                }
                DeleteRoute(route.ID, false);
                return new RouteSaveInfo(RouteType.Empty);
            }
            else
            {
                // For a single point, a voyage on this route is sent to the point's position. A
                // new waypoint is then created there with a generated name.
                RoutePoint rp = route.Point(0);
                if (route.ID == SharedModuleManager.VoyageHandler.CurrentRouteID)
                {
                    SharedModuleManager.VoyageHandler.GoToPosition(rp.Position);
                }

                Guid waypointID = SharedModuleManager.UserObjectHandler.Create(rp.Position, GenerateName("_PrefixWaypoint"), null, SpecialUserObject.NotApplicable, null, ZoneFlags.None, UserObjectFlags.IndexedBitRangeType2 | UserObjectFlags.IsVisible, false);
                if (waypointID == Guid.Empty)
                {
                    EventMediatorFacade.Publish(new LocalRouteEventArgs(route.ID, LocalRouteEventTypeEnum.Unlink));
                    // there has been an error in creating the new GOTO waypoint
                    // unlink the wpt from the old route and get rid of the route
                    ICommand cmd = new RouteCmd(RouteAction.UnlinkPointWpt, route.ID, rp.ID);
                    // Unlink and Delete are chained into one command, so the point's waypoint link
                    // goes before the route does.
                    cmd.Next(RouteAction.Delete, false);
                    Exception ex;
                    ModelServerFacade.TryExecuteCommand(cmd, out ex);
                }
                else
                    DeleteRoute(route.ID, false);
                // Here the waypoint id is Guid.Empty when creating the waypoint failed.
                return new RouteSaveInfo(RouteType.UserObject, waypointID);
            }
        }

        public Guid CreateRoute(string name)
        {
            // Needs the edit lease. The generated id is kept in _NewRoute so that the matching
            // NewRoute event opens the route for editing.
            if (SharedModuleManager.LeaseHandler.RequestEditLease())
            {
                _NewRoute = Guid.NewGuid();
                ICommand cmd = new RouteCmd(RouteAction.New, _NewRoute, name);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                if (ex != null)
                    _NewRoute = Guid.Empty;
            }
            else
                _NewRoute = Guid.Empty;
            // Gives Guid.Empty when the lease is refused or the command throws.
            return _NewRoute;
        }

        public Guid ImportRoute(string name)
        {
            // _NewRoute is not set, so an imported route is not opened for editing. The result is
            // Guid.Empty when the command throws.
            Guid id = Guid.NewGuid();
            ICommand cmd = new RouteCmd(RouteAction.Import, id, name);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
            return ex == null ? id : Guid.Empty;
        }

        public Guid CreateTempRoute(object destination, bool keepNavigating)
        {
            // Any destination other than a GlobePoint or a Guid throws before any state changes.
            // The new id is returned even if the command fails.
            if ((destination is GlobePoint) || (destination is Guid))
            {
                _NewRoute = Guid.NewGuid();
                ICommand cmd = new RouteCmd(RouteAction.StartGoto, _NewRoute, destination, keepNavigating);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                return _NewRoute;
            }
            throw new ArgumentException("Arg only GlobePoint or Guid", "destination");
        }

        public bool DeleteRoute(Guid id, bool deleteUnsharedWaypoints)
        {
            // True means the command was sent, not that it succeeded. False means CanUpdate
            // refused.
            if (CanUpdate(id))
            {
                ICommand cmd = new RouteCmd(RouteAction.Delete, id, deleteUnsharedWaypoints);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                return true;
            }
            return false;
        }

        public bool ReverseRoute(Guid id)
        {
            if (CanUpdate(id))
            {
                ICommand cmd = new RouteCmd(RouteAction.ReverseRoute, id);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                return true;
            }
            return false;
        }

        public Guid CopyRoute(Guid id, string name)
        {
            // The source id and the new id both go into the command. There is no lease or
            // CanUpdate check.
            _NewRoute = Guid.NewGuid();
            ICommand cmd = new RouteCmd(RouteAction.CopyRoute, id, _NewRoute, name);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
            return _NewRoute;
        }

        public bool BeginEditRoute(Guid id)
        {
            // When the lease is refused, StartEdit is not sent and _EditingRoute stays unchanged.
            if (SharedModuleManager.LeaseHandler.RequestEditLease())
            {
                ICommand cmd = new RouteCmd(RouteAction.StartEdit, id);
                Exception ex1;
                ModelServerFacade.TryExecuteCommand(cmd, out ex1);
                return _EditingRoute = true;
            }
            return false;
        }

        public void EndEditRoute(Guid id)
        {
            if (_EditingRoute)
            {
                ICommand cmd = new RouteCmd(RouteAction.StopEdit, id);
                Exception ex1;
                ModelServerFacade.TryExecuteCommand(cmd, out ex1);
                _EditingRoute = false;
            }
            // Runs on every call, even with no edit in progress, so SaveRoute can call this
            // unconditionally.
            SharedModuleManager.LeaseHandler.CancelEditLease();
        }

        public Guid InsertRoutePoint(Guid rid, int index, GlobePoint pos, Guid wpid)
        {
            if (CanUpdate(rid))
            {
                // The point id is made here so the caller can refer to the point at once. A
                // non-empty waypoint id chains LinkPointWpt onto the same command, so the insert
                // and the link go together.
                Guid rpid = Guid.NewGuid();
                ICommand cmd = new RouteCmd(RouteAction.InsertPoint, rid, rpid, index, pos);
                if (wpid != Guid.Empty)
                    cmd.Next(RouteAction.LinkPointWpt, rpid, wpid);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                return rpid;
            }
            // Guid.Empty means CanUpdate refused.
            return Guid.Empty;
        }


        public Guid ImportRoutePoint(Guid rid, GlobePoint pos, Guid wpid)
        {
            Guid rpid = Guid.NewGuid();
            // Unlike InsertRoutePoint, this makes no CanUpdate check and passes index -1. It runs
            // through ExecuteCommand rather than the Try variant used elsewhere.
            ICommand cmd = new RouteCmd(RouteAction.InsertPoint, rid, rpid, -1, pos);
            if (wpid != Guid.Empty)
                cmd.Next(RouteAction.LinkPointWpt, rpid, wpid);
            ModelServerFacade.ExecuteCommand(cmd);
            return rpid;
        }

        public void LinkWayPoint(Guid rid, Guid rpid, Guid wpid)
        {
            ICommand cmd = new RouteCmd(RouteAction.LinkPointWpt, rid, rpid, wpid);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
        }

        public void UnlinkWayPoint(Guid rid, Guid rpid)
        {
            ICommand cmd = new RouteCmd(RouteAction.UnlinkPointWpt, rid, rpid);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
        }

        public void DeleteRoutePoint(Guid id, Guid rpid)
        {
            ICommand cmd = new RouteCmd(RouteAction.RemovePoint, id, rpid);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
            // The selected point and waypoint are cleared whether or not the command succeeded.
            SelectedRoutePoint = Guid.Empty;
            SharedModuleManager.SelectionHandler.SelectedWaypoint = Guid.Empty;
        }

        public bool MoveRoutePoint(Guid routeID, Guid rpid, GlobePoint pos)
        {
            if (CanUpdate(routeID))
            {
                ICommand cmd = new RouteCmd(RouteAction.MovePoint, routeID, rpid, pos);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                return true;
            }
            return false;
        }

        public RenamingResult ChangeRouteName(Guid id, string name)
        {
            if (CanUpdate(id))
            {
                // The name is trimmed before sending. DuplicateWRTNameException maps to
                // DuplicateName, while other exceptions and a CanUpdate refusal give CannotRename.
                ICommand cmd = new RouteCmd(RouteAction.Rename, id, name.Trim());
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                if (ex == null)
                    return RenamingResult.OK;
                else if (ex is DuplicateWRTNameException)
                    return RenamingResult.DuplicateName;
            }
            return RenamingResult.CannotRename;
        }

        public bool SwapRoutePoints(Route route, int i1, int i2)
        {
            if (CanUpdate(route.ID))
            {
                // The cached route is swapped first so views change before the command runs. i1
                // and i2 are point positions.
                route.Swap(i1, i2); // hack to update gui
                ICommand cmd = new SwapRoutePointCmd(route.ID, i1, i2);
                Exception ex;
                ModelServerFacade.TryExecuteCommand(cmd, out ex);
                return true;
            }
            return false;
        }

        public void RouteStateChange(Guid id, RouteEventType type, string settingsID)
        {
            EventMediatorFacade.Publish(new RouteEventArgs(type, id, Guid.Empty, settingsID));
        }

        public SWaypointRef[] WaypointReferences(Guid waypointID)
        {
            ICommand cmd = new WaypointReferencesCmd(waypointID);
            Exception ex;
            // Returns the command result cast to SWaypointRef[].
            return (SWaypointRef[])ModelServerFacade.TryExecuteCommand(cmd, out ex);
        }

        // For bulk deletion in UserObjectBasicEdit - which still makes one-at-a-time calls
        public int CountWaypointReferences(Guid waypointID)
        {
            SWaypointRef[] refs = WaypointReferences(waypointID);
            // Length is read directly, so this needs WaypointReferences to return an array.
            return refs.Length;
        }

        public void NormalizeRouteLib()
        {
            ICommand cmd = new NormalizeRouteCmd(_RouteLibNormalization);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
        }

        public void ShowRoutesSharingWaypoint(Guid wpid, string settingsID)
        {
            ICommand cmd = new ShowRoutesSharingWaypointCmd(wpid, settingsID);
            Exception ex;
            ModelServerFacade.TryExecuteCommand(cmd, out ex);
        }
        #endregion

        public override bool Initialize()
        {
            // Creating the table here is what every cache method depends on. Subscribing wires the
            // EventHandler-marked methods, and registering exposes the Setting properties.
            _Routes = new Hashtable();
            EventMediatorFacade.Subscribe(this);
            SettingsManager.Instance.Register(this);
            return true;
        }

        public override void ShutDown()
        {
            // Undoes Initialize's registrations in reverse order. The cache is kept.
            SettingsManager.Instance.Unregister(this);
            EventMediatorFacade.Unsubscribe(this);
        }

        public override void HandleMasterStartingLocally()
        {
        }

        public override void HandleMasterAvailable()
        {
        }

        public override void HandleMasterUnavailable()
        {
            // Forgets the pending new route and empties the cache without publishing any event.
            _NewRoute = Guid.Empty;
            _Routes.Clear();
        }
    }
}
