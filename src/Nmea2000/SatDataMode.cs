/*
 * Picks residuals before or after; values 0 to 3 fit in two bits.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public enum SatDataMode : byte {
		RangeResidualsBefore = 0x00,
		RangeResidualsAfter = 0x01,
		Error = 0x02,
		Null = 0x03
	}
}
