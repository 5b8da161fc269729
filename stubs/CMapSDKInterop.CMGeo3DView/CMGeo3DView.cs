// Stand-in for the host's C-MAP interop CMapSDKInterop.CMGeo3DView: a 3D chart view keeping the
// window, database set and properties src sets.
using System;
using System.Collections.Generic;
using CMapSDKInterop.CMGeoMultiDB;

namespace CMapSDKInterop.CMGeo3DView
{
  public enum eCM93Geo3DViewProperties
  {
    CM93_GEO3DVIEW_PROP_CAMPITCH,
    CM93_GEO3DVIEW_PROP_CAMYAW,
    CM93_GEO3DVIEW_PROP_CAMROLL,
    CM93_GEO3DVIEW_PROP_ZSCALE,
    CM93_GEO3DVIEW_PROP_ZGEOSCALE,
    CM93_GEO3DVIEW_PROP_QUALITY_MODE,
    CM93_GEO3DVIEW_PROP_MAPBKGDPHOTO,
    CM93_GEO3DVIEW_PROP_DEPTH_COLORS,
    CM93_GEO3DVIEW_PROP_SHOWTOPO,
    CM93_GEO3DVIEW_PROP_DISABLEREPORJECT,
    CM93_GEO3DVIEW_PROP_SETPHOTOEXTENTS,
    CM93_GEO3DVIEW_PROP_NOTIFY_MSG
  }

  public enum eCM93Geo3DViewQualityModes
  {
    CM93_QUALITY_MODE_HIGH
  }

  public interface ICMGeo3DView
  {
    void Initialize(IntPtr windowHandle, ICMGeoMultiDB databases);
  }

  public interface ICMGeo3DViewProperties
  {
    void SetProperty(eCM93Geo3DViewProperties property, object value);
  }

  public class CMGeo3DViewClass : ICMGeo3DView, ICMGeo3DViewProperties
  {
    private readonly Dictionary<eCM93Geo3DViewProperties, object> _Properties = new Dictionary<eCM93Geo3DViewProperties, object>();

    public IntPtr WindowHandle { get; private set; }
    public ICMGeoMultiDB Databases { get; private set; }

    public void Initialize(IntPtr windowHandle, ICMGeoMultiDB databases)
    {
      WindowHandle = windowHandle;
      Databases = databases;
    }

    public void SetProperty(eCM93Geo3DViewProperties property, object value)
    {
      _Properties[property] = value;
    }

    public object GetProperty(eCM93Geo3DViewProperties property)
    {
      object value;
      return _Properties.TryGetValue(property, out value) ? value : null;
    }
  }
}
