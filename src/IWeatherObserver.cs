using System;
using NavSdk;

namespace Torrimex.Navsuite.SharedLocalModules {

    /// <summary>
    /// This interface defines the member access to the observer implementations in the Weather overlay image bitmap generator.
    /// </summary>
    public interface IWeatherObserver
    {
    	// The interface to get unique ID of
    	// the observer instance.
        Guid Guid { get; }
    
    	// This member function should be implemented to recapture the 
    	// weather data updated from the event and process it in accordance 
    	// with the proper requirements of the observers.
        void Process(WeatherDataEventArgs data);
    }
}
