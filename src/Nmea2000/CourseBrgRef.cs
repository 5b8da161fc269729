/*
 * True or magnetic reference as a value from 0 to 3, fitting two bits.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public enum CourseBrgRef : byte {
		True = 0x00,
		Mag = 0x01,
		Error = 0x02, //Error
		Null = 0x03  //Binary 11 
	}

}
