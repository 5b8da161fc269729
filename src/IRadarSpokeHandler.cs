namespace Torrimex.Navsuite.SharedLocalModules
{
    // move the spokehandler interface here so it can be
    // shared by other applications such as the simulator
    public interface IRadarSpokeHandler
    {
        void Attach(ISpokeProcessor processor);
        void Detach(ISpokeProcessor processor);

        bool Initialize();
        bool LoggingEnabled { get; set; }
        bool ProcessSpokes { get; set; }
        void Resume();
        void ShutDown();
        void Suspend();
        bool UseSpokePacketBuffer { get; set; }
        /// <summary>
        /// ProcessSpokePacket takes a parsed packet, while Enqueue below takes raw bytes.
        /// </summary>
        void ProcessSpokePacket(SpokePacket packet);

        // Enqueue spoke packets
        void Enqueue(object sender, byte[] packetBuf);

        void ClearAllPPIs();
        /// <summary>
        /// Target has this same interface type, so handlers can point to one another.
        /// </summary>
        IRadarSpokeHandler Target { get; set; }

        double OverscanFactor { get; }
    }
}
