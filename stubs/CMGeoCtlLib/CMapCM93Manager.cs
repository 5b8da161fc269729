// Stand-in for the host's C-MAP interop CMGeoCtlLib: the chart manager. Keeps the state src sets
// (palette, attached views and their symbolization, properties) and serves one chart database.
using System;
using System.Collections.Generic;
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
    private readonly Dictionary<int, object> _Properties = new Dictionary<int, object>();
    private readonly Dictionary<object, string> _Controls = new Dictionary<object, string>();
    private readonly Dictionary<string, string> _Symbolization = new Dictionary<string, string>();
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
      _Properties[property] = value;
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
      if (control != null)
        _Controls[control] = viewName;
    }

    public void DetachControl(object control)
    {
      if (control != null)
        _Controls.Remove(control);
    }

    public void PutSymbolization(string symbolization, string viewName)
    {
      CheckInitialized();
      _Symbolization[viewName ?? string.Empty] = symbolization;
    }

    public void Close()
    {
      _Controls.Clear();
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
