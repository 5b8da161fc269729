/*
 * A packet header followed by its array of pings.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Sounder {
	public struct PingPacket {
		public PingPacketHeader Header;
		public PingData[] PingData;
	}
}
