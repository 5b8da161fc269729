/*
 * User-object event kinds 0 to 5, matching the route events' first six names and values.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum LocalUserObjectEventTypeEnum
    {
        Add,
        Remove,
        Delete,
        Update,
        BeginEdit,
        EndEdit,
    }
}
