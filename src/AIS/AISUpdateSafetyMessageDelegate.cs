/*
 * Handler signature for safety-message updates, taking sender and event arguments.
 */
using Torrimex.Navsuite.EventMediatorPublishableEvents;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public delegate void AISUpdateSafetyMessageDelegate(object sender, AISUpdateSafetyMessageEventArgs e);
}
