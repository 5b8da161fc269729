// Stand-in for the host's Torrimex.Navsuite.SimNetInterface: the NMEA 2000 (SimNet) bus.
// SimNetMulticastEvents receives the bus through the RadarNetwork stand-in's UDPClient on appSetting
// "SimNetPort" (address "SimNetAddress", default 127.0.0.1:50200), one message per datagram:
// 4-byte little-endian PGN then its data, raised as a fast packet when the data is over 8 bytes. SimNetVariables holds the
// bus variables (value = raw / Scale); SimNetDllImport keeps the transmitted variables in memory.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using Torrimex.Navsuite.RadarNetwork;

namespace Torrimex.Navsuite.SimNetInterface
{
  public class NmeaMessage
  {
    public uint PGN;
    public byte[] data;
  }

  public delegate void NmeaMessageHandler(NmeaMessage message);

  public static class SimNetMulticastEvents
  {
    private static readonly object _Sync = new object();
    private static NmeaMessageHandler _SingleFrame;
    private static NmeaMessageHandler _FastPacket;
    private static UDPClient _Receiver;

    public static event NmeaMessageHandler SingleFrameReceived
    {
      add { lock (_Sync) { _SingleFrame += value; Update(); } }
      remove { lock (_Sync) { _SingleFrame -= value; Update(); } }
    }

    public static event NmeaMessageHandler FastPacketReceived
    {
      add { lock (_Sync) { _FastPacket += value; Update(); } }
      remove { lock (_Sync) { _FastPacket -= value; Update(); } }
    }

    // Listens while anyone is subscribed.
    private static void Update()
    {
      bool wanted = _SingleFrame != null || _FastPacket != null;
      if (wanted && _Receiver == null)
      {
        IPAddress address = IPAddress.Parse(ConfigurationManager.AppSettings["SimNetAddress"] ?? "127.0.0.1");
        int port = int.Parse(ConfigurationManager.AppSettings["SimNetPort"] ?? "50200");
        _Receiver = new UDPClient("SimNet", address, port, 0);
        _Receiver.ReceivedDataEvent += OnDatagram;
        _Receiver.Listen();
      }
      else if (!wanted && _Receiver != null)
      {
        _Receiver.ReceivedDataEvent -= OnDatagram;
        _Receiver.Close();
        _Receiver = null;
      }
    }

    // A failing decoder does not stop the bus: the client reports it and goes on receiving.
    private static void OnDatagram(object sender, byte[] datagram)
    {
      if (datagram.Length < 4)
      {
        return;
      }
      NmeaMessage message = new NmeaMessage { PGN = BitConverter.ToUInt32(datagram, 0), data = new byte[datagram.Length - 4] };
      Buffer.BlockCopy(datagram, 4, message.data, 0, message.data.Length);
      NmeaMessageHandler handler = message.data.Length > 8 ? _FastPacket : _SingleFrame;
      handler?.Invoke(message);
    }
  }

  public enum PGNNumber : uint
  {
    PGN129283 = 129283,
    PGN129284 = 129284
  }

  // int-sized
  public enum RudderDirectionOrderEnum
  {
  }

  // int-sized
  public enum TransmissionStatusEnum
  {
  }

  public struct SatelliteInfo
  {
    public int SatNumber;
    public int Elevation;
    public int Azimuth;
    public int Signal;
    public string Status;
    public bool Valid;
  }

  public class SimVar
  {
    public SimVar(ushort number, double scale)
    {
      Number = number;
      Scale = scale;
    }

    public ushort Number { get; }

    public double Scale { get; }

    public bool Valid { get; set; }
  }

  public class SimVarNumMultyInstance : SimVar
  {
    public SimVarNumMultyInstance(ushort number, double scale)
      : base(number, scale)
    {
    }

    public double Value { get; set; }

    public void SetScaledVal(int raw)
    {
      Value = raw / Scale;
    }
  }

  public class SimVarSatellites : SimVar
  {
    public SimVarSatellites(ushort number)
      : base(number, 1)
    {
    }

    public SatelliteInfo[] Value { get; set; }
  }

