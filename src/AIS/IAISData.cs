using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    // Summary description for IAISData.
    // All derivatives of IAISData must implement the ID Property;
    [Obfuscation(Feature = "renaming")]
    public interface IAISData
    {
        // This is used to retrieve information from within the IAISData object prior to displaying the information
        // lt;--the ID needs to be a valid string which is used to identify the IAISData object in a Dictionary
        void Update(object data);

        /// <summary>
        /// A null ID throws when used as a Dictionary key, and two objects sharing one ID collide
        /// on the same entry.
        /// </summary>
        String ID { get; set; }
    }
}
