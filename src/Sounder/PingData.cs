/*
 * Joins one ping's fixed-layout parts with variable-length arrays; it has no explicit layout
 * itself.
 */
using Torrimex.Navsuite.SounderCommon;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder {
	public struct PingData {
		public PingHeader PingHeader;
		public PingDetails PingDetails;
		public FishDetails FishDetails;
		public Fish[] Fish;
		public byte[] pData;
	}
}
