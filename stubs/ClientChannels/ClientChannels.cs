// Stand-in for the host's Torrimex.Navsuite.ClientChannels: the host's named data channels
// (destination waypoint, XTE, depth, sea temperature, speed through water...) with their current
// value and availability. A plain store: the host or a test sets the values.
using System;
using System.Collections.Generic;

namespace Torrimex.Navsuite.ClientChannels
{
  public interface IClientChannel
  {
    bool IsAvailable { get; }
    object CurrentValue { get; }
  }

  public interface IClientChannels
  {
    // Never null: a channel nobody has set is unavailable.
    IClientChannel this[string key] { get; }
  }

  public class ClientChannel : IClientChannel
  {
    private volatile object _Value;

    public bool IsAvailable
    {
      get { return _Value != null; }
    }

    public object CurrentValue
    {
      get { return _Value; }
    }

    // A value makes the channel available; null makes it unavailable.
    public void Set(object value)
    {
      _Value = value;
    }
  }

  public class ClientChannelStore : IClientChannels
  {
    private readonly Dictionary<string, ClientChannel> _Channels = new Dictionary<string, ClientChannel>();

    public IClientChannel this[string key]
    {
      get { return Get(key); }
    }

    public ClientChannel Get(string key)
    {
      lock (_Channels)
      {
        ClientChannel channel;
        if (!_Channels.TryGetValue(key, out channel))
        {
          channel = new ClientChannel();
          _Channels[key] = channel;
        }
        return channel;
      }
    }
  }
}
