/*
 * Supplies radar setting values from the locally cached RadarSettingsDataLocal data set. It
 * reloads that set whenever the data cache reports it refreshed. It subscribes to the event
 * mediator when constructed and unsubscribes when disposed.
 */
using System;
using Torrimex.Navsuite.Data.LocalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.SettingsLoader;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class RadarLocalSettingsLoader : Torrimex.Toolkit.SettingsLoader.SettingsLoader
    {
        public RadarLocalSettingsLoader()
            : base()
        {
            // Loaded before subscribing, so _Settings is set before any refresh event can arrive.
            Initialize();

            EventMediatorFacade.Subscribe(this);
        }

        [EventHandler(typeof(CachedDataSetRefreshedEventArgs))]
        private void Instance_CachedDataSetRefreshed(string dataSetName)
        {
            // Refreshes of other data sets are ignored; the match is by full type name.
            if (dataSetName == typeof(RadarSettingsDataLocal).FullName)
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            // The as cast yields null if the cache returns a different type.
            _Settings = DataCache.Instance.GetDataSet(typeof(RadarSettingsDataLocal)) as RadarSettingsDataLocal;
        }

        [Disposable]
        private RadarSettingsDataLocal _Settings = null;

        /// <summary>
        /// Returns the default value when SettingToDownload is "default" in any letter case, so
        /// "Default" also selects it; otherwise returns the last set value. Exceptions are rethrown
        /// unchanged.
        /// </summary>
        public override string GetValue(string SettingsName)
        {
            try
            {
                String Download = _Settings.Setting.FindBySettingName(SettingsName).SettingToDownload;
                return (Download.ToLower().Equals("default")) ? _Settings.Setting.FindBySettingName(SettingsName).SettingDefaultValue : _Settings.Setting.FindBySettingName(SettingsName).SettingLastSetValue;
            }
            catch { throw; }
        }

        public override string GetLastSetValue(string SettingsName)
        {
            try
            {
                return _Settings.Setting.FindBySettingName(SettingsName).SettingLastSetValue;
            }
            catch { throw; }
        }

        public override string GetDefaultValue(string SettingsName)
        {
            try
            {
                return _Settings.Setting.FindBySettingName(SettingsName).SettingDefaultValue;
            }
            catch { throw; }
        }

        /// <summary>
        /// Unsubscribes before base disposal, so no refresh event reaches a disposed loader.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            EventMediatorFacade.Unsubscribe(this);

            base.Dispose(disposing);
        }
    }
}
