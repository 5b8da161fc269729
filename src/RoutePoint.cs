/*
 * One point on a route: a movable position, a fixed link back to its owning route, and an optional
 * waypoint reference kept as a Guid. The ID and route are fixed at construction, and the waypoint
 * object is looked up only when asked for.
 */
using System;
using Torrimex.Navsuite.Common.DateTimeProvider;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class RoutePoint : IPosition
    {
        /// <summary>
        /// Uses Guid.Empty to mean no linked waypoint and takes the creation time from the
        /// NSDateTime provider's UtcNow.
        /// </summary>
        public RoutePoint(Route route, Guid id, GlobePoint pos)
            : this(route,id,pos,Guid.Empty,NSDateTime.Instance.UtcNow) { }

        public RoutePoint(Route route, Guid id, GlobePoint pos,Guid waypointID, DateTime timeCreated)
        {
            _ID = id;
            _Pos = pos;
            _Route = route;
            _WaypointID = waypointID;
            _TimeCreated = timeCreated;
        }

        private GlobePoint _Pos;
        private Guid _ID;
        private Guid _WaypointID;
        private Route _Route;
        private DateTime _TimeCreated;        

        public Guid ID
        {
            get { return _ID; }
        }

        public Route Route
        {
            get { return _Route; }
        }

        public GlobePoint Position
        {
            get { return _Pos; }
            set { _Pos = value; }
        }

        public Guid WaypointID
        {
            get { return _WaypointID; }
            set { _WaypointID = value; }
        }

        /// <summary>
        /// Guid.Empty yields null; otherwise the object is fetched from the shared user-object
        /// handler on every call, with no caching here.
        /// </summary>
        public UserObject Waypoint()
        {
            if (WaypointID == Guid.Empty)
                return null;
            else
                return SharedModuleManager.UserObjectHandler.UserObject(WaypointID);
        }

        public DateTime TimeCreated
        {
            get { return _TimeCreated; }
            set { _TimeCreated = value; }
        }
        
    }    
}
