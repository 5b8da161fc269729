/*
 * Exposes a read-only byte instance number, so it ranges from 0 to 255.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public interface IInstance {
		byte Instance {
			get;
		}
	}
}
