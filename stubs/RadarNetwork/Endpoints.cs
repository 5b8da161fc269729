// Stand-in for the host's Torrimex.Navsuite.RadarNetwork: where the radar and ARPA clients find
// their addresses: settings "<Client>Address"/"<Client>Port" of the RadarSettingsData data set,
// or "Simulator<Client>Address"/"Simulator<Client>Port" while the suite is not in Normal mode.
using System;
using System.Net;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.SetupProperties;

namespace Torrimex.Navsuite.RadarNetwork
{
  internal static class Endpoints
  {
    public static UDPClient Create(string typeName, int bufferSize)
    {
      RadarSettingsData settings = DataCache.Instance.GetDataSet(typeof(RadarSettingsData)) as RadarSettingsData;
      string prefix = GlobalProperties.Instance.SimulateMode == SimulateModeEnum.Normal ? typeName : "Simulator" + typeName;
      RadarSettingsData.SettingRow address = settings == null ? null : settings.Setting.FindBySettingName(prefix + "Address");
      RadarSettingsData.SettingRow port = settings == null ? null : settings.Setting.FindBySettingName(prefix + "Port");
      if (address == null || port == null)
      {
        throw new ApplicationException(typeName + " does not find settings");
      }
      return new UDPClient(typeName, IPAddress.Parse(address.SettingDefaultValue), Convert.ToInt32(port.SettingDefaultValue), bufferSize);
    }
  }
}