  // Variables of one kind exist for each of the 256 device instances; the channel ID names the
  // kind and the instance.
  public static class SimNetVariables
  {
    public static readonly SimVar varXte = new SimVar(1, 100);
    public static readonly SimVar varXteMode = new SimVar(2, 1);
    public static readonly SimVar varDtw = new SimVar(3, 100);
    public static readonly SimVar varWcv = new SimVar(4, 100);
    public static readonly SimVar varDestWptIdNumber = new SimVar(5, 1);
    public static readonly SimVar varDestWptIdName = new SimVar(6, 1);
    public static readonly SimVar varDestWptIdOrigin = new SimVar(7, 1);
    public static readonly SimVar varDestWptBearing = new SimVar(8, 182.042);
    public static readonly SimVar varDestWptBearingOrigin = new SimVar(9, 182.042);
    public static readonly SimVar varDestWptLat = new SimVar(10, 1e7);
    public static readonly SimVar varDestWptLon = new SimVar(11, 1e7);
    public static readonly SimVar varDestEtaHms = new SimVar(12, 1);
    public static readonly SimVar varDestEtaDate = new SimVar(13, 1);
    public static readonly SimVar varDestTtg = new SimVar(14, 1);
    public static readonly SimVar varDepth = new SimVar(15, 100);
    public static readonly SimVar varSeaTemp = new SimVar(16, 100);
    public static readonly SimVar varSpeedWat = new SimVar(17, 100);
    public static readonly SimVar varManAutopilotStatus = new SimVar(18, 1);
    public static readonly SimVarSatellites varSatellites = new SimVarSatellites(19);

    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineSpeedVarNums = Kind("Engine.Speed", 100, 4);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineBoostPressureVarNums = Kind("Engine.BoostPressure", 101, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineTiltTrimVarNums = Kind("Engine.TiltTrim", 102, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineOilPressureVarNums = Kind("Engine.OilPressure", 103, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineOilTempVarNums = Kind("Engine.OilTemp", 104, 10);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineTempVarNums = Kind("Engine.Temp", 105, 100);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineAlternatorPotentialVarNums = Kind("Engine.AlternatorPotential", 106, 100);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineFuelRateVarNums = Kind("Engine.FuelRate", 107, 10);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineTotalHoursVarNums = Kind("Engine.TotalHours", 108, 3600);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineCoolantPressureVarNums = Kind("Engine.CoolantPressure", 109, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EngineFuelPressureVarNums = Kind("Engine.FuelPressure", 110, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EnginePercentLoadVarNums = Kind("Engine.PercentLoad", 111, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> EnginePercentTorqueVarNums = Kind("Engine.PercentTorque", 112, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TransmissionGearVarNums = Kind("Transmission.Gear", 113, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TransmissionOilPressureVarNums = Kind("Transmission.OilPressure", 114, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TransmissionOilTempVarNums = Kind("Transmission.OilTemp", 115, 10);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TransmissionStatusVarNums = Kind("Transmission.Status", 116, 1);
    public static readonly Dictionary<string, SimVarNumMultyInstance> RudderDirectionOrderVarNums = Kind("Rudder.DirectionOrder", 117, 1);
    // 0.0001 rad to degrees.
    public static readonly Dictionary<string, SimVarNumMultyInstance> RudderAngleOrderVarNums = Kind("Rudder.AngleOrder", 118, 1e4 * Math.PI / 180);
    public static readonly Dictionary<string, SimVarNumMultyInstance> RudderPositionVarNums = Kind("Rudder.Position", 119, 1e4 * Math.PI / 180);
    public static readonly Dictionary<string, SimVarNumMultyInstance> BatteryVoltageVarNums = Kind("Battery.Voltage", 120, 100);
    public static readonly Dictionary<string, SimVarNumMultyInstance> BatteryCurrentVarNums = Kind("Battery.Current", 121, 10);
    public static readonly Dictionary<string, SimVarNumMultyInstance> BatteryTempVarNums = Kind("Battery.Temp", 122, 100);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TankFuelLevelVarNums = Kind("Tank.FuelLevel", 123, 250);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TankOilLevelVarNums = Kind("Tank.OilLevel", 124, 250);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TankFreshWaterLevelVarNums = Kind("Tank.FreshWaterLevel", 125, 250);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TankWasteWaterLevelVarNums = Kind("Tank.WasteWaterLevel", 126, 250);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TankSewageLevelVarNums = Kind("Tank.SewageLevel", 127, 250);
    public static readonly Dictionary<string, SimVarNumMultyInstance> TankCapacityVarNums = Kind("Tank.Capacity", 128, 10);

    public static string GetEngineSpeedChannelID(byte instance, bool withInstance) { return ChannelID("Engine.Speed", instance, withInstance); }
    public static string GetEngineBoostPressureChannelID(byte instance, bool withInstance) { return ChannelID("Engine.BoostPressure", instance, withInstance); }
    public static string GetEngineTiltTrimChannelID(byte instance, bool withInstance) { return ChannelID("Engine.TiltTrim", instance, withInstance); }
    public static string GetEngineOilPressureChannelID(byte instance, bool withInstance) { return ChannelID("Engine.OilPressure", instance, withInstance); }
    public static string GetEngineOilTempChannelID(byte instance, bool withInstance) { return ChannelID("Engine.OilTemp", instance, withInstance); }
    public static string GetEngineTempChannelID(byte instance, bool withInstance) { return ChannelID("Engine.Temp", instance, withInstance); }
    public static string GetEngineAlternatorPotentialChannelID(byte instance, bool withInstance) { return ChannelID("Engine.AlternatorPotential", instance, withInstance); }
    public static string GetEngineFuelRateChannelID(byte instance, bool withInstance) { return ChannelID("Engine.FuelRate", instance, withInstance); }
    public static string GetEngineTotalHoursChannelID(byte instance, bool withInstance) { return ChannelID("Engine.TotalHours", instance, withInstance); }
    public static string GetEngineCoolantPressureChannelID(byte instance, bool withInstance) { return ChannelID("Engine.CoolantPressure", instance, withInstance); }
    public static string GetEngineFuelPressureChannelID(byte instance, bool withInstance) { return ChannelID("Engine.FuelPressure", instance, withInstance); }
    public static string GetEnginePercentLoadChannelID(byte instance, bool withInstance) { return ChannelID("Engine.PercentLoad", instance, withInstance); }
    public static string GetEnginePercentTorqueChannelID(byte instance, bool withInstance) { return ChannelID("Engine.PercentTorque", instance, withInstance); }
    public static string GetTransmissionGearChannelID(byte instance, bool withInstance) { return ChannelID("Transmission.Gear", instance, withInstance); }
    public static string GetTransmissionOilPressureChannelID(byte instance, bool withInstance) { return ChannelID("Transmission.OilPressure", instance, withInstance); }
    public static string GetTransmissionOilTempChannelID(byte instance, bool withInstance) { return ChannelID("Transmission.OilTemp", instance, withInstance); }
    public static string GetTransmissionStatusChannelID(byte instance, bool withInstance) { return ChannelID("Transmission.Status", instance, withInstance); }
    public static string GetRudderDirectionOrderChannelID(byte instance, bool withInstance) { return ChannelID("Rudder.DirectionOrder", instance, withInstance); }
    public static string GetRudderAngleOrderChannelID(byte instance, bool withInstance) { return ChannelID("Rudder.AngleOrder", instance, withInstance); }
    public static string GetRudderPositionChannelID(byte instance, bool withInstance) { return ChannelID("Rudder.Position", instance, withInstance); }
    public static string GetBatteryVoltageChannelID(byte instance, bool withInstance) { return ChannelID("Battery.Voltage", instance, withInstance); }
    public static string GetBatteryCurrentChannelID(byte instance, bool withInstance) { return ChannelID("Battery.Current", instance, withInstance); }
    public static string GetBatteryTempChannelID(byte instance, bool withInstance) { return ChannelID("Battery.Temp", instance, withInstance); }
    public static string GetTankFuelLevelChannelID(byte instance, bool withInstance) { return ChannelID("Tank.FuelLevel", instance, withInstance); }
    public static string GetTankOilLevelChannelID(byte instance, bool withInstance) { return ChannelID("Tank.OilLevel", instance, withInstance); }
    public static string GetTankFreshWaterLevelChannelID(byte instance, bool withInstance) { return ChannelID("Tank.FreshWaterLevel", instance, withInstance); }
    public static string GetTankWasteWaterLevelChannelID(byte instance, bool withInstance) { return ChannelID("Tank.WasteWaterLevel", instance, withInstance); }
    public static string GetTankSewageLevelChannelID(byte instance, bool withInstance) { return ChannelID("Tank.SewageLevel", instance, withInstance); }
    public static string GetTankCapacityChannelID(byte instance, bool withInstance) { return ChannelID("Tank.Capacity", instance, withInstance); }

    // Without the instance, the channel ID names instance 0.
    private static string ChannelID(string kind, byte instance, bool withInstance)
    {
      return kind + "#" + (withInstance ? instance : 0);
    }

    // Variable numbers: kind * 256 + instance.
    private static Dictionary<string, SimVarNumMultyInstance> Kind(string kind, int number, double scale)
    {
      return Enumerable.Range(0, 256).ToDictionary(
        i => ChannelID(kind, (byte)i, true), i => new SimVarNumMultyInstance((ushort)(number * 256 + i), scale));
    }
  }

  public class SimNetDllImportWrapper
  {
    // Status bits of a variable.
    public enum SimnetVar : byte
    {
      SOURCE_Valid = 0x01,
      SOURCE_Magnetic = 0x20
    }
  }

  // The bus library's variable store: transmitted (Tx) values and status bits and foreground
  // values, by variable number. Nothing sets a foreground status bit, and every source is taken.
  public static class SimNetDllImport
  {
    private static readonly object _Sync = new object();
    private static readonly Dictionary<ushort, int> _TxValues = new Dictionary<ushort, int>();
    private static readonly Dictionary<ushort, byte> _TxStatus = new Dictionary<ushort, byte>();
    private static readonly Dictionary<ushort, int> _ForegValues = new Dictionary<ushort, int>();
    private static readonly Dictionary<ushort, byte[]> _ForegBytes = new Dictionary<ushort, byte[]>();

    // Setting a value to transmit makes it valid.
    public static void SetTxBitVar(ushort var, int value)
    {
      lock (_Sync)
      {
        _TxValues[var] = value;
        _TxStatus[var] = (byte)(Get(_TxStatus, var) | (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
      }
    }

    public static void SetTxStatusVar(ushort var, byte status)
    {
      lock (_Sync)
      {
        _TxStatus[var] = (byte)(Get(_TxStatus, var) | status);
      }
    }

    public static void ResetTxStatusVar(ushort var, byte status)
    {
      lock (_Sync)
      {
        _TxStatus[var] = (byte)(Get(_TxStatus, var) & ~status);
      }
    }

    public static void SetForegBitVar(ushort var, int value)
    {
      lock (_Sync)
      {
        _ForegValues[var] = value;
      }
    }

    public static int lGetForegBitVar(ushort var)
    {
      lock (_Sync)
      {
        int value;
        return _ForegValues.TryGetValue(var, out value) ? value : 0;
      }
    }

    public static void SetForegByteVar(ushort var, byte[] value)
    {
      lock (_Sync)
      {
        _ForegBytes[var] = (byte[])value.Clone();
      }
    }

    public static byte ubGetForegStatusVar(ushort var)
    {
      return 0;
    }

    // What the bus would transmit, read back (the library puts it on the bus).
    public static int lGetTxBitVar(ushort var)
    {
      lock (_Sync)
      {
        int value;
        return _TxValues.TryGetValue(var, out value) ? value : 0;
      }
    }

    public static byte ubGetTxStatusVar(ushort var)
    {
      lock (_Sync)
      {
        return Get(_TxStatus, var);
      }
    }

    public static byte[] GetForegByteVar(ushort var)
    {
      lock (_Sync)
      {
        byte[] value;
        return _ForegBytes.TryGetValue(var, out value) ? (byte[])value.Clone() : null;
      }
    }

    public static void EnableSource(ushort source, byte status)
    {
    }

    // Navigation ended: no transmitted value stays valid.
    public static void SetNavigationTerminated()
    {
      lock (_Sync)
      {
        foreach (ushort var in _TxStatus.Keys.ToList())
        {
          _TxStatus[var] = (byte)(_TxStatus[var] & ~(byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
        }
      }
    }

    private static byte Get(Dictionary<ushort, byte> status, ushort var)
    {
      byte value;
      return status.TryGetValue(var, out value) ? value : (byte)0;
    }
  }
}
