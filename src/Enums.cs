using System;
using System.Reflection;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum HeadingSource
    {
        Unknown = 0,
        Sensor,
        COG,
        Radar
    }

    
    [Obfuscation(Feature = "renaming")]
    public enum DisplayLoopEnum : byte
    {
        /// <summary>
        /// Stored as a byte, with values running 0 to 6 in declared order.
        /// </summary>
        Current = (byte)0,
        OneHour,
        TwoHours,
        FourHours,
        EightHours,
        TwelveHours,
        Cancel
    }

    [Obfuscation(Feature = "renaming")]
    public enum ChartPalette
    {
        /// <summary>
        /// Value 1 is unused, so keep 0, 2 and 3 fixed; a cast of 1 gives no named palette.
        /// </summary>
        Bright = 0,
        Normal = 2,
        Dim = 3,
    }

    [Obfuscation(Feature="renaming")]
    public enum CoverageEnum : byte
    {
        Both=0,
        See = 1
    }

    /// <summary>
    /// Enum for Color
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public enum ColorEnum
    {
        AcquiredTarget,             //0, corresponds to colour index of display backcolor, this is the visable aqunited target colour, example green
        TracedTarget,               //1, corresponds to colour index of filament backcolor, this is the filled part of the target presentation, any colour
        LostTarget,                 //2 corresponds to colour index of target lost, example yellow
        OffScreenTarget,            //3, corresponds to colour index of target not in range, example blue
        FailedTarget,               //4, corresponds to colour index of LOST Target that is inside the 5 sweep lost not-show time 
        /// <summary>
        /// DangerTarget and OffScreenLost take 5 and 6 implicitly, and inserting a member above
        /// them shifts both.
        /// </summary>
        DangerTarget,
        OffScreenLost,
    }

    [Obfuscation( Feature = "renaming" )]
    public enum EBLEnum
    {
        First = 0,
        Second = 1,
        /// <summary>
        /// None sits at 100, clear of the index values.
        /// </summary>
        None = 100,
    }

    /// <summary>
    /// Define the detail level being dispalyed on Chart Area
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public enum ChartDetail
    {
        Base = 0,
        Standard = 1,
        Full = 2
    }

    [Obfuscation(Feature = "renaming")]
    public enum BathyModeEnum
    {
        /// <summary>
        /// Off is 0, so a default value means Off.
        /// </summary>
        Off = 0,
        WithLines,
        NoLines,
        Smooth,
    }
}
