using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Defines an interface to a bitmap that can be edited. Along with a few fundamental 
    /// draw operations, methods are provided that give ready to import pixel data.
    /// This interface reflects the Bitmap and BitmapView classes.
    /// </summary>
    public interface IEditableBitmap
    {
        /// <summary>
        /// Concrete data type of the actual editable bitmap.
        /// </summary>
        Bitmap Bitmap { get; set; }

        /// <summary>
        /// The pointer to the actual bitmap data (often used by external programs like LITE)
        /// and also using unsafe.
        /// </summary>
        IntPtr BitPtr { get; }

        /// <summary>
        /// Raw pixel bytes of the bitmap. A pixel starts at row times Stride plus column times
        /// PixelFormatSize. With a stride of 400 and 4-byte pixels, pixel (10, 2) starts at byte
        /// 2*400 + 10*4 = 840. Stride can exceed width times PixelFormatSize because rows are
        /// padded, so step between rows by Stride and never by width alone.
        /// </summary>
        byte[] Bits { get; }

        /// <summary>
        /// The line stride of the bitmap (often used inside loops that draw to pixel data directly).
        /// </summary>
        int Stride { get; }

        /// <summary>
        /// Returns the size of the pixel format (in bytes) of the underlying bitmap, for example
        /// RGB32 would produce a pixel format size of 4 bytes (RGB32 = 32 bits each uses 1 byte of memory).
        /// </summary>
        int PixelFormatSize { get; }

        /// <summary>
        /// Provides access to original edit bitmap in the case of a view - returns this if
        /// not a view.
        /// </summary>
        EditableBitmap Owner { get; }

        /// <summary>
        /// Clones this instance of EditableBitmap.
        /// </summary>
        /// <returns>
        /// Returns the new clone of this EditableBitmap object.
        /// </returns>
        Bitmap Clone();

        /// <summary>
        /// Creates a bitmap view, which provides a view into this instance of an EditableBitmap. If
        /// the BitmapView (or new BitmapView derived object) modifies the view the pixels are changed in the 
        /// original bitmap.
        /// </summary>
        /// <param name="viewArea">The viewport (clipping region).</param>
        /// <returns>Bitmap view.</returns>
        EditableBitmap CreateView(Rectangle viewArea);

        /// <summary>
        /// Draws the image into this instance of an EditableBitmap at the intersection area.
        /// The intersection area describes the rectangle we are copying from 
        /// (which has the true global coordiantes) and the target position is the top left corner
        /// of the area we want to copy the pixel data to.
        /// </summary>
        /// <param name="img">The image we want to copy in from.</param>
        /// <param name="target">The is the target (this rect describes the position of the bitmap relative to this bitmap instance).</param>
        /// <param name="intersection">The area we want to copy from, this area is relative to the img rect).</param>
        /// <param name="colors">Colours cannot appear in the bitmap, they are changed to the alternatives in this hashtable.</param>
        void FillArea(Bitmap img, Rectangle target, Rectangle intersection, ref Hashtable colors);
    }
}
