using System;
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// The four Get methods return subsets of the same entries: all, filtered, dangerous and in
    /// guard zone.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public interface IAISRemoteShipInfoList
    {
        // Get all entries in the list
        List<AISRemoteShipInfo> GetList();

        // Get all entries filtered by current filter parameters
        List<AISRemoteShipInfo> GetFilteredList();

        // Dangerous list
        List<AISRemoteShipInfo> GetDangerousList();

        // Ships In GuardZone List
        List<AISRemoteShipInfo> GetInGZList();

        // Update the given entry
        void Update(String key, object data);

        // Clear the history for the given entry
        void ClearHistory(String key);

        // Clear out all entries in the list
        void Clear();

        // Index into the list by a key and get the row associated with the key
        AISRemoteShipInfo this[String key]
        {
            // Keyed by the same string that Update and ClearHistory take.
            get;
            set;
        }
    }
}
