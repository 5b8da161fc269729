/*
 * Plain data holders with public fields for navigation product content: raster references, surface
 * analysis fronts, isobars, pressure centres, storm tracks, storm attributes, bulletins, city
 * forecasts, lightning, marine reports and statistics. Coordinates are held as System.Drawing
 * PointF values. None of these classes has any behaviour of its own.
 */
using System.Drawing;

namespace NavSdk
{
    public class NavRaster { public string bmFile; public byte precision; public byte offset; }
    public class NavSurface { public SurfaceVariation var; public object variation; }
    public class NavSurfaceFront { public string type; public PointF[] points; }
    public class NavSurfaceIsobar { public float pressure; public PointF[] points; }
    public class NavSurfacePressureCentre { public string type; public float pressure; public PointF latlon; }
    public class NavSurfaceStorm { public string name; public string id; public NavSurfaceStormPos[] positions; }
    /// <summary>
    /// Each storm position holds its own array of wind entries, and each wind entry holds a speed
    /// and a polygon of points.
    /// </summary>
    public class NavSurfaceStormPos { public int seq; public string posType; public int date; public PointF latlon; public string type; public float dir; public float speed; public float maxwind; public float gusts; public float pressure; public NavSurfaceStormPosWind[] winds; }
    public class NavSurfaceStormPosWind { public float speed; public PointF[] points; }
    public class NavSurfaceUnknown { public int type; public int id; public int sz; }
    public class NavStormAttr { public string id; public int date; public PointF latlon; public int echotops; public int heading; public int knots; public NavStormAttributeType type; }
    public class NavBulletin { public string pil; public string ugc; public PointF latlon; public string zone; public string text; }
    public class NavCityForecast { public string name; public PointF latlon; public NavCityForecastPhrase phrase1; public NavCityForecastPhrase phrase2; public NavCityForecastPhrase phrase3; }
    public class NavLightning { public PointF[] points; }
    /// <summary>
    /// Both marine report classes declare no fields.
    /// </summary>
    public class NavMarineMetar {}
    public class NavMarineMetarRecord {}
    /// <summary>
    /// Statistics pair a year with an array of per-entry records.
    /// </summary>
    public class NavStatistics { public int year; public NavStatisticsPID[] stats; }
}
