using System;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.Common.UnitConversion.Constants;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// The radar range scale: the valid ranges (in meters) are the steps of the scale in the current large distance unit
	/// </summary>
	public static class RangeInfo
	{
		/// <summary>
		/// Range steps in the current large distance unit. The searches below rely on this
		/// ascending order.
		/// </summary>
		private static readonly double[] _Steps = { 0.125, 0.25, 0.5, 0.75, 1, 1.5, 2, 3, 4, 6, 8, 12, 16, 24, 36, 48, 64, 72, 96 };
		/// <summary>
		/// Index 7 is 3 units: 5556 m in nautical miles.
		/// </summary>
		private const int DefaultStep = 7;
		/// <summary>
		/// 1% slack lets ranges that differ from a step only by rounding count as that step.
		/// </summary>
		private const double Tolerance = 0.01;

		private static double UnitInMeters(DistanceUnitsLarge unit)
		{
			switch (unit)
			{
				case DistanceUnitsLarge.Miles: return 1609.344;
				case DistanceUnitsLarge.Kilometers: return 1000.0;
				default: return 1852.0;
			}
		}

		private static double CurrentUnitInMeters()
		{
			DistanceUnitsLarge unit;
			string current = NauticalFormatProvider.Instance.GetUnitInfo("DistanceLarge").CurrentDisplayUnit;
			// A unit name that fails to parse falls back to nautical miles.
			return UnitInMeters(Enum.TryParse(current, out unit) ? unit : DistanceUnitsLarge.NauticalMiles);
		}

		private static double Step(int index, double unit)
		{
			return _Steps[index] * unit;
		}

		public static double GetDefaultRangeInMeters()
		{
			return Step(DefaultStep, CurrentUnitInMeters());
		}

		/// <summary>
		/// The largest valid range not over the given one (the smallest range if none)
		/// </summary>
		public static double GetValidRange(double rangeInMeters)
		{
			double unit = CurrentUnitInMeters();
			// For example, 5520 m in nautical miles: 5520 × 1.01 = 5575 ≥ 5556, so 3 NM is
			// returned.
			for (int i = _Steps.Length - 1; i > 0; i--)
				if (Step(i, unit) <= rangeInMeters * (1 + Tolerance)) return Step(i, unit);
			return Step(0, unit);
		}

		public static double GetValidDownRange(double rangeInMeters)
		{
			return GetValidRange(rangeInMeters);
		}

		/// <summary>
		/// The smallest valid range not under the given one (the largest range if none)
		/// </summary>
		public static double GetValidUpRange(double rangeInMeters)
		{
			double unit = CurrentUnitInMeters();
			for (int i = 0; i < _Steps.Length - 1; i++)
				if (Step(i, unit) >= rangeInMeters * (1 - Tolerance)) return Step(i, unit);
			return Step(_Steps.Length - 1, unit);
		}

		public static double GetNextUpRange(double rangeInMeters)
		{
			// The 2% push skips the current step: 3 NM gives 5667 m, so 4 NM (7408 m) is returned.
			return GetValidUpRange(rangeInMeters * (1 + 2 * Tolerance));
		}

		public static double GetNextDownRange(double rangeInMeters)
		{
			// Here 3 NM gives 5445 m, so 2 NM (3704 m) is returned.
			return GetValidRange(rangeInMeters * (1 - 2 * Tolerance));
		}

		/// <summary>
		/// The valid range of the new unit's scale nearest to the given range
		/// </summary>
		public static double GetValidRangeForChangedUnit(DistanceUnitsLarge changedUnits, double rangeInMeters)
		{
			double unit = UnitInMeters(changedUnits);
			int nearest = 0;
			for (int i = 1; i < _Steps.Length; i++)
				if (Math.Abs(Math.Log(Step(i, unit) / rangeInMeters)) < Math.Abs(Math.Log(Step(nearest, unit) / rangeInMeters))) nearest = i;
			return Step(nearest, unit);
		}
	}
}
