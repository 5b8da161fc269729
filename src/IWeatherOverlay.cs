using System;

namespace Torrimex.Navsuite.SharedLocalModules {

    /// <summary>
    /// This interface defines the member access to a single weather overlay product.
    /// </summary>
    public interface IWeatherOverlay
    {
    	/// <summary>
    	/// This member is the product ID of the overlay.
    	/// </summary>
        NavSdk.NavPID PID { get; }

    	/// <summary>
    	/// This member is the statistics product ID of the overlay.
    	/// </summary>
        NavSdk.NavStatisticsPID Stat { get; set; }

    	/// <summary>
    	/// This member is the time of the last update of the overlay.
    	/// </summary>
        DateTime Updated { get; }

    	/// <summary>
    	/// This member tells whether the overlay data is available.
    	/// </summary>
        bool IsAvailable { get; }
    }
}
