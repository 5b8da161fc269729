/*
 * Tracks the alarm state of each remote AIS ship and moves it between active, dangerous, lost and
 * gone. The state classes are fixed flag sets; the ship object holds one instance of each plus the
 * current one. CheckState runs a chain of filters in the order gone, lost, danger, guard zone,
 * active, and the first filter that returns true ends the pass. The filters switch the ship's
 * CurrentState, raise or clear alarms through the AIS handler, and record in FailedToRaiseAlarm
 * whether a raise failed so that later passes can retry it. Guard-zone membership is a separate
 * flag kept on the current state object, not a state of its own.
 */
using System;
using Torrimex.Navsuite.NSData;
using System.Windows.Forms;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISRemoteShipState : IAISRemoteShipState
    {
        protected IAISRemoteShipInfo _Ship;
        protected bool _IsActive = false;
        protected bool _IsLost = false;
        protected bool _IsGone = false;
        protected bool _IsDangerous = false;
        protected bool _IsInGZ = false;

        /// <summary>
        /// Starts true, so the guard-zone check raises its alarm on the first pass that finds the
        /// ship inside; the lost and danger checks overwrite it whenever they switch to their
        /// state.
        /// </summary>
        protected bool _FailedToSetAlarm = true;
        public AISRemoteShipState() 
        { }
        public AISRemoteShipState(IAISRemoteShipInfo ship) 
        {
            _Ship = ship; 
        }

        public bool FailedToRaiseAlarm 
        {
            get { return _FailedToSetAlarm; }
            set { _FailedToSetAlarm = value; }
        }
        public bool IsInGZ
        {
            get { return _IsInGZ; }
            set { _IsInGZ = value; }
        }
        public bool IsActive { get { return _IsActive; } }
        public bool IsGone { get { return _IsGone; } }
        public bool IsDangerous { get { return _IsDangerous; } }
        public bool IsLost { get { return _IsLost; } }

        /// <summary>
        /// Builds a new filter chain on every call and applies it to the ship passed to the
        /// constructor; the parameterless constructor leaves that ship null.
        /// </summary>
        public virtual void CheckState()
        {
            DynamicStateFilter filter = new DynamicStateFilter();
            filter.NextFilter(null);
            filter.Filter(_Ship);
        }
    }
    /// <summary>
    /// Each concrete state fixes only its four flags; the guard-zone and alarm-failure flags keep
    /// their initial values of false and true.
    /// </summary>
    public class AISRemoteShipActiveState : AISRemoteShipState
    {
        public AISRemoteShipActiveState(IAISRemoteShipInfo ship) 
        { 
            _Ship = ship;
            _IsActive = true;
            _IsDangerous = false;
            _IsGone = false;
            _IsLost = false;
        }
    }

    public class AISRemoteShipDangerousState : AISRemoteShipState
    {
        public AISRemoteShipDangerousState(IAISRemoteShipInfo ship) 
        {
            _Ship = ship;
            _IsActive = false;
            _IsDangerous = true;
            _IsGone = false;
            _IsLost = false;
        }
    }
    public class AISRemoteShipLostState : AISRemoteShipState
    {
        public AISRemoteShipLostState(IAISRemoteShipInfo ship)
        {
            _Ship = ship;
            _IsActive = false;
            _IsDangerous = false;
            _IsGone = false;
            _IsLost = true;
        }
    }

    public class AISRemoteShipGoneState : AISRemoteShipState
    {
        public AISRemoteShipGoneState(IAISRemoteShipInfo ship)
        {
            _Ship = ship;
            _IsActive = false;
            _IsDangerous = false;
            _IsGone = true;
            _IsLost = false;
        }
    }

    // Filters

    class AbstractStateFilter : IFilter<IAISRemoteShipInfo>
    {
        protected IFilter<IAISRemoteShipInfo> _Next = null;

        public void NextFilter(IFilter<IAISRemoteShipInfo> next)
        {
            _Next = next;
        }

        protected virtual bool DoFilter(IAISRemoteShipInfo item)
        {
            return true;
        }

        /// <summary>
        /// DoFilter is tried first, and the ship is passed to _Next only when it returns false, so
        /// a true result stops the chain and the last filter with no successor returns false. The
        /// base DoFilter returns true, so a bare AbstractStateFilter always stops the chain at
        /// itself.
        /// </summary>
        public bool Filter(IAISRemoteShipInfo item)
        {
            if (DoFilter(item))
                return true;
            else if (_Next != null)
                return _Next.Filter(item);
            else
            {
                return false;
            }
        }
    }

    class GoneStateFilter : AbstractStateFilter
    {
        /// <summary>
        /// Moves only lost ships to the gone state, once their silence reaches GoneTimeOutInSec;
        /// the true result ends the pass so no later filter runs.
        /// </summary>
        protected override bool DoFilter(IAISRemoteShipInfo item)
        {
            if (item.CurrentState.IsLost)
            {
                if ((DateTime.UtcNow - item.UpdateTime).TotalSeconds >= SharedModuleManager.AISHandler.GoneTimeOutInSec)
                {
                    item.CurrentState = item.GoneState;
                    return true;
                }
            }

            return false;
        }
    }

    class LostStateFilter : AbstractStateFilter
    {
        /// <summary>
        /// These are static, so they are read once when the class is first used; later changes to
        /// the settings are not picked up.
        /// </summary>
        static double _Factor = Common.AppSettingsHelper.AISTimeoutFactor;
        static double _Extension = Common.AppSettingsHelper.AISTimeoutExtension;
        static double _Minimum = Common.AppSettingsHelper.AISTimeoutMinimum;
        protected override bool DoFilter(IAISRemoteShipInfo ship)
        {
            AISHandler handler = SharedModuleManager.AISHandler;
           
            DateTime now = DateTime.UtcNow;
            TimeSpan noUpdateFor = now - ship.UpdateTime;

            Duration? reportingDuration = AISReportingIntervalsManager.GetReportingInterval(ship);
            // The ship's own reporting interval is used when AISReportingIntervalsManager has one;
            // otherwise the handler's LostTimeOutInSec is used.
            double sec = (reportingDuration != null) ? reportingDuration.Value.InSeconds : handler.LostTimeOutInSec;

            //detectPeriod in seconds
            double detectPeriod = Math.Max(_Minimum, _Factor * sec + _Extension);

            // For example, a 10 s interval with factor 3, extension 5 and minimum 30 gives max(30,
            // 35) = 35 s, so the ship counts as lost after 35 s without an update.
            bool isLost = noUpdateFor.TotalSeconds >= detectPeriod;
            if (isLost)
            {
                // The test is true when the current state's type equals, or is a base of, the lost
                // state's type. The alarm is raised only on the switch, and after that it is
                // retried on each pass while the last raise failed.
                if (!ship.CurrentState.GetType().IsAssignableFrom(ship.LostState.GetType()))
                {
                    ship.CurrentState = ship.LostState;
                    ship.CurrentState.FailedToRaiseAlarm = !handler.RaiseAISLostAlarm(ship.ID);
                }
                else
                {
                    if (ship.CurrentState.FailedToRaiseAlarm)
                    {
                        ship.CurrentState.FailedToRaiseAlarm = !handler.RaiseAISLostAlarm(ship.ID);
                    }
                }
            }

            // Returning isLost keeps lost ships from reaching the danger, guard-zone and active
            // checks.
            return isLost;
        }
    }

    class DangerStateFilter : AbstractStateFilter
    {
        protected override bool DoFilter(IAISRemoteShipInfo item)
        {
            AISHandler handler = SharedModuleManager.AISHandler;
            Distance ? nCPA = item.CPA;
            Duration ? nTCPA = item.TCPA;
            // Only ships with both CPA and TCPA known and a TCPA not in the past can qualify; CPA
            // is compared in meters and TCPA in minutes against the handler's limits.
            if (nCPA != null && nTCPA != null && nTCPA.Value.InSeconds >= 0)
            {
                if (nCPA.Value.InMeters <= handler.CPAMin && nTCPA.Value.InMinutes <= handler.TCPAMin)
                {
                    bool raiseAlarm = true;
                    uint AISMMSI = 0;
                    // An ID that parses as the configured own MMSI never raises an alarm; IDs that
                    // do not parse as an unsigned number always can.
                    if (UInt32.TryParse(item.ID,out AISMMSI))
                    {
                        if (AISMMSI == Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.AISMMSI)
                        {
                            raiseAlarm = false;
                        }
                    }
                    if (raiseAlarm)
                    {
                        if (!item.CurrentState.GetType().IsAssignableFrom(item.DangerousState.GetType()))
                        {
                            item.CurrentState = item.DangerousState;
                            item.CurrentState.FailedToRaiseAlarm = !handler.RaiseAISDangerousAlarm(item.ID);
                        }
                        
                    }
                    
                    // If the raise made just after a switch failed, this tries again in the same
                    // pass; in later passes it keeps retrying while the flag stays set.
                    if (raiseAlarm && item.CurrentState.FailedToRaiseAlarm)
                    {
                        item.CurrentState.FailedToRaiseAlarm = !handler.RaiseAISDangerousAlarm(item.ID);
                    }
                    // Own-ship matches return false, so the chain goes on to the guard-zone and
                    // active checks.
                    if (!raiseAlarm)
                        return false;
                    
                    return true;
                }
            }

            return false;
        }
    }

    class InGZStateFilter : AbstractStateFilter
    {
        protected override bool DoFilter(IAISRemoteShipInfo item)
        {
            IGlobeCalc calc = GlobeCalc.Instance(EllipsoidExtension.Default);
            AISHandler handler = SharedModuleManager.AISHandler;
            // Read before the update so that a fresh entry into the zone can be told apart from a
            // ship already inside.
            bool wasInGz = item.CurrentState.IsInGZ;
            if (handler.ProximityRadius > 0 && handler.ProximityAlarmOn)
            {
                GlobePoint ownShipPos = SharedModuleManager.VoyageHandler.Position;

                if (item.Position != null)
                {
                    bool raiseAlarm = true;
                    uint AISMMSI = 0;
                    if (UInt32.TryParse(item.ID, out AISMMSI))
                    {
                        if (AISMMSI == Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.AISMMSI)
                        {
                            raiseAlarm = false;
                        }
                    }
                    if (raiseAlarm)
                    {
                        // Own ship is never counted inside its own guard zone; any other ship is
                        // inside when its ellipsoid distance is at most ProximityRadius meters.
                        item.CurrentState.IsInGZ = (calc.Length(ownShipPos, item.Position.Value).InMeters <= handler.ProximityRadius);
                    }
                    else
                    {
                        item.CurrentState.IsInGZ = false;
                    }
                        

                    // The alarm is raised when the ship enters the zone, or on any pass while the
                    // last raise failed.
                    if (item.CurrentState.IsInGZ)
                    {
                        if (item.CurrentState.FailedToRaiseAlarm)
                        {
                            item.CurrentState.FailedToRaiseAlarm = !handler.RaiseAISInGZAlarm(item.ID);
                        }
                        else
                        {
                            if (!wasInGz)
                            {
                                item.CurrentState.FailedToRaiseAlarm = !handler.RaiseAISInGZAlarm(item.ID);
                            }
                        }
                    }
                }
                else
                { 
                    item.CurrentState.IsInGZ = false;
                }
            }
            else
            {
                // Turning the feature off while a ship was inside clears its flag and its alarm
                // and resets FailedToRaiseAlarm to true.
                if (wasInGz)
                { 
                    item.CurrentState.IsInGZ = false;
                    item.CurrentState.FailedToRaiseAlarm = true;
                    handler.ClearAISInGZAlarm(item.ID);
                }
            }

            // Always returns false, so after this filter the chain always goes on to the active
            // check.
            return false;
        }
    }

    class ActiveStateFilter : AbstractStateFilter
    {
        /// <summary>
        /// Reached only when no earlier filter returned true. A ship that is not already active has
        /// its dangerous or lost alarm cleared, according to its previous state, and becomes
        /// active; the guard-zone alarm is not cleared here.
        /// </summary>
        protected override bool DoFilter(IAISRemoteShipInfo item)
        {
            Type currentStateType = item.CurrentState.GetType();

            if (!currentStateType.IsAssignableFrom(item.ActiveState.GetType()))
            {
                if (currentStateType.IsAssignableFrom(item.DangerousState.GetType()))
                {
                    SharedModuleManager.AISHandler.ClearAISDangerousAlarm(item.ID);
                }
                else if (currentStateType.IsAssignableFrom(item.LostState.GetType()))
                {
                    SharedModuleManager.AISHandler.ClearAISLostAlarm(item.ID);
                }

                item.CurrentState = item.ActiveState;
                return true;
            }
            else
                return false;
        }
    }

    class DynamicStateFilter : AbstractStateFilter
    {
        /// <summary>
        /// Builds a fresh chain on every call, so the filters keep no state between passes.
        /// </summary>
        protected override bool DoFilter(IAISRemoteShipInfo item)
        {
            GoneStateFilter goneState = new GoneStateFilter();
            LostStateFilter lostState = new LostStateFilter();
            DangerStateFilter dangerState = new DangerStateFilter();
            InGZStateFilter inGZState = new InGZStateFilter();
            ActiveStateFilter activeState = new ActiveStateFilter();
            // define the chain of states
            goneState.NextFilter(lostState);
            lostState.NextFilter(dangerState);
            dangerState.NextFilter(inGZState);
            inGZState.NextFilter(activeState);
            activeState.NextFilter(null);
            // this applies chained state checks
            return goneState.Filter(item);
        }
    }
}
