/*
 * Simulated motion callbacks: a position with ground and water vectors, or a heading angle.
 */
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules.PositionGen {
	public delegate void SimPositionChangedHandler(GlobePoint pos, Vector ground, Vector water);
	public delegate void SimHeadingChangedHandler(Angle heading);
}
