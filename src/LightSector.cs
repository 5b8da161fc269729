/*
 * Flags enum: each colour is one bit, so sectors combine with OR.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Summary description for LightSector.
    /// </summary>
    [System.Flags]
    [Obfuscation(Feature = "renaming")]
    public enum LightSector
    {
        None = 0,
        White = 1,
        Red = 2,
        Green = 4,
        /// <summary>
        /// All is 7, White | Red | Green.
        /// </summary>
        All = 7
    }
}
