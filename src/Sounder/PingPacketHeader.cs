/*
 * Eight-byte packet header laid out by explicit offsets with no gaps.
 */
using System;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder {
	[StructLayout( LayoutKind.Explicit )]
	public struct PingPacketHeader {
		[FieldOffset( 0 )]
		public Int16 Version;

		[FieldOffset( 2 )]
		public Int16 ServerID;

		[FieldOffset( 4 )]
		public byte NetworkByteOrder;

		/// <summary>
		/// Stored as a byte, so a header can count at most 255 pings.
		/// </summary>
		[FieldOffset( 5 )]
		public byte NumPings;

		[FieldOffset( 6 )]
		public Int16 PingMaxLength;
	}
}
