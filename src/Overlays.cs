/*
 * Integer overlay identifiers held as compile-time constants; being const, their values are copied
 * into each assembly that uses them when it is built.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    //chartpolygonstyles.xml
    [Obfuscation(Feature = "renaming")]
    public static class Overlays
    {
        /// <summary>
        /// Values are explicit and not contiguous, e.g. 187 has no name.
        /// </summary>
        public const int TidesCurrents = 183;
        public const int PortsMarinas = 184;
        public const int GMDSS = 185;
        public const int SAR = 186;
        public const int RoadsPOI = 188;
        public const int Photo = 192;
        public const int Terrain = 193;
        public const int Bathymetric = 194;
    }
}
