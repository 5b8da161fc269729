/*
 * Finds the city forecast drawn near a queried position: when the overlay is on, it projects each
 * forecast's coordinates to device pixels and formats the first one that passes the 10-pixel hit
 * test.
 */
using System.Collections.Generic;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using NavSdk;

namespace Torrimex.Navsuite.SharedLocalModules.Weather
{
    public class WeatherCityForecastsInfoFilter : AbstractWeatherInfoFilter
    {
        protected override string GetName()
        {
            return LT.Get("CityForecasts");
        }
        protected override string DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            if (!set.CityForecastsOverlayEnable)
                return string.Empty;

            List<NavCityForecast> forecasts = SharedModuleManager.WeatherHandler.GetCityForecatsDataAll();

            foreach (NavCityForecast f in forecasts)
            {
                // 10 pixels
                GlobePoint pntMap = new GlobePoint(Angle.Deg(f.latlon.Y), Angle.Deg(f.latlon.X));
                System.Drawing.Point pnt = context.ToDev(pntMap);
                // List order settles overlaps: the first forecast that passes is returned, and
                // later ones close by are never reported.
                if (context.InCircle(pos, 10, pnt))
                {
                    return string.Format(new WeatherFormatProvider(),"{0:cityforecasts}", f);
                }
                
            }
            return string.Empty;
        }
    }
}
