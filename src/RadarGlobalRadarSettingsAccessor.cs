using System.Threading;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Provides a simplified, 'singleton' way of accessing radar
    /// settings for different pieces of software
    /// </summary>
    public class RadarGlobalRadarSettingsAccessor : DisposableBase
    {
        /// <summary>
		/// Instance of the GlobalData settings
		/// </summary>
		[Disposable]
		private RadarSettingsData _Settings = null;

        /// <summary>
        /// Constructor, initialises the class
        /// </summary>
        public RadarGlobalRadarSettingsAccessor()
        {
            // Load the settings before subscribing, so a refresh event never arrives before
            // _Settings has its first value.
            Initialize();
            EventMediatorFacade.Subscribe(this);
        }

        /// <summary>
        /// CachedDataSetRefreshed event handler. Reacts when the radar settings dataset is changed.
        /// </summary>
        /// <param name="dataSetName"></param>
        [EventHandler(typeof(CachedDataSetRefreshedEventArgs))]
        private void Instance_CachedDataSetRefreshed(string dataSetName)
        {
            // If the refresh is for radar settings, just reinitialize the object...
            if (dataSetName == typeof(RadarSettingsData).FullName) { Initialize(); }
        }

        /// <summary>
        /// Initialises the internal settings variable
        /// </summary>
        private void Initialize()
        {
            // The as cast leaves _Settings null if the cached dataset is missing or of another
            // type, and both getters then return their empty result.
            _Settings = DataCache.Instance.GetDataSet(typeof(RadarSettingsData)) as RadarSettingsData;
        }

        /// <summary>
        /// Dispose the unmanaged resources and release managed resources references 
        /// to help with garbage collection.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribe before base disposal so no refresh handler calls Initialize during or
            // after it.
            EventMediatorFacade.Unsubscribe(this);
            base.Dispose(disposing);
        }


        /// <summary>
        /// Returns the radar setting default value of the given setting
        /// </summary>
        /// <param name="settingName">The name of the setting for which to return the value</param>
        /// <returns>The radar setting default value of the given setting</returns>
        public string GetDefaultSetting(string settingName)
        {
            // Offline gives the same empty string as an unknown setting, so callers cannot tell
            // the two apart.
            if (!NodeStatusRegister.Instance.Online)
                return string.Empty;

            if (_Settings == null)
                return string.Empty;

            try
            {
                // Fetch the settings row...
                RadarSettingsData.SettingRow row;
                // Initialize replaces the dataset reference rather than changing it, so this locks
                // only the instance read here.
                lock (_Settings)
                {
                    row = _Settings.Setting.FindBySettingName(settingName);
                }

                // If a row was returned, return the value, otherwise return an empty string...
                return row != null ? row.SettingDefaultValue : string.Empty;
            }
            catch (ThreadInterruptedException)
            {
                // Thread interruption and abort are rethrown so thread shutdown is not swallowed;
                // any other failure becomes an empty string.
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the radar setting last set value of the given setting
        /// </summary>
        /// <param name="settingName">The name of the setting for which to return the value</param>
        /// <returns>The radar setting last set value of the given setting</returns>
        public string GetLastSetSetting(string settingName)
        {
            // Unlike GetDefaultSetting, every failure path here yields null, not an empty string.
            if (!NodeStatusRegister.Instance.Online)
                return null;

            if (_Settings == null)
                return null;

            try
            {
                // Fetch the settings row...
                RadarSettingsData.SettingRow row;
                lock (_Settings)
                {
                    row = _Settings.Setting.FindBySettingName(settingName);
                }

                // If a row was returned, return the value, otherwise return null...
                return row != null ? row.SettingLastSetValue : null;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch
            {
                return null;
            }
        }
    }
}
