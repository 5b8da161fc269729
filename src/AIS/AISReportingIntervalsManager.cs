/*
 * Picks how often an AIS target is expected to report, from its class, its speed over ground and,
 * for Class A, its navigation status and whether a rate of turn is known. Every branch sets an
 * interval, so the result is never null.
 */
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
	public static class AISReportingIntervalsManager
	{
		public static Duration? GetReportingInterval(IAISRemoteShipInfo ship)
		{
			Duration? answer = null;
			Geo.Speed shipSpeed = Geo.Speed.Zero;
			// A target with no ground vector counts as 0 knots, so it falls into the slowest band
			// of its class.
			if (ship.GroundVector.HasValue)
				shipSpeed = ship.GroundVector.Value.Speed;

			double shipSpeedKnots = shipSpeed.InKnots;
			switch (ship.AISClass)
			{
				case AISClass.AIS_CLASS_A:
					if (ship.NavigationStatus == AISNavigationStatus.MOORED || ship.NavigationStatus == AISNavigationStatus.AT_ANCHOR)
					{
						if (shipSpeedKnots <= 3.0)
							answer = Duration.Minutes(3.0);
						else
							answer = Duration.Seconds(10.0);
					}
					else
					{
						// Example: Class A underway at 18 knots with a rate of turn goes past the
						// 14 knot test to the 23 knot band and gets 2 seconds.
						if (shipSpeedKnots <= 14)
						{
							if (ship.RateOfTurn == null)
								answer = Duration.Seconds(10.0);
							else
								answer = Duration.Seconds(3.3);
						}
						else if (shipSpeedKnots <= 23)
						{
							if (ship.RateOfTurn == null)
								answer = Duration.Seconds(6.0);
							else
								answer = Duration.Seconds(2.0);
						}
						else
							answer = Duration.Seconds(2.0);
					}
					break;

				case AISClass.AIS_CLASS_B:
					if (shipSpeedKnots <= 2)
						answer = Duration.Minutes(3.0);
					else if (shipSpeedKnots <= 14)
						answer = Duration.Seconds(30.0);
					else if (shipSpeedKnots <= 23)
						answer = Duration.Seconds(15.0);
					else
						answer = Duration.Seconds(5.0);
					break;

				case AISClass.AIS_CLASS_B_CS:
					if (shipSpeedKnots <= 2)
						answer = Duration.Minutes(3.0);
					else
						answer = Duration.Seconds(30.0);
					break;

				case AISClass.AIS_AIDS_TO_NAVIGATION:
					answer = Duration.Minutes(3.0);
					break;

				// Any class not listed here gets 10 seconds.
				default:
					answer = Duration.Seconds(10.0);
					break;
			}
			return answer;
		}
	}
}
