/*
 * Gives wind speed text at a queried position from the winds raster list, and returns an empty
 * string while the wind overlay is off. Unlike the water and wave filters, it overrides GetIndex
 * to take the index straight from the pixel colour, then converts knots to meters per second.
 */
using System.Collections.Generic;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using NavSdk;
using System.Drawing;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules.Weather
{
    public class WindForecastsInfoFilter : BitmapWeatherInfoFilter
    {
        /// <summary>
        /// The palette is ignored: the red channel is the index, so values run from 0 to 255 with
        /// no cut-off.
        /// </summary>
        protected override int GetIndex(ColorPalette pal, Color pix)
        {
            return pix.R;
        }
        protected override string GetFilterStringFromIndex(int index)
        {
            // Each index step is 10 knots, so R = 3 gives 30 knots.
            Speed s = Speed.Knots(index * 10);
            return string.Format(new WeatherFormatProvider(), "{0:windforecasts}", s.InMetersPerSecond);
        }
        protected override string GetName()
        {
            return LT.Get("Wind Speed");
        }
        protected override List<NavHdr> GetDataList()
        {
            return SharedModuleManager.WeatherHandler.GetWindsDataAll();
        }

        protected override string DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            if (!set.WindsForcastOverlayEnable)
                return string.Empty;

            return GetFilterString(pos, context);
        }
    }
}
