using System;

namespace Torrimex.Navsuite.SharedLocalModules.Radar
{
    /// <summary>
    /// Stores the range rider values (a control value kept for each range) in the global radar settings
    /// </summary>
    [Serializable]
    public class RangeRiderUpdater : RadarGlobalSettingsUpdater
    {
    }
}
