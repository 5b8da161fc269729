using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules 
{
    /// <summary>
    /// A track whose position list is only a cache of recent points. TotalCount and TotalDistance
    /// cover every point ever added and are not reduced when the cache is trimmed.
    /// </summary>
    public class TrackLocal
    {
        private Guid _ID;
        private string _Name;
        private DateTime _TimeCreated;
        private int _TotalCount;
        private Distance _TotalDistance;
        private List<GlobePoint> _Positions;
        private byte _Color;
        private bool _Display;
        private bool _ShowDirection;

        public TrackLocal(Guid id, string name, DateTime timeCreated, int totalCount, bool display, bool showDirection, Distance totalDistance)
        {
            _ID = id;
            _Name = name;
            _TimeCreated = timeCreated;
            _TotalCount = totalCount;
            _TotalDistance = totalDistance;
            _Display = display;
            _ShowDirection = showDirection;
            _Positions = new List<GlobePoint>();
        }

        /// <summary>
        /// Replaces the cached points only. TotalCount and TotalDistance keep the values given to
        /// the constructor.
        /// </summary>
        public void InitPositions(GlobePoint[] positions)
        {
            _Positions = new List<GlobePoint>(positions);
        }

        public Guid ID
        {
            get
            {
                return _ID;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public int TotalCount
        {
            get
            {
                return _TotalCount;
            }
        }

        public Distance TotalDistance
        {
            get
            {
                return _TotalDistance;
            }
        }

        /// <summary>
        /// Number of points held in the cache, which can be less than TotalCount.
        /// </summary>
        public int CachedCount
        {
            get
            {
                return ((_Positions == null) ? 0 : _Positions.Count);
            }
        }

        public byte Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        public bool Display
        {
            get { return _Display; }
        }

        public bool ShowDirection
        {
            get
            {
                return _ShowDirection;
            }
            set
            {
                _ShowDirection = value;
            }
        }

        public GlobePoint this[int index]
        {
            get
            {
                return _Positions[index];
            }
        }

        public void Add(GlobePoint pos)
        {
            // The leg from the last cached point is measured as a rhumb line before the new point
            // is appended. The first point adds no distance.
            if (_Positions.Count > 0)
            {
                IGlobeCalc gcalc = GlobeCalc.Instance(Curve.RhumbLine);
                _TotalDistance += gcalc.Length(_Positions[_Positions.Count - 1], pos);
            }

            int maxPositions = SharedModuleManager.TrackHandler.MaxTrackPoints;
            // Trimming waits until CacheOverflow extra points have built up, so the copy is
            // batched rather than done on every point. Copying maxPositions + 1 points from index
            // CacheOverflow drops the oldest ones. With 100 and 10, a cache of 111 keeps 101 and
            // then grows to 102.
            if (_Positions.Count > maxPositions + TrackHandler.CacheOverflow)
            {
                GlobePoint[] array = new GlobePoint[maxPositions + 1];
                Array.Copy(_Positions.ToArray(), TrackHandler.CacheOverflow, array, 0, array.Length);
                _Positions = new List<GlobePoint>(array);
            }

            _Positions.Add(pos);
            _TotalCount++;
        }

        public TrackPointIterator GetIterator(int count)
        {
            return new TrackPointIterator(this, _Positions, count);
        }

        public override string  ToString()
        {
             return string.Format("Track({0}, \"{1}\", disp?{2}, col={3}, dir?{4})", _ID, _Name, _Display, _Color, _ShowDirection);
        }

    }
}
