/*
 * Gives water temperature text for a queried position from the sea-temperature raster list by
 * turning a pixel index into a Celsius value; it returns an empty string while the water
 * temperature overlay is off.
 */
using System.Collections.Generic;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using NavSdk;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules.Weather
{
    public class WaterTempForecastsInfoFilter : BitmapWeatherInfoFilter
    {
        protected override string GetFilterStringFromIndex(int index)
        {
            // Indexes above 253 have no temperature and give an empty string.
            if (index > 253)
                return string.Empty;
            // Integer math truncates: index 0 gives 40°F, 100 gives 40 + 29300/253 = 155°F, and
            // 253 gives 333°F.
            Temperature t = Temperature.Fahrenheit(40 + 293 * index / 253);
            return string.Format(new WeatherFormatProvider(), "{0:watertempforecasts}", t.InCelsius);
        }
        protected override string GetName()
        {
            return LT.Get("Water Temperature");
        }
        protected override List<NavHdr> GetDataList()
        {
            return SharedModuleManager.WeatherHandler.GetSeaTempHeightsDataAll();
        }
        protected override string DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            if (!set.WaterTempOverlayEnable)
                return string.Empty;
            return GetFilterString(pos, context);
        }
    }
}
