// Stand-in for the host's Torrimex.Navsuite.RadarNetwork.Radar: the radar's state structs,
// marshalled from the bytes the radar sends, in the field order declared here.
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.RadarNetwork.Radar
{
  public enum GuardZoneEnum
  {
    FullRing
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GuardZone
  {
    public byte NorthRel;
    public int RangeStart;
    public int RangeEnd;
    public short Azimuth;
    public short Width;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct RadarSetup
  {
    public int Range;
    public byte Gain;
    public int ControlGain;
    public byte STCSea;
    public int ControlSTCSea;
    public byte STCRain;
    public int ControlSTCRain;
    public byte FTC;
    public int ControlFTC;
    public int CoarseTune;
    public int FineTune;
    public int ControlTune;
    public byte InterferenceReject;
    public byte TargetExpansion;
    public byte GZSensitivity;
    public byte GZ1On;
    public GuardZone GZ1;
    public int GuardZone1AlarmSetup;
    public byte GZ2On;
    public GuardZone GZ2;
    public int GuardZone2AlarmSetup;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ScannerSettings
  {
    public int State;
    public int WarmRemainInSec;
    public int TimedTransmitState;
    public int TimedTransmitCount;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct RadarConfiguration
  {
    public ushort ZeroBearingOffset;
    public int ZeroRangeOffset;
    public int ParkPosition;
    public int AntennaHeight;
    public byte MainBangSuppressionLevel;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct RadarProperties
  {
    public int DeviceID;
    public int ScannerID;
    public int ScannerType;
    public int MaxRangeInM;
    public int OperationTime;
    public int WarmUpTime;
    public byte ScannerDetail;
    public byte ScannerTransmitAreas;
    public byte Parking;
    public int SWProtocolVersion;
    public int SWRevisionMajor;
    public int SWRevisionMinor;
    public int ScanerSWVersionMajor;
    public int ScanerSWVersionMinor;
    public int DriverRevisionMajor;
    public int DriverRevisionMinor;
    public uint NRPRevision;
    public uint FESRevision;
    public uint RSPRevision;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
    public byte[] SWBuildDate;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
    public byte[] SWBuildTime;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct RadarDiagnostics
  {
    public byte TTActive;
  }

  public struct RadarAlarmSetup
  {
  }
}
