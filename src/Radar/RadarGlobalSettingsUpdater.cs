/*
 * Writes one radar setting into the shared RadarSettingsData set. Update stores the request in
 * fields and passes this object to DataCache.Instance.AccessDataCache, and AccessCache then reads
 * those fields. Because the request lives in fields, an instance carries only one update at a
 * time.
 */
using System;
using System.Data;
using System.Threading;

using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Navsuite.SharedLocalModules.Radar
{
    /// <summary>
    /// Updates the global (shared by all nodes) radar settings
    /// </summary>
    [Serializable]
    public class RadarGlobalSettingsUpdater : BaseCacheAccessor
    {
        private string _SettingsName = string.Empty;
        private string _SettingsValue = string.Empty;
        private bool _AsDefault = false;

        public RadarGlobalSettingsUpdater()
        {
            // This names the data set the accessor works on, which is the same type AccessCache
            // casts to.
            _RequiredDataSetName = typeof(RadarSettingsData).FullName;
        }

        /// <summary>
        /// Sets the last set value of a radar setting, and its default value too when asDefault is true
        /// </summary>
        /// <returns>Returns true if updating is successful else false</returns>
        public bool Update(string settingsName, string value, bool asDefault)
        {
            // When this node is offline, nothing is written and false is returned.
            if (!NodeStatusRegister.Instance.Online)
            {
                return false;
            }

            try
            {
                // These fields must be set before the cache call, because AccessCache reads them
                // rather than taking arguments.
                _SettingsName = settingsName;
                _SettingsValue = value;
                _AsDefault = asDefault;

                DataCache.Instance.AccessDataCache(this);
            }
            catch (ThreadInterruptedException)
            {
                // Interrupt and abort are rethrown so the thread still stops. Any other exception
                // is published and reported as false.
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
                return false;
            }

            return true;
        }

        public override object AccessCache(DataSet dataSet)
        {
            RadarSettingsData settings = dataSet as RadarSettingsData;
            // If the data set is missing or the name is unknown, nothing changes, and Update still
            // returns true.
            RadarSettingsData.SettingRow row = settings == null ? null : settings.Setting.FindBySettingName(_SettingsName);
            if (row != null)
            {
                row.SettingLastSetValue = _SettingsValue;
                // With asDefault set, the default value is also replaced by the new value.
                if (_AsDefault) row.SettingDefaultValue = _SettingsValue;
            }

            return null;
        }
    }
}
