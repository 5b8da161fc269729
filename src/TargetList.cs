/*
 * Keeps the current radar targets, keyed by server target ID, together with a bounded position
 * history per target. UpdateTarget turns each server report from own-ship-relative into true
 * values, computes the target's position from own ship, stores or updates the Target and extends
 * its history. _TargetList and _History have separate locks; where a method takes both, it takes
 * the list lock first. Report angles are in tenths of a degree and speeds in tenths of a metre per
 * second.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class TargetList : DisposableBase
    {
       
        private int _HistoryLength;
        [Disposable]
        private Dictionary<string, List<GlobePoint>> _History;
        [Disposable]
        private Dictionary<string, Target> _TargetList;
        

        /// <summary>
        /// Shrinking trims each history from the oldest end down to the new length: 10 points with
        /// a new length of 6 lose the first 4. Growing only raises the limit.
        /// </summary>
        public int HistoryLength { get { return _HistoryLength; } set { lock (_History) { if (value < _HistoryLength) { foreach (string key in _History.Keys) { if (_History[key] != null) while (value < (_History[key]).Count) _History[key].RemoveAt(0); } } _HistoryLength = value; } } }

        [IndexerName("Target")]
        public Target this[string key]
        {
            get { if (_TargetList.ContainsKey(key)) return _TargetList[key]; else return null; }

            // Only replaces an existing entry. An unknown key is ignored, and null throws.
            set { if (value == null) throw new ArgumentException("Value must be Target type"); if (_TargetList.ContainsKey(key)) _TargetList[key] = value; }
        }

        
        public TargetList() : base() { 
            // The initial history length comes from the radar target handler.
            _HistoryLength = SharedModuleManager.RadarTargetHandler.HistoryLength;
            _TargetList = new Dictionary<string, Target>();
            _History = new Dictionary<string, List<GlobePoint>>();
        }

        public void ClearTargetsList()
        {
            if (_TargetList == null) return;
            lock (_TargetList)
            {
                _TargetList.Clear();
                _History.Clear();
            }
        }

        /// <summary>
        /// Drops the oldest point once the list exceeds _HistoryLength, then appends, so a list
        /// settles at _HistoryLength + 1 points: with a length of 3, a list of 4 loses one point
        /// and gains one. A null pos only trims. For an unknown key only an empty list is created,
        /// and pos is not stored.
        /// </summary>
        private void UpdateHistory(string key, GlobePoint? pos) 
        {
            lock (_History)
            {
                if (_History.ContainsKey(key))
                {
                    List<GlobePoint> logs = _History[key];
                    if (logs.Count > _HistoryLength) logs.RemoveAt(0);
                    if (pos.HasValue) logs.Add(pos.Value);
                }
                else
                {
                    AddHistory(key, null);
                }
            }
        }

        /// <summary>
        /// Creates the list on first use. Callers already hold the _History lock, which is allowed
        /// because Monitor locks are re-entrant on the same thread.
        /// </summary>
        private void AddHistory(string key, GlobePoint? pos)
        {
            lock (_History)
            {
                List<GlobePoint> logs = null;
                if (!_History.TryGetValue(key, out logs))
                {
                    logs = new List<GlobePoint>();
                    _History.Add(key, logs);
                }
                if (pos.HasValue) logs.Add(pos.Value);
            }
        }

        private void DeletePosition(string key)
        {
            lock (_History)
            {
                if (_History.ContainsKey(key))
                {
                    List<GlobePoint> logs = _History[key];
                    logs.Clear();
                    _History.Remove(key);
                }
            }
        }

        /// <summary>
        /// The history is removed together with the target; an unknown key does nothing.
        /// </summary>
        public void DeleteTarget(string key)
        {
            lock (_TargetList)
            {
                if (_TargetList.ContainsKey(key))
                {
                    DeletePosition(key);
                    _TargetList.Remove(key);
                }
            }

        }


        #region Replace Target related

        /// <summary>
        /// Dictionary.Add throws ArgumentException if this ID is already loaded.
        /// </summary>
        public void LoadTarget(TrackedTarget tt, double lat, double lon)
        {
            lock (_TargetList)
            {
                string key = tt.ServerTargetId.ToString();
                Target target = new Target(tt, lat, lon);
                _TargetList.Add(key, target);
            }

        }

        /// <summary>
        /// Same trimming as UpdateHistory, except that a new key starts with pos already recorded.
        /// </summary>
        public void LoadPosition(string key, GlobePoint pos)
        {
            lock (_History)
            {
                if (_History.Count == 0)
                {
                    AddHistory(key, pos);
                }
                else
                {
                    if (_History.ContainsKey(key))
                    {
                        List<GlobePoint> logs = _History[key];
                        if (logs.Count > _HistoryLength) logs.RemoveAt(0);
                        logs.Add(pos);
                    }
                    else
                    {
                        AddHistory(key, pos);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal dictionary itself. The lock covers only the return, not the
        /// caller's later reads.
        /// </summary>
        public Dictionary<string, Target> GetTargets()
        {
            lock (_TargetList) return _TargetList;
        }

        /// <summary>
        /// Returns the live list for the key, or null when no history exists.
        /// </summary>
        public List<GlobePoint> GetPositionsHistory(string key)
        {
            lock (_History)
            {
                if (_History.ContainsKey(key))
                    return _History[key];
                else 
                    return null;
            }                
        }

        public void UpdateTarget(TrackedTarget tt)
        {
            lock (_TargetList)
            {
                VoyageHandler oshipHandler = SharedModuleManager.VoyageHandler;
                IGlobeCalc gc = GlobeCalc.Instance(Curve.Loxodrome);
                // Below, yOffset is the magnetic variation in tenths of a degree in
                // relative-motion mode (2.5 degrees gives 25), otherwise 0. osHd is own heading in
                // tenths plus that offset, or 0 without a reliable heading.
                string key = tt.ServerTargetId.ToString();

                // Do offset
                int yOffset = (SharedModuleManager.RadarSpokeHandler.HeadingMode == BearingMode.RelativeMotion) ? Convert.ToInt32(SharedModuleManager.VoyageHandler.MagneticVariation.InDeg * 10) : 0;

                // Get own ship position
                bool hasHeading = oshipHandler.HasReliableHeading();
                GlobePoint osGPos = oshipHandler.Position;

                // Get own ship ground vector
                Vector ov = hasHeading ? oshipHandler.Ground : Vector.Null;

                // Calculate target ground vector
                Vector t_tov = new Vector(Angle.Deg(Convert.ToDouble(tt.RelCourse) / 10), Speed.MetersPerSecond(Convert.ToDouble(tt.RelSpeed) / 10));
                // Target ground vector is the relative vector plus own ground vector. Without a
                // reliable heading the own vector is Vector.Null, so the relative motion is taken
                // as ground motion.
                Vector t_gv = t_tov + ov;

                // Calculate true bearings
                int osHd = hasHeading ? Convert.ToInt32(oshipHandler.Heading.InDeg * 10) + yOffset : 0;

                // Calculate true course, bearding, distance
                if (tt.TrueTarget == 1)
                {
                    // True-target reports already carry true bearing and course, so only the
                    // offset is added.
                    tt.TrueBearing = tt.TrueBearing + yOffset;
                    tt.TrueCourse = tt.TrueCourse + yOffset;
                }
                else
                {
                    // With a heading of 90 degrees and no offset, osHd is 900, so a relative
                    // bearing of 450 becomes a true bearing of 1350, which is 135 degrees.
                    tt.TrueBearing = tt.RelBearing + osHd;
                    tt.TrueCourse = tt.RelCourse + osHd;
                    tt.TrueDistance = tt.RelDistance;
                    // Ground speed goes back into tenths of a metre per second: 4.26 m/s is stored
                    // as 43.
                    tt.TrueSpeed = Convert.ToInt32((t_gv.Speed.InMetersPerSecond * 10));
                }

                // Calculate position of target
                GlobePoint Pos = gc.Travel(osGPos, Angle.Deg(Convert.ToDouble(tt.TrueBearing) / 10), Distance.Meters(tt.TrueDistance));

                // Store data
                if (_TargetList.ContainsKey(key))
                {
                    // An existing entry receives the report through Copy; a new ID gets a new
                    // Target.
                    Target t = this[key];
                    t.Copy(tt);
                }
                else
                {
                    Target t = new Target(tt);
                    _TargetList.Add(key, t);
                }

                // Pos is the point TrueDistance metres from own ship along TrueBearing/10 degrees,
                // on a rhumb line.
                this[key].Position = Pos;
                // Targets in Search state only trim their history; all others append the new
                // position.
                UpdateHistory(key, this[key].StateType == TargetEnum.Search ? null : (GlobePoint?)Pos);   // Append to endo of History
            }

        }
        #endregion

        /// <summary>
        /// Returns GlobePoint.Zero for an unknown key.
        /// </summary>
        public GlobePoint GetPosition(string key)
        {
            lock (_TargetList)
            {
                if (this[key] != null) return this[key].Position;
                return GlobePoint.Zero;
            }

        }
    }
}
