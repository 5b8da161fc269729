// Stand-in for the host's Torrimex.Navsuite.AlarmManagement: keeps the active alarms and publishes
// an AlarmEventArgs each time one is raised (Active) or cleared (Inactive). Plain, in memory.
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Alarm.Common;
using Torrimex.Navsuite.CommandQueue;

namespace Torrimex.Navsuite.AlarmManagement
{
  public class AlarmManager
  {
    public static readonly AlarmManager Instance = new AlarmManager();

    private sealed class ActiveAlarm
    {
      public Guid EventID;
      public string AlarmID;
      public string[] Values;
    }

    // Active alarms by condition (alarm id + key).
    private readonly Dictionary<string, ActiveAlarm> _Active = new Dictionary<string, ActiveAlarm>();

    private AlarmManager()
    {
    }

    public bool IsActive(string alarmID)
    {
      lock (_Active)
      {
        return _Active.ContainsKey(alarmID);
      }
    }

    // Raises the alarm for a condition; false when that condition's alarm is already raised.
    public bool RaiseAlarm(string alarmID, string condition, params string[] values)
    {
      ActiveAlarm a;
      lock (_Active)
      {
        if (_Active.ContainsKey(condition))
        {
          return false;
        }
        a = new ActiveAlarm { EventID = Guid.NewGuid(), AlarmID = alarmID, Values = values ?? new string[0] };
        _Active[condition] = a;
      }
      CommandExecutor.Raise(new AlarmEventArgs(a.EventID, alarmID, AlarmLevel.Alarm, State.Active,
        alarmID + " " + string.Join(" ", a.Values), a.Values));
      return true;
    }

    public bool RaiseDynamicAlarm(string alarmID, int number, string key)
    {
      return RaiseAlarm(alarmID, alarmID + key, number.ToString(), key);
    }

    public void ClearDynamicAlarm(string alarmID, string key)
    {
      ClearConditionForTheAlarm(alarmID + key);
    }

    // Clears the alarm raised for a condition (alarm id + key), if any.
    public void ClearConditionForTheAlarm(string condition)
    {
      ActiveAlarm a;
      lock (_Active)
      {
        if (!_Active.TryGetValue(condition, out a))
        {
          return;
        }
        _Active.Remove(condition);
      }
      CommandExecutor.Raise(new AlarmEventArgs(a.EventID, a.AlarmID, AlarmLevel.Alarm, State.Inactive,
        a.AlarmID, a.Values));
    }
  }

  // Raises the alarm id with its values (the alarm's condition is the id).
  public class RaiseAlarmCmd : IServerCommand, ICommand
  {
    private readonly string _ID;
    private readonly string[] _Args;

    public RaiseAlarmCmd(string id, string[] args)
    {
      _ID = id;
      _Args = args;
    }

    object IServerCommand.Execute()
    {
      return AlarmManager.Instance.RaiseAlarm(_ID, _ID, _Args);
    }
  }

  public class ClearAlarmCmd : IServerCommand, ICommand
  {
    private readonly string _ID;

    public ClearAlarmCmd(string id)
    {
      _ID = id;
    }

    object IServerCommand.Execute()
    {
      AlarmManager.Instance.ClearConditionForTheAlarm(_ID);
      return null;
    }
  }
}
