using System;
using System.Collections.Generic;

namespace NavSdk
{
    /// <summary>
    /// List all merge options.
    /// </summary>
    [Flags]
    public enum NavMerge
    {
        /// <summary>
        /// Merge regular NOWRAD radar product with cells from the merged product.
        /// </summary>
        NAV_MERGE_NOWRAD = 0x00000001,
        /// <summary>
        /// Merge Wind arrows to NOWRAD merged radar product.
        /// </summary>
        NAV_MERGE_WINDS = 0x00000002
    }
}
