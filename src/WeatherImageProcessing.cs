/*
 * Draws weather products as overlays on a canvas through five processors derived from
 * WeatherImageProcessor. Each constructor sets its product ID and input type, and each class
 * overrides the legend and palette hooks. The raster processors pick their legend labels from the
 * unit currently shown by NauticalFormatProvider. The wind processor recolours each raster's
 * palette to show intensity, then restores the raw palette so it can read encoded values back and
 * draw direction arrows on a grid. The echo-tops and barometric processors build a fixed 8-bit
 * palette once, and the barometric one draws vector surface items from the weather handler instead
 * of images.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules.Weather;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Toolkit.Collections;
using NavSdk;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class WeatherWindImageProcessor : WeatherImageProcessor
    {
        /// <summary>
        /// Outline of one wind arrow in local coordinates: a shaft from x 12 to 18 running from y 0
        /// up to y -20, and a head from x 5 to 25 meeting at the tip (15,-30). The last point
        /// repeats the first, so the arrow points toward negative y before rotation, and rotation
        /// turns it about (0,0) rather than about its own centre.
        /// </summary>
        private Point[] _WindDirection = new Point[] {
            new Point(12,0), 
            new Point(18,0),
            new Point(18,-20), 
            new Point(25,-20), 
            new Point(15,-30), 
            new Point(5,-20), 
            new Point(12,-20),
            new Point(12,0) 
        };

        /// <summary>
        /// Cached copy of the most recently seen raster palette. It stays null until a raster is
        /// processed or drawn, and GetPalette returns null while it is null.
        /// </summary>
        private ColorPalette _ImagePalette = null;

        public WeatherWindImageProcessor(Canvas canvas):base(canvas)
        {
            WeatherProductID = NavSdk.NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID;
            Enable = false;
            PlaneCount = 2;
            // Matches the ten comma-separated labels that GetPaletteDisplayedRange returns for
            // each speed unit.
            _SignificantPaletteEntries = 10;
            _InputDataType = NavType.NAV_TYPE_RASTER;
        }

        protected override string GetPaletteDisplayedRange()
        {
            // Each list holds the same ten steps expressed in a different unit. For example, 10
            // knots becomes about 5.1 m/s, 11.5 mph or 18.5 km/h, and every later entry is that
            // step multiplied by its position.
            string Kts = "0,10,20,30,40,50,60,70,80,90";
            string MPS = "0,5.1,10.2,15.4,20.5,25.7,30.8,36,41,46.2";
            string MPH = "0,11.5,23,34.5,46,57.5,69,80.6,92.1,104";
            string KPH = "0,18.5,37,55.5,74,92.5,111,129.6,148,166.6";

            NauticalFormatProvider nfp = NauticalFormatProvider.Instance;

            IUnitConversionInformation unitInfoConversion = nfp.GetUnitInfo("Speed");

            // The unit caption is stored before the switch, so it is updated even when the unit
            // has no matching list and an empty range is returned.
            this._PaletteRangeMeasurementStr = unitInfoConversion.CurrentDisplayUnitDisplayString;

            string currentDisplayUnit = unitInfoConversion.CurrentDisplayUnit;

            switch (currentDisplayUnit)
            {
                case "mps":
                    return MPS;
                case "Knots":
                    return Kts;
                case "MPH":
                    return MPH;
                case "KPH":
                    return KPH;
                default:
                    return string.Empty;
            }
        }

        protected override void ProcessRasterDataOnGui(NavHdr hdr)
        {
            // A missing bitmap file leaves the cached palette unchanged.
            if (!File.Exists(hdr.BmFile)) return;

            using (Bitmap b = new Bitmap(hdr.BmFile))
            {
                if (_ImagePalette == null)
                {
                    // An 8bpp indexed bitmap is created only to obtain a ColorPalette object with
                    // 256 entries, since that type has no public constructor. The entries are then
                    // overwritten from the raster.
                    using (Bitmap palBmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
                    {
                        _ImagePalette = palBmp.Palette;
                    }
                }
                //manual clone
                for (int i = 0; i < b.Palette.Entries.Length; i++)
                    _ImagePalette.Entries[i] = b.Palette.Entries[i];
            }
        }


        protected override ColorPalette GetPalette()
        {
            return GetPalette(WeatherPlaneEnum.WindIntensity); 
        }

        /// <summary>
        /// Returns the shared cached palette itself, not a copy, so callers must not edit its
        /// entries directly.
        /// </summary>
        private ColorPalette GetDefaultPalette()
        {
            return _ImagePalette ;
        }

        public override ColorPalette GetPalette(WeatherPlaneEnum plane)
        {
            ColorPalette defaultPalette = GetDefaultPalette();

            // Returns null until a raster palette has been cached.
            if (defaultPalette == null) return null;

            //Clone
            Bitmap palBmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

            // The entries are copied into a fresh palette so the per-plane remapping below never
            // alters the cached _ImagePalette.
            ColorPalette retPalette = palBmp.Palette;

            int i = 0;
            for (; i < defaultPalette.Entries.Length; i++)
                retPalette.Entries[i] = defaultPalette.Entries[i];
            

            switch (plane)
            {
                // The direction plane keeps the raw colours unchanged.
                case WeatherPlaneEnum.WindDirection:
                    return retPalette;

                case WeatherPlaneEnum.WindIntensity:
                    if (retPalette != null && retPalette.Entries != null && retPalette.Entries.Length > 0)
                    {
                        for (i = 0; i < retPalette.Entries.Length; i++)
                        {
                            Color c = retPalette.Entries[i];
                            // The red channel is used as an intensity step from 0 to 10, where a
                            // larger step gives a deeper blue. For example, R=4 gives
                            // (155,155,255), R=0 gives white and R=10 gives (5,5,255). Any entry
                            // with R of 11 or more becomes white.
                            retPalette.Entries[i] = (c.R < 11) ? Color.FromArgb(255, 255 - (c.R * 25), 255 - (c.R * 25), 255) : Color.White; 
                        }
                    }
                    return retPalette;
                // Planes other than direction and intensity get no palette.
                default:
                    return null;
            }
        }

        protected override void DrawOverlayReceivedData(Graphics graphics)
        {
            // Draws every raster item of the wind product in two passes. First the recoloured
            // image is drawn, and then an arrow is drawn for each sampled grid cell. When the
            // weather object or the list is missing or empty, nothing is drawn.
            NavSdk.NavWeather NavWeather = SharedModuleManager.WeatherHandler.NavWeather;

            if (NavWeather != null)
            {
                NavSdk.NavList navList = NavWeather.GetList(WeatherProductID);
                if (navList != null && navList.Count > 0)
                {
                    // The list is rewound before iterating, and each header's items are rewound
                    // the same way, so a fresh traversal starts every redraw.
                    navList.Reset();

                    while (navList.MoveToNext())
                    {
                        NavHdr navHdr = navList.Current();

                        navHdr.ResetItems();

                        while (navHdr.NextItem())
                        {
                            if (!File.Exists(navHdr.BmFile)) continue;

                            // Item types are tested as bit flags, so an item whose type includes
                            // the raster bit is drawn even if other bits are set.
                            if ((navHdr.ProdType & NavType.NAV_TYPE_RASTER) == NavType.NAV_TYPE_RASTER)
                            {
                                // first get the modified start/end of the current image data
                                Rectangle recData = GetRecData(navHdr.Coord);

                                // then draw the modified image according to the rectangle
                                using (Bitmap img = new Bitmap(navHdr.BmFile))
                                {        // takes into consideration non-full coverage of the raster
 
                                    // A 180-degree rotation followed by a horizontal flip amounts
                                    // to a vertical flip, which reverses the row order of the
                                    // image.
                                    img.RotateFlip(RotateFlipType.Rotate180FlipX);
                                    // now apply the opacity setting
                                    _ImagePalette = img.Palette;
                                    img.Palette = GetPalette();
                                    // White is the colour that the intensity remapping gives to
                                    // steps 0 and 11 and above.
                                    AddTransparentColor(Color.White);
                                    
                                    ImageAttributes attr = ApplyColorTransformationRules(img);
                                    graphics.DrawImage(img, recData, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);
                                    
                                    // GetPixel on an indexed image returns palette colours, so the
                                    // raw palette must be put back before sampling. Otherwise R
                                    // and G would hold the display colours instead of the encoded
                                    // intensity and direction.
                                    img.Palette = _ImagePalette; //return to original color palette

                                    int direction, intensity;
                                    Color pixelColor;
                                    int penIndex = 23;
                                    IGlobeContext g = this._Canvas.GetContext();
                                    ApplyOpacityToDrawing(penIndex, g);
                                    
                                    // Samples every 20th pixel in both directions. For example, an
                                    // image 200 pixels wide gives 10 samples per axis at offsets
                                    // 0, 20 and up to 180. The sample count comes from the width
                                    // and is used for both axes.
                                    int gap = 20;
                                    int quarter = img.Width ;
                                    quarter = quarter / gap;
                                    int countXTopBottom = 0;
                                    for (int x = 0 ; x < quarter; x++)
                                    {
                                        int y1 = 0;
                                        countXTopBottom = x * gap;
                                        for (int z = 0; z < quarter; z++)
                                        {
                                            y1 = z * gap;
                                            Rectangle dataRec = GetTileRec(navHdr.Coord,z, quarter - 1 - x, quarter ); // tiles count from the south, image rows from the north
                                            // GetPixel takes the column first, so y1 (from z) is
                                            // the column and countXTopBottom (from x) is the row.
                                            pixelColor = img.GetPixel(y1, countXTopBottom);
                                            // Green holds the direction in 15-degree steps. For
                                            // example, G=6 gives 90 degrees, and any value that
                                            // gives more than 360 skips the cell.
                                            direction = pixelColor.G * 15;
                                            if (direction > 360) continue;
                                            intensity = pixelColor.R * 10;
                                            // Red holds the intensity in steps of 10. A cell with
                                            // zero intensity gets no arrow.
                                            if (intensity == 0) continue;

                                            using (Matrix myMatrix = new Matrix())
                                            using (GraphicsPath myPath = new GraphicsPath())
                                            {
                                                // Matrix methods prepend by default, so the
                                                // operations apply to each point in reverse order.
                                                // Each point is first rotated by direction degrees
                                                // about (0,0), then halved in size, then moved to
                                                // the tile's corner.
                                                myMatrix.Translate(dataRec.X, dataRec.Y);
                                                myMatrix.Scale(0.5f,0.5f);
                                                myMatrix.Rotate(direction);
                                                myPath.AddPolygon(_WindDirection);
                                                myPath.CloseFigure();
                                                myPath.Transform(myMatrix);

                                                graphics.DrawPath(g.Pen, myPath);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wave-height raster processor that adds only a unit-dependent legend to the base behaviour.
    /// </summary>
    public class WeatherWaveHeightImageProcessor : WeatherImageProcessor
    {
        protected override string GetPaletteDisplayedRange()
        {
            // Nine legend slots where only every second slot is labelled. Yards and feet are
            // rounded conversions of the metre values, for example 10 m is about 32 ft.
            string metres = "0,,10,,19,,29,,39";
            string yards = "0,,10,,21,,32,,42";
            string feet = "0,,32,,64,,96,,128";

            NauticalFormatProvider nfp = NauticalFormatProvider.Instance;

            IUnitConversionInformation unitInfoConversion = nfp.GetUnitInfo("DistanceSmall");

            // As with the other processors, the caption is set even when the unit is not matched
            // and the range comes back empty.
            this._PaletteRangeMeasurementStr = unitInfoConversion.CurrentDisplayUnitDisplayString;

            string currentDisplayUnit = unitInfoConversion.CurrentDisplayUnit;

            switch (currentDisplayUnit)
            {
                case "Meters":
                    return metres;
                case "Yards":
                    return yards;
                case "Feet":
                    return feet;
                default:
                    return string.Empty;
            }
        }

        public WeatherWaveHeightImageProcessor(Canvas canvas):base(canvas)
        {
            WeatherProductID = NavSdk.NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID;
            Enable = false;
            PlaneCount = 0;
            _InputDataType = NavType.NAV_TYPE_RASTER;
        }
    }

    public class WeatherSeaTemperatureImageProcessor : WeatherImageProcessor
    {
        protected override string GetPaletteDisplayedRange()
        {
            // Nine labels per unit for the same temperature steps. For example, 4 °C is about 40
            // °F and 277 K, and 40 °C is 104 °F and 313 K, using K = C + 273 and F = C × 9/5 + 32.
            string DEGC = "4,22,40,57,75,93,111,128,146";
            string DEGF = "40,72,104,136,168,200,232,264,296";
            string DEGK = "277,295,313,330,348,366,384,402,419";

            NauticalFormatProvider nfp = NauticalFormatProvider.Instance;

            IUnitConversionInformation unitInfoConversion = nfp.GetUnitInfo("Temperature");

            this._PaletteRangeMeasurementStr = unitInfoConversion.CurrentDisplayUnitDisplayString;

            string currentDisplayUnit = unitInfoConversion.CurrentDisplayUnit;

            switch (currentDisplayUnit)
            {
                case "DegC":
                    return DEGC;
                case "DegF":
                    return DEGF;
                case "DegK":
                    return DEGK;
                default:
                    return string.Empty;
            }

        }

        public WeatherSeaTemperatureImageProcessor(Canvas canvas)
            : base(canvas)
        {
            WeatherProductID = NavSdk.NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID;
            Enable = false;
            PlaneCount = 0;
            _InputDataType = NavType.NAV_TYPE_RASTER;
        }

    }

    public class WeatherEchoTopsImageProcessor : WeatherImageProcessor
    {
        /// <summary>
        /// Fifteen entries whose alpha and red and green rise together in steps of 16, with blue
        /// always 0. Index 0 is fully transparent, and index 14 has alpha 224 with R=G=224.
        /// </summary>
        private Color[] CLOUDTOPS_GRAYSCALE_PALETTE_COLORS = new Color[] 
            {
                Color.FromArgb(0, 0, 0, 0),//ignore in Palette index 0
                Color.FromArgb(16, 16, 16, 0), 
                Color.FromArgb(32, 32, 32, 0),
                Color.FromArgb(48, 48, 48, 0), 
                Color.FromArgb(64, 64, 64, 0), 
                Color.FromArgb(80, 80, 80, 0), 
                Color.FromArgb(96, 96, 96, 0), 
                Color.FromArgb(112,112,112,0),
                Color.FromArgb(128,128,128,0), 
                Color.FromArgb(144,144,144,0), 
                Color.FromArgb(160,160,160,0), 
                Color.FromArgb(176,176,176,0), 
                Color.FromArgb(192,192,192,0), 
                Color.FromArgb(208,208,208,0), 
                Color.FromArgb(224,224,224,0)
            };

        /// <summary>
        /// Builds the fixed palette returned by GetPalette. It must run before any drawing that
        /// uses the palette, which is why the constructor calls it.
        /// </summary>
        private void CreatePalette()
        {
            //This class maintains a color table, which represents the colors available in an indexed pixel format
            Bitmap palBmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            _CurrentPalette = palBmp.Palette;

            // Every one of the 256 entries is first set to Color.Empty, so indices past the table
            // keep zero alpha. The table is then copied into the lowest indices.
            for (int i = 0; i < _CurrentPalette.Entries.Length; i++) _CurrentPalette.Entries[i] = Color.Empty;
            for (int i = 0; i < CLOUDTOPS_GRAYSCALE_PALETTE_COLORS.Length; i++) _CurrentPalette.Entries[i] = CLOUDTOPS_GRAYSCALE_PALETTE_COLORS[i];

        }

        protected override ColorPalette  GetPalette()
        {
            return _CurrentPalette;
        }

        protected override string GetPaletteDisplayedRange()
        {
            // The legend is a single translated caption rather than a comma-separated range.
            return LT.Get("CloudCover");
        }

        public  WeatherEchoTopsImageProcessor(Canvas canvas)
            : base(canvas)
        {
            WeatherProductID = NavSdk.NavPID.NAV_ECHO_TOPS_PRODUCT_ID;
			Enable = false;
            PlaneCount = 0;
            _SignificantPaletteEntries = 16;
            _InputDataType = NavType.NAV_TYPE_RASTER;
            // Runs after the fields above are set, so _CurrentPalette is ready as soon as
            // construction finishes.
            CreatePalette();
        }
    }

    public  class WeatherBarometricalProcessor : WeatherImageProcessor
    {
        protected override string GetPaletteDisplayedRange()
        {
            // Eight slots that line up with the eight palette entries built in CreatePalette. The
            // first five front colours share the single "front" label, followed by isobar, low and
            // high.
            return "front,,,,,isobar,lp, hp";
        }

        /// <summary>
        /// Takes colours from the canvas pen set in a fixed order and places them at palette
        /// indices 0 to 7, leaving the remaining entries as Color.Empty. Because it reads _Canvas,
        /// it is called from the constructor body, which runs after base(canvas).
        /// </summary>
        private void CreatePalette()
        {
            Bitmap palBmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            _CurrentPalette = palBmp.Palette;

            int i = 0; 
            for (; i < _CurrentPalette.Entries.Length; i++) _CurrentPalette.Entries[i] = Color.Empty;

            Color[] DefaultColors = new Color[] { 
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.COLD_FRONT].Color, 
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.OCCLUDED_FRONT].Color,
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.NEUTRAL_FRONT].Color,
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.WARM_FRONT].Color,
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.TROPICAL_FRONT].Color,
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.ISOBAR_LABEL].Color,
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.LA_LABEL].Color,
            this._Canvas.PenSet[(int)WeatherImageProcessor.WeatherItemColor.HA_LABEL].Color
            
            };

            for (i = 0; i < DefaultColors.Length; i++) _CurrentPalette.Entries[i] = DefaultColors[i];

        }

        protected override ColorPalette  GetPalette()
        {
            return _CurrentPalette;
        }

        public WeatherBarometricalProcessor (Canvas canvas) :
            base(canvas)
        {
            WeatherProductID = NavSdk.NavPID.NAV_SURFACE_0_HOURS_PRODUCT_ID;
            Enable = false;
            PlaneCount = 0;
            _InputDataType = NavType.NAV_TYPE_SURFACE;
            // The palette is built once here, so later changes to the canvas pen colours are not
            // reflected until a new processor is created.
            CreatePalette();
        }

        /// <summary>
        /// Draws one front as a smoothed curve in a pen chosen by the front's type. It draws
        /// nothing when the item is null or fronts are turned off in the settings.
        /// </summary>
        private void DrawFront(NavSurfaceFront item, Graphics graphics, IGlobeContext g)
        {
            if (item == null) return;

            if (this._WeatherSettings.ShowFront)
            {
                int style;
                // The substring tests run in order and the first match wins. For example, a type
                // containing both "Cold" and "Warm" is drawn as a cold front, and any type with
                // none of the words uses the neutral colour.
                if (item.type.Contains("Cold")) style = (int)WeatherImageProcessor.WeatherItemColor.COLD_FRONT;
                else if (item.type.Contains("Warm")) style = (int)WeatherImageProcessor.WeatherItemColor.WARM_FRONT;
                else if (item.type.Contains("Trough")) style = (int)WeatherImageProcessor.WeatherItemColor.TROPICAL_FRONT;
                else if (item.type.Contains("Occluded")) style = (int)WeatherImageProcessor.WeatherItemColor.OCCLUDED_FRONT;
                else style = (int)WeatherImageProcessor.WeatherItemColor.NEUTRAL_FRONT;
                ApplyOpacityToDrawing(style, g);

                PointF[] points = item.points;
                int len = points.Length;
                if (points == null ||
                    len == 0)
                    return;

                List<Point> drawPoints = new List<Point>();
                int i = 0;
                for (; i < len; i++)
                {
                    // PointF.IsEmpty is true only when both X and Y are zero, so a point at
                    // latitude 0, longitude 0 is also skipped.
                    if (points[i].IsEmpty)
                    {
                        //skip it
                        continue;
                    }

                    // Source points store longitude in X and latitude in Y, which is why Y is
                    // passed first.
                    GlobePoint pt = new GlobePoint(Angle.Deg(points[i].Y), Angle.Deg(points[i].X));
                    drawPoints.Add(g.ToDev(pt));
                }
                // DrawCurve needs at least two points, so a front left with zero or one usable
                // point draws nothing.
                if (drawPoints.Count > 1)
                    graphics.DrawCurve(g.Pen, drawPoints.ToArray());
            }
        }

        private void DrawIsobar(NavSurfaceIsobar item, Graphics graphics, IGlobeContext g)
        {
            if (item == null) return;
            if (this._WeatherSettings.ShowIsoBar)
            {

                int style = (int)WeatherImageProcessor.WeatherItemColor.ISOBAR_LABEL;
                ApplyOpacityToDrawing(style, g);

                PointF[] points = item.points;
                int len = points.Length;
                // Index of the point that carries the pressure label. For example, 9 points give
                // half = 4, so the label sits at the fifth point. If that point is empty, the
                // continue skips it and no label is drawn.
                int half = len >> 1;

                if (points == null ||
                    len == 0)
                    return;

                List<Point> drawPoints = new List<Point>();
                int i = 0;
                for (; i < len; i++)
                {
                    if (points[i].IsEmpty)
                    {
                        //skip it
                        continue;
                    }

                    GlobePoint pt = new GlobePoint(Angle.Deg(points[i].Y), Angle.Deg(points[i].X));
                    Point devPT = g.ToDev(pt);
                    // The label is drawn before the curve, so the curve is painted over the text
                    // where they overlap.
                    if (i == half)
                    {
                        graphics.DrawString(item.pressure.ToString(), this._Canvas.Font, g.Brush, devPT.X, devPT.Y);
                    }
                    drawPoints.Add(devPT);
                }
                if (drawPoints.Count > 1)
                    graphics.DrawCurve(g.Pen, drawPoints.ToArray());
            }
        }

        private void DrawPressureCentre(NavSurfacePressureCentre item, Graphics graphics, IGlobeContext g)
        {
            if (item == null) return;
            if (this._WeatherSettings.ShowPressureCentre)
            {
                // Any type containing "High" gets the high-pressure colour, and every other type
                // gets the low-pressure colour.
                int style = item.type.Contains("High") ? 
                    (int)WeatherImageProcessor.WeatherItemColor.HA_LABEL :
                    (int)WeatherImageProcessor.WeatherItemColor.LA_LABEL;
                ApplyOpacityToDrawing(style, g);
                PointF pos = item.latlon;
                GlobePoint coord = new GlobePoint(Angle.Deg(pos.Y), Angle.Deg(pos.X));
                Point p = g.ToDev(coord);
                // The pressure text is anchored at the device point, and a small circle is then
                // drawn at the same coordinate.
                graphics.DrawString(item.pressure.ToString(), this._Canvas.Font, g.Brush, p.X, p.Y);
                g.DrawCircle(coord, 2);
            }
        }

        private void DrawStorm(NavSurfaceStorm item, Graphics graphics, IGlobeContext g)
        {
            if (item == null) return;
            if (this._WeatherSettings.ShowStorm)
            {
                // Draws the storm track through its positions and writes the storm name at the
                // first position. A single position draws only the name, and no positions draws
                // nothing.
                int style = (int)WeatherImageProcessor.WeatherItemColor.STORM_LABEL;
                ApplyOpacityToDrawing(style, g);

                NavSurfaceStormPos[] list = item.positions;

                List<Point> points = new List<Point>();
                foreach (NavSurfaceStormPos pos in list)
                {
                    PointF point = pos.latlon;
                    GlobePoint coord = new GlobePoint(Angle.Deg(point.Y), Angle.Deg(point.X));
                    Point p = g.ToDev(coord);
                    points.Add(p);
                }
                if (points.Count == 0) return;

                if (points.Count > 1)
                    graphics.DrawCurve(g.Pen, points.ToArray());
                graphics.DrawString(item.name, this._Canvas.Font, g.Brush, points[0].X, points[0].Y);
            }
        }

        private string GetStormDetails(NavSurfaceStormPos item)
        {
            // Formats one storm position through WeatherFormatProvider using its
            // "stormsurfaceshort" format.
            return string.Format(new WeatherFormatProvider(), "{0:stormsurfaceshort}", item);
        }

        /// <summary>
        /// Dispatches one surface item to its drawer by its variation tag. The as-casts yield null
        /// when the payload does not match the tag, and each drawer returns early on null.
        /// </summary>
        private void DrawSurfaceData(NavSurface item, Graphics graphics, IGlobeContext g)
        {
            try
            {
                switch (item.var)
                {
                    case SurfaceVariation.SURFACE_FRONT:
                        DrawFront(item.variation as NavSurfaceFront, graphics, g);
                        break;
                    case SurfaceVariation.SURFACE_ISOBAR:
                        DrawIsobar(item.variation as NavSurfaceIsobar, graphics, g);
                        break;
                    case SurfaceVariation.SURFACE_PRESSURECENTRE:
                        DrawPressureCentre(item.variation as NavSurfacePressureCentre, graphics, g);
                        break;
                    case SurfaceVariation.SURFACE_STORM:
                        DrawStorm(item.variation as NavSurfaceStorm, graphics, g);
                        break;
                    case SurfaceVariation.SURFACE_UNKNOWN:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws all barometric surface items with the shared globe context. Each drawer changes
        /// that context's colours through ApplyOpacityToDrawing, so the context state is saved
        /// first.
        /// </summary>
        protected override void DrawOverlayReceivedData(Graphics graphics)
        {
            IGraphicsSettings gs;
            IGlobeContext g = this._Canvas.GetContext();
            gs = g.Save();
            try
            {
                // Single-bit grid-fit text is set on the supplied Graphics and is not reset
                // afterwards.
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                List<NavSurface> barometricalList = SharedModuleManager.WeatherHandler.GetBarometricalDataAll();
                // The predicate accepts every item, so each surface item in the list is drawn.
                DoActionPerItems<NavSurface>.Execute(barometricalList,
                                                    item => true,
                                                    (item) =>
                                                    {
                                                        DrawSurfaceData(item, graphics, g);
                                                    });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Restored in finally so the context's saved settings return even when fetching or
                // drawing throws.
                g.Restore(gs);
            }
        }
    }
}
