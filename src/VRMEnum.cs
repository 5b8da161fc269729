/*
 * First is 0, Second 1, and None explicitly 100.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // Summary description for VRMEnum.
    [Obfuscation(Feature = "renaming")]
    public enum VRMEnum
    {
        First,
        Second,
        None = 100
    }
}
