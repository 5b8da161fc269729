/*
 * Fixed byte layouts for fish detection data, placed by explicit field offsets.
 */
using Torrimex.Navsuite.UDPChannelDataListener;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder {
	[StructLayout( LayoutKind.Explicit )]
	public struct FishDetails {
		/// <summary>
		/// Marshaled inline as 72 bytes, so NumFish starts at offset 72 and the marshaled struct
		/// spans 76 bytes.
		/// </summary>
		[FieldOffset( 0 )]
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 72 )]
		public byte[] Fish;

		[FieldOffset( 72 )]
		public int NumFish;
	}

	[StructLayout( LayoutKind.Explicit )]
	public struct FishEx {
		[FieldOffset( 0 )]
		public int Depth;

		[FieldOffset( 4 )]
		public FishSizeEnum FishSize;

		[FieldOffset( 8 )]
		public FishFrequencyEnum FishFrequency;
	}
}
