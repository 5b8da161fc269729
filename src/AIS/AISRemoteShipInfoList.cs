/*
 * Keeps remote AIS ship records in a dictionary keyed by string, with every read and write done
 * under a lock on that dictionary. Update forwards data to an existing record, or creates a new
 * one while the count is below the configured limit. GetList removes records whose state is gone
 * and returns a copy taken inside the lock. The filtered, guard zone and dangerous lists all start
 * from that copy, so each of them also removes gone ships first.
 */
using System.Collections.Generic;
using System;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.Collections;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
  public class AISRemoteShipInfoList : DisposableBase, IAISRemoteShipInfoList
  {
    public AISRemoteShipInfoList() 
    {
      // The limit is read once here. Update checks it before adding any new key.
      _AISCountShipsLimit = Common.AppSettingsHelper.AISCountShipsLimit;
    }

    [Disposable]
    private Dictionary<string, AISRemoteShipInfo> _List = new Dictionary<string, AISRemoteShipInfo>();

    private int _AISCountShipsLimit;

    public List<AISRemoteShipInfo> GetList()
    {
        List<AISRemoteShipInfo> list = new List<AISRemoteShipInfo>();

        lock (_List)
        {
            // Gone ships are removed by their ID before the copy is taken. Every call to GetList
            // therefore prunes the dictionary as well as reading it.
            DoActionPerItems<AISRemoteShipInfo>.Execute(_List, item => item.CurrentState.IsGone, item => _List.Remove(item.ID));

            foreach (KeyValuePair<string, AISRemoteShipInfo> pair in _List)
            {
                list.Add(pair.Value);
            }
        }

        return list;
    }

    private bool ApplyFilters(AISRemoteShipInfo item)
    {
        // A new chain of filters is built for every item tested, so the DangerousOnly setting is
        // read again each time.
        IFilter<AISRemoteShipInfo> filter1 = new AISFilterMMSI();
        IFilter<AISRemoteShipInfo> filter2 = new AISFilterDangerousOnly();
        IFilter<AISRemoteShipInfo> filter3 = new AISFilterByType();
        IFilter<AISRemoteShipInfo> filter4 = new AISFilterByDistance();
        IFilter<AISRemoteShipInfo> filter5 = new AISFilterBySpeed();

        filter1.NextFilter(filter2);
        // When the handler's DangerousOnly flag is true, the chain ends after the dangerous
        // filter, and the type, distance and speed filters are not linked in.
        filter2.NextFilter(SharedModuleManager.AISHandler.DangerousOnly == true ? null : filter3);
        filter3.NextFilter(filter4);
        filter4.NextFilter(filter5);
        filter5.NextFilter(null);

        return filter1.Filter(item);
    }

    public List<AISRemoteShipInfo> GetFilteredList()
    {
        List<AISRemoteShipInfo> list = GetList();

        // Filtering runs on the copy returned by GetList, outside the lock.
        return list.FindAll(new Predicate<AISRemoteShipInfo>(ApplyFilters));
    }

    public List<AISRemoteShipInfo> GetInGZList()
    {
        List<AISRemoteShipInfo> filteredList = GetFilteredList();
        // The guard zone test is applied only to ships that already passed the filter chain.
        return filteredList.FindAll(new Predicate<AISRemoteShipInfo>(GetInGZ));
    }

    private bool GetInGZ(AISRemoteShipInfo item)
    {
      return item.CurrentState.IsInGZ;
    }

    // get one item is dangerous in item
    private bool GetDangerous(AISRemoteShipInfo item)
    {
      return item.CurrentState.IsDangerous;
    }

    public List<AISRemoteShipInfo> GetDangerousList()
    {
      List<AISRemoteShipInfo> filteredList = GetFilteredList();
      // The dangerous test is applied on top of the filter chain, not to the full dictionary.
      return filteredList.FindAll(new Predicate<AISRemoteShipInfo>(GetDangerous));
    }

    public void ClearHistory(string key)
    {
      lock (_List)
      {
        // An unknown key is ignored.
        if (_List.ContainsKey(key))
        {
          _List[key].ClearHistory();
        }
      }
    }

    public void Clear()
    {
      if (this._List != null)
      {
        lock (this._List)
        {
          this._List.Clear();
        }
      }
    }

    // update for key
    public void Update(string key, object data)
    {
      lock (_List)
      {
        if (_List.ContainsKey(key))
        {
          _List[key].Update(data);
        }
        else
        {
          // Once the dictionary is full, a new key is dropped without error. For example, with a
          // limit of 100 and 100 ships stored, data for a new ship is lost, but the 100 known
          // ships still update.
          if (_List.Count < _AISCountShipsLimit)
          {
            AISRemoteShipInfo item = new AISRemoteShipInfo(data);

            _List.Add(key, item);
          }
        }
      }
    }

    [System.Runtime.CompilerServices.IndexerName("AISRemoteShipInfo")]
    public AISRemoteShipInfo this[string key]
    {
      get
      {
        // The getter returns null for an unknown key.
        lock (_List)
        {
          if (_List.ContainsKey(key))
            return _List[key];

          return null;
        }
      }
      set
      {
        // The setter only replaces a value under a key that already exists. It never adds a key,
        // so the count limit cannot be bypassed here.
        lock (_List)
        {
          if (_List.ContainsKey(key))
            _List[key] = value;
        }
      }
    }

    /// <summary>
    /// The explicit interface member forwards to the public indexer, so it takes the same lock.
    /// </summary>
    AISRemoteShipInfo IAISRemoteShipInfoList.this[string key]
    {
      get { return this[key]; }
      set { this[key] = value; }
    }
  }
}
