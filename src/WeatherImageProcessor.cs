/*
 * Abstract base for a weather overlay drawn on a map canvas, and the source of the palette legend
 * shown under it. Incoming weather headers pass through Process, which filters by the enable flag
 * and product id. It then marshals each header to ProcessDataOnGui, which records its coordinates,
 * marks the overlay active and hands it to a virtual hook chosen by product type. Enabling the
 * overlay or changing its product calls Init, which reads settings, computes the active view and
 * reloads every stored header through LoadData. Zoom, Pan and Recenter only recompute that view.
 * Draw renders raster images from the shared weather handler, tiled to a maximum width.
 * Transparency and color rules are delegated to a WeatherColorTransformationManager built over
 * this instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NavSdk;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Class of image generator over weater data.
    /// </summary>
    public abstract class WeatherImageProcessor : IWeatherOverlayProcessor, IWeatherObserver, IColorTransformationRules, IDisposable
    {
        /// <summary>
        /// Canvas pen set indices of the surface analysis items (the pens before the lightning one, 31).
        /// </summary>
        public enum WeatherItemColor
        {
            /// <summary>
            /// Later members take consecutive values 23 through 30, so STORM_LABEL is 30; inserting
            /// a member shifts every index after it.
            /// </summary>
            COLD_FRONT = 22,
            OCCLUDED_FRONT,
            NEUTRAL_FRONT,
            WARM_FRONT,
            TROPICAL_FRONT,
            ISOBAR_LABEL,
            LA_LABEL,
            HA_LABEL,
            STORM_LABEL
        }

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public WeatherImageProcessor(Canvas canvas)
        {
            _PaletteRangeMeasurementStr = String.Empty; // Blank out the indicator string, if it's relevant then it is set in the derived class C'Tor

            // The Guid gives each instance an identity, and ToString returns it.
            _Guid = Guid.NewGuid();
            _Canvas = canvas;
            // This is null when the canvas does not implement IWeatherSettings; DrawPalette checks
            // for that before using it.
            _WeatherSettings = canvas as IWeatherSettings;
            // The manager receives this instance and holds the transparency, threshold and ARGB
            // scaling rules used by ApplyColorTransformationRules.
            _ColorManager = new WeatherColorTransformationManager(this); // strarting with default palette

            // Read once at construction; DrawImage compares it with a header's coordinate width to
            // decide how many tiles to split the image into.
            _WeatherCoordRecImageMaxWidth = AppSettingsHelper.WeatherCoordRecImageMaxWidth;
        }

        public override string ToString()
        {
            return _Guid.ToString();
        }

        #endregion //Constructors

        #region Consts
        #endregion //Consts

        #region IWeatherOverlayProcessor Members

        /// <summary>
        /// Returns early while disabled or when the header's product id does not match, so only
        /// relevant headers cost a GUI-thread call.
        /// </summary>
        public void Process(WeatherDataEventArgs data)
        {
            if (!_Enable)
                return;

            if (!IsProcessNeeded(data.Header.Pid))
                return;

            SingletonApplicationContext.Invoke(new ProcessWeatherDataDelegate(ProcessDataOnGui), true, data.Header);
        }

        /// <summary>
        /// Zoom, Recenter and Pan take the same lock as LoadData, so the view is never recomputed
        /// in the middle of a reload.
        /// </summary>
        public void Zoom()
        {
            lock (_SyncRoot)
            {
                if (!_Enable) return;
                CalculateActiveView();
            }
        }

        public void Recenter()
        {
            lock (_SyncRoot)
            {
                if (!_Enable) return;
                CalculateActiveView();
            }
        }

        private delegate void CalculateActiveViewDel();

        private void CalculateActiveView()
        {
            SingletonApplicationContext.Invoke(new CalculateActiveViewDel(CalculateMapViewRecOnGui), true);
        }

        public void Pan()
        {
            lock (_SyncRoot)
            {
                if (!_Enable) return;
                CalculateActiveView();
            }
        }

        /// <summary>
        /// Collects the distinct colors of the wind intensity plane palette in first-seen order;
        /// for example, entries Red, Red, Blue give Red, Blue. The base GetPalette(plane) ignores
        /// the plane, so this is the default palette unless a derived class overrides it.
        /// </summary>
        public virtual Color[] GetDisplayedPalette()
        {
            List<Color> result = new List<Color>();
            ColorPalette palette = GetPalette(WeatherPlaneEnum.WindIntensity);
            if (palette != null && palette.Entries != null && palette.Entries.Length > 0)
            {
                for (int i = 0; i < palette.Entries.Length; i++)
                {
                    if (!result.Contains(palette.Entries[i]))
                        result.Add(palette.Entries[i]);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Hook called by Draw when the overlay is not active; a derived class can update
        /// OverlayInfo.OverlayStatus here, and Draw checks the status again afterwards.
        /// </summary>
        protected virtual void CheckStatus()
        { }

        /// <summary>
        /// Drawing is skipped while disabled, while the status is not Active even after
        /// CheckStatus, or while the canvas has zero size.
        /// </summary>
        public void Draw(Graphics graphics)
        {
            if (!_Enable || _OverlayInfo == null) return;

            if (_OverlayInfo.OverlayStatus != WeatherCommon.WeatherOverlayStatus.Active)
            {
                CheckStatus();
                if (_OverlayInfo.OverlayStatus != WeatherCommon.WeatherOverlayStatus.Active)
                    return;
            }
            if (_Canvas == null || _Canvas.Width == 0 || _Canvas.Height == 0)
                return;

            SingletonApplicationContext.Invoke(new DrawOnGuiDel(DrawOnGui), true, graphics);
        }

        /// <summary>
        /// Builds a legend bitmap of label text above the color swatch strip, and the caller owns
        /// it. Labels are spaced at palette width divided by label count; for example, a 200-pixel
        /// strip with 5 labels gives step 40 and labels at x 0, 40, 80, 120 and 160. Any exception
        /// returns null, and the context state is restored on every path.
        /// </summary>
        public virtual Bitmap GetPaletteImage(Graphics graphics)
        {
            IGlobeContext context = _Canvas.GetContext();

            IGraphicsSettings saveState = context.Save();
            try
            {
                using (Bitmap paletteImage = CreateColorPaletteBitmap(GetPalette()))
                {
                    if (paletteImage == null)
                        return null;

                    context.Pen = context.GetSharedPen(15);

                    string fullRange = GetPaletteDisplayedRange();
                    bool isSecondRangeMeasurementsExists = !String.IsNullOrEmpty(_PaletteRangeMeasurementStr);

                    // Split never returns null and yields at least one element, so an empty range
                    // string still produces one empty label.
                    string[] rangeValues = GetPaletteDisplayedRange().Split(new char[] { ',' });
                    if (rangeValues == null || rangeValues.Length == 0)
                        return null;

                    SizeF measuredSize = graphics.MeasureString("100", _Canvas.Font);
                    int rectangleHeight = (int)measuredSize.Height;

                    int paletteTotalRanges = rangeValues.Length;
                    // The last label's width is reserved so it can extend past the strip's right
                    // edge.
                    int maxRangeLabelWidth = paletteTotalRanges > 1 ? (int)graphics.MeasureString(rangeValues[paletteTotalRanges - 1], _Canvas.Font).Width : 0;
                    int secondaryRangeLabelWidth = isSecondRangeMeasurementsExists ? (int)graphics.MeasureString(_PaletteRangeMeasurementStr, _Canvas.Font).Width : 0;

                    // The bitmap is widened for the last label and the optional measurement
                    // string, and given one text line plus one pixel of extra height.
                    int width = paletteImage.Width + maxRangeLabelWidth + secondaryRangeLabelWidth;
                    int height = paletteImage.Height + rectangleHeight + 1;

                    Bitmap b = new Bitmap(width, height);
                    int x = 0;
                    int step = paletteTotalRanges > 1 ? paletteImage.Width / paletteTotalRanges : 0;

                    using (Graphics gr = Graphics.FromImage(b))
                    {
                        context.Brush = context.GetSharedBrush(16);
                        Point p = new Point(0, rectangleHeight);

                        // Palette image with a frame, placed below the range labels
                        gr.DrawImage(paletteImage, p);
                        gr.DrawRectangle(context.Pen, p.X, p.Y, paletteImage.Width, paletteImage.Height);

                        context.Brush = context.GetSharedBrush(15);

                        int range = 0;
                        for (; range < paletteTotalRanges; range++)
                        {
                            gr.DrawString(rangeValues[range], _Canvas.Font, context.Brush, x, 1);// We want the label to be positioned at the right position
                            x += step;
                        }

                        // After the loop x sits one step past the last label, so stepping back and
                        // adding that label's width places the measurement string just after it;
                        // in the example above, x becomes 160 plus the last label's width.
                        x -= step;
                        x += maxRangeLabelWidth;

                        if (isSecondRangeMeasurementsExists)
                            gr.DrawString(_PaletteRangeMeasurementStr, _Canvas.Font, context.Brush, x, 1);// We want the label to be positioned at the right position
                    }
                    return b;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                context.Restore(saveState);
            }
        }

        /// <summary>
        /// Outlines each received coordinate rectangle in device pixels, only when the setting
        /// enables debug symbols; errors are swallowed and the context is restored.
        /// </summary>
        protected void DrawDebugSymbols(Graphics graphics)
        {
            IGlobeContext context = _Canvas.GetContext();
            IGraphicsSettings saveState = context.Save();

            try
            {
                if (!_DebugSymbolsEnabled)
                    return;

                context.Pen = context.GetSharedPen(2);
                context.Brush = context.GetSharedBrush(0);

                foreach (RectangleF received in _InputDataCoor)
                {
                    Rectangle rec = GetRecData(received);
                    // Real image box
                    graphics.DrawRectangle(context.Pen, rec);
                }
            }
            catch (Exception)
            {}
            finally
            {
                context.Restore(saveState);
            }
        }

        /// <summary>
        /// The base returns only the measurement string; overrides return comma-separated labels,
        /// which GetPaletteImage splits on commas.
        /// </summary>
        protected virtual string GetPaletteDisplayedRange()
        {
            return _PaletteRangeMeasurementStr;
        }

        /// <summary>
        /// The location is moved up by the legend height before drawing, so the legend's bottom
        /// edge sits at the point passed in and the caller gets back its top, ready to stack the
        /// next legend above.
        /// </summary>
        public void DrawPalette(Graphics graphics, ref Point location)
        {
            if (!_Enable)
                return;

            if (_WeatherSettings == null ||
                !_WeatherSettings.IsOverlayPaletteVisible ||
                !_OverlayInfo.IsPaletteVisible)
                return;

            using (Bitmap image = GetPaletteImage(graphics))
            {
                if (image == null) return;
                location.Y -= image.Height;
                graphics.DrawImage(image, location);
            }
        }

        /// <summary>
        /// Makes one 12-pixel-high swatch per palette entry that is not Transparent or Empty, laid
        /// left to right across half the canvas width. For example, a canvas 800 wide with 16
        /// colors gives 400 / 16 = 25-pixel swatches in a 400 x 12 image.
        /// </summary>
        protected virtual Bitmap CreateColorPaletteBitmap(ColorPalette palette)
        {
            if (palette == null || palette.Entries == null || palette.Entries.Length == 0)
                return null;
            Rectangle rect;
            int width, height;
            SolidBrush brush;
            ArrayList list = new ArrayList();
            // 1. We use a palette that is halv of the display so the numbers will fit in the palette on the right
            int defaultPalettePixelHeight = 12;
            // A value of -1 means every entry is used; any other value limits the strip to that
            // many leading entries.
            int paletteSize = _SignificantPaletteEntries == -1 ? palette.Entries.Length : _SignificantPaletteEntries;
            for (int i = 0; i < paletteSize; i++)
            {
                Color color = palette.Entries[i];
                if (color != Color.Transparent && color != Color.Empty)
                {
                    brush = new SolidBrush(color);
                    list.Add(brush);
                }
            }
            
            height = defaultPalettePixelHeight;
            // 2. Figure out what width the palette should be, we take what is left of the available section width and divide that to the total width there may be a surplus
            // of available pixels that we do not need to than be only center that bit on the palette image section
            int paletteRequiredImageHeight = defaultPalettePixelHeight; // this value is fixed so the palette will always be the same hieght regardless of the number of entries
            // The shift by one halves the canvas width; when there are more colors than half-width
            // pixels, the width is clamped to 1 on the next line.
            int defaultPaletteRequiredImageWidth = (_Canvas.Width >> 1) / list.Count;
            int actulPaletteRequiredImageWidth = defaultPaletteRequiredImageWidth < 1 ? 1 : defaultPaletteRequiredImageWidth;
            int singlePaletteImageWidth = list.Count == 0 ? 1 : actulPaletteRequiredImageWidth;
            int paletteImageWidth =  singlePaletteImageWidth * list.Count;
            
            width = paletteImageWidth;
            Bitmap bm = new Bitmap(width, height);

            Graphics gr = Graphics.FromImage(bm);
            try
            {
                // Setup the holder
                rect = new Rectangle(0,0,singlePaletteImageWidth, paletteRequiredImageHeight);
                // Each brush fills the current cell, and the cell then moves right by one swatch
                // width.
                foreach (Brush sb in list)
                {
                    gr.FillRectangle(sb, rect);
                    rect.Offset(singlePaletteImageWidth, 0);
                }
            }
            finally
            {
                if (gr != null)
                    gr.Dispose();
            }
            return bm;
        }

        /// <summary>
        /// Splits coord into a count by count grid and returns tile (ix, iy) in device pixels; for
        /// example, Left 10, Width 20, count 2 and ix 1 give a tile starting at 20 that is 10 wide.
        /// </summary>
        protected Rectangle GetTileRec(RectangleF coord, int ix, int iy, int count)
        {
            RectangleF rec = new RectangleF(
                coord.Left + ix * Math.Abs((coord.Width / count)),
                coord.Top + iy * Math.Abs(coord.Height / count),
                coord.Width / count, coord.Height / count);
            return GetRecData(rec);
        }

        /// <summary>
        /// Top and Bottom go in as the first GlobePoint argument and Left and Right as the second.
        /// Both corners are projected to device points, then the smaller X and Y form the origin
        /// and the absolute differences the size. The rectangle is therefore normalized whichever
        /// way the projection orients the axes.
        /// </summary>
        protected Rectangle GetRecData(RectangleF coord)
        {
            GlobePoint pLT = new GlobePoint(Angle.Deg(coord.Top), Angle.Deg(coord.Left));
            GlobePoint pRB = new GlobePoint(Angle.Deg(coord.Bottom), Angle.Deg(coord.Right));

            Point pDevLT = _Canvas.GetContext().ToDev(pLT);
            Point pDevRB = _Canvas.GetContext().ToDev(pRB);

            int x = (pDevLT.X > pDevRB.X) ? pDevRB.X : pDevLT.X;
            int y = (pDevLT.Y > pDevRB.Y) ? pDevRB.Y : pDevLT.Y;

            Point pLTMax = new Point(x, y);
            Size s = new Size(Math.Abs(pDevRB.X - pDevLT.X), Math.Abs(pDevRB.Y - pDevLT.Y));

            return new Rectangle(pLTMax, s);
        }

        /// <summary>
        /// Loads a header's bitmap, applies the palette and color rules, and draws it as step by
        /// step tiles so no single piece spans more than the configured coordinate width.
        /// </summary>
        private void DrawImage(NavHdr hdr, Graphics graphics, ColorPalette pal)
        {
            Rectangle rect = GetRecData(hdr.Coord);
            int width, height, step, iy, ix;

            using (Bitmap b = new Bitmap(hdr.BmFile))
            {
                // Rotate180FlipX is the same as a vertical flip, which reverses the row order of
                // the file.
                b.RotateFlip(RotateFlipType.Rotate180FlipX);

                b.Palette = pal;
                // White is registered as transparent before the attributes are built, so white
                // pixels are not drawn.
                AddTransparentColor(Color.White);

                ImageAttributes attributes = ApplyColorTransformationRules(b);

                step = 1;
                float test = Math.Abs(hdr.Coord.Width);
                // Each halving adds one tile per axis rather than doubling it. For example, width
                // 100 with a maximum of 30 halves to 50 and then 25, so step is 3 and the image is
                // drawn as 3 x 3 tiles.
                while (test > _WeatherCoordRecImageMaxWidth) //if too big - cut it to parts
                {
                    test /= 2;
                    step++;
                }

                // Integer division drops remainder pixels at the right and bottom of the source
                // bitmap.
                width = b.Width / step;
                height = b.Height / step;

                for (iy = 0; iy < step; iy++)
                {
                    ix = 0;
                    // Source rows are taken from the bottom of the bitmap upward as iy grows,
                    // while GetTileRec moves down from coord.Top.
                    int offY = b.Height - (iy + 1) * height;

                    for (int j = 0; j < step; j++)
                    {
                        Rectangle tileRect = GetTileRec(hdr.Coord, j, iy, step);
                        graphics.DrawImage(b, tileRect, // Devise coord
                                            ix, offY, width, height, // Source tile
                                       GraphicsUnit.Pixel, attributes);

                        ix += width;
                    }
                }
            }
        }

        /// <summary>
        /// Draws every raster item stored for this product, across all headers the weather handler
        /// holds. Items whose bitmap file no longer exists are skipped.
        /// </summary>
        protected virtual void DrawOverlayReceivedData(Graphics graphics)
        {
            object pal = GetPalette();

            if (pal == null)
                return;

            // GetPalette returns a ColorPalette, so this cast only undoes the object typing above.
            ColorPalette cp = (ColorPalette)pal;

            NavSdk.NavWeather weatherData = SharedModuleManager.WeatherHandler.NavWeather;
            if (weatherData != null)
            {
                NavList listOfPID = weatherData.GetList(WeatherProductID);
                if (listOfPID != null && listOfPID.Count > 0)
                {
                    listOfPID.Reset();
                    while (listOfPID.MoveToNext())
                    {
                        NavHdr hdr = listOfPID.Current(); //List of WeatherProductID on any hdr.Time
                        hdr.ResetItems();

                        // NextItem advances the header to its next item, and hdr.BmFile is read
                        // again after each advance.
                        while (hdr.NextItem()) //List of images for hdr.Time stamp (List of sectors?)
                        {
                            if (!File.Exists(hdr.BmFile))
                                continue;

                            if ((hdr.ProdType & NavSdk.NavType.NAV_TYPE_RASTER) == NavSdk.NavType.NAV_TYPE_RASTER)
                                DrawImage(hdr, graphics, cp);
                        }
                    }
                }
            }
        }

        protected delegate void DrawOnGuiDel(Graphics graphics);

        /// <summary>
        /// Debug boxes are drawn first, so the weather images are painted over them.
        /// </summary>
        protected void DrawOnGui(Graphics graphics)
        {
            DrawDebugSymbols(graphics);
            DrawOverlayReceivedData(graphics);
        }

        #endregion //IWeatherOverlayProcessor Members

        #region Operations
        #endregion //Operations

        #region Properties

        /// <summary>
        /// Current number of planes. 
        /// </summary>
        public int PlaneCount
        {
            // Only stored; nothing shown here reads it.
            get { return _PlaneCount; }
            set { _PlaneCount = value; }
        }

        /// <summary>
        /// Gets instance unique identifier.
        /// </summary>
        public Guid Guid
        {
            get { return _Guid; }
        }

        /// <summary>
        /// Enables of disables image generation.
        /// </summary>
        public virtual Boolean Enable
        {
            get { return _Enable; }
            // Enabling sets the status to No_Data and calls Init to reload data; disabling sets
            // the status to Disabled. _Enable changes only after Init has been called.
            set
            {
                if (_Enable == value)
                    return;

                if (value)
                {
                    if (_OverlayInfo != null)
                    {
                        _OverlayInfo.OverlayStatus = WeatherCommon.WeatherOverlayStatus.No_Data;
                    }

                    Init(_PixelFormat);
                }
                else
                {
                    if (_OverlayInfo != null)
                    {
                        _OverlayInfo.OverlayStatus = WeatherCommon.WeatherOverlayStatus.Disabled;
                    }
                }
                _Enable = value;
            }
        }

        public NavType InputDataType
        {
            get { return _InputDataType; }
        }

        /// <summary>
        /// Overlay Info for WeatherScroller
        /// </summary>
        public WeatherOverlayInfo OverlayInfo
        {
            get { return _OverlayInfo; }
        }

        /// <summary>
        /// Default palette for product.
        /// </summary>
        public Color[] DefaultPalette
        {
            get
            {
                // Fetched from the weather handler on every read, so GetPalette always reflects
                // the handler's current palette for the product.
                return SharedModuleManager.WeatherHandler.GetProductPalette(_WeatherProductID);
            }
        }

        /// <summary>
        /// Maps the product id to an overlay type, falling back to BaseChart for any unlisted id.
        /// It then replaces OverlayInfo with a new object named after that type, with status
        /// No_Data and the palette visible.
        /// </summary>
        private void CreateOverlayInfo()
        {
            WeatherCommon.WeatherOverlayEnum eOverlayType = new WeatherCommon.WeatherOverlayEnum();
            bool bPaletteVisible = true;
            switch (_WeatherProductID)
            {
                case NavPID.NAV_CANADIAN_RADAR_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.CanadianRadar; break;
                case NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.SeaTemperature; break;
                case NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.WaveHeight; break;
                case NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.Wind; break;
                case NavPID.NAV_ECHO_TOPS_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.EchoTops; break;
                case NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.NowRAD; break;
                case NavPID.NAV_SURFACE_0_HOURS_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.Barometrical; break;
                case NavPID.NAV_LIGHTNING_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.Lightning; break;
                case NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.StormAttributes; break;   
                case NavPID.NAV_MARINE_OBSERVATIONS_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.MarineObservations; break;
                case NavPID.NAV_CITY_FORECASTS_PRODUCT_ID: eOverlayType = WeatherCommon.WeatherOverlayEnum.CityForecasts; break;
                default: eOverlayType = WeatherCommon.WeatherOverlayEnum.BaseChart; break;
            }
            _OverlayInfo = new WeatherOverlayInfo(eOverlayType.ToString(), WeatherCommon.WeatherOverlayStatus.No_Data, bPaletteVisible);
        }

        /// <summary>
        /// Current NavPID;
        /// </summary>
        public NavPID WeatherProductID
        {
            get { return _WeatherProductID; }
            set
            {
                // Assigning the same id does nothing, so no reload happens.
                if (_WeatherProductID == value) 
                    return;
                _WeatherProductID = value;
                if (_Enable) 
                    Init(_PixelFormat);

                // The overlay info is replaced after Init is requested, so the new object starts
                // at No_Data.
                CreateOverlayInfo();
            }
        }
        #endregion //Properties

        #region Data
        /// <summary>
        /// Coordinates of every header processed since the last LoadData; DrawDebugSymbols outlines
        /// them.
        /// </summary>
        protected List<RectangleF> _InputDataCoor = new List<RectangleF>();
        /// <summary>
        /// TransparensyIndex.
        /// </summary>
        public byte _TransparensyIndex = 0;
        private int _PlaneCount = 0;        
        /// <summary>
        /// Shared by Zoom, Pan, Recenter and LoadData.
        /// </summary>
        private Object _SyncRoot = new Object();
        private delegate void InitOnGuiDel(PixelFormat format);

        /// <summary>
        /// Enable flag.
        /// </summary>
        protected Boolean _Enable = false;

        /// <summary>
        /// Production type.
        /// </summary>
        protected NavType _InputDataType = NavType.NAV_TYPE_UNDEFINED;

        private NavPID _WeatherProductID = NavPID.NAV_NULL_PRODUCT_ID;

        private PixelFormat _PixelFormat = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;

        /// <summary>
        /// The maximum pixel width for the image to be rendered. If the image is larger than this width it will be clipped/broken up into smaller parts
        /// </summary>
        private int _WeatherCoordRecImageMaxWidth = 0;

        private Guid _Guid;

        protected int _BitMapWidth;
        
        /// <summary>
        /// Overlay Info for WeatherScroller
        /// </summary>
        protected WeatherOverlayInfo _OverlayInfo = null;

        protected Rectangle _ActiveViewOnCanvas;

        /// <summary>
        /// -1 means every palette entry is used in the legend strip.
        /// </summary>
        protected int _SignificantPaletteEntries = -1;

        /// <summary>
        /// Current image palette.
        /// </summary>
        protected ColorPalette _CurrentPalette;

        /// <summary>
        /// Y = Latitude
        /// </summary>
        protected GlobePoint _MapTop;

        /// <summary>
        /// Y = Latitude
        /// </summary>
        protected GlobePoint _MapBottom;

        protected Double _PixelPerMapCoordX;

        protected Double _PixelPerMapCoordY;

        protected bool _DebugSymbolsEnabled;
        protected string _PaletteRangeMeasurementStr;

        protected Canvas _Canvas;
        protected IWeatherSettings _WeatherSettings;
        
        #endregion //Data

        #region Private Methods

        /// <summary>
        /// Reads the active map view from the settings and derives pixels per map unit from
        /// _BitMapWidth. For example, a bitmap 1024 wide over a view 512 wide gives 2.0.
        /// _BitMapWidth is used for both axes. The division is in double, so a zero view size gives
        /// infinity rather than an exception.
        /// </summary>
        private void CalculateMapViewRecOnGui()
        {
            _ActiveViewOnCanvas = _WeatherSettings.ActiveMapView;
            _PixelPerMapCoordX = Math.Abs(((Double)_BitMapWidth / _ActiveViewOnCanvas.Width));
            _PixelPerMapCoordY = Math.Abs(((Double)_BitMapWidth/ _ActiveViewOnCanvas.Height));
        }

        /// <summary>
        /// Clears the recorded coordinates and passes every stored header for the product through
        /// ProcessDataOnGui. _Enable is held false meanwhile, so Process, which checks it without
        /// the lock, ignores incoming data during the reload. The earlier value is restored on both
        /// exits.
        /// </summary>
        protected void LoadData() //for gui/MapScroller
        {
            lock (_SyncRoot)
            {
                _InputDataCoor.Clear();
                Boolean oldEnable = _Enable;
                _Enable = false;
                if (_WeatherProductID == NavPID.NAV_NULL_PRODUCT_ID)
                {
                    _Enable = oldEnable;
                    return;
                }

                NavSdk.NavWeather data = SharedModuleManager.WeatherHandler.NavWeather;
                if (data != null)
                {
                    NavList list = data.GetList(_WeatherProductID);
                    if (list != null && list.Count > 0)
                    {
                        list.Reset();
                        while (list.MoveToNext())
                        {
                            // Called directly rather than through Invoke, since the reload is
                            // reached from InitOnGui.
                            ProcessDataOnGui(list.Current());
                        }
                    }
                }

                _Enable = oldEnable;
            }
        }

        /// <summary>
        /// Settings and map bounds are read before the view is computed, and the view before
        /// LoadData, because the pixel ratios depend on _BitMapWidth.
        /// </summary>
        private void InitOnGui(PixelFormat format)
        {
            double factor = AppSettingsHelper.WeatherOverlayFactor;
            _BitMapWidth = AppSettingsHelper.WeatherBitMapWidth;
            _DebugSymbolsEnabled = AppSettingsHelper.WeatherDebugSymbolsEnabled;

            _MapTop = SharedModuleManager.WeatherHandler.MapTop;
            _MapBottom = SharedModuleManager.WeatherHandler.MapBottom;

            CalculateMapViewRecOnGui();

            LoadData();
        }
                        
        private void Init(PixelFormat format)
        {
            SingletonApplicationContext.Invoke(new InitOnGuiDel(InitOnGui), true, format);
        }

        /// <summary>
        /// True only when every bit of pid is also set in the product id. For example, with product
        /// bits 0110, pid 0100 passes and pid 1000 fails. The null product id matches nothing.
        /// </summary>
        protected virtual Boolean IsProcessNeeded(NavPID pid)
        {
            if (_WeatherProductID == NavPID.NAV_NULL_PRODUCT_ID)
                return false;

            if ((_WeatherProductID & pid) != pid)
                return false;

            return true;
        }

        protected virtual void ProcessRasterDataOnGui(NavHdr hdr)
        { }

        protected virtual void ProcessSurfaceDataOnGui(NavHdr hdr)
        { }

        protected virtual void ProcessLightingiDataOnGui(NavHdr hdr)
        { }

        protected virtual void ProcessStormAttrDataOnGui(NavHdr hdr)
        { }

        private delegate void ProcessWeatherDataDelegate(NavHdr hdr);
        /// <summary>
        /// Locks the header while reading it, records its coordinates and marks the overlay Active.
        /// It then calls the first matching hook in the order raster, surface, lightning, storm
        /// attributes, so a header with several type flags reaches only one hook. Exceptions are
        /// swallowed.
        /// </summary>
        protected void ProcessDataOnGui(NavHdr hdr)
        {
            try
            {
                lock (hdr)
                {
                    _InputDataCoor.Add(hdr.Coord);

                    if (_OverlayInfo != null)
                    {
                        if (_OverlayInfo.OverlayStatus != WeatherCommon.WeatherOverlayStatus.Active)
                            _OverlayInfo.OverlayStatus = WeatherCommon.WeatherOverlayStatus.Active;
                    }

                    if ((hdr.ProdType & NavType.NAV_TYPE_RASTER) == NavType.NAV_TYPE_RASTER)
                    {
                        ProcessRasterDataOnGui(hdr);
                        return;
                    }

                    if ((hdr.ProdType & NavType.NAV_TYPE_SURFACE) == NavType.NAV_TYPE_SURFACE)
                    {
                        ProcessSurfaceDataOnGui(hdr);
                        return;
                    }

                    if ((hdr.ProdType & NavType.NAV_TYPE_LIGHTNING) == NavType.NAV_TYPE_LIGHTNING)
                    {
                        ProcessLightingiDataOnGui(hdr);
                        return;
                    }

                    if ((hdr.ProdType & NavType.NAV_TYPE_STORMATTR) == NavType.NAV_TYPE_STORMATTR)
                    {
                        ProcessStormAttrDataOnGui(hdr);
                        return;
                    }
                }
            }
            catch (Exception)
            { }
        }
        #endregion //Private Methods

        #region Protected Methods
        protected virtual ColorPalette GetPalette()
        {
            // A 1 x 1 indexed bitmap is used only to obtain a 256-entry ColorPalette; entries past
            // the product's colors keep the bitmap's defaults.
            Bitmap bitmap = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            ColorPalette palette = bitmap.Palette;

            Color[] colors = DefaultPalette;
            for (int i = 0; i < colors.Length; i++)
                palette.Entries[i] = colors[i];

            return palette;
        }  
        #endregion //Protected Methods

        #region IDisposable Members

        /// <summary>
        /// Indicate is the object still alive or not.
        /// </summary>
        private Boolean _Disposed;

        public Boolean Disposed
        {
            get { return _Disposed; }
        }

        /// <summary>
        /// The flag is set first, so repeated calls do nothing; references are released only when
        /// called with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            _Disposed = true;

            if (disposing)
            {
                _ColorManager = null;
                _InputDataCoor = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region IColorTransformationRules Members

        /// <summary>
        /// Gets or sets overall image transparency from 0% till 100%.
        /// </summary>
        public float Transparency
        {
            get { return _ColorManager.Transparency; }
            set { _ColorManager.Transparency = value; }
        }

        public Color Threshold
        {
            get { return _ColorManager.Threshold; }
            set { _ColorManager.Threshold = value; }
        }

        public void AddTransparentColor(Color c)
        {
            _ColorManager.AddTransparentColor(c);
        }

        /// <summary>
        /// See <see cref="IColorTransformationRules.ColorVisibleLowRange"/>
        /// </summary>
        public int ColorVisibleLowRange
        {
            get { return _ColorManager.ColorVisibleLowRange; }
            set { _ColorManager.ColorVisibleLowRange = value; }
        }

        /// <summary>
        /// See <see cref="IColorTransformationRules.ColorVisibleHighRange"/>
        /// </summary>
        public int ColorVisibleHighRange
        {
            get { return _ColorManager.ColorVisibleHighRange; }
            set { _ColorManager.ColorVisibleHighRange = value; }
        }

        /// <summary>
        /// See <see cref="IColorTransformationRules.SetARGBScaling"/>
        /// </summary>
        public void SetARGBScaling(float a, float r, float g, float b)
        {
            _ColorManager.SetARGBScaling(a, r, g, b);
        }

        protected void ApplyOpacityToDrawing(int index, IGlobeContext g)
        {
            // The alpha comes from the opacity setting and the RGB from the canvas pen set;
            // Color.FromArgb throws if that alpha is outside 0 to 255.
            Color drawingColor = Color.FromArgb((int)_WeatherSettings.Opacity, _Canvas.PenSet[index].Color);
            g.Pen = g.GetSharedPen(index);
            // This changes the color of the shared pen object itself, not a copy.
            g.Pen.Color = drawingColor;
            g.Brush = g.GetSharedBrush(index);
        }

        /// <summary>
        /// See <see cref="IColorTransformationRules.RestoreColorTransformation"/>
        /// </summary>
        public void RestoreColorTransformation()
        {
            _ColorManager.RestoreColorTransformation();
        }

        /// <summary>
        /// See <see cref="IColorTransformationRules.ApplyColorTransformationRules"/>
        /// </summary>
        public ImageAttributes ApplyColorTransformationRules(Bitmap source)
        {
            return _ColorManager.ApplyColorTransformationRules(source);
        }

        private WeatherColorTransformationManager _ColorManager;

        #endregion


        /// <summary>
        /// The base ignores the plane and returns the default product palette; derived classes can
        /// return one per plane.
        /// </summary>
        public virtual ColorPalette GetPalette(WeatherPlaneEnum plane)
        {
            return GetPalette();
        }
    }
}
