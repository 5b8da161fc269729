// Stand-in for the host's Torrimex.Toolkit.SettingsPanel SettingsManager: keeps the [Setting]
// properties of registered objects. Register sets their stored values (where they differ from the
// current ones), Unregister stores their current values, in an XML file (Settings.xml) in the
// folder named by the appSetting "SettingsFolder" (default: a "Settings" folder beside the
// program). Values are kept as strings,
// converted with the conversions added by AddConversion, else by enum parsing, IConvertible or the
// type's TypeConverter (invariant culture).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Torrimex.Toolkit.SettingsPanel
{
  public delegate object TypeConversion(object value);

  public sealed class SettingsManager
  {
    public static readonly SettingsManager Instance = new SettingsManager();

    private readonly object _Sync = new object();
    private readonly Dictionary<KeyValuePair<Type, Type>, TypeConversion> _Conversions = new Dictionary<KeyValuePair<Type, Type>, TypeConversion>();
    private readonly List<object> _Registered = new List<object>();
    private Dictionary<string, string> _Values;

    private SettingsManager()
    {
    }

    public string FilePath
    {
      get
      {
        string folder = ConfigurationManager.AppSettings["SettingsFolder"];
        if (string.IsNullOrEmpty(folder))
        {
          folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings");
        }
        return Path.Combine(folder, "Settings.xml");
      }
    }

    public void AddConversion(Type from, Type to, TypeConversion conversion)
    {
      lock (_Sync)
      {
        _Conversions[new KeyValuePair<Type, Type>(from, to)] = conversion;
      }
    }

    public void Register(object owner)
    {
      if (owner == null)
      {
        return;
      }
      lock (_Sync)
      {
        if (_Registered.Contains(owner))
        {
          return;
        }
        _Registered.Add(owner);
        Dictionary<string, string> values = Values();
        foreach (PropertyInfo p in Settings(owner.GetType()))
        {
          string text;
          if (!values.TryGetValue(Key(owner, p), out text))
          {
            continue;
          }
          try
          {
            object value;
            if (FromString(text, p.PropertyType, out value) && !Equals(value, p.GetValue(owner, null)))
            {
              p.SetValue(owner, value, null);
            }
          }
          catch (Exception ex)
          {
            Report("loading " + Key(owner, p), ex);
          }
        }
      }
    }

    public void Unregister(object owner)
    {
      if (owner == null)
      {
        return;
      }
      lock (_Sync)
      {
        if (!_Registered.Remove(owner))
        {
          return;
        }
        Dictionary<string, string> values = Values();
        foreach (PropertyInfo p in Settings(owner.GetType()))
        {
          try
          {
            object dummy;
            string text = ToString(p.GetValue(owner, null), p.PropertyType);
            if (text != null && FromString(text, p.PropertyType, out dummy))
            {
              values[Key(owner, p)] = text;
            }
          }
          catch (Exception ex)
          {
            Report("storing " + Key(owner, p), ex);
          }
        }
        Save(values);
      }
    }

    private static IEnumerable<PropertyInfo> Settings(Type type)
    {
      const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      foreach (PropertyInfo p in type.GetProperties(all))
      {
        if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.IsDefined(typeof(SettingAttribute), true))
        {
          yield return p;
        }
      }
    }

    private static string Key(object owner, PropertyInfo p)
    {
      return owner.GetType().FullName + "." + p.Name;
    }

    private bool FromString(string text, Type type, out object value)
    {
      value = null;
      TypeConversion conv;
      if (_Conversions.TryGetValue(new KeyValuePair<Type, Type>(typeof(string), type), out conv))
      {
        value = conv(text);
        return true;
      }
      Type t = Nullable.GetUnderlyingType(type) ?? type;
      if (t == typeof(string))
      {
        value = text;
      }
      else if (t.IsEnum)
      {
        value = Enum.Parse(t, text);
      }
      else if (typeof(IConvertible).IsAssignableFrom(t))
      {
        value = Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
      }
      else
      {
        TypeConverter tc = TypeDescriptor.GetConverter(t);
        if (!tc.CanConvertFrom(typeof(string)))
        {
          return false;
        }
        value = tc.ConvertFromInvariantString(text);
      }
      return true;
    }

    private string ToString(object value, Type type)
    {
      if (value == null)
      {
        return null;
      }
      TypeConversion conv;
      if (_Conversions.TryGetValue(new KeyValuePair<Type, Type>(type, typeof(string)), out conv))
      {
        return (string)conv(value);
      }
      if (value is IConvertible)
      {
        return Convert.ToString(value, CultureInfo.InvariantCulture);
      }
      TypeConverter tc = TypeDescriptor.GetConverter(value.GetType());
      return tc.CanConvertTo(typeof(string)) && tc.CanConvertFrom(typeof(string)) ? tc.ConvertToInvariantString(value) : null;
    }

    private Dictionary<string, string> Values()
    {
      if (_Values != null)
      {
        return _Values;
      }
      _Values = new Dictionary<string, string>();
      try
      {
        if (File.Exists(FilePath))
        {
          var doc = new XmlDocument();
          doc.Load(FilePath);
          foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Setting"))
          {
            _Values[e.GetAttribute("name")] = e.InnerText;
          }
        }
      }
      catch (Exception ex)
      {
        Report("reading " + FilePath, ex);
      }
      return _Values;
    }

    private void Save(Dictionary<string, string> values)
    {
      try
      {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("Settings");
        doc.AppendChild(root);
        foreach (KeyValuePair<string, string> kv in values)
        {
          XmlElement e = doc.CreateElement("Setting");
          e.SetAttribute("name", kv.Key);
          e.InnerText = kv.Value;
          root.AppendChild(e);
        }
        doc.Save(FilePath);
      }
      catch (Exception ex)
      {
        Report("writing " + FilePath, ex);
      }
    }

    private static void Report(string what, Exception ex)
    {
      if (ex is TargetInvocationException && ex.InnerException != null)
      {
        ex = ex.InnerException;
      }
      System.Diagnostics.Trace.WriteLine("SettingsManager: " + what + " failed: " + ex.Message);
    }
  }
}
