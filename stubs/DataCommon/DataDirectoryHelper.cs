// Stand-in for the host's Torrimex.Navsuite.DataCommon: the suite's data folders. The root is appSetting
// "DataDirectory" (default: "Data" beside the program); each data type has a sub-folder, created on demand.
using System;
using System.Configuration;
using System.IO;

namespace Torrimex.Navsuite.DataCommon
{
  public enum DataType
  {
    Settings,
    UserSettings,
    User,
    ChartOptions,
    Ecdis,
    Tides
  }

  public static class DataDirectoryHelper
  {
    static string Setting(string key, string fallback)
    {
      string s = ConfigurationManager.AppSettings[key];
      return Ensure(string.IsNullOrEmpty(s) ? fallback : s);
    }

    static string Ensure(string dir)
    {
      Directory.CreateDirectory(dir);
      return dir;
    }

    public static string RootPath => Setting("DataDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));

    public static string CurrentSchemaCurrentPath(DataType type)
    {
      return Ensure(Path.Combine(RootPath, type.ToString()));
    }

    // Folder holding the weather receiver's NavConfig.xml.
    public static string WeatherConfigPath => Setting("WeatherConfigPath", Path.Combine(RootPath, "Weather"));

    // Folder the weather receiver serves its products from.
    public static string WeatherDataPath => Setting("WeatherDataPath", Path.Combine(RootPath, "Weather", "Data"));
  }
}
