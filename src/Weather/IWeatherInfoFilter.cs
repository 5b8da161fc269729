using System;
using Torrimex.Navsuite.Geo;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.Weather {
	/// <summary>
	/// Filters form a chain through NextFilter; Filter must always assign the out name, even when
	/// returning null.
	/// </summary>
	[global::System.Reflection.Obfuscation(Feature = "renaming")]
	public interface IWeatherInfoFilter {
		/// <summary>
		/// Next filter 
		/// </summary>
		void NextFilter(IWeatherInfoFilter next);
		/// <summary>
		/// Apply filter
		/// </summary>
		/// <param name="pos">Position</param>
		/// <param name="set">Setting</param>
		/// <param name="context">Globe context</param>
		/// <param name="name">Name of hint for the weather SO</param>
		String Filter(GlobePoint pos, IWeatherSettings set, IGlobeContext context, out String name);
	}
}
