/*
 * Picks great-circle or rhumb-line calculation; values 0 to 3 fit in two bits.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public enum CalculationType : byte {
		GreatCircleCalc = 0x00,
		RhumbLineCalc = 0x01,
		Error = 0x02,
		Null = 0x03
	}
}
