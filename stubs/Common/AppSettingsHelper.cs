// Stand-in for the host's Torrimex.Navsuite.Common: typed access to the application's appSettings,
// each with a working default when the key is absent.
using System;
using System.Configuration;
using System.Globalization;

namespace Torrimex.Navsuite.Common
{
  public static class AppSettingsHelper
  {
    static T Get<T>(string key, T fallback)
    {
      string s = ConfigurationManager.AppSettings[key];
      if (string.IsNullOrEmpty(s))
      {
        return fallback;
      }
      try
      {
        if (typeof(T).IsEnum)
        {
          return (T)Enum.Parse(typeof(T), s, true);
        }
        return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
      }
      catch (Exception)
      {
        return fallback;
      }
    }

    // Features: appSetting "Features" lists flags such as "+CPA -BM", separated by spaces, commas or semicolons.
    public static bool Feature(string flag)
    {
      string list = Get("Features", string.Empty);
      return Array.IndexOf(list.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries), flag) >= 0;
    }

    public static int RadarRedrawParameter(int ppiCount)
    {
      return Get("RadarRedrawParameter", 16) * Math.Max(1, ppiCount);
    }

    public static bool WptArrivalLine => Get("WptArrivalLine", true);
    public static int PositionTimeOut => Get("PositionTimeOut", 10000);
    public static PosAccept PositionAcceptanceLevel => Get("PositionAcceptanceLevel", PosAccept.Degraded);
    public static bool UseSimNet => Get("UseSimNet", true);
    public static bool EnableNmea2000Output => Get("EnableNmea2000Output", false);
    public static int TimeIntervalOfNmea2000OutputInMS => Get("TimeIntervalOfNmea2000OutputInMS", 1000);
    public static int DCOMTimeout => Get("DCOMTimeout", 10000);
    public static int TidesGenTimeOut => Get("TidesGenTimeOut", 30000);
    public static int MaxVisibleTrackPoints => Get("MaxVisibleTrackPoints", 2000);

    public static int AISCountShipsLimit => Get("AISCountShipsLimit", 500);
    public static int AISCountMessagesLimit => Get("AISCountMessagesLimit", 100);
    public static double AISTimeoutFactor => Get("AISTimeoutFactor", 3.0);
    public static double AISTimeoutExtension => Get("AISTimeoutExtension", 10.0);
    public static double AISTimeoutMinimum => Get("AISTimeoutMinimum", 30.0);
    public static double AISSimulatorMinAisSourceDistanceInNM => Get("AISSimulatorMinAisSourceDistanceInNM", 5.0);

    public static bool DebugRadar => Get("DebugRadar", false);
    public static bool UseSpokePacketBuffer => Get("UseSpokePacketBuffer", false);
    public static double OverlayRedrawFactor => Get("OverlayRedrawFactor", 1.0);
    public static float RadarTargetHistoryDrawingTension => Get("RadarTargetHistoryDrawingTension", 0.5f);

    public static bool WeatherEnabled => Get("WeatherEnabled", true);
    public static bool WeatherDebugEnabled => Get("WeatherDebugEnabled", false);
    public static bool WeatherDebugSymbolsEnabled => Get("WeatherDebugSymbolsEnabled", false);
    public static int WeatherOverlaysLimit => Get("WeatherOverlaysLimit", 4);
    public static int WeatherCoordRecImageMaxWidth => Get("WeatherCoordRecImageMaxWidth", 180);
    public static double WeatherOverlayFactor => Get("WeatherOverlayFactor", 1.0);
    public static int WeatherBitMapWidth => Get("WeatherBitMapWidth", 1024);
    public static string WeatherQuickCombos1 => Get("WeatherQuickCombos1", string.Empty);
    public static string WeatherQuickCombos2 => Get("WeatherQuickCombos2", string.Empty);
    public static string WeatherQuickCombos3 => Get("WeatherQuickCombos3", string.Empty);
    public static string WeatherQuickCombos4 => Get("WeatherQuickCombos4", string.Empty);
    public static string WeatherQuickCombos5 => Get("WeatherQuickCombos5", string.Empty);
  }
}
