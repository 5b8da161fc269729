/*
 * Draws city forecast locations as a small outlined marker on the globe canvas. The constructor
 * fills the palette from pen 39. CheckStatus marks the overlay active once the weather handler
 * holds forecasts. DrawOverlayReceivedData fetches the full forecast list on every draw and passes
 * each item to DrawData, which converts its position to device coordinates and strokes the _Symbol
 * outline there at half size with the context's pen.
 */
using System.Diagnostics;
using Torrimex.Navsuite.UICanvas;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using NavSdk;
using System.Collections.Generic;
using Torrimex.Toolkit.Collections;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Utilities;
using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather city forecasts class
    /// </summary>
    public class WeatherCityForecastsProcessor : WeatherImageProcessor
    {
        /// <summary>
        /// Check if there is any weather data in the cache in order to enable the corresponding radio button
        /// </summary>
        protected override void CheckStatus()
        {
            List<NavCityForecast> cityForecatsAll = SharedModuleManager.WeatherHandler.GetCityForecatsDataAll();
            
            // Status is only raised to Active here; with no forecasts the existing status is left
            // as it was, not reset.
            if (cityForecatsAll == null || cityForecatsAll.Count == 0)
                return;

            _OverlayInfo.OverlayStatus = WeatherCommon.WeatherOverlayStatus.Active;

        }
    
        /// <summary>
        /// Return the range 
        /// </summary>
        /// <returns></returns>
        protected override string GetPaletteDisplayedRange()
        {
            return "city forecasts";
        }

        private void CreatePalette()
        {
            // A 1x1 8-bit indexed bitmap supplies a 256-entry ColorPalette; every entry is cleared
            // to Color.Empty so only the first two carry a color.
            Bitmap bp = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            _CurrentPalette = bp.Palette;
            int index=0;
            for ( ; index<_CurrentPalette.Entries.Length; index++)
                _CurrentPalette.Entries[index] = Color.Empty ;
	        
            // Both entries use pen 39, the same pen index DrawData applies opacity to, so the
            // palette and the drawn marker share one color.
            Color[] Colors = new Color[] {
                _Canvas.PenSet[39].Color,
                _Canvas.PenSet[39].Color
            };

            for (int ii = 0; ii < Colors.Length ; ii++ )
            {
                _CurrentPalette.Entries[ii] = Colors[ii];
            }
        }

        /// <summary>
        /// Returns the current color palette
        /// </summary>
        /// <returns></returns>
        protected override ColorPalette GetPalette()
        {
            return _CurrentPalette;
        }

        /// <summary>
        /// Marker outline in pixels around the location, spanning y from -18 to 18 and x from -4 to
        /// 10, closed by repeating its first point; after DrawData halves it, it is about 18 pixels
        /// tall.
        /// </summary>
        Point[] _Symbol = {new Point(  -1, -18 ),
                           new Point(   1, -18 ),
                           new Point(  10,  -1 ),
                           new Point(  10,   1 ),
                           new Point(   1,   1 ),
                           new Point(   1, 16  ),
                           new Point(   4, 18  ),
                           new Point(  -4, 18  ),
                           new Point(  -1, 16  ),
                           new Point(  -1, -18 )};
        
        /// <summary>
        /// Weather city forecasts class
        /// </summary>
        /// <param name="canvas">drawing container</param>
        public WeatherCityForecastsProcessor(Canvas canvas)
            : base(canvas)
        {            
            // Weather product id
            WeatherProductID    = NavPID.NAV_CITY_FORECASTS_PRODUCT_ID;
            // we start with darwing disabled
            Enable = false;
            // number of plains per overlay
            PlaneCount = 0;
            // input data type
            _InputDataType = NavType.NAV_TYPE_CITYFORECAST;
            // create the palette
            CreatePalette();
        }

        /// <summary>
        /// City forecasts is drawn as sat icon
        /// </summary>
        /// <param name="item">CityForecastItem</param>
        /// <param name="graphics">grapics container</param>
        private void DrawData(NavCityForecast item, Graphics graphics)
        {
            if (item == null)
                return;

            // Settings are saved before opacity is applied and restored in finally, so later items
            // and overlays start from the same state even after an exception.
            IGlobeContext g = _Canvas.GetContext();
            IGraphicsSettings saveState = g.Save();

            try
            {
                int index = 39;
                ApplyOpacityToDrawing(index, g);

                var center = new GlobePoint(Angle.Deg(item.latlon.Y), Angle.Deg(item.latlon.X));
                var pCenter = g.ToDev(center);

                using (Matrix matrix = new Matrix())
                {
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        // Matrix calls prepend by default, so points are scaled first and
                        // translated second: with the device center at (200, 100), the point (10,
                        // -1) becomes (5, -0.5) and then (205, 99.5).
                        matrix.Translate(pCenter.X, pCenter.Y);
                        matrix.Scale(0.5f, 0.5f);

                        path.AddPolygon(_Symbol);
                        path.Transform(matrix);

                        graphics.DrawPath(g.Pen, path);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception does not leave DrawData; it is only written to debug output.
                Debug.WriteLine(ex.Message);
            }
            finally
            {
                g.Restore(saveState);
            }

        }

        
        /// <summary>
        /// Draws the overlay which is in use
        /// </summary>
        /// <param name="graphics">Graphics container</param>
        protected override void DrawOverlayReceivedData(Graphics graphics)
        {
            List<NavCityForecast> cityForecatsAll = SharedModuleManager.WeatherHandler.GetCityForecatsDataAll();
            
            // A null or empty list draws nothing; the predicate below accepts every item.
            if (cityForecatsAll == null || cityForecatsAll.Count == 0)
                return;

            DoActionPerItems<NavCityForecast>.Execute(
                cityForecatsAll,
                item => { return true; },
                item => DrawData(item, graphics)
                );
        }
    }
}
