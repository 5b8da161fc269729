/*
 * Sixteen-byte ping header: three Int32 values at offsets 0, 4 and 8, then four single bytes
 * filling offsets 12 to 15.
 */
using System;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder {
	[StructLayout( LayoutKind.Explicit )]
	public struct PingHeader {
		[FieldOffset( 0 )]
		public Int32 Range;

		[FieldOffset( 4 )]
		public Int32 NumberOfSamples;

		[FieldOffset( 8 )]
		public Int32 Depth;

		[FieldOffset( 12 )]
		public byte Frequency;

		[FieldOffset( 13 )]
		public byte NoiseFloor;

		[FieldOffset( 14 )]
		public byte MaxAmplitude;

		[FieldOffset( 15 )]
		public byte DepthStatus;
	}
}
