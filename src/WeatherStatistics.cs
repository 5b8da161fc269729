/*
 * Keeps one WeatherOverlay per product ID passed to the constructor and refreshes their statistics
 * on request. GetStatistics reads the weather handler's current statistics and copies each entry
 * onto the overlay with the same ID, then returns the same list instance every time.
 */
using System;
using System.Collections.Generic;
using NavSdk;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather statistics class
    /// </summary>
    public class WeatherStatistics : IDisposable
    {
        private Guid _Guid;
        private List<IWeatherOverlay> _Overlays;

        /// <summary>
        /// Returns a list of overlays available in the system
        /// </summary>
        /// <returns>a list of IWeatherOverlay</returns>
        public List<IWeatherOverlay> GetStatistics()
        {
            NavStatistics stats = SharedModuleManager.WeatherHandler.GetStatistics();
            
            if (stats != null && stats.stats != null && stats.stats.Length > 0)
            {
                MatchStatisticsPIDPredicate expectation = new MatchStatisticsPIDPredicate();
                for (int i = 0; i < stats.stats.Length; i++)
                {
                    // A single predicate object is reused with its ID changed on each pass; Find
                    // runs before the next change. Entries whose ID has no overlay are ignored,
                    // and with duplicate IDs Find updates only the first match.
                    expectation.ID = stats.stats[i].pid;
                    IWeatherOverlay overlay = _Overlays.Find(expectation.Match);
                    if (overlay != null)
                        overlay.Stat = stats.stats[i];
                }
            }
            // Overlays with no matching entry keep their previous statistics.
            return _Overlays;
        }

        /// <summary>
        /// Weather statistics class
        /// </summary>
        /// <param name="overlays"></param>
        public WeatherStatistics(NavPID[] overlays)
        {
            // A new Guid is generated per instance and exposed through the Guid property.
            _Guid       = Guid.NewGuid();
            _Overlays = new List<IWeatherOverlay>();

            for (int i = 0; i < overlays.Length; i++)
            {
                _Overlays.Add(new WeatherOverlay(overlays[i]));
            }
        }

        /// <summary>
        /// Allocated unique ID
        /// </summary>
        public Guid Guid
        {
            get { return _Guid; }
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
