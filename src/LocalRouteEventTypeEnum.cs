/*
 * Route event kinds numbered 0 to 10 by order; Add is 0 and CopiedHidden 10.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum LocalRouteEventTypeEnum
    {
        Add,
        Remove,
        Delete,
        Update,
        BeginEdit,
        EndEdit,
        BeginActive,
        EndActive,
        LegChanged,
        Unlink,
        CopiedHidden,
    }
}
