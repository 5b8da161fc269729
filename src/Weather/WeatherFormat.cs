/*
 * Finds weather information under a map point through a chain of filters, each of which returns
 * text for the point or passes the query on to the next one. A filter's DoFilter produces the
 * text, and Filter walks the chain until some filter yields non-empty text, reporting that
 * filter's name with it. The storm filters compare the point with storm positions projected to
 * screen pixels. The bitmap filter instead samples a raster pixel and maps its palette index to
 * text. Storm matches are rendered through WeatherFormatProvider with the stormlong or
 * stormtrackinglong format.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Common.UnitConversion;

namespace Torrimex.Navsuite.SharedLocalModules.Weather
{
	#region IWeatherFormatFilter family
    /// <summary>
    /// Base link of the chain. Its own DoFilter yields nothing, so a bare instance only forwards to
    /// the next filter.
    /// </summary>
    public class AbstractWeatherInfoFilter : IWeatherInfoFilter
    {
        protected IWeatherInfoFilter _Next = null;

        protected virtual String GetName()
        {
            return string.Empty;
        }

        public void NextFilter(IWeatherInfoFilter next)
        {
            _Next = next;
        }

        protected virtual String DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            return string.Empty;
        }

        #region IWeatherInfoFilter Members
        /// <summary>
        /// With null settings the chain stops at once with empty text and an empty name. When this
        /// filter's result is empty, the call, including its out name, is handed to _Next;
        /// otherwise the name comes from this filter's GetName.
        /// </summary>
        public String Filter(GlobePoint pos, IWeatherSettings set, IGlobeContext context, out String name)
        {
            name = string.Empty;
            if (set is null)
                return string.Empty;

            String result = DoFilter(pos, set, context);
            if (string.IsNullOrEmpty(result))
            {
                if (_Next != null)
                    return _Next.Filter(pos, set, context, out name);
                else
                    return string.Empty;
            }

            name = GetName();
            return result;
        }

        #endregion
    }

    public class BitmapWeatherInfoFilter : AbstractWeatherInfoFilter
    {
        /// <summary>
        /// Sentinel index meaning no palette match. It is larger than any index of a 256-entry
        /// palette.
        /// </summary>
        protected int NotFound = 1000;

        #region internal functions
        /// <summary>
        /// Linear search for the first palette entry equal to the pixel colour. A null or empty
        /// palette, or no match, returns NotFound.
        /// </summary>
        protected virtual int GetIndex(ColorPalette pal, Color pix)
        {
            if (pal != null && pal.Entries.Length > 0)
            {
                for (int i = pal.Entries.Length, j = 0; j < i; j++)
                {
                    if (pix == pal.Entries[j])
                        return j;
                }
            }
            return NotFound;
        }

        /// <summary>
        /// coord.Top and coord.Bottom are used as latitudes, Left and Right as longitudes. The two
        /// corners are projected to device pixels, and the rectangle is rebuilt from the smaller X
        /// and Y with absolute extents. The result is valid whichever way the projection orients
        /// the axes.
        /// </summary>
        private Rectangle GetCanvasRec(RectangleF coord, IGlobeContext context)
        {
            GlobePoint left = new GlobePoint(Angle.Deg(coord.Top), Angle.Deg(coord.Left));
            GlobePoint right = new GlobePoint(Angle.Deg(coord.Bottom), Angle.Deg(coord.Right));

            Point ptLeft = context.ToDev(left);
            Point ptRight = context.ToDev(right);

            int x = ptLeft.X > ptRight.X ? ptRight.X : ptLeft.X;
            int y = ptLeft.Y > ptRight.Y ? ptRight.Y : ptLeft.Y;
            return new Rectangle(new Point(x, y), new Size(Math.Abs(ptRight.X - ptLeft.X), Math.Abs(ptRight.Y - ptLeft.Y)));
        }

        /// <summary>
        /// Only datasets whose projected rectangle contains the point are searched, and the first
        /// raster item whose file exists decides the result.
        /// </summary>
        private int GetColorIndexPixel(GlobePoint globe, IGlobeContext context)
        {
            Point pos = context.ToDev(globe);
            //Get dataset which focus point in the coord
            List<NavSdk.NavHdr> hdrList = GetDataList();
            foreach (NavSdk.NavHdr hdr in hdrList)
            {
                Rectangle rec = GetCanvasRec(hdr.Coord, context);
                if (rec.Contains(pos))
                {
                    hdr.ResetItems();
                    while (hdr.NextItem())
                    {
                        if (!File.Exists(hdr.BmFile))
                            continue;
                        if ((hdr.ProdType & NavSdk.NavType.NAV_TYPE_RASTER) == NavSdk.NavType.NAV_TYPE_RASTER)
                        {
                            using (Bitmap bm = new Bitmap(hdr.BmFile))
                            {
                                // Scales the pixel offset inside the rectangle to bitmap pixels. A
                                // rectangle at X 100 with width 200, a point at X 150 and a bitmap
                                // width of 400 give |(100-150)*400/200| = 100.
                                int x = Math.Abs((rec.Location.X - pos.X) * bm.Width / rec.Width);
                                int y = Math.Abs((rec.Location.Y - pos.Y) * bm.Height / rec.Height);
                                // Rotate180FlipX amounts to a vertical flip, so row y is counted
                                // on the image turned upside down before sampling.
                                bm.RotateFlip(RotateFlipType.Rotate180FlipX);
                                Color color = bm.GetPixel(x, y);
                                return GetIndex(bm.Palette, color);
                            }
                        }
                    }
                }
            }
            return NotFound;
        }

        /// <summary>
        /// The base returns no datasets, so GetFilterString yields empty text unless a subclass
        /// supplies data and overrides GetFilterStringFromIndex.
        /// </summary>
        protected virtual List<NavSdk.NavHdr> GetDataList()
        {
            return new List<NavSdk.NavHdr>();
        }

        protected virtual string GetFilterStringFromIndex(Int32 index)
        {
            return string.Empty;
        }

        protected String GetFilterString(GlobePoint globe, IGlobeContext context)
        {
            int index = GetColorIndexPixel(globe, context);
            return (index != NotFound) ? GetFilterStringFromIndex(index) : string.Empty;
        }
        #endregion
    }

    public class WeatherStormInfoFilter : AbstractWeatherInfoFilter
    {
        protected override String GetName()
        {
            return LT.Get("StormAttributes");
        }

        /// <summary>
        /// Runs only while the storm overlay is enabled. latlon.Y is taken as latitude and latlon.X
        /// as longitude, and the first storm whose screen point InCircle matches against pos wins.
        /// </summary>
        protected override string DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            if (!set.StormOverlayEnable)
                return string.Empty;
            List<NavSdk.NavStormAttr> nv = SharedModuleManager.WeatherHandler.GetStormAttributesDataAll();
            foreach (NavSdk.NavStormAttr v in nv)
            {
                 GlobePoint tmp = new GlobePoint(Angle.Deg(v.latlon.Y),Angle.Deg(v.latlon.X));
                 Point p = context.ToDev(tmp);
                 if (context.InCircle(pos,10,p)) // 10 pixel as radius
                 {
                  	return string.Format(new WeatherFormatProvider(), "{0:stormlong}", v);
                 }
            }
            return string.Empty;
        }
    }

    public class WeatherTropicalStormTrackingInfoFilter : AbstractWeatherInfoFilter
    {
        protected override String GetName()
        {
            return LT.Get("Tropical Storm Tracking");
        }

        /// <summary>
        /// Walks every position of every storm-tracking surface, skipping surfaces whose variation
        /// is not a storm. The first position that InCircle matches is wrapped with the storm name
        /// for the tracking format.
        /// </summary>
        protected override string DoFilter(GlobePoint pos, IWeatherSettings set, IGlobeContext context)
        {
            if (!set.StormOverlayEnable)
                return string.Empty;
            List<NavSdk.NavSurface> nv = SharedModuleManager.WeatherHandler.GetStormTrackingDataAll();
            foreach (NavSdk.NavSurface v in nv)
            {
                NavSdk.NavSurfaceStorm pv = v.variation as NavSdk.NavSurfaceStorm;

                if (pv is null)
                    continue;
                foreach (NavSdk.NavSurfaceStormPos p in pv.positions)
                {
                    GlobePoint tmp = new GlobePoint(Angle.Deg(p.latlon.Y), Angle.Deg(p.latlon.X));
                    Point pos1 = context.ToDev(tmp);
                    if (context.InCircle(pos, 10, pos1)) // 10 pixel as radius
                    {
                    	return string.Format( new WeatherFormatProvider(), "{0:stormtrackinglong}", new NavStormTrackingInfo(pv.name, tmp, p) );
                    }
                }
            }
            return string.Empty;
        }
    }
	#endregion

    #region misc struct
    /// <summary>
    /// Read-only bundle handed to WeatherFormatProvider: storm name, projected position and the raw
    /// position record, all fixed at construction.
    /// </summary>
    public class NavStormTrackingInfo
    {
        private string _Name;
        private GlobePoint _Position;
        private NavSdk.NavSurfaceStormPos _PositionInfo;

        public string Name
        {
            get { return _Name; }
        }
        public GlobePoint Position
        {
            get { return _Position; }
        }

        public NavSdk.NavSurfaceStormPos PositionInfo
        {
            get { return _PositionInfo; }
        }

        public NavStormTrackingInfo(String name, GlobePoint pos, NavSdk.NavSurfaceStormPos info)
        {
            _Name = name;
            _Position = pos;
            _PositionInfo = info;
        }
    }
    #endregion
}
