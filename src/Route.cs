/*
 * Keeps an ordered list of route points plus display and navigation flags, and measures distances
 * along it using the globe calculation chosen by Curve. Points can be looked up by index, by
 * route-point ID or by waypoint ID, and can be appended or swapped. InitRoutePoints must run
 * before any member that touches the list, because until then _RoutePoints is null and those
 * members throw.
 */
#region Using Directives

using System;
using System.Collections;

using Torrimex.Navsuite.Common.DateTimeProvider;
using Torrimex.Navsuite.Geo;

#endregion

namespace Torrimex.Navsuite.SharedLocalModules
{
	public class Route
	{

		#region Members

		private Guid _ID;
		private string _Name;
		private IList _RoutePoints;
		private bool _IsTemporary;
		/// <summary>
		/// Set to Loxodrome by the constructor, and selects which GlobeCalc measures each leg.
		/// </summary>
		private Curve _Curve;
		private bool _KeepNavigating;
		private bool _Display;
		private bool _MOB;
		#endregion

		#region Constructor

		public Route(Guid id, string name, bool isTemporary)
		{
			_ID = id;
			_Name = name;
			_IsTemporary = isTemporary;
			_Curve = Curve.Loxodrome;
		}

		#endregion

	

		/// <summary>
		/// Copies the array into a new ArrayList, so later changes to the array do not reach the
		/// route. Calling it again replaces all points.
		/// </summary>
		public void InitRoutePoints(RoutePoint[] routePoints)
		{
			_RoutePoints = new ArrayList(routePoints);
		}

		#region Properties

		public Guid ID
		{
			get { return _ID; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public bool KeepNavigating
		{
			get { return _KeepNavigating; }
			set { _KeepNavigating = value; }
		}

		public bool IsTemporary
		{
			get { return _IsTemporary; }
			set { _IsTemporary = value; }
		}

		public Curve Curve
		{
			get { return _Curve; }
			set { _Curve = value; }
		}

		public bool Display
		{
			get { return _Display; }
			set { _Display = value; }
		}

		public bool MOB
		{
			get { return _MOB; }
			set { _MOB = value; }
		}

		#endregion

		#region Methods

		public int Count
		{
			get { return _RoutePoints.Count; }
		}

		/// <summary>
		/// On an empty route this asks for index -1 and throws.
		/// </summary>
		public RoutePoint FinalWaypoint
		{
			get { return Point(Count - 1); }
		}

		public RoutePoint Point(int i)
		{
			return (RoutePoint)_RoutePoints[i];
		}

		/// <summary>
		/// A linear scan that returns the first point whose own ID matches, or null. Waypoint below
		/// matches WaypointID instead.
		/// </summary>
		public RoutePoint Point(Guid id)
		{
			for (int i = _RoutePoints.Count, j = 0; j < i; j++)
			{
				if (Point(j).ID == id)
					return (RoutePoint)_RoutePoints[j];
			}

			return null;
		}

		public RoutePoint Add(GlobePoint pos, Guid waypointID)
		{
			// Each point gets a fresh ID and the current UTC time from NSDateTime, and is appended
			// after the last point.
			RoutePoint point = new RoutePoint(this, Guid.NewGuid(), pos, waypointID, NSDateTime.Instance.UtcNow);
			_RoutePoints.Add(point);
			return point;
		}

		public int Index(Guid id)
		{
			for (int i = _RoutePoints.Count, j = 0; j < i; j++)
			{
				if (Point(j).ID == id)
					return j;
			}

			return -1;
		}

		public RoutePoint Waypoint(Guid waypointID)
		{
			for (int i = _RoutePoints.Count, j = 0; j < i; j++)
			{
				if (Point(j).WaypointID == waypointID)
					return (RoutePoint)_RoutePoints[j];
			}

			return null;
		}

		public void Swap(int a, int b)
		{
			// Both indices must lie in 0..Count-1. a == b is allowed and changes nothing.
			if (a < 0 || a >= Count || b < 0 || b >= Count)
				throw new ArgumentException();

			RoutePoint temp = Point(a);
			_RoutePoints[a] = Point(b);
			_RoutePoints[b] = temp;
		}

		public Distance TotalDistance()
		{
			Distance d = Distance.Zero;
			// Fewer than two points form no leg, so the result is zero.
			if (Count < 2) return d;

			return PartialDistance(Point(0).Position, 1);
		}

		/// <summary>
		/// Sums the leg from posW1 to point indexW2, then each point to the next. With 3 points and
		/// indexW2 = 1 it adds posW1→P1 and P1→P2. An indexW2 at or past Count gives zero.
		/// </summary>
		public Distance PartialDistance(GlobePoint posW1, int indexW2)
		{
			IGlobeCalc calc = GlobeCalc.Instance(_Curve);
			Distance d = Distance.Zero;
			for (int i = indexW2; i < Count; i++)
			{
				GlobePoint posW2 = Point(i).Position;
				d += calc.Length(posW1, posW2);
				posW1 = posW2;
			}

			return d;
		}

		#endregion
	}
}
