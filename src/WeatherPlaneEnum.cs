namespace Torrimex.Navsuite.SharedLocalModules {

    /// <summary>
    /// This enum type is to support the wind forecast overlay bitmap rendering.
    /// In case imagery forecast rendering requirements, this plane enum is used because the OverlayBitmap needs to change their color scales in accordance with the kinds of image rendering planes.
    /// </summary>
    public enum WeatherPlaneEnum
    {
    	/// <summary>
    	/// No Plane
    	/// </summary>
        NoPlane = 0,

    	/// <summary>
    	/// Wind Direction
    	/// It is just the wind direction
    	/// </summary>
        WindDirection = 1,

    	/// <summary>
    	/// Wind Intensity
    	/// </summary>
        WindIntensity = 2
    }
}
