/*
 * Rename outcomes; OK is 0, the default value.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum RenamingResult
    {
        OK,
        DuplicateName,
        CannotRename
    }
}
