/*
 * Keeps AIS settings in an XML file under the Ecdis data directory. Loading creates and saves
 * defaults when the file is missing; otherwise it deserializes the file into a new object.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.SerializationUtility;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.NavsuiteSetup;
using Torrimex.Navsuite.MiscCollections;
using Torrimex.Navsuite.SettingsLoader;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISSettingsManager
    {
        private string _SettingsPath;

        public AISSettingsManager()
        {
            // The path is fixed when the manager is built; both save and load use it.
            _SettingsPath = Path.Combine(
                DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.Ecdis),
                "AISSettings.xml");
        }

        public void SaveSettings(IAISSettings settings)
        {
            if (string.IsNullOrEmpty(_SettingsPath))
            {
                File.Create(_SettingsPath);
                File.SetAttributes(_SettingsPath, FileAttributes.Normal);
            }

            // The writer replaces any existing file content.
            XmlTextWriter writer = new XmlTextWriter(
                _SettingsPath, Encoding.UTF8);

            writer.Formatting = Formatting.Indented;
            writer.Indentation = 2;
            // The serializer is typed to AISSettings, so the settings passed in must be an
            // AISSettings at run time for Serialize to write them.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AISSettings));

            xmlSerializer.Serialize(writer, settings);
            writer.Close();
        }

        /// <summary>
        /// Load AIS Settings, the Settings file will be generated, with default values,
        /// if it doesn't exist.
        /// </summary>
        /// <param name="settings"></param>
        ///<returns>true is successful, otherwise false</returns>
        public bool LoadSettings(ref AISSettings settings)
        {
            // Any exception, including an unreadable file or a failed save, makes this return
            // false. If reading fails, settings is left as it was; if only the save fails, it has
            // already been reset to defaults.
            try
            {
                if (string.IsNullOrEmpty(_SettingsPath))
                    throw new ApplicationException("Weather Settings Path is null.");
                if (!File.Exists(_SettingsPath))
                {
                    // Settings must be non-null here. It is reset in place and then written, so
                    // the next load reads the file.
                    settings.SetToDefault();
                    this.SaveSettings(settings);
                }
                else
                {
                    byte[] xml = File.ReadAllBytes(_SettingsPath);
                    XmlSerializer ser = new XmlSerializer(typeof(AISSettings));

                    // This replaces the caller's object with the deserialized one, which is why
                    // the parameter is passed by ref.
                    settings = (AISSettings)ser.Deserialize(new MemoryStream(xml));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
