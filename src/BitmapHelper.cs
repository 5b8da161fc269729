/*
 * Copies pixel bytes row by row between locked bitmap memory and a byte array packed with no gaps
 * between rows. Each row is copied separately because Stride can be wider than the packed row.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Copies the pixel data of locked bitmap data to and from a packed array (no stride padding)
    /// </summary>
    public static class BitmapHelper
    {
        public static void ReadBmpData(BitmapData bmpData, byte[] data, int bytesPerPixel, int width, int height)
        {
            // For example, width 10 at 3 bytes per pixel gives 30 bytes per row, so row 2 sits at
            // offset 60 in data and at Scan0 + 2 × Stride in the bitmap.
            int rowLength = width * bytesPerPixel;
            for (int row = 0; row < height; row++)
            {
                // The cast to long keeps row × Stride from overflowing an int.
                Marshal.Copy(new IntPtr(bmpData.Scan0.ToInt64() + (long)row * bmpData.Stride), data, row * rowLength, rowLength);
            }
        }

        public static void WriteBmpData(BitmapData bmpData, byte[] data, int bytesPerPixel, int width, int height)
        {
            int rowLength = width * bytesPerPixel;
            for (int row = 0; row < height; row++)
            {
                Marshal.Copy(data, row * rowLength, new IntPtr(bmpData.Scan0.ToInt64() + (long)row * bmpData.Stride), rowLength);
            }
        }
    }
}
