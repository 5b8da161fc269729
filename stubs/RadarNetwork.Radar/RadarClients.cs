// Stand-in for the host's Torrimex.Navsuite.RadarNetwork.Radar: the radar's UDP clients.
// RadarControl sends each command as one datagram: 2-byte little-endian command id, then its
// arguments little-endian (bool as one byte). RadarState receives datagrams of a 2-byte message
// id (1 mode, 2 setup, 3 properties, 4 configuration, 5 diagnostics) followed by the struct's
// bytes. RadarSpokeReceiver passes every spoke datagram on as received.
using System;
using System.IO;
using Torrimex.Navsuite.RadarNetwork;

namespace Torrimex.Navsuite.RadarNetwork.Radar
{
  public class RadarControl
  {
    private UDPClient _Sender;

    public RadarControl()
    {
      Initialize();
    }

    public void Initialize()
    {
      UDPClient old = _Sender;
      _Sender = Endpoints.Create("RadarControl", 0);
      if (old != null)
      {
        old.Close();
      }
    }

    public void Stop() { _Sender.Stop(); }

    public void Close() { _Sender.Close(); }

    public void QuerySetup() { Send(1, w => { }); }

    public void QueryMode() { Send(2, w => { }); }

    public void QueryConfiguration() { Send(3, w => { }); }

    public void QueryProperties() { Send(4, w => { }); }

    public void QueryDiagnostics() { Send(5, w => { }); }

    public void SetFactoryDefaults() { Send(6, w => { }); }

    public void SetPower(bool on) { Send(10, w => w.Write(on)); }

    public void SetTransmit(bool on) { Send(11, w => w.Write(on)); }

    public void SetRange(int rangeInM) { Send(12, w => w.Write(rangeInM)); }

    public void SetGain(byte mode, byte gain) { Send(13, w => { w.Write(mode); w.Write(gain); }); }

    public void SetSTCSea(byte mode, byte sea) { Send(14, w => { w.Write(mode); w.Write(sea); }); }

    public void SetSTCRain(int mode, byte rain) { Send(15, w => { w.Write((byte)mode); w.Write(rain); }); }

    public void SetInterferenceReject(byte value) { Send(16, w => w.Write(value)); }

    public void SetTargetExpansion(byte value) { Send(17, w => w.Write(value)); }

    public void SetScannerType(byte type) { Send(18, w => w.Write(type)); }

    public void SetParkPosition(int position) { Send(20, w => w.Write(position)); }

    public void SetZeroBearingOffset(ushort offset) { Send(21, w => w.Write(offset)); }

    public void SetZeroRangeOffset(int offset) { Send(22, w => w.Write(offset)); }

    public void ConfigBoatAntennaHeight(int height) { Send(23, w => w.Write(height)); }

    public void ConfigBoatCableLength(int length) { Send(24, w => w.Write(length)); }

    public void ConfigBoatAntennaSubType(int subType) { Send(25, w => w.Write(subType)); }

    public void ConfigMBSLevel(byte level) { Send(26, w => w.Write(level)); }

    public void SetGuardZone(byte zone, byte northRel, int rangeStart, int rangeEnd, short azimuth, short width)
    {
      Send(30, w => { w.Write(zone); w.Write(northRel); w.Write(rangeStart); w.Write(rangeEnd); w.Write(azimuth); w.Write(width); });
    }

    public void SetGuardZoneOn(byte zone, byte on) { Send(31, w => { w.Write(zone); w.Write(on); }); }

    public void SetGuardZoneAlarm(byte zone, int alarm) { Send(32, w => { w.Write(zone); w.Write(alarm); }); }

    public void SetGuardZoneSensitivity(byte sensitivity) { Send(33, w => w.Write(sensitivity)); }

    public void SetGuardZoneSuppressAlarm(byte zone, bool suppress) { Send(34, w => { w.Write(zone); w.Write(suppress); }); }

    public void SimulateGuardZoneAlarm(byte zone, int alarmType) { Send(35, w => { w.Write(zone); w.Write(alarmType); }); }

    private void Send(short command, Action<BinaryWriter> arguments)
    {
      _Sender.SendCommand(command, arguments);
    }
  }

  public class RadarState
  {
    private UDPClient _Receiver;

    public event EventHandler<byte[]> ModeChangedEvent;
    public event EventHandler<byte[]> SetupChangedEvent;
    public event EventHandler<byte[]> PropertiesChangedEvent;
    public event EventHandler<byte[]> ConfigChangedEvent;
    public event EventHandler<byte[]> DiagnosticsChangedEvent;

    public RadarState()
    {
      Initialize();
    }

    public void Initialize()
    {
      Close();
      _Receiver = Endpoints.Create("RadarState", 0);
      _Receiver.ReceivedDataEvent += OnReceived;
    }

    public void Listen()
    {
      _Receiver.Listen();
    }

    public void Stop()
    {
      _Receiver.Stop();
    }

    public void Close()
    {
      if (_Receiver != null)
      {
        _Receiver.ReceivedDataEvent -= OnReceived;
        _Receiver.Close();
      }
    }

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
        case 1: handler = ModeChangedEvent; break;
        case 2: handler = SetupChangedEvent; break;
        case 3: handler = PropertiesChangedEvent; break;
        case 4: handler = ConfigChangedEvent; break;
        case 5: handler = DiagnosticsChangedEvent; break;
      }
      handler?.Invoke(this, data);
    }
  }

  public class RadarSpokeReceiver
  {
    private readonly UDPClient _Receiver;

    public event EventHandler<byte[]> ReceivedDataEvent;

    public RadarSpokeReceiver()
    {
      _Receiver = Endpoints.Create("RadarSpokeReceiver", 65536);
      _Receiver.ReceivedDataEvent += (sender, data) => ReceivedDataEvent?.Invoke(this, data);
    }

    public void Listen() { _Receiver.Listen(); }

    public void Stop() { _Receiver.Stop(); }

    public void Close() { _Receiver.Close(); }
  }
}
