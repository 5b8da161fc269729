// Stand-in for the host's Torrimex.Navsuite.RadarNetwork: UDP clients for radar and sounder.
// A receiving client gets every datagram that arrives on its address and port (clients on the
// same port share one socket); a sending client sends datagrams to its address and port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Torrimex.Navsuite.RadarNetwork
{
  public enum SimulateModeEnum
  {
    Normal,
    Off,
    Native,
    Instrumented
  }

  public interface IReceiver
  {
  }

  public class UDPClient : IDisposable
  {
    public delegate void ReceivedDataHandler(object sender, byte[] e);
    public delegate void ErrorDataHandler(object sender, string e);
    public delegate void SendDataHandler(object sender, byte[] e);

    public event ReceivedDataHandler ReceivedDataEvent;
    public event ErrorDataHandler ErrorDataEvent;
    public event SendDataHandler SendDataEvent;

    private readonly string _Name;
    private readonly IPEndPoint _EndPoint;
    private readonly int _BufferSize;
    private UdpClient _Sender;
    private bool _Listening;

    // A receiving client.
    public UDPClient(string name, IPAddress address, int port, int bufferSize)
    {
      _Name = name;
      _EndPoint = new IPEndPoint(address, port);
      _BufferSize = bufferSize;
    }

    // A sending client.
    public UDPClient(string name, IPAddress address, int port)
      : this(name, address, port, 0)
    {
    }

    public void Listen()
    {
      lock (this)
      {
        if (_Listening)
        {
          return;
        }
        try
        {
          PortListener.Add(this, _EndPoint, _BufferSize);
          _Listening = true;
        }
        catch (SocketException e)
        {
          RaiseError(e.Message);
        }
      }
    }

    public void Stop()
    {
      lock (this)
      {
        if (_Listening)
        {
          PortListener.Remove(this, _EndPoint);
          _Listening = false;
        }
      }
    }

    public void Close()
    {
      Stop();
      lock (this)
      {
        if (_Sender != null)
        {
          _Sender.Close();
          _Sender = null;
        }
      }
    }

    public void Dispose()
    {
      Close();
    }

    // A message's data after its 2-byte id (null when it is shorter).
    public static byte[] MessageData(byte[] message, out short id)
    {
      id = 0;
      if (message.Length < 2)
      {
        return null;
      }
      id = BitConverter.ToInt16(message, 0);
      byte[] data = new byte[message.Length - 2];
      Buffer.BlockCopy(message, 2, data, 0, data.Length);
      return data;
    }

    // A command: its 2-byte id, then its arguments.
    public void SendCommand(short command, Action<BinaryWriter> arguments)
    {
      MemoryStream stream = new MemoryStream();
      using (BinaryWriter writer = new BinaryWriter(stream))
      {
        writer.Write(command);
        arguments(writer);
      }
      Send(stream.ToArray());
    }

    public void Send(byte[] data)
    {
      try
      {
        lock (this)
        {
          if (_Sender == null)
          {
            _Sender = new UdpClient(_EndPoint.AddressFamily);
          }
          _Sender.Send(data, data.Length, _EndPoint);
        }
        SendDataEvent?.Invoke(this, data);
      }
      catch (SocketException e)
      {
        RaiseError(e.Message);
      }
    }

    internal void Deliver(byte[] data)
    {
      ReceivedDataEvent?.Invoke(this, data);
    }

    internal void RaiseError(string message)
    {
      ErrorDataEvent?.Invoke(this, _Name + ": " + message);
    }

    // One socket and receive thread per local end point, shared by the clients listening on it.
    private class PortListener
    {
      private static readonly Dictionary<IPEndPoint, PortListener> _Listeners = new Dictionary<IPEndPoint, PortListener>();

      private readonly UdpClient _Socket;
      private readonly List<UDPClient> _Clients = new List<UDPClient>();
      private volatile bool _Closed;

      private PortListener(IPEndPoint endPoint, int bufferSize)
      {
        _Socket = new UdpClient(endPoint.AddressFamily);
        _Socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        if (bufferSize > 0)
        {
          _Socket.Client.ReceiveBufferSize = Math.Max(bufferSize, _Socket.Client.ReceiveBufferSize);
        }
        bool multicast = endPoint.AddressFamily == AddressFamily.InterNetwork && (endPoint.Address.GetAddressBytes()[0] & 0xF0) == 0xE0;
        _Socket.Client.Bind(multicast ? new IPEndPoint(IPAddress.Any, endPoint.Port) : endPoint);
        if (multicast)
        {
          _Socket.JoinMulticastGroup(endPoint.Address);
        }
        new Thread(Run) { IsBackground = true, Name = "UDPClient " + endPoint }.Start();
      }

      public static void Add(UDPClient client, IPEndPoint endPoint, int bufferSize)
      {
        lock (_Listeners)
        {
          PortListener listener;
          if (!_Listeners.TryGetValue(endPoint, out listener))
          {
            listener = new PortListener(endPoint, bufferSize);
            _Listeners.Add(endPoint, listener);
          }
          lock (listener._Clients)
          {
            listener._Clients.Add(client);
          }
        }
      }

      public static void Remove(UDPClient client, IPEndPoint endPoint)
      {
        lock (_Listeners)
        {
          PortListener listener;
          if (!_Listeners.TryGetValue(endPoint, out listener))
          {
            return;
          }
          lock (listener._Clients)
          {
            listener._Clients.Remove(client);
            if (listener._Clients.Count > 0)
            {
              return;
            }
          }
          _Listeners.Remove(endPoint);
          listener._Closed = true;
          listener._Socket.Close();
        }
      }

      private void Run()
      {
        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
        while (true)
        {
          byte[] data;
          try
          {
            data = _Socket.Receive(ref from);
          }
          catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
          {
            if (_Closed)
            {
              return;
            }
            foreach (UDPClient client in Clients())
            {
              client.RaiseError(e.Message);
            }
            continue;
          }
          foreach (UDPClient client in Clients())
          {
            try
            {
              client.Deliver(data);
            }
            catch (Exception e)
            {
              client.RaiseError(e.Message);
            }
          }
        }
      }

      private UDPClient[] Clients()
      {
        lock (_Clients)
        {
          return _Clients.ToArray();
        }
      }
    }
  }
}
