/*
 * Keeps a list of weather observers and passes each WeatherDataEventArgs to them in registration
 * order. Register, remove, notify and dispose all take the same lock, so a list change waits for
 * any notification in progress.
 */
using System;
using System.Collections.Generic;
using NavSdk;
using NavSdkContract;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class WeatherObserversManager : IWeatherSubject, IDisposable
    {
        private object _Sync = new object();
        private List<IWeatherObserver> observers = new List<IWeatherObserver>();

        /// <summary>
        /// Returns the live list itself without taking the lock.
        /// </summary>
        public List<IWeatherObserver> Observers
        {
            get
            {
                return observers;
            }
        }
        
        public void RegisterObserver(IWeatherObserver observer)
        {
            lock (_Sync)
            {
                // Duplicates are ignored, so each observer is notified once per call.
                if (observers.Contains(observer))
                    return;
                observers.Add(observer);
            }
        }

        public void RemoveObserver(IWeatherObserver observer)
        {
            lock (_Sync)
            {
                if (observers.Contains(observer))
                    observers.Remove(observer);
            }
        }

        public void NotifyObservers(WeatherDataEventArgs data)
        {
            lock (_Sync)
            {
                foreach (IWeatherObserver observer in observers)
                {
                    // Process runs while the lock is held, and an exception from one observer
                    // stops later observers from being notified.
                    observer.Process(data);
                }
            }
        }

        public void Dispose()
        {
            lock (_Sync)
            {
                if (observers != null)
                {
                    observers.Clear();
                    // Nulling the field makes a second Dispose do nothing.
                    observers = null;
                }
            }
        }
    }
}
