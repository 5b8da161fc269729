using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// An event that fires when the synch chart message has been published
	/// </summary>
    [Serializable]
	public class LocalSyncChartEventArgs : PublishableEventArgs
    {
        /// <summary>
        /// An event that fires when the synch chart message has been published
        /// </summary>
        public LocalSyncChartEventArgs(GlobePoint center, Angle azimuth, double scale)
            : base(new object[] { center, azimuth, scale })
        { }
	}
}
