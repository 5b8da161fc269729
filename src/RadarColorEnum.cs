/*
 * Radar colour slots numbered by position in three runs: ten opaque target and zone colours, ten
 * transparent ones, then general display colours.
 */
using System;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public enum RadarColorEnum
    {
        AcquiredTarget,
        TracedTarget,
        DangerTarget,
        FailedTarget,
        LostTarget,
        OffScreenTarget,
        Settings,
        History,
        Selected,
        GuardZone1,

        /// <summary>
        /// Transparent slots start at 10, so each is its opaque partner plus 10, e.g. DangerTarget
        /// 2 and DangerTargetTransparent 12.
        /// </summary>
        AcquiredTargetTransparent,
        TracedTargetTransparent,
        DangerTargetTransparent,
        FailedTargetTransparent,
        LostTargetTransparent,
        OffScreenTargetTransparent,
        SettingsTransparent,
        HistoryTransparent,
        SelectedTransparent,
        GuardZoneTransparent,

        /// <summary>
        /// From 20 on no such offset holds; SafeZoneTransparent and GuardZone2Transparent appear
        /// among these later slots.
        /// </summary>
        Text,
        Range,
        Black,
        BlackTransparent,
        Heading,
        NorthIndicator,
        CPA,
        SafeZone,
        Rings,
        EBLVRM1,
        EBLVRM2,
        Boat,
        ActiveWaypoint,
        SafeZoneTransparent,
        GuardZone2,
        GuardZone2Transparent
    }
}
