/*
 * Persists chart overlay on/off choices as XML in a single list of overlay IDs. The sign of each
 * ID encodes its state: positive means enabled, negative means disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    [Serializable]
    public class ChartOverlaySettings
    {
        public List<int> VADs;

        /// <summary>
        /// Drops any existing entry for the ID in either sign, then appends the new one; for
        /// example, Set(5, false) on [5, 7] gives [7, -5].
        /// </summary>
        public void Set(int vad, bool enabled)
        {
            VADs.Remove(vad);
            VADs.Remove(-vad);
            VADs.Add(enabled ? vad : -vad);
        }

        public IEnumerable<int> GetEnabled()
        {
            foreach (int vad in VADs)
            {
                if (vad > 0)
                    yield return vad;
            }
        }

        /// <summary>
        /// Yields the disabled IDs back as positive numbers, in list order.
        /// </summary>
        public IEnumerable<int> GetDisabled()
        {
            foreach (int vad in VADs)
            {
                if (vad < 0)
                    yield return -vad;
            }
        }

        public void Save(String path)
        {
            XmlSerializer serializer = new XmlSerializer(GetType());
            XmlWriter writer = XmlWriter.Create(path);
            serializer.Serialize(writer, this);
            writer.Close();
        }

        /// <summary>
        /// A missing file yields defaults instead of an error: every listed overlay is enabled
        /// except Bathymetric, which is stored negated.
        /// </summary>
        public static ChartOverlaySettings Load(String path)
        {
            if (File.Exists(path))
            {
                XmlReader reader = XmlReader.Create(path);
                XmlSerializer serializer = new XmlSerializer(typeof(ChartOverlaySettings));

                ChartOverlaySettings settings = (ChartOverlaySettings)serializer.Deserialize(reader);
                reader.Close();
                return settings;
            }
            else
            {
                return new ChartOverlaySettings() { 
                    VADs = new List<int> {Overlays.TidesCurrents, Overlays.PortsMarinas, Overlays.GMDSS, Overlays.SAR, Overlays.RoadsPOI, Overlays.Photo, Overlays.Terrain, -Overlays.Bathymetric} 
                };
            }
        }
    }
}
