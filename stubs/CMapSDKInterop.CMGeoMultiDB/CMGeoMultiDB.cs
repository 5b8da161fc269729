// Stand-in for the host's C-MAP interop CMapSDKInterop.CMGeoMultiDB: the set of chart databases a
// 3D view shows, keeping the databases src adds by index.
using System;
using System.Collections.Generic;
using CMapSDKInterop.GeoDatabase;

namespace CMapSDKInterop.CMGeoMultiDB
{
  public interface ICMGeoMultiDB
  {
    void AddDatabase(CM93v3Database database, out uint index);
    void RemoveDatabase(uint index);
  }

  public class CMGeoMultiDBClass : ICMGeoMultiDB
  {
    private readonly Dictionary<uint, CM93v3Database> _Databases = new Dictionary<uint, CM93v3Database>();
    private uint _Next;

    public void AddDatabase(CM93v3Database database, out uint index)
    {
      if (database == null)
        throw new ArgumentNullException("database");
      index = _Next++;
      _Databases[index] = database;
    }

    public void RemoveDatabase(uint index)
    {
      _Databases.Remove(index);
    }
  }
}
