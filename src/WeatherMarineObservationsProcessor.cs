using Torrimex.Navsuite.UICanvas;

using System.Drawing;
using System.Drawing.Imaging;
using NavSdk;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather marine observations class
    /// </summary>
    public class WeatherMarineObservationsProcessor : WeatherImageProcessor
    {
        /// <summary>
        /// Return the range 
        /// </summary>
        /// <returns></returns>
        protected override string GetPaletteDisplayedRange()
        {
            return " marine observations";
        }

        /// <summary>
        /// The palette comes from an 8bpp bitmap because ColorPalette has no public constructor;
        /// Bitmap.Palette returns a copy, so the bitmap is only a source.
        /// </summary>
        private void CreatePalette()
        {
            Bitmap bp = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            _CurrentPalette = bp.Palette;
            int index=0;
            // All 256 entries are cleared first, so only the indices set below carry a colour.
            for ( ; index<_CurrentPalette.Entries.Length; index++)
                _CurrentPalette.Entries[index] = Color.Empty ;
	        
            // Needs a canvas pen set with at least 39 pens, because both entries read index 38.
            Color[] Colors = new Color[] {
                _Canvas.PenSet[38].Color,
                _Canvas.PenSet[38].Color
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
            // Returns the shared instance built at construction, so any edits a caller makes to
            // its entries change this processor's palette.
            return _CurrentPalette;
        }

        Point[] _Symbol = { new Point(0, 0),
                           new Point(4, -5),
                           new Point(0,-3), 
                           new Point(4, -10) };
        
        /// <summary>
        /// Weather marine observations class
        /// </summary>
        /// <param name="canvas">drawing container</param>
        public WeatherMarineObservationsProcessor(Canvas canvas)
            : base(canvas)
        {            
            // Weather product id
            WeatherProductID    = NavPID.NAV_MARINE_OBSERVATIONS_PRODUCT_ID;
            // we start with darwing disabled
            Enable = false;
            // number of plains per overlay
            PlaneCount = 0;
            // input data type
            _InputDataType = NavType.NAV_TYPE_OTHER;
            // create the palette
            CreatePalette();
        }
        
        /// <summary>
        /// Draws the overlay which is in use
        /// </summary>
        /// <param name="graphics">Graphics container</param>
        protected override void DrawOverlayReceivedData(Graphics graphics)
        { 
        }
    }
}
