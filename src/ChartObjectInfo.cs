/*
 * Holds pictures, long and short text and a Guid for one chart object, with empty strings and no
 * pictures by default.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class ChartObjectInfo
    {
        public System.Drawing.Bitmap[] Pictures = null;
        public string LongInfo = string.Empty;
        public string ShortInfo = string.Empty;
        public Guid ID;
    }
}
