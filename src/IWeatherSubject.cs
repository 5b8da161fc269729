using NavSdk;

namespace Torrimex.Navsuite.SharedLocalModules {
    /// <summary>
    /// This interface defines the member access to the subject implementation in the Weather overlay image generator such as RNW09OverlayProcessor
    /// Main Roll of this interface is helping developers to determine how to handle the incoming weather data event in adherence of observer pattern.
    /// </summary>
    public interface IWeatherSubject
    {
    	/// <summary>
    	/// This member is a main controller navigating the entire processed weather data including NORAD, Marine observations, Winds, City forecasts, storm attributes.
    	/// It is used to determine ways to handle the weather data event given by C-Core UI.
    	/// </summary>
    	/// <param name="observer">It is the instance argument, which handles the event</param>
        void RegisterObserver(IWeatherObserver observer);

    	/// <summary>
    	/// This member is a member to handoff and reject one of the the entire processed weather data observers from the perspective of a chart routine.
    	/// </summary>
    	/// <param name="observer">It is the instance argument to be removed from the observer list</param>
        void RemoveObserver(IWeatherObserver observer);

    	/// <summary>
    	/// This member notifies the entire processed weather data observers whether the processed information is updated or not.
    	/// </summary>
    	/// <param name="data">It is the source information handling the renewed forecast information including NORAD, Marine observations, Winds, City forecasts, storm attributes</param>
        void NotifyObservers(WeatherDataEventArgs data);
    } 
}
