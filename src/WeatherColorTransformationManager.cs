/*
 * Collects optional color rules for a weather image and applies them. Each setter stores a value
 * and marks it set, and only rules marked set take effect. ApplyColorTransformationRules first
 * hides out-of-range palette indices directly in the indexed bitmap. It then builds an
 * ImageAttributes carrying transparency, threshold, ARGB scaling and transparent colors through
 * WeatherColorHelper. RestoreColorTransformation clears every flag and resets the transparent
 * colors to white alone. The palette last read from a bitmap is kept so ColorVisibleHighRange can
 * fall back to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class WeatherColorTransformationManager : IColorTransformationRules
    {
        /// <summary>
        /// Palette of the last bitmap seen by range selection. It is null until then and is used
        /// only as a fallback size in ColorVisibleHighRange.
        /// </summary>
        private ColorPalette _DisplayedPalette = null;

        private Color _TransparentDefault = Color.White;
        private List<Color> _TransparentColors = null;

        public  WeatherColorTransformationManager(WeatherImageProcessor imgProcessor)
        {
            _ImgProcessor = imgProcessor;
            RestoreColorTransformation();
        }
        
        /// <summary>
        /// Marks every rule unset. Old values remain in their fields but are ignored until assigned
        /// again.
        /// </summary>
        public void RestoreColorTransformation()
        {
            _IsTransparencySet = false;
            _IsThresholdSet = false;
            _IsARGBScalingSet = false;
            _IsColorVisibleLowRangeSet = false;
            _IsColorVisibleHighRangeSet  = false;
            // The list is created on the first call from the constructor and reused afterwards,
            // leaving only the default white in it.
            if (_TransparentColors == null)
            {
                _TransparentColors = new List<Color>();
            }
            _TransparentColors.Clear();
            _TransparentColors.Add(_TransparentDefault);
        }

        private bool        _IsTransparencySet;
        private bool        _IsThresholdSet;
        private bool        _IsARGBScalingSet;
        private bool        _IsColorVisibleLowRangeSet;
        private bool        _IsColorVisibleHighRangeSet;
        
        private float       _Transparency;
        public float Transparency
        {
            get
            {
                return _Transparency;
            }
            set
            {
                _Transparency = value;
                _IsTransparencySet = true;
            }
        }

        private Color       _Threshold;
        public Color Threshold
        {
            get
            {
                return _Threshold;
            }
            set
            {
                _Threshold = value;
                _IsThresholdSet = true;
            }
        }

        public void AddTransparentColor(Color c)
        {
            // Duplicates are ignored, and colors are applied in insertion order with white first.
            if (!_TransparentColors.Contains(c)) _TransparentColors.Add(c);
        }

        private int         _ColorVisibleLowRange;
        public int ColorVisibleLowRange
        {
            get
            {
                // Unset returns 0, so by default visibility starts at the lowest index.
                if (_IsColorVisibleLowRangeSet) return _ColorVisibleLowRange;
                return 0;
            }
            set
            {
                _ColorVisibleLowRange = value;
                _IsColorVisibleLowRangeSet = true;
            }
        }
        
        private int         _ColorVisibleHighRange;
        public int ColorVisibleHighRange
        {
            get
            {
                // The fallback order is the explicit value, then the processor's default palette,
                // then the last displayed palette, then 255. For example, a 16-color default
                // palette gives 15.
                if (_IsColorVisibleHighRangeSet) return _ColorVisibleHighRange;
                else
                {
                    Color[] defaultPalette = _ImgProcessor.DefaultPalette;
                    if(defaultPalette != null && defaultPalette.Length > 0) return defaultPalette.Length - 1;
                    else
                    {
                        if (_DisplayedPalette == null || _DisplayedPalette.Entries == null || _DisplayedPalette.Entries.Length == 0) return 255;
                        return _DisplayedPalette.Entries.Length - 1;
                    }
                } 
            }
            set
            {
                _ColorVisibleHighRange = value;
                _IsColorVisibleHighRangeSet = true;
            }
        }

        private float        _RScaling;
        private float        _BScaling;
        private float        _GScaling;
        private float        _AScaling;
        /// <summary>
        /// Takes alpha first, matching the order later passed to WeatherColorHelper.
        /// </summary>
        public void SetARGBScaling(float a, float r, float g, float b)
        {
            _RScaling = r;
            _GScaling = g;
            _BScaling = b;
            _AScaling = a;
            _IsARGBScalingSet = true;
        }

        private void ApplyImageTransparency(ref ImageAttributes attr)
        {
            if (_IsTransparencySet)
            {
                WeatherColorHelper.SetImageTransparence(_Transparency, ref attr);
            }
        }

        private void ApplyImageThreshold(ref ImageAttributes attr)
        {
            if (_IsThresholdSet)
            {
                WeatherColorHelper.SetColorThreshold(_Threshold, ref attr);
            }
        }

        private void ApplyARGBScaling(ref ImageAttributes attr)
        {
            if (_IsARGBScalingSet)
            {
                WeatherColorHelper.SetImageARGBScaling(_AScaling, _RScaling, _GScaling, _BScaling, ref attr);
            }
        }

        
        private void ApplyColorsTransparent(ref ImageAttributes attr)
        {

            if(_TransparentColors != null && _TransparentColors.Count > 0)
            {
                // Each color is registered separately on the same ImageAttributes.
                foreach(Color c in _TransparentColors)WeatherColorHelper.SetImageColorTransparent(c, ref attr);
            }
        }

        WeatherImageProcessor _ImgProcessor;
        /// <summary>
        /// set which values should be visiable by using source image's palette
        /// * colorVisibleLowRange and colorVisibleHighRange are all the index(values) in image's palette
        /// * first, found all the same color in the palette and schezle then together. so we keep element in palette unique.
        /// * then, get the low and high range for displaying.
        /// * then find all the index(value) map to the unique color index.
        /// * set the corresponding value in index array to the color which is defaulted transparent color
        ///   we get a refined index array which contains what we want.(the others all transparent)
        /// * write the refined index array back to image.
        /// </summary>
        /// <param name="source"></param>
        private void ApplyColorsRangeSelection(Bitmap source)
        {
            // Runs only if at least one bound was set, and an unset bound then covers the full
            // range.
            if (!_IsColorVisibleLowRangeSet && !_IsColorVisibleHighRangeSet) return;

            BitmapData bmpData = null;
            try
            {
                // Stays 0 when the palette has no white entry, so hidden pixels then take palette
                // index 0.
                byte transparentCode = 0;

                // Saved for the ColorVisibleHighRange fallback even if the method returns early
                // below.
                _DisplayedPalette = source.Palette;
                if (_DisplayedPalette == null || _DisplayedPalette.Entries == null || _DisplayedPalette.Entries.Length == 0) return;

                // Maps each palette index to the position of its first identical color. For
                // example, the palette [black, red, black, blue] maps 0→0, 1→1, 2→0 and 3→2, so
                // bounds apply to unique colors.
                Dictionary<int, int> origCode_CpyCode = new Dictionary<int, int>();
                List<Color> nonRedundantCodeList = new List<Color>();

                int color_index = 0;
                for (; color_index < _DisplayedPalette.Entries.Length; ++color_index)
                {
                    // the last white entry in the palette is used as the transparent index.
                    if (_DisplayedPalette.Entries[color_index].R == 255
                        && _DisplayedPalette.Entries[color_index].B == 255
                        && _DisplayedPalette.Entries[color_index].G == 255)
                        transparentCode = (byte)color_index;

                    if (!nonRedundantCodeList.Contains(_DisplayedPalette.Entries[color_index]))
                    {
                        nonRedundantCodeList.Add(_DisplayedPalette.Entries[color_index]);
                        origCode_CpyCode.Add(color_index, nonRedundantCodeList.Count - 1);
                    }
                    else
                    {
                        origCode_CpyCode.Add(color_index, nonRedundantCodeList.IndexOf(_DisplayedPalette.Entries[color_index]));
                    }
                }
                if (nonRedundantCodeList == null || nonRedundantCodeList.Count == 0) return;

                // check the color range.
                int maxCodeIndex = nonRedundantCodeList.Count > 0 ? nonRedundantCodeList.Count - 1 : 0;
                // The high bound is clamped to the last unique index, and the low bound is used
                // only if it does not exceed that result. With 5 unique colors, High 10 gives max
                // 4, and Low 6 then falls back to min 0.
                if (_IsColorVisibleHighRangeSet && _ColorVisibleHighRange < maxCodeIndex)
                {
                    maxCodeIndex = _ColorVisibleHighRange;
                }

                int minCodeIndex = 0;
                if (_IsColorVisibleLowRangeSet && _ColorVisibleLowRange <= maxCodeIndex)
                {
                    minCodeIndex = _ColorVisibleLowRange;
                }

                // filter the colors
                int code;
                // The buffer holds one byte per pixel, each byte being a palette index.
                byte[] imgData = new byte[source.Width * source.Height];
                bool isColorVisible = false;

                // Locked read-write in the source's own format, so the rewritten indices change
                // the caller's bitmap itself.
                bmpData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, source.PixelFormat);
                BitmapHelper.ReadBmpData(bmpData, imgData, 1, source.Width, source.Height);

                color_index = 0;
                for (; color_index < imgData.Length; ++color_index)
                {
                    // A pixel byte with no palette entry has no key and throws
                    // KeyNotFoundException, and the finally block still unlocks.
                    code = origCode_CpyCode[(int)imgData[color_index]];
                    isColorVisible = code <= maxCodeIndex && code >= minCodeIndex;
                    // Pixels whose unique color lies outside [min, max] are redirected to the
                    // white entry.
                    if (!isColorVisible) imgData[color_index] = transparentCode;
                }
                BitmapHelper.WriteBmpData(bmpData, imgData, 1, source.Width, source.Height);
            }
            finally
            {
                // Unlocks only when LockBits succeeded, so returns and failures before locking
                // skip it.
                if (source != null && bmpData != null) source.UnlockBits(bmpData);
            }
        }

        /// <summary>
        /// Range selection mutates the bitmap before the attributes are built. Each call returns a
        /// new ImageAttributes, and the caller owns it and should dispose it.
        /// </summary>
        public ImageAttributes ApplyColorTransformationRules(Bitmap source)
        {
            ApplyColorsRangeSelection(source);

            ImageAttributes attr = new ImageAttributes();
            ApplyImageTransparency(ref attr);
            ApplyImageThreshold(ref attr);
            ApplyARGBScaling(ref attr);
            ApplyColorsTransparent(ref attr);
            return attr;
        }
    }
}
