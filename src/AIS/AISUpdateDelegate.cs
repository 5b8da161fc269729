/*
 * Handler signature taking a sender and AIS update event arguments.
 */
using Torrimex.Navsuite.EventMediatorPublishableEvents;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public delegate void AISUpdateDelegate(object sender, AISUpdateDataEventArgs e);
}
