// Stand-in for the host's radar server side (master node): keeps the data cache's targets table
// (Data.GlobalData.RadarTargets) from the tracked target records the radar sends (64 bytes a
// record): a valid record is stored with its position (the model server's own ship position moved
// by the record's true bearing and distance), an invalid one removes its target.
using System;
using System.Data;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.Data.GlobalData.RadarTargets;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.RadarNetwork;
using Torrimex.Navsuite.VoyageControl;

namespace Torrimex.Navsuite.RadarServer
{
  internal static class TargetsTable
  {
    private static UDPClient _Receiver;

    // Started once, when the data cache first holds the targets table.
    public static void Keep()
    {
      lock (typeof(TargetsTable))
      {
        if (_Receiver != null)
        {
          return;
        }
        _Receiver = Endpoints.Create("TargetTrackedReceiver", 65536);
        _Receiver.ReceivedDataEvent += OnReceived;
        _Receiver.Listen();
      }
    }

    // A packet that is not whole records is dropped.
    private static void OnReceived(object sender, byte[] e)
    {
      if (e.Length % 64 != 0)
      {
        return;
      }
      GlobePoint own = ((VoyageStatus)ModelServerFacade.ExecuteCommand(new GetVoyageStatusCmd())).Position;
      byte[] data = new byte[64];
      for (int i = 0; i < e.Length; i += 64)
      {
        Buffer.BlockCopy(e, i, data, 0, 64);
        TrackedTarget t = StructConvertor.BytesToTrackedTarget(data);
        GlobePoint pos = GlobeCalc.Instance(Curve.Loxodrome).Travel(own, Angle.Deg(t.TrueBearing / 10.0), Distance.Meters(t.TrueDistance));
        DataCache.Instance.AccessDataCache(new Writer(t, pos));
      }
    }

    [Serializable]
    private class Writer : BaseCacheAccessor
    {
      private readonly TrackedTarget _Target;
      private readonly GlobePoint _Position;

      public Writer(TrackedTarget target, GlobePoint position)
      {
        _RequiredDataSetName = typeof(RadarTargetsData).FullName;
        _Target = target;
        _Position = position;
      }

      public override object AccessCache(DataSet dataSet)
      {
        TargetsDataTable table = ((RadarTargetsData)dataSet).Targets;
        DataRow old = table.Rows.Find(_Target.ServerTargetId);
        if (old != null)
        {
          table.Rows.Remove(old);
        }
        if (_Target.Valid == 0)
        {
          return null;
        }
        TrackedTarget t = _Target;
        table.Rows.Add(t.ServerTargetId, t.TargetId, t.TargetType, t.StatusType, t.AutoAcquired, t.RelDistance, t.RelBearing,
          t.RelSpeed, t.RelCourse, t.TrueDistance, t.TrueBearing, t.TrueSpeed, t.TrueCourse, t.CPA, t.TCPA,
          t.Valid, t.TrueTarget, t._TrueInvalid, t.TowardsCPA, _Position.Lat, _Position.Lon);
        return null;
      }
    }
  }
}
