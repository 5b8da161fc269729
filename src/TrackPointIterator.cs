/*
 * Walks a shared point list backwards from its last element, limited to the last _Max points,
 * under a lock object supplied by the caller. Reset puts the index one past the end, so the first
 * MoveNext lands on the last point. With 10 points and max 3, MoveNext yields indices 9, 8 and 7,
 * then returns false. A negative max removes the limit, and the walk ends after index 0.
 */
using System.Collections;
using Torrimex.Navsuite.Geo;
using System.Collections.Generic;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class TrackPointIterator : IEnumerator
    {
        private object SyncRoot;
        private int _Index;
        private int _Max;
        private List<GlobePoint> _Positions;

        internal TrackPointIterator(object syncRoot, List<GlobePoint> positions, int max)
        {
            SyncRoot = syncRoot;
            _Positions = positions;
            _Max = max;
            Reset();
        }

        public int Count()
        {
            lock (SyncRoot)
            { 
                return _Positions.Count;
            }
        }

        public void Reset()
        {
            lock (SyncRoot)
            {
                _Index = Count();
            }
        }

        public object Current
        {
            get
            {
                return CurrentGlobePoint;
            }
        }

        public GlobePoint CurrentGlobePoint
        {
            get
            {
                lock (SyncRoot)
                {
                    return _Positions[_Index];
                }
            }
        }

        public bool MoveNext()
        {
            lock (SyncRoot)
            {
                if (--_Index < 0)
                {
                    _Index = -1;
                    return false;
                }
                if (_Max < 0 || _Index >= (Count() - _Max)) return true;
                return false;
            }
        }
    }
}
