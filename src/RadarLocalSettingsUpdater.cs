/*
 * Writes one radar setting's last-set value into the cached local radar settings data set, but
 * only while the node reports itself online. Update stores the name and value in instance fields,
 * then passes this object to the data cache, which calls back AccessCache with the data set, so
 * those fields carry state between the two calls. Other failures are published and reported as
 * false.
 */
namespace Torrimex.Navsuite.SharedLocalModules
{
    using System;
    using System.Data;
    using System.Threading;

    using Torrimex.Navsuite.DataCaching;
    using Torrimex.Navsuite.Data.LocalData;
    using Torrimex.Navsuite.ServerStatusTracking;
    using Torrimex.Toolkit.ExceptionManagement;

    [Serializable]
    public class RadarLocalSettingsUpdater : BaseCacheAccessor
    {
        #region Member Variables

        private string _SettingsValue = string.Empty;
        private string _SettingsName = string.Empty;

        #endregion

        #region Class Constructors

        public RadarLocalSettingsUpdater()
        {
            _RequiredDataSetName = "Torrimex.Navsuite.Data.LocalData.RadarSettingsDataLocal";
        }

        #endregion

        #region Public methods

        /// <summary>
        /// This method can be used to update radar settings
        /// </summary>
        /// <param name="settingsName">Setting name</param>
        /// <param name="_value">Setting value</param>
        /// <returns>Returns true if updating is successful else false</returns>
        public bool Update(string settingsName, string _value)
        {
            // When offline, false is returned without touching the cache or the stored fields.
            if (!NodeStatusRegister.Instance.Online)
            {
                return false;
            }

            try
            {
                // These must be set before AccessDataCache, because AccessCache reads them during
                // the callback.
                _SettingsName = settingsName;
                _SettingsValue = _value;

                DataCache.Instance.AccessDataCache(this);
            }
            catch (ThreadInterruptedException e)
            {
                // Thread interruption and abort are rethrown rather than caught by the general
                // handler below.
                throw e;
            }
            catch (ThreadAbortException ae)
            {
                throw ae;
            }
            catch (System.Exception e)
            {
                ExceptionManager.Publish(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Access cache
        /// </summary>
        /// <param name="dataSet">dataSet</param>
        public override object AccessCache(DataSet dataSet)
        {
            // An empty name skips the write, so a new instance with default fields changes
            // nothing.
            if (_SettingsName != string.Empty)
            {
                RadarSettingsDataLocal localcache = dataSet as RadarSettingsDataLocal;
                localcache.Setting.FindBySettingName(_SettingsName).SettingLastSetValue = _SettingsValue;
            }

            // Update ignores this result and returns true once the cache access completes without
            // an exception.
            return null;
        }

        #endregion
    }
}
