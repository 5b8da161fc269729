// Stand-in for the host's Torrimex.Navsuite.EventMediatorInterface: base of every published event;
// carries the payload that the mediator unpacks onto the handler method's parameters.
using System;

namespace Torrimex.Navsuite.EventMediatorInterface
{
  [Serializable]
  public abstract class PublishableEventArgs : EventArgs
  {
    protected PublishableEventArgs(params object[] payload)
    {
      Payload = payload ?? new object[0];
    }

    public object[] Payload { get; }
  }
}
