// Stand-in for the host's Torrimex.Navsuite.EventMediatorInterface: marks a method that the event
// mediator calls when an event of the given PublishableEventArgs type is published.
using System;

namespace Torrimex.Navsuite.EventMediatorInterface
{
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
  public sealed class EventHandlerAttribute : Attribute
  {
    public EventHandlerAttribute(Type eventType)
      : this(eventType, false)
    {
    }

    // The flag is kept as given; the stand-in mediator calls every handler on the publishing thread.
    public EventHandlerAttribute(Type eventType, bool flag)
    {
      EventType = eventType;
      Flag = flag;
    }

    public Type EventType { get; }

    public bool Flag { get; }
  }
}
