/*
 * Event payload that passes the boat visibility flag and a settings ID, in that order, to the
 * publishable base as an object array.
 */
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Serializable()]
    public class ShowBoatEventArgs : PublishableEventArgs
    {
        public ShowBoatEventArgs(bool showBoat, string settingsID)
            : base(new object[] { showBoat, settingsID })
        {
        }
    }
}
