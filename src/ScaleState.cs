/*
 * Flags enum mixing bits and plain codes: Unknown, 0x003, equals Underscale | Overscale, while Min
 * and Max are 100 and 101.
 */
using System.Reflection;
namespace Torrimex.Navsuite.SharedLocalModules
{
    // Summary description for ScaleState.
    [System.Flags]
    [Obfuscation(Feature = "renaming")]
    public enum ScaleState
    {
        Normal = 0x000,
        Underscale = 0x001,
        Overscale = 0x002,
        Unknown = 0x003,
        Min = 0x064,
        Max = 0x065,
		LargerScaleAvailable = 0x008	// flag added

    }
}
