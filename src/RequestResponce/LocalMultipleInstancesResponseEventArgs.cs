using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules.RequestResponce
{
    /// <summary>
    /// Published locally when a request to the other instances of the application has been answered or has timed out
    /// </summary>
    [Serializable]
    public class LocalMultipleInstancesResponseEventArgs : PublishableEventArgs
    {
        /// <summary>
        /// Handlers get the values in this order. The manager publishes exactly one of
        /// responseReceived or timeOut as true.
        /// </summary>
        public LocalMultipleInstancesResponseEventArgs(Type target, bool responseReceived, bool timeOut, string request)
            : base(new object[] { target, responseReceived, timeOut, request })
        { }
    }
}
