// Stand-in for the host's Torrimex.Navsuite.Alarm.Common: the alarm event that the alarm manager
// publishes when an alarm is raised or cleared, and its attribute enums.
using System;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.Alarm.Common
{
  public enum AttributeSetting
  {
    No,
    Yes
  }

  public enum AlarmLevel
  {
    Alarm,
    Warning,
    Caution
  }

  public enum Audible
  {
    Silent,
    Audible
  }

  public enum State
  {
    Inactive,
    Active
  }

  // Payload: alarmEventID, alarmID, majorVisualNotification, minorVisualNotification,
  // clearsAfterTimeout, timeOut, alarmLevel, audible, state, message, alarmValues, alarmUnits,
  // userSettable.
  [Serializable]
  public class AlarmEventArgs : PublishableEventArgs
  {
    public AlarmEventArgs(Guid alarmEventID, string alarmID, AlarmLevel level, State state, string message,
      string[] alarmValues)
      : base(alarmEventID, alarmID, AttributeSetting.Yes, AttributeSetting.No, AttributeSetting.No, 0, level,
        Audible.Audible, state, message, alarmValues, null, AttributeSetting.Yes)
    {
    }
  }
}
