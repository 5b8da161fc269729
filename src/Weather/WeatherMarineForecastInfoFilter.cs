/*
 * Returns the marine zone bulletin text that covers the queried point, with no check of an
 * overlay-enable setting, unlike the other weather info filters.
 */
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules.Weather
{
    public class WeatherMarineForecastInfoFilter : AbstractWeatherInfoFilter
    {
        protected override string GetName()
        {
            return LT.Get("Weather Forecast");
        }
        protected override string DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            return SharedModuleManager.WeatherHandler.GetMarineZoneForecast(pos);
        }
    }
}
