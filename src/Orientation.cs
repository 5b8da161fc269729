/*
 * Display orientations; None is 0 and so the default.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // used in PpiSettings
    [Obfuscation(Feature = "renaming")]
    public enum Orientation
    {
        None,
        NorthUp,
        HeadUp,
        CourseUp
    }
}
