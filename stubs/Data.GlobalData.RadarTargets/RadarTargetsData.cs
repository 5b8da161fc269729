// Stand-in for the host's Torrimex.Navsuite.Data.GlobalData.RadarTargets: the cached radar targets table
// (one row per tracked target, fields as in the radar server's TrackedTarget, position in radians),
// kept by the radar server side stand-in (RadarServer.TargetsTable).
using System;
using System.Data;
using Torrimex.Navsuite.DataCaching;

namespace Torrimex.Navsuite.Data.GlobalData.RadarTargets
{
  public class RadarTargetsData : DataSet
  {
    public RadarTargetsData()
    {
      DataSetName = GetType().Name;
      Targets = new TargetsDataTable();
      Tables.Add(Targets);
      // The radar server side keeps it from the tracked target records.
      Torrimex.Navsuite.RadarServer.TargetsTable.Keep();
    }

    public TargetsDataTable Targets { get; }
  }

  public class TargetsDataTable : DataTable
  {
    static readonly string[] IntColumns =
    {
      "ServerTargetId", "TargetId", "TargetType", "StatusType", "AutoAcquired", "RelDistance", "RelBearing",
      "RelSpeed", "RelCourse", "TrueDistance", "TrueBearing", "TrueSpeed", "TrueCourse", "CPA", "TCPA"
    };

    public TargetsDataTable()
      : base("Targets")
    {
      foreach (string c in IntColumns)
      {
        Columns.Add(c, typeof(int));
      }
      Columns.Add("Valid", typeof(byte));
      Columns.Add("TrueTarget", typeof(byte));
      Columns.Add("TrueInvalid", typeof(byte));
      Columns.Add("TowardsCPA", typeof(bool));
      Columns.Add("PositionLatRad", typeof(double));
      Columns.Add("PositionLonRad", typeof(double));
      PrimaryKey = new[] { Columns["ServerTargetId"] };
    }

    public int Count => Rows.Count;

    public TargetsRow NewTargetsRow()
    {
      return (TargetsRow)NewRow();
    }

    protected override Type GetRowType()
    {
      return typeof(TargetsRow);
    }

    protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
    {
      return new TargetsRow(builder);
    }
  }

  public class TargetsRow : DataRow
  {
    protected internal TargetsRow(DataRowBuilder builder)
      : base(builder)
    {
    }

    T Get<T>(string column) => (T)this[column];

    public int ServerTargetId { get { return Get<int>("ServerTargetId"); } set { this["ServerTargetId"] = value; } }
    public int TargetId { get { return Get<int>("TargetId"); } set { this["TargetId"] = value; } }
    public int TargetType { get { return Get<int>("TargetType"); } set { this["TargetType"] = value; } }
    public int StatusType { get { return Get<int>("StatusType"); } set { this["StatusType"] = value; } }
    public int AutoAcquired { get { return Get<int>("AutoAcquired"); } set { this["AutoAcquired"] = value; } }
    public int RelDistance { get { return Get<int>("RelDistance"); } set { this["RelDistance"] = value; } }
    public int RelBearing { get { return Get<int>("RelBearing"); } set { this["RelBearing"] = value; } }
    public int RelSpeed { get { return Get<int>("RelSpeed"); } set { this["RelSpeed"] = value; } }
    public int RelCourse { get { return Get<int>("RelCourse"); } set { this["RelCourse"] = value; } }
    public int TrueDistance { get { return Get<int>("TrueDistance"); } set { this["TrueDistance"] = value; } }
    public int TrueBearing { get { return Get<int>("TrueBearing"); } set { this["TrueBearing"] = value; } }
    public int TrueSpeed { get { return Get<int>("TrueSpeed"); } set { this["TrueSpeed"] = value; } }
    public int TrueCourse { get { return Get<int>("TrueCourse"); } set { this["TrueCourse"] = value; } }
    public int CPA { get { return Get<int>("CPA"); } set { this["CPA"] = value; } }
    public int TCPA { get { return Get<int>("TCPA"); } set { this["TCPA"] = value; } }
    public byte Valid { get { return Get<byte>("Valid"); } set { this["Valid"] = value; } }
    public byte TrueTarget { get { return Get<byte>("TrueTarget"); } set { this["TrueTarget"] = value; } }
    public byte TrueInvalid { get { return Get<byte>("TrueInvalid"); } set { this["TrueInvalid"] = value; } }
    public bool TowardsCPA { get { return Get<bool>("TowardsCPA"); } set { this["TowardsCPA"] = value; } }
    public double PositionLatRad { get { return Get<double>("PositionLatRad"); } set { this["PositionLatRad"] = value; } }
    public double PositionLonRad { get { return Get<double>("PositionLonRad"); } set { this["PositionLonRad"] = value; } }
  }

  // Returns a copy of all cached targets as a TargetsDataTable.
  [Serializable]
  public class TargetGetAllTargetsCacheAccessor : BaseCacheAccessor
  {
    public TargetGetAllTargetsCacheAccessor()
    {
      _RequiredDataSetName = typeof(RadarTargetsData).FullName;
    }

    public override object AccessCache(DataSet dataSet)
    {
      TargetsDataTable copy = new TargetsDataTable();
      foreach (DataRow row in ((RadarTargetsData)dataSet).Targets.Rows)
      {
        copy.ImportRow(row);
      }
      return copy;
    }
  }
}
