/*
 * Keeps the shared selection state for routes, route points, waypoints, tides, tracks and the
 * route being edited, and resolves that state into a position or object on demand.
 * SelectedPosition and SelectedObject look first at an explicit marker position, then at the
 * selected waypoint's user object, then at the selected route point. GetSelectedUserObject builds
 * on SelectedObject and can turn a route point into a linked waypoint. Several properties become
 * Routes/Wpts settings once Initialize registers the handler with the settings manager and event
 * mediator. The master-availability callbacks either reset the state or reload the edited route
 * from the model server.
 */
using System;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Navsuite.RoutesTracks;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Toolkit.SettingsPanel;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    using UserObjects = Torrimex.Navsuite.SharedLocalModules; // UserObject is this assembly's, not Torrimex.Navsuite.UserObjects

    public class SelectionHandler : SharedModule
    {
        private Guid _Edited;
        private Guid _SelectedRoute;
        private Guid _SelectedRoutePoint;
        private Guid _SelectedWaypoint;
        private IViewHandler _EditedBy;
        private bool _LocallySelected;
        private Guid _SelectedTide;
        private Guid _SelectedTrack;
        private GlobePoint _MarkerPosition;

        /// <summary>
        /// Defaults to one nautical mile.
        /// </summary>
        private Distance _SearchAreaRadius = Distance.NM(1);

        public Guid Edited
        {
            get { return _Edited; }
            set { _Edited = value; }
        }

        public Guid SelectedRoute
        {
            get { return _SelectedRoute; }
            set { _SelectedRoute = value; }
        }

        public Guid SelectedRoutePoint
        {
            get { return _SelectedRoutePoint; }
            set { _SelectedRoutePoint = value; }
        }

        public Guid SelectedWaypoint
        {
            get { return _SelectedWaypoint; }
            set { _SelectedWaypoint = value; }
        }

        public GlobePoint MarkerPosition
        {
            get { return _MarkerPosition; }
            set { _MarkerPosition = value; }
        }

        public Guid SelectedTide
        {
            get { return _SelectedTide; }
            set { _SelectedTide = value; }
        }

        public Guid SelectedTrack
        {
            get { return _SelectedTrack; }
            set { _SelectedTrack = value; }
        }

        public void Select(Guid route, Guid routePoint, Guid wayPoint)
        {
            SelectedRoute = route;
            SelectedRoutePoint = routePoint;
            SelectedWaypoint = wayPoint;
            // Clearing the marker makes position lookups fall back to the selected waypoint and
            // route point.
            MarkerPosition = GlobePoint.Zero;
        }

        public void Select(Guid route, Guid routePoint, Guid wayPoint, bool locally)
        {
            Select(route, routePoint, wayPoint);
            LocallySelected = locally;
        }

        /// <summary>
        /// Clears the route, route point, waypoint, local flag and tide; the selected track and the
        /// edited route keep their values.
        /// </summary>
        public void Deselect()
        {
            Select(Guid.Empty, Guid.Empty, Guid.Empty, false);
            _SelectedTide = Guid.Empty;
        }

        public IViewHandler EditedBy
        {
            get { return _EditedBy; }
            set { _EditedBy = value; }
        }

        public bool LocallySelected
        {
            get { return _LocallySelected; }
            set { _LocallySelected = value; }
        }

        [Obfuscation(Feature="renaming")]
        [Setting("Routes/Wpts")]
        public GlobePoint SelectedPosition
        {
             get {
                GlobePoint pos = _MarkerPosition;
                // A non-zero marker wins. Otherwise the selected waypoint's user object is tried,
                // and if that gives nothing, the route point's position is used. If none of these
                // resolves, the zero point is returned.
                if (pos.IsZero)
                {
                    Guid sel = SelectedWaypoint;
                    if (sel != Guid.Empty)
                    {
                        UserObjects.UserObject uo = SharedModuleManager.UserObjectHandler.UserObject(sel);
                        if (uo != null)
                            pos = uo.Position;
                    }
                    if (pos.IsZero) {
                        Route route = SharedModuleManager.RouteHandler.Route(SelectedRoute);
                        if (route != null) {
                            RoutePoint rp = route.Point(SelectedRoutePoint);
                            if (rp != null)
                                pos = rp.Position;
                        }
                    }
                }
                return pos;
            }
        }

        [Obfuscation(Feature = "renaming")]
        [Setting("Routes/Wpts")]
        public IPosition SelectedObject
        {
            get
            {
                GlobePoint pos = _MarkerPosition;
                // Starts as the marker point itself, so with no marker and no resolvable waypoint
                // or route, the zero point is returned.
                IPosition ip = pos;
                if (pos.IsZero)
                {
                    Guid sel = SelectedWaypoint;
                    if (sel != Guid.Empty)
                    {
                        UserObjects.UserObject uo = SharedModuleManager.UserObjectHandler.UserObject(sel);
                        if (uo != null)
                        {
                            pos = uo.Position;
                            ip = uo;
                        }
                    }
                    // Once a route is found, whatever its Point lookup returns replaces the zero
                    // marker, without that point's position being checked.
                    if (pos.IsZero)
                    {
                        Route route = SharedModuleManager.RouteHandler.Route(SelectedRoute);
                        if (route != null)
                            ip = route.Point(SelectedRoutePoint);
                    }
                }
                return ip;
            }
        }

        public UserObjects.UserObject GetSelectedUserObject(bool create)
        {
            IPosition selected = SelectedObject;
            if (selected is UserObjects.UserObject)
                return (UserObjects.UserObject)selected;
            
            // A selected route point is resolved to its linked waypoint. If there is no link, a
            // waypoint is created at the point's position only when create is true; otherwise null
            // is returned.
            if (selected is RoutePoint)
            {
                RoutePoint rp = (RoutePoint)selected;
                Guid sel = rp.WaypointID;
                if (sel == Guid.Empty)
                {
                    if (create)
                    {
                        sel = SharedModuleManager.UserObjectHandler.Create(rp.Position, 
                            SharedModuleManager.RouteHandler.GenerateName("_PrefixWaypoint"),
                            null, SpecialUserObject.Unknown, null, ZoneFlags.None,
                            UserObjectFlags.Changed | UserObjectFlags.DestWayPoint, false);
                        // On a temporary route, the new waypoint is not linked to the route point,
                        // but it still becomes the selected waypoint below.
                        if (!rp.Route.IsTemporary)
                        {
                            rp.WaypointID = sel;
                            SharedModuleManager.RouteHandler.LinkWayPoint(rp.Route.ID, rp.ID, sel);
                        }
                        SharedModuleManager.UserObjectHandler.RetrieveUserObjects(sel, false);
                    }
                    else
                        return null;
                }
                // Recording the waypoint makes later lookups resolve through it.
                SelectedWaypoint = sel;
                return SharedModuleManager.UserObjectHandler.UserObject(sel);
            }

            return null;
        }

        [Obfuscation(Feature = "renaming")]
        [Setting("Routes/Wpts")]
        public Distance SearchAreaRadius
        {
            get { return _SearchAreaRadius; }
            set { _SearchAreaRadius = value; }
        }

        [Setting("Routes/Wpts")]
        [Obfuscation(Feature = "renaming")]
        public int Flags
        {
            get
            {
                UserObjects.UserObject uo = GetSelectedUserObject(false); // Do not create a new one!
                // Returns -1 when nothing resolves to a user object; both accessors pass false, so
                // reading or writing flags never creates a waypoint.
                return uo == null ? -1 : (int)uo.Flags;
            }
            set
            {
                UserObjects.UserObject uo = GetSelectedUserObject(false); // Do not create a new one!
                if (uo != null)
                {
                    // Saves the value under SetMask through the user object handler, rather than
                    // changing the local object.
                    SharedModuleManager.UserObjectHandler.SaveFlags(uo.ID, UserObjectFlags.SetMask, (UserObjectFlags)value);
                }
            }
        }

        public override bool Initialize()
        {
            // Registration exposes the Routes/Wpts properties as settings; ShutDown undoes both
            // steps in reverse order.
            EventMediatorFacade.Subscribe(this, true);
            SettingsManager.Instance.Register(this);
            return true;
        }

        public override void ShutDown()
        {
            SettingsManager.Instance.Unregister(this);
            EventMediatorFacade.Unsubscribe(this);
        }

        public override void HandleMasterUnavailable()
        {
            // Beyond what Deselect clears, the edited route and its editor are dropped as well.
            Deselect();
            _Edited = Guid.Empty;
            _EditedBy = null;
            _LocallySelected = false;
            _SelectedTide = Guid.Empty;
        }

        public override void HandleMasterStartingLocally()
        {
            HandleMasterAvailable();
        }

        public override void HandleMasterAvailable()
        {
            ICommand cmd = new GetEditedRouteCmd();
            Exception ex;
            // A null result leaves the previously edited route in place.
            object result = ModelServerFacade.TryExecuteCommand(cmd, out ex);
            if (result != null)
                _Edited = (Guid)result;
        }
    }
}
