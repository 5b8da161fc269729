/*
 * Navigation-terminated flag as a value from 0 to 3, fitting two bits.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public enum NavigationTerminated : byte {
		No = 0x00,
		Yes = 0x01,
		Error = 0x02, //Error
		NotAvailable = 0x03  //Binary 11 
	}
}
