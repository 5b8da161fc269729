using System.Drawing;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This interface describes access to a layers Color Transformation Rules (CTRs) used when
    /// the layer draws.
    /// </summary>
    public interface IColorTransformationRules
    {
        /// <summary>
        /// Layers overall transparency (0 is invisible 1 is completely visible)
        /// </summary>
        float Transparency { get; set; }

        /// <summary>
        /// A colour that when rendered will appear transparent, so sprites appear
        /// to have transparent backgrounds.
        /// </summary>
        Color Threshold { get; set; }

        /// <summary>
        /// Add transparent colour to the scaling map.
        /// </summary>
        /// <param name="c">Color is R, G and B only.</param>
        void AddTransparentColor(Color c);

        /// <summary>
        /// Scaling value for visible low range
        /// </summary>
        int ColorVisibleLowRange { get; set; }

        /// <summary>
        /// Scaling value for visible high range
        /// </summary>
        int ColorVisibleHighRange { get; set; }

        /// <summary>
        /// Sets ARGB scaling preserving being applied to the next draw call.
        /// </summary>
        void SetARGBScaling(float a, float r, float g, float b);

        /// <summary>
        /// Restores all defaults (resets all scaling factors).
        /// </summary>
        void RestoreColorTransformation();

        /// <summary>
        /// Applies the color transformation rules using the rules of this layer.
        /// </summary>
        /// <param name="source">The bitmap image to apply colour transformation</param>
        /// <returns>
        /// An ImageAttributes object containing the colour transformation rules previously
        /// recorded into it.
        /// </returns>
        ImageAttributes ApplyColorTransformationRules(Bitmap source);
    }
}
