// Stand-in for the host's Torrimex.Toolkit.SettingsPanel: marks a property as a user setting of
// the given settings-panel category; SettingsManager persists such properties.
using System;

namespace Torrimex.Toolkit.SettingsPanel
{
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public sealed class SettingAttribute : Attribute
  {
    public SettingAttribute()
      : this(null)
    {
    }

    public SettingAttribute(string category)
    {
      Category = category;
    }

    public string Category { get; }
  }
}
