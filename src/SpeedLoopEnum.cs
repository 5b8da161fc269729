using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // Enumeration used to inform the UI which loop button was pressed
    [Obfuscation(Feature = "renaming")]
    public enum SpeedLoopEnum : byte
    {
        Slow = 0,
        Medium,
        Fast,
        /// <summary>
        /// Cancel is 3, after the three speeds Slow 0, Medium 1 and Fast 2.
        /// </summary>
        Cancel
    }
}
