// Stand-in for the host's Torrimex.Navsuite.RadarNetwork.Target: the ARPA target UDP clients.
// TargetControl sends each command as one datagram: 2-byte little-endian command id, then its
// arguments little-endian (bool as one byte). TargetState receives datagrams of a 2-byte message
// id (1 display settings, 2 alarm settings) followed by the struct's bytes.
// TargetTrackedReceiver passes every tracked target datagram (64 bytes per target) on as received.
using System;
using System.IO;
using Torrimex.Navsuite.RadarNetwork;

namespace Torrimex.Navsuite.RadarNetwork.Target
{
  public class TargetControl
  {
    private readonly UDPClient _Sender = Endpoints.Create("TargetControl", 0);

    public void Stop() { _Sender.Stop(); }

    public void Close() { _Sender.Close(); }

    public void QueryAllTargets() { Send(1, w => { }); }

    public void QueryAlarmSetup() { Send(2, w => { }); }

    public void QueryDisplaySetup() { Send(3, w => { }); }

    public void SetVectorLength(int seconds) { Send(10, w => w.Write(seconds)); }

    public void SetHistoryLength(int seconds) { Send(11, w => w.Write(seconds)); }

    public void SetDangerZoneDistance(int meters) { Send(12, w => w.Write(meters)); }

    public void SetDangerZoneTime(int seconds) { Send(13, w => w.Write(seconds)); }

    public void AquireTarget(int id, int range, int bearing, bool motion, int type)
    {
      Send(20, w => { w.Write(id); w.Write(range); w.Write(bearing); w.Write(motion); w.Write(type); });
    }

    public void CancelTarget(int id) { Send(21, w => w.Write(id)); }

    public void CancelAll() { Send(22, w => { }); }

    private void Send(short command, Action<BinaryWriter> arguments)
    {
      _Sender.SendCommand(command, arguments);
    }
  }

  public class TargetState
  {
    private readonly UDPClient _Receiver = Endpoints.Create("TargetState", 0);

    public event EventHandler<byte[]> TrackedTargetDisplayDataChangedEvent;
    public event EventHandler<byte[]> AlarmSetupDataChangedEvent;

    public TargetState()
    {
      _Receiver.ReceivedDataEvent += OnReceived;
    }

    public void Listen() { _Receiver.Listen(); }

    public void Stop() { _Receiver.Stop(); }

    public void Close() { _Receiver.Close(); }

    private void OnReceived(object sender, byte[] e)
    {
      short id;
      byte[] data = UDPClient.MessageData(e, out id);
      if (data == null)
      {
        return;
      }
      EventHandler<byte[]> handler = null;
      switch (id)
      {
        case 1: handler = TrackedTargetDisplayDataChangedEvent; break;
        case 2: handler = AlarmSetupDataChangedEvent; break;
      }
      handler?.Invoke(this, data);
    }
  }

  public class TargetTrackedReceiver
  {
    private readonly UDPClient _Receiver = Endpoints.Create("TargetTrackedReceiver", 65536);

    public event EventHandler<byte[]> ReceivedDataEvent;

    public TargetTrackedReceiver()
    {
      _Receiver.ReceivedDataEvent += (sender, data) => ReceivedDataEvent?.Invoke(this, data);
    }

    public void Listen() { _Receiver.Listen(); }

    public void Stop() { _Receiver.Stop(); }

    public void Close() { _Receiver.Close(); }
  }
}
