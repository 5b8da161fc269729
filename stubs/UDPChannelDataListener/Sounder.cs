// Stand-in for the host's Torrimex.Navsuite.UDPChannelDataListener: the sounder's state structs,
// marshalled from the bytes the sounder sends, in the field order declared here.
using System;
using System.Runtime.InteropServices;
using Torrimex.Navsuite.RadarServer;

namespace Torrimex.Navsuite.UDPChannelDataListener
{
  // int-sized
  public enum FishSizeEnum
  {
  }

  // int-sized
  public enum FishFrequencyEnum
  {
  }

  public enum SonarStateEnum : byte
  {
    Starting,
    Running
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SounderMode
  {
    public SonarStateEnum SonarState;
    public byte DepthStatus;
    public byte SourceType;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SounderSetup
  {
    public int RangeValue;
    public byte AutoRange;
    public byte Frequency;
    public byte FishFilter;
    public byte FishSensitivity;
    public byte InterferenceFilter;
    public byte NoiseFilter;
    public byte ReceiverFilter;
    public byte PulseLength;
    public byte PulsePower;
    public byte PulseWidth;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SounderProperties
  {
    public int DeviceID;
    public int SonarID;
    public int SonarVersion;
    public int MaxRangeInCm;
    public int ActualHighFrequencyInKHz;
    public int ActualLowFrequencyInKHz;
    public int SonarFIFOSize;
    public byte SonarDetailsSupported;
    public int SWProtocolVersion;
    public int SWRevisionMajor;
    public int SWRevisionManor;
    public int DriverRevisionMajor;
    public int DriverRevisionManor;
    public uint GWRevision;
    public int SWBuildDate;
    public int SWBuildTime;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct Sensor
  {
    public byte DistanceDataSupported;
    public int WaterSpeedInMBy10;
    public int WaterTemperatureInDegBy10;
    public int TripDistanceInM;
    public int TotalDistanceInM;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SensorSetup
  {
    public int SpeedCalibration;
    public int SpeedDampingFactor;
    public int WaterTemperatureOffset;
  }

  public static class SounderStructConverter
  {
    public static SounderMode BytesToSounderMode(byte[] data) { return StructConvertor.BytesTo<SounderMode>(data); }

    public static SounderSetup BytesToSounderSetup(byte[] data) { return StructConvertor.BytesTo<SounderSetup>(data); }

    public static SounderProperties BytesToSounderProperties(byte[] data) { return StructConvertor.BytesTo<SounderProperties>(data); }

    public static Sensor BytesToSounderSensor(byte[] data) { return StructConvertor.BytesTo<Sensor>(data); }

    public static SensorSetup BytesToSounderSensorSetup(byte[] data) { return StructConvertor.BytesTo<SensorSetup>(data); }
  }
}
