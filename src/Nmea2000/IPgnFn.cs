/*
 * One handler per read-only Pgn number: decoding and setting data take an NmeaMessage, while
 * encoding and acknowledging get only the sid byte and must work from the handler's own state.
 */
using System;
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public interface IPgnFn {
		UInt32 Pgn {
			get;
		}
		Boolean IsFastPacket {
			get;
			set;
		}
		Boolean Override {
			get;
			set;
		}
		int UpdatePeriod {
			get;
			set;
		}
		Boolean IsSingleFrame {
			get;
			set;
		}
		void PgnDecodeFn( NmeaMessage message );
		void PgnEncodeFn( Byte sid );
		void PgnSetDataFn( NmeaMessage message );
		void PgnAckFn( Byte sid );
	}
}
