using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// Class used to store information about any other ship,
    /// it could implement Ship as well but there
    /// are so many differences that it is cleaner 
    /// to write a completelyy different class 
    /// </summary>
    [Serializable]
    public class AISRemoteShipInfo : DisposableBase, IAISRemoteShipInfo, IAISData, IComparable<AISRemoteShipInfo>
    {
        #region Private Variables

        [Disposable]
        private List<GlobePoint> _Positions;
        private AISClass _AISClass;
        private string _ID;
        private Distance? _CPA;
        private Duration? _TCPA;
        private Angle? _TrueHeading;

        private GlobePoint? _Position;
        private Vector? _GroundVector;
        private DateTime _UpdateTime;

        //About Ship values
        private AISShipType _ShipType;
        private AISNavigationStatus _NavigationStatus;
        private string _Name;
        private int? _IMO;
        private string _Callsign;
        private string _Destination;
        private DateTime _ETA;
        private double? _ShipLength;
        private double? _ShipBeam;
        private double? _Draft;

        [Disposable]
        private IAISRemoteShipState _State;
        [Disposable]
        private AISRemoteShipActiveState _ActiveState;
        [Disposable]
        private AISRemoteShipDangerousState _DangerousState;
        [Disposable]
        private AISRemoteShipLostState _LostState;
        [Disposable]
        private AISRemoteShipGoneState _GoneState;

        [Disposable]
        private AISDataUpdaterManager _AISUpdaterManager;

        #endregion

        /// <summary>
        /// Calculates the CPA and TCPA if possible, note that if tcpa is negative 
        /// then no CPA has been calculated.
        /// </summary>
        private void CalculateCPA()
        {
            // Both values are cleared first, so a failed precondition or a passed approach never
            // leaves figures from an earlier update. They are computed only when our own position
            // and ground vector are reliable and this ship has both a position and a ground
            // vector.
            _CPA = null;
            _TCPA = null;

            VoyageHandler voyage = SharedModuleManager.VoyageHandler;
            if (voyage.HasReliablePosition() && voyage.HasReliableGroundVector() &&
                _Position.HasValue && _GroundVector.HasValue)
            {
                GlobePoint closest, ourClosest;
                Duration interval;
                Distance separation;
                IGlobeCalc calc
                    =
                    GlobeCalc.Instance();

                calc.ClosestApproach(voyage.Position, voyage.Ground, _Position.Value,
                                     _GroundVector.Value, out ourClosest, out closest,
                                     out interval, out separation);

                // Only an approach still ahead is kept. An interval of 120 s gives TCPA 120 s,
                // with its separation as CPA; 0 s or -30 s leaves both null.
                if (interval.InSeconds > 0.0)
                {
                    _TCPA = interval;
                    _CPA = separation;
                }
                else
                {
                    _TCPA = null;
                    _CPA = null;
                }
            }
        }

        #region Private Vars
        /// <summary>
        /// There is always a boolean saying if we know the accuracy of the update
        /// messages
        /// </summary>
        private bool _PositionAccuracy = false;


        /// <summary>
        /// remembers how many updates to keep in the history before we discard them
        /// </summary>
        private int _MaxHistoryPositionsCount = 1000;


        /// <summary>
        /// Starts at -1 until a value is assigned.
        /// </summary>
        private int _UpdateInterval = -1;

        /// <summary>
        /// How gound the boat is turning - deg per second
        /// </summary>
        private double? _RateOfTurn = null;

        
        #endregion
        /// <summary>
        /// Default constructor
        /// </summary>
        public AISRemoteShipInfo()
        {
            this._PositionAccuracy = false;

            _Positions = new List<GlobePoint>();
            _AISUpdaterManager = new AISDataUpdaterManager();
            // The update time starts at creation time, in UTC.
            _UpdateTime = DateTime.UtcNow;

            _ActiveState = new AISRemoteShipActiveState(this);
            _DangerousState = new AISRemoteShipDangerousState(this);
            _LostState = new AISRemoteShipLostState(this);
            _GoneState = new AISRemoteShipGoneState(this);
            // Every ship starts in the active state. The other state objects are created up front
            // and exposed for switching through CurrentState.
            _State = _ActiveState;

            _AISClass = AISClass.AIS_CLASS_B_CS;
            _ShipType = AISShipType.Other;
            _NavigationStatus = AISNavigationStatus.NOT_DEFINED;
            _Name = string.Empty;
            // IMO and dimensions start at -1 rather than null, so readers see -1 until an update
            // sets them.
            _IMO = -1;
            _Callsign = string.Empty;
            _Destination = string.Empty;
            _ETA = DateTime.UtcNow;
            _ShipLength = -1;
            _ShipBeam = -1;
            _Draft = -1;
            _RateOfTurn = null;
        }

        /// <summary>
        /// Constructor using the class of ship
        /// </summary>
        /// <param name="classShip">Class of the ship according to our converter</param>
        public AISRemoteShipInfo(AISClass classShip)
            : this()
        {
            _AISClass = classShip;
        }

        /// <summary>
        /// Constructor using the data
        /// </summary>
        /// <param name="info">Info data</param>
        public AISRemoteShipInfo(object info)
            : this()
        {
            Update(info);
        }

        /// <summary>
        /// Clear the history of this ship. We still keep any important values (just the current position).
        /// </summary>
        public void ClearHistory()
        {
            lock (_Positions)
            {
                _Positions.Clear();
                // After clearing, the current position stays as the single history entry, unless
                // there is none or it is zero.
                if ((!this._Position.HasValue || this._Position.Value.IsZero))
                    return;
                _Positions.Add(_Position.Value);
            }
        }

        /// <summary>
        /// Gets the array of the last positions the ship has visited in 
        /// order to keep track of the ship
        /// </summary>
        public GlobePoint[] Positions
        {
            get
            {
                lock (_Positions)
                {
                    // A copy is returned under the lock, so callers can iterate over it while new
                    // positions are appended.
                    return _Positions.ToArray();
                }
            }

        }

        /// <summary>
        /// If the position messages are high accuracy or not (AIS class B)
        /// </summary>
        public bool PositionAccuracy
        {
            get { return this._PositionAccuracy; }
            set { this._PositionAccuracy = value; }
        }

        /// <summary>
        /// Gets or sets the ROT - The Ship's Rate of Turn (ROT) and can  provide valuable information about the 
        /// ship's turning movement. From the AIS, the ROT can be  provided as a degree of turn per a given time (generally expressed in degrees per-minute) and is 
        /// indicated as positive for starboard (right) turns and  negative for port (left) turns during the 
        /// monitoring period. 
        /// </summary>
        public double? RateOfTurn
        {
            get { return this._RateOfTurn; }
            set { this._RateOfTurn = value; }
        }

        /// <summary>
        /// The type of the ship
        /// </summary>
        public AISShipType ShipType
        {
            get { return this._ShipType; }
            set { this._ShipType = value; }
        }

        /// <summary>
        /// The update interval in seconds
        /// </summary>
        public int UpdateInterval
        {
            get { return this._UpdateInterval; }
            set { this._UpdateInterval = value; }
        }

        /// <summary>
        /// Gets the Distance between our boat and the remote one
        /// </summary>
        public Distance Distance
        {
            // Needs Position to have a value, otherwise reading Value throws. Measured from our
            // own position as held by the voyage handler.
            get 
            {
                IGlobeCalc calc = GlobeCalc.Instance();

                GlobePoint ourPosition = SharedModuleManager.VoyageHandler.Position;
                return calc.Length(ourPosition, _Position.Value);
            }
        }

        /// <summary>
        /// Gets the bearing which link our boat to the remote one
        /// </summary>
        public Angle Bearing
        {
            // Same precondition as Distance; this is the course from our position to this ship.
            get
            {
                IGlobeCalc calc = GlobeCalc.Instance();

                GlobePoint ourPosition = SharedModuleManager.VoyageHandler.Position;
                return calc.Course(ourPosition, Position.Value);
            }
        }


        /// <summary>
        /// Gets  the last udpate time for this remote ship UTC Time
        /// </summary>
        public DateTime UpdateTime
        {
            get { return this._UpdateTime; }
            set { this._UpdateTime = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the remote ship (other than its name
        /// which could be empty it is the name of each AIS device)
        /// </summary>
        public string ID
        {
            get { return this._ID; }
            set { this._ID = value; }
        }

        /// <summary>
        /// Calculates deprecated CPA.
        /// </summary>
        public Distance? CPA
        {
            get { return this._CPA; }
        }

        /// <summary>
        /// Calculates deprecated TCPA.
        /// </summary>
        public Duration? TCPA
        {
            get { return this._TCPA; }
        }

        /// <summary>
        /// Gets or sets the True Heading of the ship
        /// (If available) otherwise it is the COG value
        /// </summary>
        public Angle? TrueHeading
        {
            get { return this._TrueHeading; }
            set { this._TrueHeading = value; }
        }

        /// <summary>
        /// Gets or sets the Position of the other ship
        /// </summary>
        public GlobePoint? Position
        {
            get { return this._Position; }
            set 
            { 
				// Null, zero and unchanged positions are ignored. Once a position is set it can
				// never go back to null, and a zero point never reaches the history.
				if (!value.HasValue) return;
				if (value.Value.IsZero) return;
				if (value.Value.Equals(_Position)) return;
                this._Position = value;
                lock (_Positions)
                {
                    // History is kept only while the handler's TrackingHistoryOn is set; switching
                    // it off empties the history on the next position change. The oldest entry is
                    // dropped only once the count exceeds the limit, so with 1000 the list settles
                    // at 1001 entries. At 1000 the check fails and the list grows to 1001; after
                    // that, each new point removes one and adds one.
                    if (SharedModuleManager.AISHandler.TrackingHistoryOn)
                    {
                        //Check the size of the positions is not bigger than the 
                        //MaxUpdates or otherwise delete the first one to free it
                        if (_Positions.Count > _MaxHistoryPositionsCount)
                            this._Positions.RemoveAt(0);

                        this._Positions.Add(_Position.Value);
                    }
                    else
                    {
                        if (_Positions.Count > 0)
                            _Positions.Clear();
                    }
                }
            
            }
        }

		/// <summary>
		/// Gets or sets the GroundVector of the ship
		/// </summary>
		public Vector? GroundVector
		{
			get { return this._GroundVector; }
			set { this._GroundVector = value; }
		}

		#region About Ship
		/// <summary>
        /// Gets or sets the <see cref="AISClass"/> of the ship
        /// </summary>
        public AISClass AISClass
        {
			get { return this._AISClass; }
            set { this._AISClass = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="AISNavigationStatus"/> of the ship
        /// </summary>
        public AISNavigationStatus NavigationStatus
        {
			get { return this._NavigationStatus; }
            set { this._NavigationStatus = value; }
        }

        /// <summary>
        /// Gets or sets the Name of the ship
        /// </summary>
        public string Name
        {
			get { return this._Name; }
            set { this._Name = value; }
        }

        /// <summary>
        /// Gets or sets the IMO of the ship
        /// </summary>
        public int? IMO
        {
			get { return this._IMO; }
            set { this._IMO = value; }
        }

        /// <summary>
        /// Gets or sets the Callsign of the ship
        /// </summary>
        public string Callsign
        {
			get { return this._Callsign; }
            set { this._Callsign = value; }
        }

        /// <summary>
        /// Gets or sets the destination of the remote ship
        /// </summary>
        public string Destination
        {
			get { return this._Destination; }
            set { this._Destination = value; }
        }

        /// <summary>
        /// Gets or sets the Estimated Time of Arrival
        /// </summary>
        public DateTime ETA
        {
			get { return this._ETA; }
            set { this._ETA = value; }
        }

        /// <summary>
        /// Gets or sets the Length of the remote ship
        /// </summary>        
        public double? ShipLength
        {
			get { return this._ShipLength; }
            set { this._ShipLength = value; }
        }

        /// <summary>
        /// Gets or sets the Beam of the remote ship
        /// </summary>
        public double? ShipBeam
        {
			get { return this._ShipBeam; }
            set { this._ShipBeam = value; }
        }

        /// <summary>
        /// Gets or sets the draft of the remote ship
        /// </summary>
        public double? Draft
        {
            get { return this._Draft; }
            set { this._Draft = value; }
        }
        #endregion
        #region IAISRemoteShipState

        /// <summary>
        /// Checks the state this remote ship is
        /// </summary>
        public void CheckState()
        {
            // Locks the current state object, so checks against the same state run one at a time.
            lock (_State)
            {
                _State.CheckState();
            }
        }

        /// <summary>
        /// Gets or sets the CurrentState of this object
        /// </summary>
        public IAISRemoteShipState CurrentState
        {
            get
            {
                return _State;
            }
            set
            {
                lock (_State)
                {
                    _State = value;
                }
            }
        }

        /// <summary>
        /// Unlike Update, this takes no lock and does not recompute CPA or TCPA, so the state check
        /// sees the values left by the last Update.
        /// </summary>
        public void TestUpdate(object data)
        {
            _AISUpdaterManager.Update(this, data);
            _State.CheckState();

        }
        /// <summary>
        /// Order matters: the data is applied first, then CPA and TCPA are recomputed from the new
        /// position and vector, and only then is the state checked, so the check sees current
        /// figures. The instance lock keeps concurrent updates of one ship apart.
        /// </summary>
        public void Update(object data)
        {
            lock (this)
            {
                _AISUpdaterManager.Update(this, data);
                CalculateCPA();
                _State.CheckState();
            }
        }

        /// <summary>
        /// Returns the Active state
        /// </summary>
        public AISRemoteShipActiveState ActiveState
        {
            get { return _ActiveState; }
        }

        /// <summary>
        /// Returns the Dangerous state
        /// </summary>
        public AISRemoteShipDangerousState DangerousState
        {
            get { return _DangerousState; }
        }

        /// <summary>
        /// Returns the Gone state
        /// </summary>
        public AISRemoteShipGoneState GoneState
        {
            get { return _GoneState; }
        }

        /// <summary>
        /// Returns the Lost state
        /// </summary>
        public AISRemoteShipLostState LostState
        {
            get { return _LostState; }
        }

        #endregion
        #region Overrides
        /// <summary>
        /// Gets the Object in string format
        /// </summary>
        /// <returns>String Object</returns>
        public override string ToString()
        {
            //Return the aispopup version
            return String.Format(new AISFormatProvider(), "{0:aispopup}", this);
        }

        #region IComparable Members

        /// <summary>
        /// Compares two AISRemoteShipInfo together
        /// </summary>
        /// <param name="other">Another AISRemoteShipInfo to be compared with</param>
        /// <returns>Either -1, 0, or 1</returns>
        public int CompareTo(AISRemoteShipInfo other)
        {
            if (this == null && other == null)
                return 0;
            if (this == null)
                return -1;
            if (other == null)
                return 1;
            // Compares IDs with culture-sensitive String.Compare; a null ID sorts before any
            // non-null one.
            return String.Compare(ID, other.ID);
        }

        #endregion


        #endregion

        /// <summary>
        /// Sorting class to sort by Time to the CPA (TCPA)
        /// </summary>
        private class TCPAComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            /// <summary>
            /// Compares the two 
            /// </summary>
            /// <param name="ship1"></param>
            /// <param name="ship2"></param>
            /// <returns></returns>
            public int Compare(AISRemoteShipInfo ship1, AISRemoteShipInfo ship2)
            {
                // Ships with a TCPA sort before those without, in ascending time; e.g. 60 s
                // against 300 s gives -1. A null argument compares as equal.
                if (ship1 == null || ship2 == null) return 0;

                Duration? x = ship1.TCPA;
                Duration? y = ship2.TCPA;

                if (x.HasValue && y.HasValue)
                {
                    return (Math.Sign(x.Value.InSeconds - y.Value.InSeconds));
                }
                if (x.HasValue) return -1;
                if (y.HasValue) return 1;
                return 0;
            }
        }
        /// <summary>
        /// Sorting by CPA
        /// </summary>
        private class CPAComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            /// <summary>
            /// Compares the two 
            /// </summary>
            /// <param name="ship1"></param>
            /// <param name="ship2"></param>
            /// <returns></returns>
            public int Compare(AISRemoteShipInfo ship1, AISRemoteShipInfo ship2)
            {
                if (ship1 == null || ship2 == null) return 0;

                Distance? x = ship1.CPA;
                Distance? y = ship2.CPA;

                if (x.HasValue && y.HasValue)
                {
                    // Ascending CPA in meters, with ships lacking a CPA last; e.g. 200 m against
                    // 1500 m gives -1.
                    return (Math.Sign(x.Value.InMeters - y.Value.InMeters));
                }
                if (x.HasValue) return -1;
                if (y.HasValue) return 1;
                return 0;
            }
        }

        private class SOGComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            #region IComparer<T> Members

            public int Compare(AISRemoteShipInfo x, AISRemoteShipInfo other)
            {
                if (x == null || other == null)
                    return 0;
                // Ascending speed over ground; ships without a ground vector go last.
                if (x != null && other != null && x.GroundVector.HasValue && other.GroundVector.HasValue)
                {
                    double groundSpeed = x.GroundVector.Value.Speed.InMetersPerSecond;
                    double otherGroundSpeed = other.GroundVector.Value.Speed.InMetersPerSecond;
                    if (groundSpeed < otherGroundSpeed)
                        return -1;
                    else if (groundSpeed == otherGroundSpeed)
                        return 0;
                    else
                        return 1;
                }
                if (x.GroundVector.HasValue) return -1;
                if (other.GroundVector.HasValue) return 1;

                return 0;
            }

            #endregion
        }

        private class COGComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            #region IComparer<T> Members

            public int Compare(AISRemoteShipInfo x, AISRemoteShipInfo other)
            {
                if (x == null || other == null)
                    return 0;
                // Ascending course in degrees; ships without a ground vector go last.
                if (x != null && other != null && x.GroundVector.HasValue && other.GroundVector.HasValue)
                {
                    double groundCourse = x.GroundVector.Value.Course.InDeg;
                    double otherGroundCourse = other.GroundVector.Value.Course.InDeg;
                    if (groundCourse < otherGroundCourse)
                        return -1;
                    else if (groundCourse == otherGroundCourse)
                        return 0;
                    else
                        return 1;
                }
                if (x.GroundVector.HasValue) return -1;
                if (other.GroundVector.HasValue) return 1;

                return 0;
            }

            #endregion
        }
        private class DistComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            #region IComparer<T> Members

            public int Compare(AISRemoteShipInfo x, AISRemoteShipInfo other)
            {
                // Ascending distance from our ship. Ships without a position go last, since
                // Distance needs one.
                if (x != null && other != null && x.Position.HasValue && other.Position.HasValue)
                {
                    return x.Distance.CompareTo(other.Distance);
                }
                if (x == null || other == null) return 0;
                if (x.Position.HasValue) return -1;
                if (other.Position.HasValue) return 1;

                return 0;
            }

            #endregion
        }

        private class BrgComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            #region IComparer<T> Members

            public int Compare(AISRemoteShipInfo x, AISRemoteShipInfo other)
            {
                if (x != null && other != null && x.Position.HasValue && other.Position.HasValue)
                {
                    // Orders by the absolute value of the bearing in degrees, so -10 sorts before
                    // 20, and 30 sorts after -20.
                    if (x.Bearing.Equals(other.Bearing))
                        return 0;
                    else return (Math.Abs(x.Bearing.InDeg) < Math.Abs(other.Bearing.InDeg)) ? -1 : 1;
                }
                if (x == null || other == null) return 0;
                if (x.Position.HasValue) return -1;
                if (other.Position.HasValue) return 1;

                return 0;
            }

            #endregion
        }

        private class NameComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            #region IComparer<T> Members
            public int Compare(AISRemoteShipInfo x, AISRemoteShipInfo other)
            {
                if (x == null && other == null)
                {
                    return 0;
                }
                else
                {
                    string s_From, s_Other;
                    // Falls back to the ID when a ship has no name, so unnamed ships sort among
                    // named ones by their ID.
                    if (String.IsNullOrEmpty(x.Name))
                    {
                        s_From = x.ID;
                    }
                    else
                    {
                        s_From = x.Name;
                    }
                    if (String.IsNullOrEmpty(other.Name))
                    {
                        s_Other = other.ID;
                    }
                    else
                    {
                        s_Other = other.Name;
                    }
                    return String.Compare(s_From, s_Other);
                }
            }
            #endregion
        }
        private class IDComparer : System.Collections.Generic.IComparer<AISRemoteShipInfo>
        {
            #region IComparer<T> Members
            public int Compare(AISRemoteShipInfo x, AISRemoteShipInfo other)
            {
                // IDs are compared with culture-sensitive String.Compare.
                if (x == null && other == null)
                    return 0;
                else
                    return String.Compare(x.ID, other.ID);
            }
            #endregion
        }

        /// <summary>
        /// Returns the object that sorts by Time to the CPA (TCPA)
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> TCPASorter
        {
            get
            {
                // A new comparer is returned on every access; the comparers hold no state.
                return new TCPAComparer();
            }
        }
        /// <summary>
        /// Sorting class to sort by distance to the CPA
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> CPASorter
        {
            get
            {
                return new CPAComparer();
            }
        }
        /// <summary>
        /// SOGSorter
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> SOGSorter
        {
            get
            {
                return new SOGComparer();
            }
        }
        /// <summary>
        /// COGSorter
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> COGSorter
        {
            get
            {
                return new COGComparer();
            }
        }
        /// <summary>
        /// Sorting class to sort by distance
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> DistSorter
        {
            get
            {
                return new DistComparer();
            }
        }
        /// <summary>
        /// Sorting class to sort by Bearing
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> BrgSorter
        {
            get
            {
                return new BrgComparer();
            }
        }
        /// <summary>
        /// Sorting class to sort by Name
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> NameSorter
        {
            get
            {
                return new NameComparer();
            }
        }
        /// <summary>
        /// Sorting class to sort by ID
        /// </summary>
        public static System.Collections.Generic.IComparer<AISRemoteShipInfo> IDSorter
        {
            get
            {
                return new IDComparer();
            }
        }
    }
}
