/*
 * Draws storm attribute symbols and storm tracks as translated text glyphs on the globe canvas.
 * Each storm item's type is reduced to one symbol class by GetStormSymbolIndex, and that class
 * selects both a pen (32 plus the class) and a translation key (the enum name).
 * DrawOverlayReceivedData saves the context once and draws the storms in five passes, one per
 * class from 0 to 4, so later classes paint over earlier ones. It then draws every storm track
 * with pen 37 and restores the context in finally.
 */
using System.Diagnostics;
using Torrimex.Navsuite.UICanvas;

using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.Collections;

using NavSdk;
using Torrimex.Navsuite.SharedLocalModules.Weather;
using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Weather Storm Attributes Processor  class
    /// </summary>
    public class WeatherStormAttributesProcessor : WeatherImageProcessor
    {
        /// <summary>
        /// Values 0 to 5 are both offsets from pen 32 and, by name, the translation keys for the
        /// drawn glyphs. Fill names a backdrop glyph drawn under symbols 1 to 4 and under track
        /// labels.
        /// </summary>
        enum NavStormSymbols : byte
        {
            NavStormAttributeType_0 =0,
            NavStormAttributeType_1 =1,
            NavStormAttributeType_2 =2,
            NavStormAttributeType_3 =3,
            NavStormAttributeType_4 =4,
            NavStormAttributeType_5 =5,
            NavStormAttributeType_Fill=6
        };
        /// <summary>
        /// Bold 12-point font used for symbol glyphs and track labels.
        /// </summary>
        private Font _Font;
        private Font _DetailsFont;


        /// <summary>
        /// Return the range 
        /// </summary>
        /// <returns></returns>
        protected override string GetPaletteDisplayedRange()
        {
            // Six comma-separated fields, two of them empty, matching the six colors CreatePalette
            // sets.
            return ",hail,,cyclon,tornado,TST";
        }

        private void CreatePalette()
        {
            // A 1x1 8-bit indexed bitmap supplies a 256-entry ColorPalette; all entries start as
            // Color.Empty.
            Bitmap bp = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            _CurrentPalette = bp.Palette;
            int index=0;
            for ( ; index<_CurrentPalette.Entries.Length; index++)
                _CurrentPalette.Entries[index] = Color.Empty ;
	        
            // Entries 0 to 5 take pens 32 to 37. Entry n is the pen DrawStorm uses for symbol n,
            // and entry 5 is the pen DrawStormTracking uses.
            Color[] Colors = new Color[] {
                _Canvas.PenSet[32].Color,
                _Canvas.PenSet[33].Color,
                _Canvas.PenSet[34].Color,
                _Canvas.PenSet[35].Color,
                _Canvas.PenSet[36].Color,
                _Canvas.PenSet[37].Color,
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
        /// Weather Overlay Processor class
        /// </summary>
        /// <param name="canvas">drawing container</param>
        public WeatherStormAttributesProcessor(Canvas canvas)
            : base(canvas)
        {            
            // Weather product id
            WeatherProductID    = NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID;
            // we start with darwing disabled
            Enable = false;
            // number of plains per overlay
            PlaneCount = 0;            
            // input data type
            _InputDataType = NavType.NAV_TYPE_STORMATTR;
            
            // drawing fonts
            _Font = new System.Drawing.Font("Arial", 12f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            // The smaller font is used only for the optional storm details text.
            _DetailsFont = new System.Drawing.Font("Arial", 8f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));


            // create the palette
            CreatePalette();
        }

        /// <summary>
        /// Return the necessary index for drawing the proper storm symbol
        /// </summary>
        /// <param name="stormType"></param>
        /// <returns></returns>
        private NavStormSymbols GetStormSymbolIndex(NavStormAttributeType stormType)
        {
            // Bits are tested from lowest to highest, so the lowest set bit wins. For a type of 6
            // (bits 2 and 4), bit 2 matches first and class 2 is returned. A type with none of the
            // four low bits set, such as 0 or 16, yields class 0. Classes 5 and Fill are never
            // returned.
            if (((byte)stormType & 1) == 1)
                return NavStormSymbols.NavStormAttributeType_1;
            else if (((byte)stormType & 2) == 2)
                return NavStormSymbols.NavStormAttributeType_2;
            else if (((byte)stormType & 4) == 4)
                return NavStormSymbols.NavStormAttributeType_3;
            else if (((byte)stormType & 8) == 8)
                return NavStormSymbols.NavStormAttributeType_4;
            else
                return NavStormSymbols.NavStormAttributeType_0;
        }

        /// <summary>
        /// Draw the storm using the appropriate symbol
        /// </summary>
        /// <param name="item"></param>
        /// <param name="graphics"></param>
        private void DrawStorm(NavStormAttr item, Graphics graphics, IGlobeContext g)
        {
            if (item == null)
                return;

            // Check the index for drawing the necessary storm symbol
            NavStormSymbols stormIndex = GetStormSymbolIndex(item.type);

            byte symbolIndex = (byte)stormIndex;
            // The pen index follows the class: class 3 gives pen 35, which is also palette entry
            // 3.
            int index = symbolIndex + 32;
            ApplyOpacityToDrawing(index, g);

            // The font is set on every call because the details step below leaves the context on
            // the smaller font.
            g.Font = _Font;
            GlobePoint center = new GlobePoint(Angle.Deg(item.latlon.Y), Angle.Deg(item.latlon.X));
            // Class 0 is drawn without the Fill backdrop; other classes draw Fill first so the
            // symbol glyph lands on top at the same point.
            if (symbolIndex > 0)
            {
                g.DrawText(center,
                    LT.Get(NavStormSymbols.NavStormAttributeType_Fill.ToString()),
                    0, 0);
            }
            
            g.DrawText(center,
                LT.Get(stormIndex.ToString()),
                0, 0);

            if (_WeatherSettings.ShowStormDetails)
            {
                g.Font = _DetailsFont;
                // Details are offset by 1, 1 from the symbol's anchor rather than drawn at 0, 0.
                g.DrawText(center,
                    GetStormDetails(item),
                    1, 1);
            }
        }

        private string GetStormDetails(NavStormAttr item)
        {
            // The item is formatted through WeatherFormatProvider with the custom format
            // "stormshort".
            return string.Format(new WeatherFormatProvider(), "{0:stormshort}", item);

        }


        private void DrawStormTracking(NavSurface surface,  Graphics graphics, IGlobeContext g)
        {
            // Only surfaces whose variation is a NavSurfaceStorm are drawn; any other surface
            // returns without drawing.
            NavSurfaceStorm stormTracking = surface.variation as NavSurfaceStorm;
            if (stormTracking == null)
                return;

            // Pen 37 is palette entry 5, the same class whose translation key labels the track.
            int index = 37;
            ApplyOpacityToDrawing(index, g);

            NavSurfaceStormPos[] pos = stormTracking.positions;
            List<GlobePoint> centers = new List<GlobePoint>();
            
            foreach (NavSurfaceStormPos temp in pos)
            {
                System.Drawing.PointF latLon = temp.latlon;
                
                GlobePoint center = new GlobePoint(Angle.Deg(latLon.Y), Angle.Deg(latLon.X));

                centers.Add(center);
                             
                // A circle is drawn at every track position in list order, and each center is kept
                // for placing the label.
                g.DrawCircle(center,
                    1);
            }

            // With no positions the track draws no label.
            if (centers.Count == 0)
                return;

            string details;
            // The label is the class 5 text, followed by the storm's name when storm details are
            // shown.
            if (_WeatherSettings.ShowStormDetails)                 
                details = string.Format("{0} {1}",
                    LT.Get(NavStormSymbols.NavStormAttributeType_5.ToString()),
                    stormTracking.name);
            else
                details = LT.Get(NavStormSymbols.NavStormAttributeType_5.ToString());

            // The label goes at the last position in the list, with the Fill backdrop drawn first
            // beneath it.
            g.DrawText(centers[centers.Count - 1],
                LT.Get(NavStormSymbols.NavStormAttributeType_Fill.ToString()),
                0, 0);
            g.DrawText(centers[centers.Count - 1],
                details,
                0, 0);
        }

        /// <summary>
        /// Draws the overlay which is in use
        /// </summary>
        /// <param name="graphics">Graphics container</param>
        protected override void DrawOverlayReceivedData(Graphics graphics)
        {
            IGlobeContext g = _Canvas.GetContext();
            // One save and restore covers all passes, so opacity and font changes made by
            // DrawStorm and DrawStormTracking persist from item to item within this call.
            IGraphicsSettings saveState = g.Save();
            try
            {
                // The text hint is set on the Graphics object directly, outside the saved context
                // state.
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

                List<NavStormAttr> stormAttributesDataAll = SharedModuleManager.WeatherHandler.GetStormAttributesDataAll();
            
                // For Optimization, drawing the symbols layer by layer, taking account the order: openhail <- hail <- tornado <- trs <- cyclon
                
                DoActionPerItems<NavStormAttr>.Execute(
                    stormAttributesDataAll,
                         item => { return GetStormSymbolIndex(item.type)== NavStormSymbols.NavStormAttributeType_0 ; },
                    item => DrawStorm(item, graphics, g)
                    );

                // Each pass recomputes GetStormSymbolIndex for every item and draws only the items
                // of its class.
                DoActionPerItems<NavStormAttr>.Execute(
                    stormAttributesDataAll,
                    item => { return GetStormSymbolIndex(item.type) == NavStormSymbols.NavStormAttributeType_1; },
                    item => DrawStorm(item, graphics, g)
                    );

                DoActionPerItems<NavStormAttr>.Execute(
                    stormAttributesDataAll,
                    item => { return GetStormSymbolIndex(item.type) == NavStormSymbols.NavStormAttributeType_2; },
                    item => DrawStorm(item, graphics, g)
                    );

                DoActionPerItems<NavStormAttr>.Execute(
                    stormAttributesDataAll,
                    item => { return GetStormSymbolIndex(item.type) == NavStormSymbols.NavStormAttributeType_3; },
                    item => DrawStorm(item, graphics, g)
                    );

                DoActionPerItems<NavStormAttr>.Execute(
                    stormAttributesDataAll,
                    item => { return GetStormSymbolIndex(item.type) == NavStormSymbols.NavStormAttributeType_4; },
                    item => DrawStorm(item, graphics, g)
                    );


                // Storm tracks are drawn after all storm symbols, so they appear on top. The
                // predicate accepts every surface.
                List<NavSurface> stormTrackingDataAll = SharedModuleManager.WeatherHandler.GetStormTrackingDataAll();
                DoActionPerItems<NavSurface>.Execute(
                    stormTrackingDataAll,
                    item => { return true; },
                    item => DrawStormTracking(item, graphics, g)
                    );

            }
            catch (Exception ex)
            {
                // An exception in any pass ends all remaining passes and the track drawing; it is
                // only written to debug output.
                Debug.WriteLine(ex.Message);
            }
            finally
            {
                g.Restore(saveState);
            }
        }
    }
}
