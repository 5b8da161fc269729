// Stand-in for the host's C-MAP interop CMapSDKInterop.GeoDatabase: the chart database and its
// supplementary data sections (VADs), keeping the section states src sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CMapSDKInterop.GeoDatabase
{
  public interface CM93v3Database
  {
    string Name { get; }
  }

  public interface ICM93v3GeoDatabaseSupplementaryDataManager
  {
    int SectionsArePresent(int maxCount, int[] ids, out uint count);
    string SectionDescription(int id);
    string SectionComment(int id);
    uint GetSectionState(int id);
    void PutSectionState(int id, uint state, int apply);
  }

  public class CM93v3DatabaseClass : CM93v3Database, ICM93v3GeoDatabaseSupplementaryDataManager
  {
    private readonly Dictionary<int, uint> _Sections = new Dictionary<int, uint>();

    public CM93v3DatabaseClass(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }

    public int SectionsArePresent(int maxCount, int[] ids, out uint count)
    {
      lock (_Sections)
      {
        int[] present = _Sections.Keys.OrderBy(k => k).Take(Math.Min(maxCount, ids.Length)).ToArray();
        present.CopyTo(ids, 0);
        count = (uint)present.Length;
      }
      return 0;
    }

    public string SectionDescription(int id)
    {
      return "Section " + id;
    }

    public string SectionComment(int id)
    {
      return string.Empty;
    }

    public uint GetSectionState(int id)
    {
      lock (_Sections)
      {
        uint state;
        return _Sections.TryGetValue(id, out state) ? state : 0;
      }
    }

    public void PutSectionState(int id, uint state, int apply)
    {
      lock (_Sections)
      {
        _Sections[id] = state;
      }
    }
  }
}
