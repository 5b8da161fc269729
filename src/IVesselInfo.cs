using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This is an interface class to tell us vessel's geolocation information.
    /// Two other interface classes have the same implementation,
    /// ...nav-sdk\NavSuite\DVDRadarUI\RadarPane\ArpaUIHelper.cs
    /// ...\nav-sdk\NavSuite\SharedProductCode\RadarTargetUI\TargetUIHelper.cs
    /// 
    /// User of this interface will look like:
    /// 
    ///    IVesselInfo vesselInfo = VesselInfoFactory.Global;
    ///    GlobePoint vesselPosition = vesselInfo.VesselPosition;
    /// 
    /// </summary>
    public interface IVesselInfo
    {
        /// <summary>
        /// This is a read-only property that returns the vessel's position.
        /// </summary>
        GlobePoint VesselPosition { get; }

        /// <summary>
        /// This is a read-only property that returns the vessel's heading direction.
        /// </summary>
        Angle VesselHeading { get; }

        /// <summary>
        /// This is a read-only property that returns vessel's over-ground drift speed and direction.
        /// </summary>
        Vector VesselVector { get; }
    }
}
