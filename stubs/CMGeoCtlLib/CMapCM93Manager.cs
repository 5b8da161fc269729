// Stand-in for the host's C-MAP interop CMGeoCtlLib: the chart manager. It serves one chart
// database once initialised; properties, attached views and their symbolization are taken and
// not kept, as nothing here draws charts.
using System;
using CMapSDKInterop.GeoDatabase;

namespace CMGeoCtlLib
{
  public interface CMapCM93Manager
  {
    int PaletteIndex { get; set; }
    void Initialize(string appName);
    void set_Property(int property, object value);
    void GetDatabase(object name, out object database, out object databaseType);
    void RemoveDatabase(string name);
    void AttachControl(object control, string options, string viewName);
    void DetachControl(object control);
    void PutSymbolization(string symbolization, string viewName);
    void Close();
  }

  public class CMapCM93ManagerClass : CMapCM93Manager
  {
    private CM93v3DatabaseClass _Database;
    private string _AppName;

    public int PaletteIndex { get; set; }

    public void Initialize(string appName)
    {
      _AppName = appName;
      if (_Database == null)
        _Database = new CM93v3DatabaseClass("CM93v3");
    }

    public void set_Property(int property, object value)
    {
      CheckInitialized();
    }

    public void GetDatabase(object name, out object database, out object databaseType)
    {
      CheckInitialized();
      database = _Database;
      databaseType = _Database != null ? "CM93v3" : null;
    }

    public void RemoveDatabase(string name)
    {
      if (_Database != null && _Database.Name == name)
        _Database = null;
    }

    public void AttachControl(object control, string options, string viewName)
    {
      CheckInitialized();
    }

    public void DetachControl(object control)
    {
    }

    public void PutSymbolization(string symbolization, string viewName)
    {
      CheckInitialized();
    }

    public void Close()
    {
      _Database = null;
      _AppName = null;
    }

    private void CheckInitialized()
    {
      if (_AppName == null)
        throw new InvalidOperationException("Chart manager not initialized");
    }
  }
}
