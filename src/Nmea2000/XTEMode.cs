/*
 * Values 0 to 6 fit in three bits, with Error at 5.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public enum XTEMode : byte {
		Autonomous = 0x00,
		Differential = 0x01,
		Estimated = 0x02,
		Simulator = 0x03,
		Manual = 0x04,
		Error = 0x05, //Error
		NotAvailable = 0x06
	}
}
