/*
 * Gives wave height text at a queried position from the wave-height raster list by turning a pixel
 * index into meters, and returns an empty string while the wave heights overlay is off.
 */
using System.Collections.Generic;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using NavSdk;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules.Weather
{
    public class WeatherWaveForecastsInfoFilter : BitmapWeatherInfoFilter
    {
        protected override string GetFilterStringFromIndex(int index)
        {
            if (index > 254)
                return string.Empty;
            // Integer math truncates: index 100 gives 12700/254 = 50 ft and 254 gives 127 ft;
            // indexes above 254 return empty before this line.
            Distance d = Distance.Feet(127 * index / 254);
            return string.Format(new WeatherFormatProvider(), "{0:waveforecasts}", d.InMeters);
        }
        protected override string GetName()
        {
            return LT.Get("Wave Heights");
        }
        protected override List<NavHdr> GetDataList()
        {
            return SharedModuleManager.WeatherHandler.GetWaveHeightsDataAll();
        }

        protected override string DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            if (!set.WaveHeightsOverlayEnable)
                return string.Empty;
            return GetFilterString(pos, context);
        }
    }
}
