/*
 * Stores the weather settings as indented UTF-8 XML in the current schema's user-settings folder
 * and reads them back. LoadSettings writes defaults when the file is missing; otherwise it
 * deserializes the file with DTDs prohibited, and it reports any failure as false.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite.SharedLocalModules.Weather;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class WeatherSettingsManager
    {
        /// <summary>
        /// Both paths are fixed at construction from the user-settings folder current at that
        /// moment.
        /// </summary>
        private string _SettingsPath;
        private string _QuickCombosSettingsPath;

        public WeatherSettingsManager()
        {
            _SettingsPath = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.UserSettings), "WeatherSettings.xml");
            _QuickCombosSettingsPath = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.UserSettings),"WeatherQuickCombosSettings.xml");
        }

        /// <summary>
        /// Saves weather settings.
        /// </summary>
        /// <param name="settings">Weather settings.</param>
        public void SaveSettings(IWeatherSettings settings)
        {
            //Because sometimes the CurrentAppSettings.xml file could not find and so _SettingsPath should be ""
            //to resolve this issiue the below code add
            if(string.IsNullOrEmpty(_SettingsPath))
            {
                File.Create(_SettingsPath);
                File.SetAttributes(_SettingsPath, FileAttributes.Normal);
            }

            // XmlTextWriter creates the file or overwrites an existing one, so each save replaces
            // the whole document.
            XmlTextWriter writer = new XmlTextWriter(_SettingsPath, Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;//Just for human readable
            writer.Indentation = 2;

            // The serializer is bound to LocalWeatherSettings, so a settings object of any other
            // IWeatherSettings type makes Serialize throw InvalidOperationException.
            XmlSerializer serial = new XmlSerializer(typeof(LocalWeatherSettings));
            serial.Serialize(writer, settings);

            writer.Close();
        }

        /// <summary>
        /// Loads weather settings.
        /// </summary>
        /// <param name="settings">Weather settings.</param>
        /// <returns>Loading status.</returns>
        public bool LoadSettings(ref LocalWeatherSettings settings)
        {
            try
            {
                if(string.IsNullOrEmpty(_SettingsPath))
                    throw new ApplicationException("Weather Settings Path is null.");
                // A missing file is not an error: settings is reset to defaults, saved, and true
                // is returned, which requires a non-null settings argument.
                if (!File.Exists(_SettingsPath))
                {
                    settings.SetToDefault();
                    SaveSettings(settings);
                }
                else
                {
                    // The file is read fully into memory before parsing. With DTD processing
                    // prohibited and no resolver, a document with a DOCTYPE throws XmlException
                    // and yields false.
                    byte[] buffer = File.ReadAllBytes(_SettingsPath);
                    XmlSerializer serial = new XmlSerializer(typeof(LocalWeatherSettings));
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(new MemoryStream(buffer), readerSettings))
                    {
                        // The caller's reference is replaced only when deserialization succeeds;
                        // on failure it keeps its earlier object.
                        settings = (LocalWeatherSettings)serial.Deserialize(reader);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }                
    }
}
