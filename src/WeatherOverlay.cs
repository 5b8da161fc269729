using System;
using NavSdk;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather overlay
    /// </summary>
    public class WeatherOverlay : IWeatherOverlay
    {
        private NavStatisticsPID _Stat;
        private DateTime _Updated;

        /// <summary>
        /// Weather overlay
        /// </summary>
        /// <param name="pid"></param>
        public WeatherOverlay(NavPID pid)
        {
            _Stat = new NavStatisticsPID();
            _Stat.pid = pid;
            // With zero counters, IsAvailable stays false until a record with a nonzero sent count
            // is assigned.
            _Stat.sent = _Stat.expected = 0;
            // Updated is assigned only here; replacing Stat leaves it unchanged.
            _Updated = DateTime.Now;
        }

        public override string ToString()
        {
            return _Stat.pid.ToString();
        }

        #region IWeaternOverlay Members

        public NavPID PID
        {
            get { return _Stat.pid; }
        }

        public bool IsAvailable
        {
            // True once at least one item has been sent for this PID.
            get { return _Stat.sent > 0; }
        }

        public DateTime Updated
        {
            get { return _Updated; }
        }

        public NavStatisticsPID Stat
        {
            get { return _Stat; }
            // Replaces the whole record, PID included, so PID follows whatever record is assigned.
            set { _Stat = value; }
        }

        #endregion
    }
    /// <summary>
    /// Match Statistics PID Predicate class
    /// </summary>
    public class MatchStatisticsPIDPredicate
    {
        /// <summary>
        /// The parameterless constructor leaves this at NavPID's default until ID is set.
        /// </summary>
        private NavPID _ID;

        /// <summary>
        /// Match Statistics PID Predicate class
        /// </summary>
        public MatchStatisticsPIDPredicate() { }
        
        /// <summary>
        /// Match Statistics PID Predicate class
        /// </summary>
        /// <param name="id">weather data NavPid</param>
        public MatchStatisticsPIDPredicate(NavPID id)
        {
            _ID = id;
        }

        /// <summary>
        /// weather data NavPid
        /// </summary>
        public NavPID ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Returns the predicate
        /// </summary>
        public Predicate<IWeatherOverlay> Match
        {
            // The delegate is bound to this instance and reads _ID on each call, so changing ID
            // later changes what it matches.
            get { return IsMatch; }
        }

        /// <summary>
        /// Matches the overlay PID to the desired value
        /// </summary>
        /// <param name="overlay">overlay to be tested</param>
        /// <returns>true, false</returns>
        private bool IsMatch(IWeatherOverlay overlay)
        {
            if (overlay.PID.Equals(_ID))
                return true;
            else
                return false;
        }
    }
}
