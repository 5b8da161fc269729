/*
 * Range and bearing display modes; NotShown is 0, so it is the default.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // used in UserObjectSettings
    [Obfuscation(Feature = "renaming")]
    public enum RangeBearingMode
    {
        NotShown,
        FromBoat,
        PointToPoint,
    }
}
