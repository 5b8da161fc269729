/*
 * Sends control and query commands to a sounder over UDP. Each command becomes a packet made of a
 * two-byte code and an optional payload, sent through a UDPClient that Initialize builds from the
 * cached sounder network settings. When simulation mode is on, Initialize uses the simulator
 * address and port instead. Initialize runs in the constructor and again whenever that settings
 * data set is refreshed, replacing the client each time. Send and error notifications from the
 * client are raised again as this object's own events, with this object as the sender.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.RadarNetwork;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Toolkit.DisposableBase;



namespace Torrimex.Navsuite.SharedLocalModules.Sounder.SounderNetwork
{
  public class SounderControl : DisposableBase
  {
    #region Data
    [Disposable]
    private UDPClient _Sender = null;
    #endregion

    #region Send Commands
    /// <summary>
    /// Builds the packet as the command code followed by the payload. A null or empty payload gives
    /// a two-byte packet. For example, 0xC103 with a 21-byte payload gives a 23-byte buffer.
    /// </summary>
    private byte[] GetData(int command, byte[] data)
    {
      int Size = data != null && data.Length > 0
        ? data.Length + sizeof(short)
        : sizeof(short);

      byte[] buffer = new byte[Size];

      // BitConverter gives four bytes for the int, but only the first two are copied. On a
      // little-endian host those are the low 16 bits, for example 03 C1 for 0xC103.
      Buffer.BlockCopy(BitConverter.GetBytes(command),
        0,
        buffer,
        0,
        sizeof(short));

      // The payload is copied only when one was given, starting right after the code.
      if (Size > sizeof(short))
        Buffer.BlockCopy(data,
          0,
          buffer,
          sizeof(short),
          data.Length);

      return buffer;
    }

    private void SendCommand(int command, byte[] data)
    {
      // Requires that Initialize has already created the sender.
      _Sender.Send(GetData(command, data));
    }
    #endregion

    #region Event Handlers
    public delegate void SendDataHandler(object sender, byte[] e);

    public delegate void ErrorDataHandler(object sender, string e);

    // field for SendData events
    private SendDataHandler _SendDataEvent;

    // field for ErrorData events
    private ErrorDataHandler _ErrorDataEvent;

    // event field for SendData
    public event SendDataHandler SendDataEvent
    {
      // The Synchronized attribute locks on the instance while handlers are added or removed.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _SendDataEvent += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _SendDataEvent -= value; }
    }

    public event ErrorDataHandler ErrorDataEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _ErrorDataEvent += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _ErrorDataEvent -= value; }
    }

    /// <summary>
    /// The client's sender argument is replaced by this object.
    /// </summary>
    protected virtual void OnSendDataEvent(object sender, byte[] data)
    {
      if (null != _SendDataEvent)
        _SendDataEvent(this, data);
    }

    protected virtual void OnErrorDataEvent(object sender, string e)
    {
      if (null != _ErrorDataEvent)
        _ErrorDataEvent(this, e);
    }
    #endregion

    #region Initialisation
    /// <summary>
    /// If the settings are missing, Initialize throws, so construction fails before the object
    /// subscribes to the mediator.
    /// </summary>
    public SounderControl()
    {
      // Initialize the sounder network
      Initialize();
      
      // Need to listen to the settings being updated when a client repository requests save.
      EventMediatorFacade.Subscribe(this);
    }

    private string _TypeName = "SounderControl";

    /// <summary>
    /// Only a refresh of the sounder network settings data set rebuilds the client.
    /// </summary>
    [EventHandler(typeof(CachedDataSetRefreshedEventArgs))]
    private void Instance_CachedDataSetRefreshed(string dataSetName)
    {
      if (dataSetName == typeof(Torrimex.Navsuite.Data.GlobalData.SounderNetworkSettings).FullName)
      {
        Initialize();
      }
    }

    public void Initialize()
    {
        // Get the sounder network settings.
        SounderNetworkSettings networkSettings = DataCache.Instance.GetDataSet(typeof(SounderNetworkSettings)) as SounderNetworkSettings;

        if (networkSettings != null)
        {
            // The simulate mode decides which setting names are looked up. When it is off, the
            // names are SounderControlAddress and SounderControlPort; otherwise each name gets the
            // Simulator prefix.
            SimulateModeEnum mode = GlobalProperties.Instance.SimulateMode;

            string ip = mode == SimulateModeEnum.Off
                ? networkSettings.Setting.FindBySettingName(_TypeName + "Address").SettingDefaultValue
                : networkSettings.Setting.FindBySettingName("Simulator" + _TypeName + "Address").SettingDefaultValue;

            // The port text is converted with Convert.ToInt32, so a value that is not numeric
            // throws.
            int port = mode == SimulateModeEnum.Off
                ? Convert.ToInt32(networkSettings.Setting.FindBySettingName(_TypeName + "Port").SettingDefaultValue)
                : Convert.ToInt32(networkSettings.Setting.FindBySettingName("Simulator" + _TypeName + "Port").SettingDefaultValue);

            // The previous client is disposed before its replacement is created.
            if (_Sender != null)
            {
                IDisposable disposableVar = _Sender as IDisposable;
                if (disposableVar != null) disposableVar.Dispose();
            }

            // IPAddress.Parse throws when the address setting is not a valid IP address.
            _Sender = new UDPClient(_TypeName, System.Net.IPAddress.Parse(ip), port);
        }
        else
        {
            string message = _TypeName + " does not find settings";

            // Without settings no client is created, and the caller gets an ApplicationException.
            throw new ApplicationException(message);
        }

        // Make this connection, so that SendData() will actually return data

        _Sender.SendDataEvent += new UDPClient.SendDataHandler(OnSendDataEvent);
        // The handlers are attached to the client created in this call.
        _Sender.ErrorDataEvent += new UDPClient.ErrorDataHandler(OnErrorDataEvent);
    }

    /// <summary>
    /// The mediator subscription is dropped only when disposing. The sender is marked with the
    /// Disposable attribute for the base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Get rid of the event subscriptions etc
        EventMediatorFacade.Unsubscribe(this);
      }

      // Dispose of the network resources through the base class
      base.Dispose(disposing);
    }

    #endregion

    #region Public interface
    /// <summary>
    /// Forwards to the client's Close.
    /// </summary>
    public void Shutdown()
    {
      _Sender.Close();
    }

    /// <summary>
    /// Forwards to the client's Stop.
    /// </summary>
    public void Stop()
    {
      _Sender.Stop();
    }

    /// <summary>
    /// The payload is the 16-byte client GUID, so the packet is 18 bytes.
    /// </summary>
    public void ClientWatchDog(Guid clientGuid)
    {
      byte[] data = new byte[16];

      Buffer.BlockCopy(clientGuid.ToByteArray(), 0, data, 0, 16);

      SendCommand(0xC1A0, data);
    }

    /// <summary>
    /// Layout: bytes 0 to 15 hold the GUID, byte 16 the auto range flag (one byte from
    /// BitConverter), and bytes 17 to 20 the requested range as an int, 21 bytes in all.
    /// </summary>
    public void SetDepthRange(Guid clientGuid, bool autoRange, int requestedRange)
    {
      byte[] data = new byte[sizeof(byte) + sizeof(int) + 16];

      Buffer.BlockCopy(clientGuid.ToByteArray(), 0, data, 0, 16);
      Buffer.BlockCopy(BitConverter.GetBytes(autoRange), 0, data, 16, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(requestedRange), 0, data, 17, sizeof(uint));

      SendCommand(0xC103, data);
    }

    /// <summary>
    /// The flag is sent as a single byte, 1 or 0.
    /// </summary>
    public void SetPower(bool on)
    {
      SendCommand(0xC100, new byte[] { Convert.ToByte(on) });
    }

    public void Ping(bool on)
    {
      SendCommand(0xC101, new byte[] { Convert.ToByte(on) });
    }

    public void SetFrequency(Guid clientGuid, byte Value)
    {
      byte[] data = new byte[17];

      Buffer.BlockCopy(clientGuid.ToByteArray(), 0, data, 0, 16);
      // The value is widened to short, but only the first byte is copied. On a little-endian host
      // that byte is the value itself, giving a 17-byte payload.
      Buffer.BlockCopy(BitConverter.GetBytes((short)Value), 0, data, 16, 1);

      SendCommand(0xC106, data);
    }

    public void SetInterferenceFilter(byte Value)
    {
      SendCommand(0xC108, new byte[] { Value });
    }

    public void SetPulsePower(byte Value)
    {
      SendCommand(0xC109, new byte[] { Value });
    }

    public void SetPulseLength(bool Value)
    {
      SendCommand(0xC10A, new byte[] { Convert.ToByte(Value) });
    }

    public void SetNoiseFilter(byte Value)
    {
      SendCommand(0xC10B, new byte[] { Value });
    }

    public void SetReceiverFilter(bool Value)
    {
      SendCommand(0xC10C, new byte[] { Convert.ToByte(Value) });
    }

    public void SetUseMode(string Value)
    {
        // The text is UTF-8 encoded into a fixed 32-byte field: longer text is cut at 32 bytes,
        // and shorter text is padded with zeros. For example, "Deep" fills 4 bytes followed by 28
        // zeros. A null value makes GetBytes throw.
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] buffer = encoding.GetBytes(Value);

        byte[] useModeField = new byte[32];

        Buffer.BlockCopy(buffer, 0, useModeField, 0, Math.Min(buffer.Length, useModeField.Length));

        SendCommand(0xC110, useModeField);
    }

    public void SetOverrangeForAutorange(int percentage)
    {
        // The percentage is sent as a four-byte int.
        SendCommand(0xC120, BitConverter.GetBytes(percentage));
    }

    public void SetSounderDephBelowKeel(int DephInCm)
    {
        byte[] buffer = new byte[8];

        // The first int, 1, comes before the depth in centimetres. SounderDepthBelowKeel sends an
        // identical packet.
        Buffer.BlockCopy(BitConverter.GetBytes(1), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(DephInCm), 0, buffer, 4, 4);

        SendCommand(0xC130, buffer);
    }

    public void Set9173Reset()
    {
        // The empty payload gives a code-only, two-byte packet.
        SendCommand(0xC302, new byte[0]);
    }

    public void SetNetworkAddress(int IPAddress, int Subnet)
    {
        byte[] buffer = new byte[8];

        // The address and subnet are written as ints in host byte order, four bytes each.
        Buffer.BlockCopy(BitConverter.GetBytes(IPAddress), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(Subnet), 0, buffer, 4, 4);

        SendCommand(0xC303, buffer);
    }
    #endregion

    #region Queries
    /// <summary>
    /// Like the other queries except QueryAdvancedSetup, this sends only the command code.
    /// </summary>
    public void QueryAllSounder()
    {
        SendCommand(0xC201, new byte[0]);
    }

    public void QueryMode()
    {
        SendCommand(0xC202, new byte[0]);
    }

    public void QuerySetup()
    {
        SendCommand(0xC203, new byte[0]);
    }

    public void QueryProperties()
    {
        SendCommand(0xC204, new byte[0]);
    }

    public void QueryConfiguration()
    {
        SendCommand(0xC205, new byte[0]);
    }

    public void QueryDiagnostics()
    {
        SendCommand(0xC206, new byte[0]);
    }

    public void QueryMeasurementDiagnostics()
    {
        SendCommand(0xC207, new byte[0]);
    }

    public void QueryAdvancedSetup()
    {
        // Unlike the other queries, this one carries a single zero byte, making a three-byte
        // packet.
        SendCommand(0xC208, new byte[1]);        
    }

    public void QuerySensor()
    {
        SendCommand(0xC20A, new byte[0]); 
    }
    
    public void QuerySensorSetup()
    {
        SendCommand(0xC20B, new byte[0]);
    }
    
    public void SetSimulationMode(bool on)
    {
        // Shares code 0xCC01 with DebugConnection but sends one flag byte instead of eight bytes.
        SendCommand(0xCC01, new byte[] { Convert.ToByte(on) });
    }
    #endregion

    public void SetAlarmStatus(byte AlarmId, int AlarmType, int AlarmCommand)
    {
        byte[] buffer = new byte[9];

        // The alarm id takes byte 0, the type bytes 1 to 4 and the command bytes 5 to 8, 9 bytes
        // in all. AlarmControl builds the same packet.
        Buffer.BlockCopy(BitConverter.GetBytes((short)AlarmId), 0, buffer, 0, 1);
        Buffer.BlockCopy(BitConverter.GetBytes(AlarmType), 0, buffer, 1, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(AlarmCommand), 0, buffer, 5, 4);

        SendCommand(0xC2A0, buffer);
    }

    public void DebugConnection(bool connect)
    {
        byte[] buffer = new byte[8];
        
        //connect type
        Buffer.BlockCopy(BitConverter.GetBytes(2), 0, buffer, 0, 4);
        // The selector int 2 is followed by the connect flag as an int, making an 8-byte payload
        // under 0xCC01.
        Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToInt32(connect)), 0, buffer, 4, 4);                

        SendCommand(0xCC01, buffer);
    }

    public void AlarmControl(byte AlarmId, int AlarmType, int AlarmCommand)
    {
        byte[] buffer = new byte[9];

        // Same layout and code as SetAlarmStatus.
        Buffer.BlockCopy(BitConverter.GetBytes((short)AlarmId), 0, buffer, 0, 1);
        Buffer.BlockCopy(BitConverter.GetBytes(AlarmType), 0, buffer, 1, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(AlarmCommand), 0, buffer, 5, 4);

        SendCommand(0xC2A0, buffer);
    }

    public void SounderDepthBelowKeel(int DepthInCm)
    {
        byte[] buffer = new byte[8];

        // Identical to SetSounderDephBelowKeel: selector 1, then the depth.
        Buffer.BlockCopy(BitConverter.GetBytes(1), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(DepthInCm), 0, buffer, 4, 4);

        SendCommand(0xC130, buffer);
    }

    public void SpeedCalibration(int Value)
    {
        byte[] buffer = new byte[8];

        // Five methods share code 0xC140, and the first int picks the setting: 0 speed
        // calibration, 1 speed damping, 2 fuel calibration, 3 fuel damping, 4 temperature offset.
        // The second int carries the value.
        Buffer.BlockCopy(BitConverter.GetBytes(0), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(Value), 0, buffer, 4, 4);

        SendCommand(0xC140, buffer);
    }

    public void SpeedDamping(int Value)
    {
        byte[] buffer = new byte[8];

        // Selector 1 under 0xC140.
        Buffer.BlockCopy(BitConverter.GetBytes(1), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(Value), 0, buffer, 4, 4);

        SendCommand(0xC140, buffer);
    }

    public void FuelCalibration(int Value)
    {
        byte[] buffer = new byte[8];

        // Selector 2 under 0xC140.
        Buffer.BlockCopy(BitConverter.GetBytes(2), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(Value), 0, buffer, 4, 4);

        SendCommand(0xC140, buffer);
    }

    public void FuelDamping(int Value)
    {
        byte[] buffer = new byte[8];

        // Selector 3 under 0xC140.
        Buffer.BlockCopy(BitConverter.GetBytes(3), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(Value), 0, buffer, 4, 4);

        SendCommand(0xC140, buffer);
    }

    public void TemperatureOffset(int ValueInDegBy10)
    {
        byte[] buffer = new byte[8];

        // Selector 4 under 0xC140; the value is passed on unchanged.
        Buffer.BlockCopy(BitConverter.GetBytes(4), 0, buffer, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(ValueInDegBy10), 0, buffer, 4, 4);

        SendCommand(0xC140, buffer);
    }
    
  }
}
