using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// An event that fires when the Prepare MOB message has been published
	/// </summary>
    [Serializable]
	public class LocalPrepareMOBEventArgs : PublishableEventArgs
    {
        /// <summary>
        /// An event that fires when the Prepare MOB message has been published
        /// </summary>
        public LocalPrepareMOBEventArgs(GlobePoint pos)
            : base(new object[] { pos })
        { }
    }
}
