/*
 * Fluid kinds fit in four bits, up to 0x0F; byte values 7 to 12 have no named member.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000 {
	public enum FluidTypeEnum : byte {
		Fuel = 0x00,
		FreshWater = 0x01,
		WasteWater = 0x02,
		Live_Well = 0x03,
		Oil = 0x04,
		Sewage = 0x05,
		Reserved_1 = 0x06,
		Reserved_2 = 0x0D,
		Error = 0x0E, //Error
		Data_Not_Available = 0x0F
	}
}
