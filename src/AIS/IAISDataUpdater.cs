using System.Reflection;
using Torrimex.Navsuite.SharedLocalModules.AIS;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    // Summary description for AISDataUpdater.
    // This is the base class for all AISDataUpdaters. We can have some helper member functions and properties here
    [Obfuscation(Feature = "renaming")]
    interface IAISDataUpdater
    {
        // Source and Next properties are vital to the working of the AIS code
        // They are used to form a chain of updaters to transform the messages from the ships

        AISRemoteShipInfo Source
        {
            get;
            set;
        }
        /// <summary>
        /// Updaters are linked through Next; the chain must not loop back on itself, or passing
        /// Update along it would never finish. Source is the ship record being transformed.
        /// </summary>
        IAISDataUpdater Next
        {
            get;
            set;
        }

        // The update member function is called on all updaters in the chain so that they run their custom
        // algorithms.
        void Update(object data); // lt;--This is the only member function to be implemented by derived classs
    }
}
