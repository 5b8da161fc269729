// Stand-in for the host's Torrimex.Navsuite.Data.GlobalData: typed settings data sets. Each holds one
// "Setting" table of named settings (default value, last set value, which of them to download), filled
// with its defaults; a default can be replaced with appSetting "<DataSetName>.<SettingName>".
using System;
using System.Configuration;
using System.Data;

namespace Torrimex.Navsuite.Data.GlobalData
{
  public abstract class SettingsDataSet : DataSet
  {
    protected SettingsDataSet(string[,] defaults)
    {
      DataSetName = GetType().Name;
      Setting = new SettingDataTable();
      Tables.Add(Setting);
      for (int i = 0; i < defaults.GetLength(0); i++)
      {
        string value = ConfigurationManager.AppSettings[DataSetName + "." + defaults[i, 0]] ?? defaults[i, 1];
        Setting.AddSettingRow(defaults[i, 0], value);
      }
      AcceptChanges();
    }

    public SettingDataTable Setting { get; }

    public class SettingDataTable : DataTable
    {
      public SettingDataTable()
        : base("Setting")
      {
        DataColumn name = Columns.Add("SettingName", typeof(string));
        Columns.Add("SettingDefaultValue", typeof(string));
        Columns.Add("SettingLastSetValue", typeof(string));
        Columns.Add("SettingToDownload", typeof(string));
        PrimaryKey = new[] { name };
      }

      public SettingRow FindBySettingName(string settingName)
      {
        return (SettingRow)Rows.Find(settingName);
      }

      public SettingRow AddSettingRow(string settingName, string defaultValue)
      {
        SettingRow row = (SettingRow)NewRow();
        row.SettingName = settingName;
        row.SettingDefaultValue = defaultValue;
        row.SettingLastSetValue = defaultValue;
        row.SettingToDownload = "LastSet";
        Rows.Add(row);
        return row;
      }

      protected override Type GetRowType()
      {
        return typeof(SettingRow);
      }

      protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
      {
        return new SettingRow(builder);
      }
    }

    public class SettingRow : DataRow
    {
      protected internal SettingRow(DataRowBuilder builder)
        : base(builder)
      {
      }

      public string SettingName
      {
        get { return (string)this["SettingName"]; }
        set { this["SettingName"] = value; }
      }

      public string SettingDefaultValue
      {
        get { return (string)this["SettingDefaultValue"]; }
        set { this["SettingDefaultValue"] = value; }
      }

      public string SettingLastSetValue
      {
        get { return (string)this["SettingLastSetValue"]; }
        set { this["SettingLastSetValue"] = value; }
      }

      public string SettingToDownload
      {
        get { return (string)this["SettingToDownload"]; }
        set { this["SettingToDownload"] = value; }
      }
    }
  }

  // Radar settings shared by all nodes: last set state reported by the radar server (Range in dm) and
  // the radar/ARPA clients' addresses "[Simulator]<Client>Address/Port" (same endpoint in both modes).
  public class RadarSettingsData : SettingsDataSet
  {
    public RadarSettingsData()
      : base(new[,]
      {
        { "RadarControlAddress", "127.0.0.1" }, { "RadarControlPort", "50100" },
        { "SimulatorRadarControlAddress", "127.0.0.1" }, { "SimulatorRadarControlPort", "50100" },
        { "RadarStateAddress", "127.0.0.1" }, { "RadarStatePort", "50101" },
        { "SimulatorRadarStateAddress", "127.0.0.1" }, { "SimulatorRadarStatePort", "50101" },
        { "RadarSpokeReceiverAddress", "127.0.0.1" }, { "RadarSpokeReceiverPort", "50102" },
        { "SimulatorRadarSpokeReceiverAddress", "127.0.0.1" }, { "SimulatorRadarSpokeReceiverPort", "50102" },
        { "TargetControlAddress", "127.0.0.1" }, { "TargetControlPort", "50103" },
        { "SimulatorTargetControlAddress", "127.0.0.1" }, { "SimulatorTargetControlPort", "50103" },
        { "TargetStateAddress", "127.0.0.1" }, { "TargetStatePort", "50104" },
        { "SimulatorTargetStateAddress", "127.0.0.1" }, { "SimulatorTargetStatePort", "50104" },
        { "TargetTrackedReceiverAddress", "127.0.0.1" }, { "TargetTrackedReceiverPort", "50105" },
        { "SimulatorTargetTrackedReceiverAddress", "127.0.0.1" }, { "SimulatorTargetTrackedReceiverPort", "50105" },
        { "MasterInitialized", "True" },
        { "Range", "18520" },
        { "GainManual", "128" },
        { "STCSeaManual", "64" },
        { "RangeRiderGainActive", "False" },
        { "RangeRiderSeaActive", "False" }
      })
    {
    }
  }

  // Sounder network addresses: "<Client>Address/Port" and "Simulator<Client>Address/Port" (same endpoint here).
  public class SounderNetworkSettings : SettingsDataSet
  {
    public SounderNetworkSettings()
      : base(new[,]
      {
        { "SounderSpokeReceiverAddress", "127.0.0.1" }, { "SounderSpokeReceiverPort", "50120" },
        { "SimulatorSounderSpokeReceiverAddress", "127.0.0.1" }, { "SimulatorSounderSpokeReceiverPort", "50120" },
        { "SounderStateAddress", "127.0.0.1" }, { "SounderStatePort", "50121" },
        { "SimulatorSounderStateAddress", "127.0.0.1" }, { "SimulatorSounderStatePort", "50121" },
        { "SounderControlAddress", "127.0.0.1" }, { "SounderControlPort", "50122" },
        { "SimulatorSounderControlAddress", "127.0.0.1" }, { "SimulatorSounderControlPort", "50122" }
      })
    {
    }
  }
}
