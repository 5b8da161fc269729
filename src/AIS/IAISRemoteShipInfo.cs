using System;

using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Quantities;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public interface IAISRemoteShipInfo : IAISData
    {
        // Position Report (including Base station and SarAircraft)
        // Class A, Class B Position report
        bool PositionAccuracy { get; set; }
        // Trail of position reports of this ship
        GlobePoint[] Positions { get; }

        // Class Info
        // This needs to be outside type-specific data due to specification of AIS Alarms 
        // description of which types have to be yield alarm
        AISClass AISClass { get; set; } // This property identifies the specific AISClass that this ship information data refers to
        
        // Class Independent
        DateTime UpdateTime { get; set; }		// Time when last AIS Message received
        int UpdateInterval { get; set; }		// Interval in seconds between AIS Messages
        /// <summary>
        /// CPA and TCPA are get-only and nullable, so callers must handle a missing value before
        /// comparing against alarm thresholds.
        /// </summary>
        Distance? CPA { get; }					// Closet point of approach
        Duration? TCPA { get; }				// Time to Closest point of approach

        // Position Info
        // This is UI specific for rendering AIS symbols and alarms
        Angle? TrueHeading { get; set; }
        /// <summary>
        /// Position is nullable while Distance and Bearing below are not; check Position before
        /// relying on those two.
        /// </summary>
        GlobePoint? Position { get; set; }
        Vector? GroundVector { get; set; }
        Distance Distance { get; }			// The distance from our current GPS position to this ship
        Angle Bearing { get; }				// The Bearing from our GPS position to this ships current position

        // Static Info
        AISShipType ShipType { get; set; }
        AISNavigationStatus NavigationStatus { get; set; }
        string Name { get; set; }
        /// <summary>
        /// IMO is int?, so an absent number stays distinguishable from 0.
        /// </summary>
        int? IMO { get; set; }
        string Callsign { get; set; }

        // Voyage-related Info
        string Destination { get; set; }
        /// <summary>
        /// ETA is a plain DateTime with no null state, unlike the nullable dimensions below.
        /// </summary>
        DateTime ETA { get; set; }			// AIS Style Estimated Time of Arrival
        double? ShipLength { get; set; }
        double? ShipBeam { get; set; }
        double? Draft { get; set; }

        // Turn rate as receievd from the ship
        double? RateOfTurn { get; set; }

        // State management for this ship 
        // This tells us the state of the ship. This is used to raise alarms;
        IAISRemoteShipState CurrentState { get; set; }

        /// <summary>
        /// The four state objects are get-only so a state can hand one to CurrentState when
        /// CheckState moves on.
        /// </summary>
        AISRemoteShipDangerousState DangerousState { get; }
        AISRemoteShipGoneState GoneState { get; }
        AISRemoteShipLostState LostState { get; }
        AISRemoteShipActiveState ActiveState { get; }

        // Helper function used by the states to check the current state and transition to a different state if applicable
        void CheckState();
        void ClearHistory();
    }
}
