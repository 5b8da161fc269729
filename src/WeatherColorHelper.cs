/*
 * Static helpers that configure a GDI+ ImageAttributes for drawing bitmaps. They set a luminance
 * threshold, a single transparent key color, or a diagonal color matrix that scales alpha or
 * individual color channels. Only the threshold and color-key helpers create the attributes when
 * given null. The matrix helpers need a non-null instance. Each matrix helper replaces any matrix
 * set earlier for bitmaps, so their effects do not combine.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules {
        
    /// <summary>
    /// Class to manage image color threshold and tranparent color
    /// </summary>
    public static class WeatherColorHelper {
        
        #region >>>> UTILS

        public static void SetColorThreshold(Color c, ref ImageAttributes attr) {
            // Luma weights 0.299, 0.587 and 0.114 are applied, divided by 255 to fit the 0 to 1
            // threshold range; white gives 1.0 and pure red gives 0.299.
            float i = (float)((c.R * 0.299 + c.G * 0.587 + c.B * 0.114) / 255.0);
            // Because attr is passed by ref, the caller's variable receives the new instance.
            if(attr == null)
                attr = new ImageAttributes();
            // GDI+ then pushes each color component to 0 or full intensity depending on which side
            // of the cutoff it falls.
            attr.SetThreshold(i, ColorAdjustType.Bitmap);
        }
        
        public static void SetImageColorTransparent(Color color, ref ImageAttributes attr) {
            if(attr == null)
                attr = new ImageAttributes();
            // Using the same color for the low and high keys makes only that exact color
            // transparent.
            attr.SetColorKey(color, color, ColorAdjustType.Bitmap);
        }
        
        public static void SetImageTransparence(float transparency, ref ImageAttributes attr) {
            // Only the alpha diagonal changes, so 0.5 halves every pixel's alpha and 1 leaves the
            // image unchanged.
            float[][] matrix = new float[5][] {
                new float[] {1, 0, 0, 0, 0},
                new float[] {0, 1, 0, 0, 0},
                new float[] {0, 0, 1, 0, 0},
                new float[] {0, 0, 0, transparency, 0}, 
                new float[] {0, 0, 0, 0, 1}
            };
            ColorMatrix colorMatrix = new ColorMatrix(matrix);
            // attr is not null-checked here, so a null attr throws.
            attr.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        
        public static void SetImageARGBScaling(float a, float r, float g, float b, ref ImageAttributes attr) {
            // Each channel is multiplied by its factor; for example r = 0.5 turns a red value of
            // 200 into 100.
            float[][] matrix = new float[5][] {
                new float[] {r, 0, 0, 0, 0},
                new float[] {0, g, 0, 0, 0},
                new float[] {0, 0, b, 0, 0},
                new float[] {0, 0, 0, a, 0}, 
                new float[] {0, 0, 0, 0, 1}
            };
            ColorMatrix colorMatrix = new ColorMatrix(matrix);
            attr.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        
        public static void SetImageRScaling(float r, ref ImageAttributes attr) {
            // Only red is scaled, and green, blue and alpha keep a factor of 1.
            float[][] matrix = new float[5][] {
                new float[] {r, 0, 0, 0, 0},
                new float[] {0, 1, 0, 0, 0},
                new float[] {0, 0, 1, 0, 0},
                new float[] {0, 0, 0, 1, 0}, 
                new float[] {0, 0, 0, 0, 1}
            };
            ColorMatrix colorMatrix = new ColorMatrix(matrix);
            attr.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        
        public static void SetImageGScaling(float g, ref ImageAttributes attr) {
            // Only green is scaled.
            float[][] matrix = new float[5][] {
                new float[] {1, 0, 0, 0, 0},
                new float[] {0, g, 0, 0, 0},
                new float[] {0, 0, 1, 0, 0},
                new float[] {0, 0, 0, 1, 0}, 
                new float[] {0, 0, 0, 0, 1}
            };
            ColorMatrix colorMatrix = new ColorMatrix(matrix);
            attr.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        
        public static void SetImageBScaling(float b, ref ImageAttributes attr) {
            // Only blue is scaled, and the result overwrites any earlier matrix on attr.
            float[][] matrix = new float[5][] {
                new float[] {1, 0, 0, 0, 0},
                new float[] {0, 1, 0, 0, 0},
                new float[] {0, 0, b, 0, 0},
                new float[] {0, 0, 0, 1, 0}, 
                new float[] {0, 0, 0, 0, 1}
            };
            ColorMatrix colorMatrix = new ColorMatrix(matrix);
            attr.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        
        #endregion <<<< UTILS
        
    }
}
