using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{    
	/// <summary>
	/// An event that fires when an external app sets a new "extra position"
	/// </summary>
    [Serializable]
    public class ExtraPositionEventArgs : PublishableEventArgs
    {
        /// <summary>
        /// An event that fires when an external app sets a new "extra position"
        /// </summary>
        public ExtraPositionEventArgs(GlobePoint pos)
            : base(new object[] { pos })
        { }
    }
}
