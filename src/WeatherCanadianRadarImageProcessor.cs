using System.Drawing.Imaging;

using NavSdk;

using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather Canadian radar overlay processor class
    /// </summary>
    public class WeatherCanadianRadarImageProcessor : WeatherImageProcessor
    {
        /// <summary>
        /// Return the range 
        /// </summary>
        /// <returns></returns>
        protected override string GetPaletteDisplayedRange()
        {
            // No range text is supplied for this product's palette legend; the nine significant
            // entries set in the constructor carry the colour brackets.
            return string.Empty;
        }

        /// <summary>
        /// Weather Canadian radar overlay processor class
        /// </summary>
        /// <param name="canvas">drawing container</param>
        public WeatherCanadianRadarImageProcessor(Canvas canvas)
            : base(canvas)
        {            
            // Weather product id
            WeatherProductID    = NavPID.NAV_CANADIAN_RADAR_PRODUCT_ID;
            
            // we start with darwing disabled
            Enable = false;
            // number of plains per overlay
            PlaneCount = 0;
            // color brackets 
            _SignificantPaletteEntries = 9;
            // input data type
            _InputDataType = NavType.NAV_TYPE_RASTER;

        }
    }
}
