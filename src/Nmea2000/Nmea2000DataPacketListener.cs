/*
 * Serves as a base for classes that react to NMEA 2000 traffic. Register hooks both virtual
 * handlers onto the static SimNetMulticastEvents, and Unregister detaches them. Subclasses
 * override only the handler they need, and the defaults ignore the message.
 */
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public abstract class Nmea2000DataPacketListener
    {
        protected virtual void OnFastPacketReceived(NmeaMessage nmeaMessage)
        {
        }

        protected virtual void OnSinglePacketReceived(NmeaMessage nmeaMessage)
        {
        }
        
        /// <summary>
        /// Each call adds another subscription, so calling Register twice makes every handler run
        /// twice per message until Unregister is called twice.
        /// </summary>
        public void Register()
        {
            SimNetMulticastEvents.FastPacketReceived += OnFastPacketReceived;
            SimNetMulticastEvents.SingleFrameReceived += OnSinglePacketReceived;
        }

        public void Unregister()
        {
            SimNetMulticastEvents.FastPacketReceived -= OnFastPacketReceived;
            SimNetMulticastEvents.SingleFrameReceived -= OnSinglePacketReceived;
        }
    }
}
