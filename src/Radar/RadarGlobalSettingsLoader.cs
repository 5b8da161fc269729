/*
 * A settings loader over the shared radar settings. Every lookup goes through one accessor
 * instance.
 */
using System;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.SharedLocalModules.Radar
{
    /// <summary>
    /// Loads settings from the global (shared by all nodes) radar settings
    /// </summary>
    public class RadarGlobalSettingsLoader : Torrimex.Toolkit.SettingsLoader.SettingsLoader
    {
        [Disposable]
        private RadarGlobalRadarSettingsAccessor _Accessor = new RadarGlobalRadarSettingsAccessor();

        public override string GetValue(string SettingsName)
        {
            // If the last set value is null or empty, the default value from the accessor is
            // returned instead.
            string value = GetLastSetValue(SettingsName);
            return string.IsNullOrEmpty(value) ? GetDefaultValue(SettingsName) : value;
        }

        public override string GetLastSetValue(string SettingsName)
        {
            return _Accessor.GetLastSetSetting(SettingsName);
        }

        public override string GetDefaultValue(string SettingsName)
        {
            return _Accessor.GetDefaultSetting(SettingsName);
        }
    }
}
