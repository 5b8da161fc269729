/*
 * Tracks whether the range rider is switched on for radar gain and for sea clutter. Each change is
 * saved through the global settings updater and announced as an event on the event mediator. The
 * constructor builds the settings and range-rider helpers and then subscribes to the mediator, and
 * Dispose unsubscribes. Applying a stored gain reads the last value saved for the radar's current
 * range.
 */
using System;
using System.Diagnostics;

using Torrimex.Navsuite.RadarServer;

using Torrimex.Navsuite.Logging;
using Torrimex.Navsuite.TraceLoggingFilters;

using Torrimex.Toolkit.DisposableBase;

using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorPublishableEvents;

namespace Torrimex.Navsuite.SharedLocalModules.Radar
{
    public class RangeRiderController : DisposableBase, IRangeRider
    {
        /// <summary>
        /// Static, so every instance writes through the same trace filter.
        /// </summary>
        public static TraceLogFilter _TraceLogFilter = TraceLogFilters.RadarGainRangeRider;

        [Disposable]
        private RadarGlobalSettingsLoader _SettingsLoader = null;
        [Disposable]
        private RadarGlobalSettingsUpdater _SettingsUpdater = null;

        [Disposable]
        private RangeRiderUpdater _RiderUpdater = null;
        [Disposable]
        private RangeRiderLoader _RiderReader = null;

        /// <summary>
        /// Current activation state for each setting, which Activate compares against to skip
        /// redundant requests.
        /// </summary>
        private bool _GainIsActive = false;
        private bool _SeaIsActive = false;

        /// <summary>
        /// A true value while gain is already active reapplies the stored gain for the radar's
        /// current range. The first true only records the flag, and false is ignored, leaving
        /// _GainIsActive set.
        /// </summary>
        private void OnGainIsActiveChanged(bool active)
        { 
            if(active) 
            {
                if(!_GainIsActive)
                {
                    _GainIsActive = active;
                }
                else
                {
                    double respectingRange = SharedModuleManager.RadarHandler.Range;
                    string sValue           = _RiderReader.GetLastSetValueForRange("Gain", respectingRange);
                    byte value = 0;
                    // If the stored text is missing or not a byte (for example "300"), TryParse
                    // leaves value at 0, so gain is set to 0.
                    byte.TryParse(sValue, out value);
                    SharedModuleManager.RadarHandler.GainValue = value;
                }
            } 
        }

        [Disposable]
        private object _Lock = new object();

        public RangeRiderController()
        {
            _TraceLogFilter.WriteLine(TraceLevel.Info, "GainRangeRider starting...");
            // Any failure is logged and not rethrown, and every field created after the failing
            // step stays null. Since the subscription comes last, it is also skipped.
            try
            {
                _RiderUpdater = new RangeRiderUpdater();
                _RiderReader = new RangeRiderLoader();

                _SettingsLoader     = new RadarGlobalSettingsLoader();
                _SettingsUpdater    = new RadarGlobalSettingsUpdater();

                EventMediatorFacade.Subscribe(this);
            }
            catch(Exception ex)
            {
                _TraceLogFilter.WriteLine(TraceLevel.Error, string.Format("RangeRider can not start: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Any name other than "Gain" is treated as the sea setting. A request matching the current
        /// state is logged and returns without saving or publishing. Otherwise the flag is saved as
        /// "True" or "False" and then published.
        /// </summary>
        public void Activate(string name, bool activate)
        {
            // The lock keeps the compare and update atomic among concurrent Activate calls.
            lock (_Lock)
            {
                if (name.Equals("Gain"))
                {
                    if (_GainIsActive == activate)
                    {
                        _TraceLogFilter.WriteLine(TraceLevel.Info, string.Format("RangeRider is trying to set {0} to {1}, but {0} is {1} already ", name, activate));
                        return;
                    }
                    _GainIsActive = activate;
                    _SettingsUpdater.Update("RangeRiderGainActive", _GainIsActive.ToString(), false);

                    EventMediatorFacade.Publish(new RadarSetRangeRiderForGainEventArgs(activate));
                }
                else
                {
                    if (_SeaIsActive == activate)
                    {
                        _TraceLogFilter.WriteLine(TraceLevel.Info, string.Format("RangeRider is trying to set {0} to {1}, but {0} is {1} already ", name, activate));
                        return;
                    }
                    _SeaIsActive = activate;
                    _SettingsUpdater.Update("RangeRiderSeaActive", _SeaIsActive.ToString(), false);

                    EventMediatorFacade.Publish(new RadarSetRangeRiderForSeaEventArgs(activate));
                }
                _TraceLogFilter.WriteLine(TraceLevel.Info, string.Format("RangeRider activates {0}", name));
            }
        }
        /// <summary>
        /// Only logs the request, and nothing is stored or applied.
        /// </summary>
        public void SetValue(string name, double _value, double range)
        {
            _TraceLogFilter.WriteLine(TraceLevel.Info, string.Format("RangeRider sets {0} = {1} for range = {2}", name, _value, range));
        }
        public bool IsActive(string name)
        {
            return false;
        }

        public void RangeChanged(double range)
        {            
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Unsubscribes only on explicit disposal, before the base class releases its resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventMediatorFacade.Unsubscribe(this);

            }
            base.Dispose(disposing);
        }
    }
}
