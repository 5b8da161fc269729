/*
 * Brush choices: Common is 0, WhiteTransparent 1.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum RadarBrushes
    {
        Common,
        WhiteTransparent
    }
}
