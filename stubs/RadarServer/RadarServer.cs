// Stand-in for the host's Torrimex.Navsuite.RadarServer: tracked (ARPA) target data, the
// structs marshalled from the radar's packets, radar events and the radar settings updater.
using System;
using System.Data;
using System.Runtime.InteropServices;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.RadarNetwork.Radar;

namespace Torrimex.Navsuite.RadarServer
{
  public enum TargetEnum : byte
  {
    Pending,
    Acquiring,
    Safe,
    Dangerous,
    Critical,
    Lost,
    LostDangerous,
    Auto_acquire,
    Manual_acquire,
    Auto_standby,
    Manual_standby,
    Guard_zone,
    Hostile,
    Search
  }

  // int-sized
  public enum AcquireTypeEnum
  {
  }

  // One 64-byte tracked target packet.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct TrackedTarget
  {
    public int ServerTargetId;
    public int TargetId;
    public int TargetType;
    public int StatusType;
    public int AutoAcquired;
    public int RelDistance;
    public int RelBearing;
    public int RelSpeed;
    public int RelCourse;
    public int TrueDistance;
    public int TrueBearing;
    public int TrueSpeed;
    public int TrueCourse;
    public int CPA;
    public int TCPA;
    public byte Valid;
    public byte TrueTarget;
    public byte _TrueInvalid;
    [MarshalAs(UnmanagedType.U1)]
    public bool TowardsCPA;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct TargetDisplaySettings
  {
    public int VectorLength;
    public int HistoryLength;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct TargetAlarmSettings
  {
    public int DangerZoneInM;
    public int DangerZoneInSec;
  }

  public class Target
  {
  }

  [Serializable]
  public class RadarMasterInitialized : PublishableEventArgs
  {
    public RadarMasterInitialized(bool isReady)
      : base(isReady)
    {
    }
  }

  public static class StructConvertor
  {
    public static TrackedTarget BytesToTrackedTarget(byte[] data) { return BytesTo<TrackedTarget>(data); }

    public static TargetDisplaySettings BytesToTargetDisplaySettings(byte[] data) { return BytesTo<TargetDisplaySettings>(data); }

    public static TargetAlarmSettings BytesToTargetAlarmSettings(byte[] data) { return BytesTo<TargetAlarmSettings>(data); }

    public static RadarSetup BytesToRadarSetup(byte[] data) { return BytesTo<RadarSetup>(data); }

    public static RadarConfiguration BytesToRadarConfiguration(byte[] data) { return BytesTo<RadarConfiguration>(data); }

    public static RadarProperties BytesToRadarProperties(byte[] data) { return BytesTo<RadarProperties>(data); }

    public static ScannerSettings BytesToScannerSettings(byte[] data) { return BytesTo<ScannerSettings>(data); }

    public static RadarDiagnostics BytesToRadarDiagnostics(byte[] data) { return BytesTo<RadarDiagnostics>(data); }

    // Fields missing from a short packet are left zero.
    internal static T BytesTo<T>(byte[] data) where T : struct
    {
      byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
      Buffer.BlockCopy(data, 0, buffer, 0, Math.Min(data.Length, buffer.Length));
      GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
      try
      {
        return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
      }
      finally
      {
        handle.Free();
      }
    }
  }

  // Runs radar commands (see RadarCommands) on the stand-in radar server.
  public static class RadarServerFacade
  {
    // Throws what the command throws.
    public static object ExecuteCommand(ICommand cmd)
    {
      return CommandExecutor.Execute(cmd);
    }

    public static object TryExecuteCommand(ICommand cmd, out Exception exception)
    {
      return CommandExecutor.TryExecute(cmd, out exception);
    }
  }

  // Stores a radar setting in the RadarSettingsData data set: as its default value when asDefault,
  // else as its last set value.
  public class RadarGlobalSettingsUpdater
  {
    public void Update(string settingName, string value, bool asDefault)
    {
      DataCache.Instance.AccessDataCache(new SettingWriter(settingName, value, asDefault));
    }

    [Serializable]
    private class SettingWriter : BaseCacheAccessor
    {
      private readonly string _Name;
      private readonly string _Value;
      private readonly bool _AsDefault;

      public SettingWriter(string name, string value, bool asDefault)
      {
        _RequiredDataSetName = typeof(RadarSettingsData).FullName;
        _Name = name;
        _Value = value;
        _AsDefault = asDefault;
      }

      public override object AccessCache(DataSet dataSet)
      {
        RadarSettingsData settings = (RadarSettingsData)dataSet;
        RadarSettingsData.SettingRow row = settings.Setting.FindBySettingName(_Name) ?? settings.Setting.AddSettingRow(_Name, _Value);
        if (_AsDefault)
        {
          row.SettingDefaultValue = _Value;
        }
        else
        {
          row.SettingLastSetValue = _Value;
        }
        return null;
      }
    }
  }
}
