/*
 * Draws lightning strikes as small filled bolt symbols on the globe canvas. The constructor fills
 * the palette from pen 31. CheckStatus marks the overlay active once the weather handler holds
 * lightning data. DrawOverlayReceivedData fetches all lightning items on every draw and hands each
 * to DrawLightningData. That method applies pen 31's opacity once per item, then, for each strike
 * point in the item, converts it to device coordinates and outlines and fills the bolt at half
 * size.
 */
using Torrimex.Navsuite.UICanvas;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Diagnostics;
using Torrimex.Toolkit.LanguageTranslation;
using NavSdk;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.Collections;
using Torrimex.Navsuite.Utilities;
using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather lightning class
    /// </summary>
    public class WeatherLightningProcessor : WeatherImageProcessor
    {
        protected override string GetPaletteDisplayedRange() {
            // Text shown for this overlay's palette range.
            return "lightning";
        }
        
        private void CreatePalette()
        {
            // A 1x1 8-bit indexed bitmap supplies a 256-entry ColorPalette; all entries are
            // cleared to Color.Empty before the first two are set.
            Bitmap bp = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            _CurrentPalette = bp.Palette;
            int index=0;
            for ( ; index<_CurrentPalette.Entries.Length; index++)
                _CurrentPalette.Entries[index] = Color.Empty ;
	        
            // Both entries take pen 31's color, the same pen index DrawLightningData applies
            // opacity to.
            Color[] Colors = new Color[] {
                _Canvas.PenSet[31].Color,
                _Canvas.PenSet[31].Color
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

        Point[] _l = {new Point(  4,  0 ),
                      new Point( -6, 20 ),
                      new Point(  6,  0 ),
                      new Point( -6,  0 ),
                      new Point(  6,-20 ),
                      new Point( -4,  0 )};
        
        /// <summary>
        /// Weather Lightning class
        /// </summary>
        /// <param name="canvas">drawing container</param>
        public WeatherLightningProcessor(Canvas canvas)
            : base(canvas)
        {            
            // Weather product id
            WeatherProductID    = NavPID.NAV_LIGHTNING_PRODUCT_ID;
            // we start with darwing disabled
            Enable = false;
            // number of plains per overlay
            PlaneCount = 0;
            // input data type
            _InputDataType = NavType.NAV_TYPE_LIGHTNING;

            // create the palette
            CreatePalette();
        }

        /// <summary>
        /// Draws a single lightning item
        /// </summary>
        /// <param name="item">lightning strike</param>
        /// <param name="graphics">grapics container</param>
        private void DrawLightningData(NavLightning item, Graphics graphics)
        {
            // Closed bolt outline whose first and last points are equal, spanning y from -20 to 20
            // and x from -6 to 6; after halving it is about 20 pixels tall and 6 wide.
            Point[] symbol = {new Point(  6,  0 ),
                              new Point( -6, 20 ),
                              new Point(  4,  1 ),
                              new Point( -6,  0 ),
                              new Point(  6,-20 ),
                              new Point( -4, -1 ),
                              new Point(  6,  0 )};

            if (item == null) 
                return;
            
            IGlobeContext g = _Canvas.GetContext();
            // Settings are saved before opacity is applied and restored in finally, so one item's
            // drawing state does not carry into the next item or other overlays.
            IGraphicsSettings saveState = g.Save();

            try
            {
                int index = 31;
                ApplyOpacityToDrawing(index, g);

                // One item can hold several strikes, each drawn as its own symbol.
                PointF[] lightningStrikes = item.points;
                int count = lightningStrikes.Length;
                if (lightningStrikes == null || count == 0)
                    return;

                for (int i = 0; i < count; i++)
                {
                    // PointF.IsEmpty is true only when both coordinates are zero, so a point at
                    // exactly (0, 0) is skipped.
                    if (lightningStrikes[i].IsEmpty)
                        continue;
                    // Y is passed as the first globe coordinate and X as the second.
                    GlobePoint center = new GlobePoint(Angle.Deg(lightningStrikes[i].Y), Angle.Deg(lightningStrikes[i].X));
                    Point pCenter = g.ToDev(center);

                    using (Matrix matrix = new Matrix())
                    {
                        using (GraphicsPath path = new GraphicsPath())
                        {
                            // Matrix calls prepend by default, so the scale acts first: with the
                            // strike at device (300, 50), the point (6, -20) becomes (3, -10) and
                            // then (303, 40).
                            matrix.Translate(pCenter.X, pCenter.Y);
                            matrix.Scale(0.5f, 0.5f);

                            path.AddPolygon(symbol);
                            path.Transform(matrix);

                            // The outline uses the context's pen and the interior its brush, both
                            // set by the opacity step above.
                            graphics.DrawPath(g.Pen, path);
                            graphics.FillPath(g.Brush, path);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the remaining strikes of this item only; it is written to
                // debug output and not rethrown.
                Debug.WriteLine(ex.Message);
            }
            finally
            {
                g.Restore(saveState);
            }
        }

        /// <summary>
        /// Only raises the status to Active; with no lightning data the current status is kept.
        /// </summary>
        protected override void CheckStatus()
        {
            List<NavLightning> lightningAll = SharedModuleManager.WeatherHandler.GetLightningDataAll();
            
            if (lightningAll == null || lightningAll.Count == 0)
                return;

            _OverlayInfo.OverlayStatus = WeatherCommon.WeatherOverlayStatus.Active;

        }

        /// <summary>
        /// Draws the overlay which is in use
        /// </summary>
        /// <param name="graphics">Graphics container</param>
        protected override void DrawOverlayReceivedData(Graphics graphics)
        {
            List<NavLightning> lightningAll = SharedModuleManager.WeatherHandler.GetLightningDataAll();
            
            // A null or empty list draws nothing; the predicate below accepts every item.
            if (lightningAll == null || lightningAll.Count == 0)
                return;

            DoActionPerItems<NavLightning>.Execute(
                lightningAll,
                item => { return true; },
                item => DrawLightningData(item, graphics)
                );
        }
    }
}
