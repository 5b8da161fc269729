/*
 * Items are addressed by name; SetValue pairs a value with a range, and RangeChanged passes only a
 * range.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Radar {
	public interface IRangeRider {
		bool IsActive(string name);
		void Activate(string name, bool activate);
		void SetValue(string name, double _value, double range);
		void RangeChanged(double range);
	}
}
