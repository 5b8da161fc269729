using System.Drawing;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules {

    /// <summary>
    /// This interface defines the member access of the weather overlay bitmap generator.
    /// </summary>
    public interface IWeatherOverlayProcessor : IWeatherObserver, IColorTransformationRules, System.IDisposable {

    	/// <summary>
    	/// This member is the interface to get weather overlay attributes.
    	/// </summary>
        WeatherOverlayInfo OverlayInfo { get; }

    	/// <summary>
    	/// This member is the interface to enable(assign true value) and disable(false) the weather overlay bitmap generator.
    	/// </summary>
        bool Enable { get; set; }

    	/// <summary>
    	/// This member is the interface to get default palette global value
    	/// </summary>
        Color[] DefaultPalette { get; }

    	/// <summary>
    	/// This member is the interface to get old API referenced value
    	/// </summary>
        int PlaneCount { get; }

    	/// <summary>
    	/// This member function is the interface to get the currently displayed color palette.
    	/// </summary>
        Color[] GetDisplayedPalette();

    	/// <summary>
    	/// This member function is the interface to get the currently color palette table mapping to the selected weather plane.
    	/// </summary>
    	/// <param name="plane">It is a specific plane for NoPlane, Wind, WindIntensity supported forecast information rendering.</param>
    	/// <returns>It is color palette table which can render a gradient colored image for certain forecast information.</returns>
        ColorPalette GetPalette(WeatherPlaneEnum plane);

    	/// <summary>
    	/// This member is the interface to send and receive a request of refreshing the current selected overlay table
    	/// </summary>
        NavSdk.NavPID WeatherProductID { get; set; }

    	/// <summary>
    	/// This member function is the interface of weather overlay bitmap generator with regard to the requested overlay rendering.
    	/// </summary>
    	/// <param name="graphics">It is the drawing surface for rendering the requested forecast raster image bitmap</param>
        void Draw(Graphics graphics);

    	/// <summary>
    	/// This member function is the interface of weather overlay bitmap generator to draw a legend of gradient color bitmap of the currently selected overlay product.
    	/// </summary>
    	/// <param name="graphics">It is the drawing surface of legend</param>
    	/// <param name="location">It is the upper left corner rectangle for drawing the gradient color palette.</param>
        void DrawPalette(Graphics graphics, ref Point location);

    	/// <summary>
    	/// This member function is the interface of weather overlay bitmap generator to get a bitmap of legend for the currently selected overlay table.
    	/// </summary>
    	/// <param name="graphics">It is the drawing surface of legend</param>
		/// <returns>It is a bitmap of legend which shows the examples of data types and gradient color scale of the currently selected overlay table.</returns>
        Bitmap GetPaletteImage(Graphics graphics);

    	/// <summary>
    	/// This member function is the interface of weather overlay bitmap generator refreshing the forecast raster image of the current overlay table.
    	/// User is able to pan the offscreen rasterized image of overlay bitmap.
    	/// </summary>
        void Pan();

    	/// <summary>
    	/// This member function is the interface of weather overlay bitmap generator refreshing the forecast raster image of the current overlay table.
    	/// User is able to change zooming scale of the offscreen rasterized image of overlay bitmap.
    	/// </summary>
        void Zoom();

    	/// <summary>
    	/// This member function is the interface of weather overlay bitmap generator refreshing the forecast raster image of the current overlay table.
    	/// User uses this member function to reset the rasterized image of overlay bitmap.
    	/// </summary>
        void Recenter();
    }
}
