// Stand-in for the host's Torrimex.Navsuite.DataCaching: the client-side data cache. It holds one typed
// data set per type (created with its default content on first use), lets accessors read or change a
// data set under its lock, and publishes CachedDataSetRefreshedEventArgs for a data set an accessor changed.
using System;
using System.Collections.Generic;
using System.Data;
using Torrimex.Navsuite.EventMediatorPublishableEvents;

namespace Torrimex.Navsuite.DataCaching
{
  [Serializable]
  public abstract class BaseCacheAccessor
  {
    // Full type name of the data set this accessor works on.
    protected string _RequiredDataSetName;

    public string RequiredDataSetName => _RequiredDataSetName;

    public abstract object AccessCache(DataSet dataSet);
  }

  public class DataCache
  {
    public static DataCache Instance { get; } = new DataCache();

    readonly Dictionary<string, DataSet> _DataSets = new Dictionary<string, DataSet>();

    public DataSet GetDataSet(Type dataSetType)
    {
      return GetDataSet(dataSetType.FullName, () => dataSetType);
    }

    // The data set of that name; its type is looked up only when it is first created.
    DataSet GetDataSet(string fullName, Func<Type> dataSetType)
    {
      lock (_DataSets)
      {
        DataSet ds;
        if (!_DataSets.TryGetValue(fullName, out ds))
        {
          ds = (DataSet)Activator.CreateInstance(dataSetType());
          _DataSets.Add(fullName, ds);
        }
        return ds;
      }
    }

    public object AccessDataCache(BaseCacheAccessor accessor)
    {
      DataSet ds = GetDataSet(accessor.RequiredDataSetName, () => FindType(accessor.RequiredDataSetName));
      object result;
      bool changed;
      lock (ds)
      {
        result = accessor.AccessCache(ds);
        changed = ds.HasChanges();
        if (changed)
        {
          ds.AcceptChanges();
        }
      }
      if (changed)
      {
        OnRefreshed(accessor.RequiredDataSetName);
      }
      return result;
    }

    void OnRefreshed(string dataSetName)
    {
      EventMediator.EventMediatorFacade.Publish(new CachedDataSetRefreshedEventArgs(dataSetName));
    }

    static Type FindType(string fullName)
    {
      foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
      {
        Type t = asm.GetType(fullName);
        if (t != null)
        {
          return t;
        }
      }
      throw new ArgumentException("Unknown data set " + fullName);
    }
  }
}
