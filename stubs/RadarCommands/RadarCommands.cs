// Stand-in for the host's Torrimex.Navsuite.RadarCommands: the commands a client runs on the radar
// server (RadarServerFacade). The range rider commands switch the rider on or off in the
// RadarSettingsData data set and publish the change; resetting one also sends the chosen mode with
// the last manual value to the radar. The logging commands switch the server's logs.
using System;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.RadarNetwork.Radar;
using Torrimex.Navsuite.RadarServer;

namespace Torrimex.Navsuite.RadarCommands
{
  public abstract class RadarCommand : ICommand, IServerCommand
  {
    public abstract object Execute();

    // Logging switches of the radar server.
    internal static bool LogSpokes;
    internal static bool LogRadarState;
    internal static bool LogTargetState;
    internal static bool LogTargetAlarm;
    internal static bool LogTargetData;

    internal static void SetRangeRider(string name, bool active)
    {
      new RadarGlobalSettingsUpdater().Update("RangeRider" + name + "Active", active.ToString(), false);
      if (name == "Gain")
      {
        CommandExecutor.Raise(new RadarSetRangeRiderForGainEventArgs(active));
      }
      else
      {
        CommandExecutor.Raise(new RadarSetRangeRiderForSeaEventArgs(active));
      }
    }

    internal static byte LastSet(string settingName)
    {
      RadarSettingsData settings = (RadarSettingsData)DataCache.Instance.GetDataSet(typeof(RadarSettingsData));
      byte value;
      lock (settings)
      {
        RadarSettingsData.SettingRow row = settings.Setting.FindBySettingName(settingName);
        byte.TryParse(row == null ? null : row.SettingLastSetValue, out value);
      }
      return value;
    }
  }

  public class RadarSetRangeRiderForGainCommand : RadarCommand
  {
    public override object Execute()
    {
      SetRangeRider("Gain", true);
      return null;
    }
  }

  public class RadarResetRangeRiderForGainCommand : RadarCommand
  {
    private readonly byte _Mode;

    public RadarResetRangeRiderForGainCommand(byte mode)
    {
      _Mode = mode;
    }

    public override object Execute()
    {
      SetRangeRider("Gain", false);
      RadarControl control = new RadarControl();
      control.SetGain(_Mode, LastSet("GainManual"));
      control.Close();
      return null;
    }
  }

  public class RadarSetRangeRiderForSeaCommand : RadarCommand
  {
    public override object Execute()
    {
      SetRangeRider("Sea", true);
      return null;
    }
  }

  public class RadarResetRangeRiderForSeaCommand : RadarCommand
  {
    private readonly byte _Mode;

    public RadarResetRangeRiderForSeaCommand(byte mode)
    {
      _Mode = mode;
    }

    public override object Execute()
    {
      SetRangeRider("Sea", false);
      RadarControl control = new RadarControl();
      control.SetSTCSea(_Mode, LastSet("STCSeaManual"));
      control.Close();
      return null;
    }
  }

  public class RadarLoggingSpokesGetCommand : RadarCommand
  {
    public override object Execute() { return LogSpokes; }
  }

  public class RadarLoggingSpokesEnableCommand : RadarCommand
  {
    private readonly bool _On;

    public RadarLoggingSpokesEnableCommand(int on) { _On = on != 0; }

    public override object Execute() { LogSpokes = _On; return null; }
  }

  public class RadarLoggingRadarStateGetCommand : RadarCommand
  {
    public override object Execute() { return LogRadarState; }
  }

  public class RadarLoggingRadarStateDataEnableCommand : RadarCommand
  {
    private readonly bool _On;

    public RadarLoggingRadarStateDataEnableCommand(int on) { _On = on != 0; }

    public override object Execute() { LogRadarState = _On; return null; }
  }

  public class RadarLoggingTargetStateGetCommand : RadarCommand
  {
    public override object Execute() { return LogTargetState; }
  }

  public class RadarLoggingTargetStateDataEnableCommand : RadarCommand
  {
    private readonly bool _On;

    public RadarLoggingTargetStateDataEnableCommand(int on) { _On = on != 0; }

    public override object Execute() { LogTargetState = _On; return null; }
  }

  public class RadarLoggingTargetAlarmGetCommand : RadarCommand
  {
    public override object Execute() { return LogTargetAlarm; }
  }

  public class RadarLoggingTargetAlarmDataEnableCommand : RadarCommand
  {
    private readonly bool _On;

    public RadarLoggingTargetAlarmDataEnableCommand(int on) { _On = on != 0; }

    public override object Execute() { LogTargetAlarm = _On; return null; }
  }

  public class RadarLoggingTargetDataGetCommand : RadarCommand
  {
    public override object Execute() { return LogTargetData; }
  }

  public class RadarLoggingTargetDataEnableCommand : RadarCommand
  {
    private readonly bool _On;

    public RadarLoggingTargetDataEnableCommand(int on) { _On = on != 0; }

    public override object Execute() { LogTargetData = _On; return null; }
  }

  // Writing the logs out needs logs kept; the stand-in server keeps none.
  public class RadarLogDataWriteCommand : RadarCommand
  {
    public RadarLogDataWriteCommand(bool start)
    {
    }

    public override object Execute() { return null; }
  }

  public class RadarLoggingClearCommand : RadarCommand
  {
    public override object Execute() { return null; }
  }
}
