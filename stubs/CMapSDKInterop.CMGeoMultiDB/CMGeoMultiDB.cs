// Stand-in for the host's C-MAP interop CMapSDKInterop.CMGeoMultiDB: the set of chart databases a
// 3D view shows: each database src adds gets the next index.
using System;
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
    private uint _Next;

    public void AddDatabase(CM93v3Database database, out uint index)
    {
      if (database == null)
        throw new ArgumentNullException("database");
      index = _Next++;
    }

    public void RemoveDatabase(uint index)
    {
    }
  }
}
