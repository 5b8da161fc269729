/*
 * Eight-byte ping details block with fields packed back to back by explicit offsets: two Int16
 * values, two bytes, then one Int16.
 */
using System;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder {
	[StructLayout( LayoutKind.Explicit )]
	public struct PingDetails {
		[FieldOffset( 0 )]
		public Int16 PingDetailVersion;

		[FieldOffset( 2 )]
		public Int16 Sequence;

		[FieldOffset( 4 )]
		public byte PingSource;

		[FieldOffset( 5 )]
		public byte BitsPerSample;

		[FieldOffset( 6 )]
		public Int16 MmPerSample;
	}
}
