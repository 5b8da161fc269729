// Stand-in for the host's Torrimex.Toolkit.SettingsLoader: a settings source (GetValue,
// GetLastSetValue, GetDefaultValue, given by the derived loader) and LoadSettings, which writes
// each value into the target's members marked [SettingsLoader("name")]. A member marked
// ConfigAndSharedConfig takes the program's appSetting of that name first, if there is one.
using System;
using System.Configuration;
using System.Reflection;

namespace Torrimex.Toolkit.SettingsLoader
{
  public enum ConfigValueEnum
  {
    SharedConfig,
    ConfigAndSharedConfig,
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
  public sealed class SettingsLoaderAttribute : Attribute
  {
    public SettingsLoaderAttribute(string name)
      : this(name, ConfigValueEnum.SharedConfig)
    {
    }

    public SettingsLoaderAttribute(string name, ConfigValueEnum source)
    {
      Name = name;
      Source = source;
    }

    public string Name { get; }

    public ConfigValueEnum Source { get; }
  }

  public abstract class SettingsLoader : DisposableBase.DisposableBase
  {
    protected SettingsLoader()
    {
    }

    public abstract string GetValue(string settingsName);

    public abstract string GetLastSetValue(string settingsName);

    public abstract string GetDefaultValue(string settingsName);

    public void LoadSettings(object target)
    {
      const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
      {
        foreach (MemberInfo m in t.GetMembers(all))
        {
          var a = (SettingsLoaderAttribute)Attribute.GetCustomAttribute(m, typeof(SettingsLoaderAttribute));
          if (a == null || !(m is PropertyInfo || m is FieldInfo))
          {
            continue;
          }
          try
          {
            string value = a.Source == ConfigValueEnum.ConfigAndSharedConfig ? ConfigurationManager.AppSettings[a.Name] : null;
            if (value == null)
            {
              value = GetValue(a.Name);
            }
            if (value == null)
            {
              continue;
            }
            var p = m as PropertyInfo;
            if (p != null)
            {
              p.SetValue(target, value, null);
            }
            else
            {
              ((FieldInfo)m).SetValue(target, value);
            }
          }
          catch (Exception ex)
          {
            if (ex is TargetInvocationException && ex.InnerException != null)
            {
              ex = ex.InnerException;
            }
            System.Diagnostics.Trace.WriteLine("SettingsLoader: setting " + a.Name + " not loaded: " + ex.Message);
          }
        }
      }
    }
  }
}
