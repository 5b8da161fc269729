/*
 * Owns one NavMain weather session and exposes its data. Initialize builds the settings manager,
 * initializes NavMain from NavConfig.xml, subscribes to its data event, takes the weather and
 * config objects, derives the map corners and creates the observer manager. Each received-data
 * event is forwarded to the observer manager, whose observers AttachWIP and DeattachWIP maintain.
 * The Get…DataAll methods each walk NavWeather product lists and flatten their items into a new
 * list. Suspend, Resume and ShutDown remove, restore or drop the event subscription and the
 * references held.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Toolkit.DisposableBase;
using NavSdk;
using System.Drawing;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.SharedLocalModules.Weather;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Handles weather data and settings
    /// </summary>
    public class WeatherHandler:DisposableBase, ISharedModule, IMasterAvailabilityHandler
    {
        /// <summary>
        /// Set by InitMapArea from the first map table entry; its Top/Left and Bottom/Right corners
        /// give _MapTop and _MapBottom.
        /// </summary>
        private RectangleF _MapCoord;
        protected GlobePoint _MapTop;
        protected GlobePoint _MapBottom;

        /// <summary>
        /// Checks if there are any overalyes, which are on overaly check list, enabled.
        /// </summary>
        /// <returns>Returns true - if one of enabled overalyes are on overalay check list, false otherwise.</returns>
        public bool TooManyOverlayesEnabled()
        {
            // Reaching the limit already counts: with a limit of 3, three enabled overlays return
            // true.
            return GetEnabledOverlaysCount() >= AppSettingsHelper.WeatherOverlaysLimit;
        }

        /// <summary>
        /// Gets number of enabled overayes.
        /// </summary>
        /// <returns>Number of Enabled overlayes.</returns>
        public int GetEnabledOverlaysCount()
        {
            int cnt = 0;
            if (_WeatherData != null)
            {
                IWeatherOverlayProcessor wo;
                // Only observers that are IWeatherOverlayProcessor and have Enable set are
                // counted, so the count is 0 before Initialize or after ShutDown.
                foreach (IWeatherObserver item in _WeatherData.Observers)
                {
                    wo = item as IWeatherOverlayProcessor;

                    if (wo != null && wo.Enable)
                        cnt++;

                }
            }
            return cnt;
        }

        /// <summary>
        /// List of observers.
        /// </summary>
        public List<IWeatherObserver> Observers
        {
            get
            {
                // There is no null check here, so this getter needs Initialize or Resume to have
                // run and throws after ShutDown.
                return _WeatherData.Observers;
            }
        }

        /// <summary>
        /// Gets weather statistics.
        /// </summary>
        /// <returns>Weather statistics.</returns>
        public NavStatistics GetStatistics()
        {
            // Like Observers, this needs _NavWeather, which Initialize or Resume sets.
            return _NavWeather.GetStatistics();
        }
        /// <summary>
        /// Returns true if online.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                // Reports false, not an error, when no NavMain session exists.
                if (_NavMain != null)
                    return _NavMain.IsOnLine;
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns true if receiving data.
        /// </summary>
        public bool IsReceivingData
        {
            get
            {
                if (_NavMain != null)
                    return _NavMain.IsReceivingData;
                else
                    return false;
            }
        }

        /// <summary>
        /// Weather settings.
        /// </summary>
        public NavSdk.NavConfig NavConfig
        {
            get
            {
                return _NavConfig;
            }
        }

        /// <summary>
        /// Top left corner of visible area.
        /// </summary>
        public GlobePoint MapTop
        {
            get
            {
                return _MapTop;
            }
        }

        /// <summary>
        /// Bottom right corner of visible area.
        /// </summary>
        public GlobePoint MapBottom
        {
            get
            {
                return _MapBottom;
            }
        }

        /// <summary>
        /// Settings manager.
        /// </summary>
        public WeatherSettingsManager SettingsManager
        {
            get
            {
                return _SettingsManager;
            }
        }

        /// <summary>
        /// Nav weather class.
        /// </summary>
        public NavWeather NavWeather
        {
            get
            {
                return _NavWeather;
            }
        }


        /// <summary>
        /// Gets palettes for weather overlayes.
        /// </summary>
        /// <param name="pid">Weather PID.</param>
        /// <returns>Weather palettes.</returns>
        public System.Drawing.Color[] GetProductPalette(NavPID pid)
        {
            return NavCall.WxPalette(pid);
        }

        /// <summary>
        /// Returns marine zone forecast for specified location
        /// </summary>
        /// <param name="src">specified location</param>
        /// <returns>marine zone forecast for specified location</returns>
        public string GetMarineZoneForecast(GlobePoint src)
        {
            // X takes longitude and Y latitude, and each header's Coord rectangle is tested with
            // that same order.
            PointF pnt = new PointF((float)src.LonDeg,(float)src.LatDeg);
            // A missing marine zone list gives an empty string rather than null.
            NavList lst = _NavWeather.GetList(NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID);
            if (lst == null)
                return string.Empty;
            lst.Reset();
            while (lst.MoveToNext())
            {
                NavHdr hdr = lst.Current();
                // Only headers whose ProdType has every bit of NAV_TYPE_BULLETIN set are
                // considered.
                if ( (hdr.ProdType & NavType.NAV_TYPE_BULLETIN) == NavType.NAV_TYPE_BULLETIN)
                {
                    RectangleF coord = hdr.Coord;
                    // Headers with no bulletin item are skipped, and the first rectangle that
                    // contains the point wins. RectangleF.Contains includes the left and top edges
                    // but not the right and bottom ones, so a point on a shared edge matches the
                    // rectangle that starts there.
                    if (hdr.BulletinItem != null && coord.Contains(pnt))
                    {
                        return hdr.BulletinItem.text;
                    }
                }
             }
            return string.Empty;
        }

        #region StormAttributes
        /// <summary>
        /// Gets all Storm Attributes of overlayes which are on check list.
        /// </summary>
        /// <returns>All Storm Attributes</returns>
        public List<NavStormAttr> GetStormAttributesDataAll()
        {
            // Every item of every storm attribute header is appended into one flat list, which is
            // empty, not null, when the session or the list is missing.
            List<NavStormAttr> lst = new List<NavStormAttr>();
            if (_NavWeather != null)
            {
                NavList lst3 = _NavWeather.GetList(NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID);
                if (lst3 != null && lst3.Count > 0)
                {
                    lst3.Reset();
                    while (lst3.MoveToNext())
                    {
                        NavHdr hdr = lst3.Current();
                        hdr.ResetItems();
                        while (hdr.NextItem())
                        {
                            lst.Add(hdr.StormAttrItem);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion
        #region Storm Tracking
        /// <summary>
        /// Gets all Storm Tracking data of overlayes which are on check list.
        /// </summary>
        /// <returns>All Storm Tracking data</returns>
        public List<NavSurface> GetStormTrackingDataAll()
        {
            List<NavSurface> lst = new List<NavSurface>();
            if (_NavWeather != null)
            {
                NavList lst1 = _NavWeather.GetList(NavPID.NAV_STORM_TRACKS_PRODUCT_ID);
                if (lst1 != null && lst1.Count > 0)
                {
                    lst1.Reset();
                    while (lst1.MoveToNext())
                    {
                        NavHdr hdr = lst1.Current();
                        hdr.ResetItems();
                        while (hdr.NextItem())
                        {
                            // Storm track items are read through SurfaceItem, so they come back as
                            // NavSurface like the surface product.
                            lst.Add(hdr.SurfaceItem);
                        }
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all Barometrical data of overlayes which are on check list.
        /// </summary>
        /// <returns>All Barometrical data</returns>
        public List<NavSurface> GetBarometricalDataAll()
        {
            NavList lst = _NavWeather.GetList(NavPID.NAV_STORM_TRACKS_PRODUCT_ID);
            if (lst != null && lst.Count > 0)
            {
                lst.Reset();
                while (lst.MoveToNext())
                {
                    {
                        NavHdr hdr = lst.Current();
                        hdr.ResetItems();
                        while (hdr.NextItem())
                        {
                        }
                    }
                }
            }
            // Only the 0-hour surface product's items end up in the returned list.
            List<NavSurface> lst1 = new List<NavSurface>();
            if (_NavWeather != null)
            {
                NavList lst2 = _NavWeather.GetList(NavPID.NAV_SURFACE_0_HOURS_PRODUCT_ID);
                if (lst2 != null && lst2.Count > 0)
                {
                    lst2.Reset();
                    while (lst2.MoveToNext())
                    {
                        NavHdr hdr = lst2.Current();
                        hdr.ResetItems();
                        while (hdr.NextItem())
                        {
                            lst1.Add(hdr.SurfaceItem);
                        }
                    }
                }
            }
            return lst1;
        }
        #endregion
        #region Lightning
        /// <summary>
        /// Gets all Lightning data of overlayes which are on check list.
        /// </summary>
        /// <returns>All Lightning data</returns>
        public List<NavLightning> GetLightningDataAll()
        {
            List<NavLightning> lst = new List<NavLightning>();
            if (_NavWeather != null)
            {
                NavList lst4 = _NavWeather.GetList(NavPID.NAV_LIGHTNING_PRODUCT_ID);
                if (lst4 != null && lst4.Count > 0)
                {
                    lst4.Reset();
                    while (lst4.MoveToNext())
                    {
                        NavHdr hdr = lst4.Current();
                        hdr.ResetItems();
                        while (hdr.NextItem())
                        {
                            lst.Add(hdr.LightningItem);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion

        #region CityForecasts
        /// <summary>
        /// Gets all CityForecasts data of overlayes which are on check list.
        /// </summary>
        /// <returns>All CityForecasts data</returns>
        public List<NavCityForecast> GetCityForecatsDataAll()
        {
            // The city forecast info filter tests these items in the order they are added here.
            List<NavCityForecast> lst = new List<NavCityForecast>();
            if (_NavWeather != null)
            {
                NavList lst5 = _NavWeather.GetList(NavPID.NAV_CITY_FORECASTS_PRODUCT_ID);
                if (lst5 != null && lst5.Count > 0)
                {
                    lst5.Reset();
                    while (lst5.MoveToNext())
                    {
                        NavHdr hdr = lst5.Current();
                        hdr.ResetItems();
                        while (hdr.NextItem())
                        {
                            lst.Add(hdr.CityForecastItem);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion
        #region WaveHeight
        /// <summary>
        /// Gets all WaveHeight data of overlayes which are on check list.
        /// </summary>
        /// <returns>All WaveHeight data</returns>
        public List<NavHdr> GetWaveHeightsDataAll()
        {
            // Wave, sea-temperature and wind data share GetRasterDataList and differ only by
            // product ID.
            return GetRasterDataList(NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID);
        }

        /// <summary>
        /// Keeps headers of one product whose bitmap file exists and whose ProdType has the raster
        /// bit. The test runs per item, so the same header reference is appended once for each item
        /// that passes.
        /// </summary>
        private List<NavHdr> GetRasterDataList(NavPID pid)
        {
            List<NavHdr> lst = new List<NavHdr>();
            if (_NavWeather != null)
            {
                NavList lst5 = _NavWeather.GetList(pid);
                if (lst5 != null && lst5.Count > 0)
                {
                    lst5.Reset();
                    while (lst5.MoveToNext())
                    {
                        NavHdr hdr = lst5.Current();
                        hdr.ResetItems();
                        while (hdr.NextItem())
                        {
                            // An item whose bitmap file is missing is dropped without notice; the
                            // raster bit is tested only when the file exists.
                            if (!File.Exists(hdr.BmFile))
                            {
                            }
                            else
                                if ((hdr.ProdType & NavType.NAV_TYPE_RASTER) == NavType.NAV_TYPE_RASTER)
                                {
                                    lst.Add(hdr);
                                }
                        }
                    }
                }
            }
            return lst;
        }
        #endregion
        #region SeaTemp
        /// <summary>
        /// Gets all SeaTemp data of overlayes which are on check list.
        /// </summary>
        /// <returns>All SeaTemp data</returns>
        public List<NavHdr> GetSeaTempHeightsDataAll()
        {
            return GetRasterDataList(NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID);
        }
        #endregion
        #region Winds
        /// <summary>
        /// Gets all Winds data of overlayes which are on check list.
        /// </summary>
        /// <returns>All Winds data</returns>
        public List<NavHdr> GetWindsDataAll()
        {
            return GetRasterDataList(NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID);
        }

        #endregion
        #region Constructor & Methods

        /// <summary>
        /// Attaches weather info presenter.
        /// </summary>
        /// <param name="obs">Weather info presenter.</param>
        public void AttachWIP(IWeatherObserver obs)
        {
            // Before Initialize or after ShutDown, attaching does nothing, so an observer attached
            // then is never notified.
            if (_WeatherData != null)
                _WeatherData.RegisterObserver(obs);
        }

        /// <summary>
        /// Detaches weather info presenter.
        /// </summary>
        /// <param name="obs">Weather info presenter.</param>
        public void DeattachWIP(IWeatherObserver obs)
        {
            // Likewise, this does nothing when no observer manager exists.
            if (_WeatherData != null)
                _WeatherData.RemoveObserver(obs);
        }

        private void _NavMain_ReceivedDataEvent(object sender, WeatherDataEventArgs args)
        {
            if (_WeatherData != null)
            {
                // Each NavMain data event is passed on unchanged; with no observer manager the
                // data is dropped.
                _WeatherData.NotifyObservers(args);
            }
        }

        /// <summary>
        /// Set only by Suspend. Resume does nothing unless it is true, and nothing in this class
        /// clears it.
        /// </summary>
        bool _Stoped = false;
        [Disposable] private WeatherSettingsManager _SettingsManager;
        /// <summary>
        /// These stay null until Initialize or Resume and are set back to null by ShutDown.
        /// </summary>
        [Disposable] NavMain _NavMain = null;
        [Disposable] NavWeather _NavWeather = null;
        [Disposable] NavSdk.NavConfig _NavConfig = null;
        [Disposable] WeatherObserversManager _WeatherData = null;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        internal WeatherHandler()
        {
        }
        #endregion
        #region Initialisation Methods

        private void InitMapArea()
        {
            // Returns early without a config, so the corners keep their previous or default
            // values.
            if (_NavConfig == null)
                return;

            // Only the first map table entry is used; an empty table throws here.
            _MapCoord = _NavConfig.mapTable[0].BmCoord;

            // RectangleF Top is Y and Bottom is Y + Height. With X = -100, Y = 20, Width = 40 and
            // Height = 30, _MapTop gets (20, -100) and _MapBottom gets (50, -60): the first
            // argument comes from Y and the second from X.
            _MapTop = new GlobePoint(Angle.Deg(_MapCoord.Top),Angle.Deg(_MapCoord.Left));
            _MapBottom = new GlobePoint(Angle.Deg(_MapCoord.Bottom),Angle.Deg(_MapCoord.Right));
        }

        /// <summary>
        /// Initializes weather.
        /// </summary>
        /// <returns>Status of initialization.</returns>
        public bool Initialize()
        {
            // Each part is created only when missing, so a repeated call keeps the existing
            // objects.
            if (_SettingsManager == null)
            {
                _SettingsManager = new WeatherSettingsManager();
            }

            if (_NavMain == null)
            {
                _NavMain = new NavMain();

                // The configuration file is NavConfig.xml under
                // DataDirectoryHelper.WeatherConfigPath.
                string cfgStr = System.IO.Path.Combine(DataDirectoryHelper.WeatherConfigPath,"NavConfig.xml");

                _NavMain.Initialize(cfgStr);

                bool initOk = _NavMain.IsInitialised;

                // A failed initialization throws instead of returning false. The new NavMain stays
                // in _NavMain, so a later call skips this block.
                if (!initOk)
                    throw new ApplicationException("Can`t initilise weather comfiguration.");
            }
            if (_NavMain != null)
            {
                // This runs on every call, not only after NavMain is created, and each += adds one
                // more subscription, so the handler fires once per call made.
                _NavMain.ReceivedDataEvent += new NavMain.ReceivedDataHandler(_NavMain_ReceivedDataEvent);
            }

            if (_NavWeather == null)
                _NavWeather = NavMain.Weather;

            if (_NavConfig == null)
            {
                _NavConfig = NavMain.Config;
                // InitMapArea must follow the assignment because it returns early while the config
                // is null.
                InitMapArea();
            }

            if (_WeatherData == null)
                _WeatherData = new WeatherObserversManager();

            if (_NavMain != null)
            {
                // When WeatherEnabled is false, the session is set up but not started.
                if (AppSettingsHelper.WeatherEnabled)
                    _NavMain.Start();
            }
            // The result is always true, because failures surface as exceptions.
            return true;
        }

        /// <summary>
        /// Suspends weather.
        /// </summary>
        public void Suspend()
        {
            if (_NavMain != null)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method, so this detaches one earlier subscription.
                _NavMain.ReceivedDataEvent -= new NavMain.ReceivedDataHandler(_NavMain_ReceivedDataEvent);
            }
            _Stoped = true;
        }

        /// <summary>
        /// Restarts weather.
        /// </summary>
        public void Resume()
        {
            // Only a handler that went through Suspend resumes; otherwise the call does nothing.
            if (!_Stoped)
                return;

            if (_NavMain == null)
            {
                _NavMain = new NavMain();
            }
            if (_NavMain != null)
            {
                // Suspend removed the subscription, so it is added back here.
                _NavMain.ReceivedDataEvent += new NavMain.ReceivedDataHandler(_NavMain_ReceivedDataEvent);
            }

            // Missing parts are filled as in Initialize, but NavMain is not started and the
            // settings manager is not recreated.
            if (_NavWeather == null)
                _NavWeather = NavMain.Weather;

            if (_NavConfig == null)
            {
                _NavConfig = NavMain.Config;
                InitMapArea();
            }
            if (_WeatherData==null) 
                _WeatherData = new WeatherObserversManager();
        }

        /// <summary>
        /// Closes weather.
        /// </summary>
        public void ShutDown()
        {
            // After this, the storm, lightning, city and raster list getters return empty lists,
            // AttachWIP does nothing, IsOnline is false, and Observers throws until Initialize
            // runs again.
            if (_NavMain != null)
            {
                _NavMain.ReceivedDataEvent -= new NavMain.ReceivedDataHandler(_NavMain_ReceivedDataEvent);
                _NavMain.Abort();
                _NavMain = null;
            }

            if (_NavWeather != null)
            {
                _NavWeather = null;
            }

            if (_NavConfig != null)
            {
                _NavConfig = null;
            }

            if (_WeatherData != null)
            {
                // The observer manager is disposed; the other references are only dropped.
                _WeatherData.Dispose();
                _WeatherData = null;
            }

            // _Stoped is left as it is, so Resume after ShutDown runs only if Suspend ran earlier,
            // and SettingsManager stays null until the next Initialize.
            _SettingsManager = null;

        }
        #endregion
        #region MasterOnline interface implementation

        /// <summary>
        /// Handles master becomes available in transition
        /// </summary>
        public void HandleMasterStartingLocally()
        {
        }

        /// <summary>
        /// Handles master become available.
        /// </summary>
        public void HandleMasterAvailable()
        {
        }

        /// <summary>
        /// Handles master become unavailable.
        /// </summary>
        public void HandleMasterUnavailable()
        {
        }
        #endregion
    }
}
