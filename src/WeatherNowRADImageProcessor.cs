using System.Drawing.Imaging;

using NavSdk;

using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather NowRAD overlay processor class
    /// </summary>
    public class WeatherNowRADImageProcessor : WeatherImageProcessor
    {
        /// <summary>
        /// Return the range 
        /// </summary>
        /// <returns></returns>
        protected override string GetPaletteDisplayedRange()
        {
            return "snow,,rain";
        }

        /// <summary>
        /// Weather NowRAD overlay processor class
        /// </summary>
        /// <param name="canvas">drawing container</param>
        public WeatherNowRADImageProcessor(Canvas canvas)
            : base(canvas)
        {            
            // Weather product id
            WeatherProductID    = NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID;
            // we start with darwing disabled
            Enable = false;
            // number of plains per overlay
            PlaneCount = 0;
            // color brackets 
            _SignificantPaletteEntries = 48;
            // input data type
            _InputDataType = NavType.NAV_TYPE_RASTER;

        }
    }
}
