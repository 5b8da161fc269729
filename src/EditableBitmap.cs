using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// A 32 bit ARGB bitmap whose pixels live in a pinned byte array, so that they can be edited directly.
    /// A view (see CreateView) shares the pixels of its owner: drawing to the view draws to the owner.
    /// </summary>
    public class EditableBitmap : IEditableBitmap, IDisposable
    {
        private const int PixelSize = 4;

        private EditableBitmap _Owner;
        private byte[] _Bits;
        private GCHandle _Handle;
        private int _Offset;
        private int _Stride;
        private Bitmap _Bitmap;

        public EditableBitmap(int width, int height)
        {
            _Owner = this;
            // Four bytes per pixel and no row padding, which keeps the stride a multiple of 4 as
            // GDI+ requires. Example: width 10 gives stride 40.
            _Stride = width * PixelSize;
            _Bits = new byte[_Stride * height];
            // Pinned so that the address handed to the Bitmap stays valid while the garbage
            // collector runs. Only the owner frees it.
            _Handle = GCHandle.Alloc(_Bits, GCHandleType.Pinned);
            _Bitmap = new Bitmap(width, height, _Stride, PixelFormat.Format32bppArgb, _Handle.AddrOfPinnedObject());
        }

        public EditableBitmap(Bitmap source)
            : this(source.Width, source.Height)
        {
            Bitmap = source;
        }

        private EditableBitmap(EditableBitmap owner, int offset, int width, int height)
        {
            _Owner = owner;
            _Bits = owner._Bits;
            _Stride = owner._Stride;
            _Offset = offset;
            // The view gets its own Bitmap over the owner's memory, using the owner's stride. It
            // allocates and pins nothing.
            _Bitmap = new Bitmap(width, height, _Stride, PixelFormat.Format32bppArgb, owner.BitPtr + offset);
        }

        /// <summary>
        /// Gets the bitmap; setting copies the given bitmap's pixels into this one (clipped to its size).
        /// </summary>
        public Bitmap Bitmap
        {
            get { return _Bitmap; }
            set
            {
                if (value == null || value == _Bitmap) return;
                using (Graphics g = Graphics.FromImage(_Bitmap))
                {
                    // SourceCopy replaces pixels, alpha included, instead of blending over what is
                    // already there.
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.DrawImage(value, new Rectangle(0, 0, value.Width, value.Height));
                }
            }
        }

        public IntPtr BitPtr
        {
            get { return _Owner._Handle.AddrOfPinnedObject() + _Offset; }
        }

        public byte[] Bits
        {
            get { return _Bits; }
        }

        public int Stride
        {
            get { return _Stride; }
        }

        public int PixelFormatSize
        {
            get { return PixelSize; }
        }

        public EditableBitmap Owner
        {
            get { return _Owner; }
        }

        public Bitmap Clone()
        {
            return _Bitmap.Clone(new Rectangle(0, 0, _Bitmap.Width, _Bitmap.Height), PixelFormat.Format32bppArgb);
        }

        public EditableBitmap CreateView(Rectangle viewArea)
        {
            // viewArea is in this bitmap's coordinates and is clipped to it. Example: in a 10
            // pixel wide owner, area (2, 3) starts at 3 * 40 + 2 * 4 = 128 bytes. Returns null
            // when nothing overlaps.
            viewArea.Intersect(new Rectangle(0, 0, _Bitmap.Width, _Bitmap.Height));
            if (viewArea.Width <= 0 || viewArea.Height <= 0) return null;
            return new EditableBitmap(_Owner, _Offset + viewArea.Y * _Stride + viewArea.X * PixelSize, viewArea.Width, viewArea.Height);
        }

        /// <summary>
        /// Copies the intersection area of img to this bitmap, its top left corner going to target's.
        /// The colours are ARGB values; a colour that is a key of colors is written as its value.
        /// </summary>
        public void FillArea(Bitmap img, Rectangle target, Rectangle intersection, ref Hashtable colors)
        {
            Rectangle area = Rectangle.Intersect(intersection, new Rectangle(0, 0, img.Width, img.Height));
            int width = Math.Min(area.Width, _Bitmap.Width - target.X);
            int height = Math.Min(area.Height, _Bitmap.Height - target.Y);
            // Negative target coordinates copy nothing. Width and height are clipped to what fits
            // from target onward.
            if (width <= 0 || height <= 0 || target.X < 0 || target.Y < 0) return;

            BitmapData data = img.LockBits(new Rectangle(area.X, area.Y, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                int[] row = new int[width];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, width);
                    for (int x = 0; x < width; x++)
                    {
                        // Keys must be boxed ints holding ARGB values; keys of any other type
                        // never match.
                        if (colors != null && colors.ContainsKey(row[x])) row[x] = (int)colors[row[x]];
                    }
                    Marshal.Copy(row, 0, BitPtr + (target.Y + y) * _Stride + target.X * PixelSize, width);
                }
            }
            finally
            {
                img.UnlockBits(data);
            }
        }

        public void Dispose()
        {
            _Bitmap.Dispose();
            // A view only disposes its Bitmap. The owner's pixels stay pinned until the owner is
            // disposed, and views must not be used after that.
            if (_Owner == this && _Handle.IsAllocated) _Handle.Free();
        }
    }
}
