/*
 * Owns one multi-database COM object that wraps the chart database supplied by the chart handler,
 * and builds 3D view COM objects on it for host windows. Initialize creates the multi-database,
 * registers the chart database and loads per-user 3D settings from XML. ShutDown saves those
 * settings and releases the COM object, and Suspend and Resume tear it down and rebuild it.
 * Get3DView works only while the multi-database exists and copies the current settings into each
 * new view when it is created. Chart3DSettings is the serialized form of those settings.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

using Torrimex.Toolkit.ExceptionManagement;

using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SettingsLoader;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Xml;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// Implements a shared CM 3D chart system
	/// </summary>
	public class Chart3DHandler : SharedModule
	{
		public const int NotifyMessage = 0x4E;
		
		/// <summary>
		/// Non-null exactly while the handler is usable; Available tests it, and both the
		/// Initialize failure path and ShutDown release and clear it.
		/// </summary>
		private CMapSDKInterop.CMGeoMultiDB.ICMGeoMultiDB _GeoMultiDB;
		/// <summary>
		/// Index returned by AddDatabase in Initialize and passed back to RemoveDatabase in
		/// ShutDown.
		/// </summary>
		private UInt32 _DBIndex;
		private string _LocalSettingsPath;

		/// <summary>
		/// Null until LoadLocalSettings runs. After that it is replaced wholesale by loading or by
		/// factory defaults, never merged.
		/// </summary>
		private Chart3DSettings _UnsharedSettings;

		public Chart3DHandler()
		{
			EventMediatorFacade.Subscribe(this);
		}

		#region Multiple View creation

		/// <summary>
		/// Called before integrating into the host UI, so that the view can be integrated directly and correctly
		/// </summary>
		/// <param name="pWndHandle"></param>
		/// <returns></returns>
		public CMapSDKInterop.CMGeo3DView.ICMGeo3DView Get3DView(IntPtr pWndHandle)
		{
            // Returns null rather than throwing when Initialize failed or the handler is shut
            // down, so callers must check the result.
            if (!Available)
                return null;

			CMapSDKInterop.CMGeo3DView.CMGeo3DViewClass wrapperObj = new CMapSDKInterop.CMGeo3DView.CMGeo3DViewClass();
			CMapSDKInterop.CMGeo3DView.ICMGeo3DView view = (CMapSDKInterop.CMGeo3DView.ICMGeo3DView)wrapperObj;

            if (view == null)
                throw new Exception("Cannot create 3D view");
				
			// Binds the view to the host window handle and the shared multi-database before any
			// property is set on it.
			view.Initialize( pWndHandle, _GeoMultiDB);
			
			#region Set Camera position

			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(
				CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_CAMPITCH, 3.956); // angle

			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(
				CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_CAMYAW, -0.566); // angle

			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(
				CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_CAMROLL, -0.52); // angle

			#endregion
			
			// Other View properties
			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_ZSCALE, _UnsharedSettings.ZScale);
			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_ZGEOSCALE, _UnsharedSettings.ZScale);

			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_QUALITY_MODE,CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewQualityModes.CM93_QUALITY_MODE_HIGH);
			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_MAPBKGDPHOTO, false);
			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_DEPTH_COLORS, true); // Color land

            // This controls whether topography is shown "under" the land
            ((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_SHOWTOPO, _UnsharedSettings.PhotoOverlay);

			// Photo elimination settings - participate in ALL Views
			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_DISABLEREPORJECT, true);
			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_SETPHOTOEXTENTS, true);
			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_MAPBKGDPHOTO, false);

			((CMapSDKInterop.CMGeo3DView.ICMGeo3DViewProperties)view).SetProperty(CMapSDKInterop.CMGeo3DView.eCM93Geo3DViewProperties.CM93_GEO3DVIEW_PROP_NOTIFY_MSG, NotifyMessage);

			// Settings values reach the view only here, so a later change to Settings or a
			// factory-defaults reset does not affect views already created.
			return view;
		}
		#endregion

		#region Public Properties

		public bool Available
		{
			get
			{
				return _GeoMultiDB != null;
			}
		}

		public Chart3DSettings Settings
		{
			// Returns the live settings object, so changes made through it are what
			// SaveLocalSettings later writes.
			get { return _UnsharedSettings; }
		}

		#endregion

		#region Implementation of SharedModule Members

		public override bool Initialize()
		{
			try
			{
				// Any exception from here through loading the settings lands in the catch, which
				// releases the COM object and reports failure.
				_GeoMultiDB = new CMapSDKInterop.CMGeoMultiDB.CMGeoMultiDBClass();

                // Add charts
                CMapSDKInterop.GeoDatabase.CM93v3Database chartDB = SharedModuleManager.ChartHandler.Database;
				// Registers the chart handler's database in the multi-database; the index returned
				// is kept in _DBIndex for ShutDown.
				_GeoMultiDB.AddDatabase(chartDB, out _DBIndex);
				
				// The settings path is set only on this path, so SaveLocalSettings writes nothing
				// if Initialize failed before reaching it.
				_LocalSettingsPath = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.User), "3DSettings.xml");
				LoadLocalSettings();
			}
			catch (Exception)
			{
				// FinalReleaseComObject drops all runtime references to the COM object at once;
				// clearing the field makes Available false.
				if (_GeoMultiDB != null && Marshal.IsComObject(_GeoMultiDB)) Marshal.FinalReleaseComObject(_GeoMultiDB);
				_GeoMultiDB = null;
				return false;
			}

			return true;
		}

		public override void Suspend()
		{
			// Suspend and Resume lock on this instance so a tear-down and a rebuild cannot
			// interleave.
			lock (this)
			{
				ShutDown();
			}
		}

		public override void Resume()
		{
			lock (this)
			{
				// Rebuilding only when unavailable keeps a repeated Resume from registering the
				// chart database twice.
				if (!this.Available)
				{
					Initialize();
				}
			}
		}

		public override void ShutDown()
		{
			// Settings are written before the COM object is released.
			SaveLocalSettings();

			EventMediatorFacade.Unsubscribe(this);

			if (_GeoMultiDB != null)
			{
				_GeoMultiDB.RemoveDatabase(_DBIndex);

				// Release COM object
                if (Marshal.IsComObject(_GeoMultiDB)) Marshal.FinalReleaseComObject(_GeoMultiDB);
				_GeoMultiDB = null;
			}
		}

		#endregion

		#region Saving of local settings

		private void LoadLocalSettings()
		{
			// grab XML object file if it exists
			try
			{
				// A missing file, or any failure while reading or deserializing, yields a default
				// Chart3DSettings instead of an exception.
				if (File.Exists(_LocalSettingsPath))
				{
					Byte[] xmlBytes = File.ReadAllBytes(_LocalSettingsPath);
					
					XmlSerializer serializer = new XmlSerializer(typeof(Chart3DSettings));
					// Deserializes from an in-memory copy of the file bytes, so the file is not
					// held open during deserialization.
					_UnsharedSettings = (Chart3DSettings)serializer.Deserialize(new MemoryStream(xmlBytes));

					// No Bathy when the feature is switched off
					if (AppSettingsHelper.Feature("-BM"))
						_UnsharedSettings.Bathymetric = BathyModeEnum.Off;

				}
				else
				{
					_UnsharedSettings = new Chart3DSettings();
				}
			}
			catch
			{
				_UnsharedSettings = new Chart3DSettings();
			}
		}

		public void SetFactoryDefaults()
		{
			// Only the in-memory object changes; the file is rewritten on the next
			// SaveLocalSettings call, such as the one in ShutDown.
			_UnsharedSettings = new Chart3DSettings();
		}

		public void SaveLocalSettings()
		{
			// A null path means Initialize never reached the settings step, so nothing is written.
			if (_LocalSettingsPath != null)
			{
				XmlTextWriter xmlWriter = null;

				try
				{
					// Creating the writer overwrites any existing file. Serialization exceptions
					// are not caught here and reach the caller, while finally still closes the
					// file.
					xmlWriter = new XmlTextWriter(_LocalSettingsPath, Encoding.UTF8);
					xmlWriter.Formatting = Formatting.Indented;
					xmlWriter.Indentation = 2;

					XmlSerializer serializer = new XmlSerializer(typeof(Chart3DSettings));
					serializer.Serialize(xmlWriter, _UnsharedSettings);
				}
				finally
				{
					if (xmlWriter != null) xmlWriter.Close();
				}
			}
		}
		#endregion

		#region Event Handlers

		[EventHandler(typeof(FactoryDefaultsRestoredEventArgs))]
		private void HandleFactoryDefaultsRestored(FactoryDefaultsRestoredEventArgs args)
		{
			// Only a Settings reset affects this module; other data types are ignored.
			if (args.DataType == DataType.Settings)
			{
				SetFactoryDefaults();
			}
		}
		#endregion

	}

	/// <summary>
	/// Used to store Chart3D settings on disk
	/// </summary>
	[System.Serializable]
	[System.Reflection.Obfuscation(Feature = "renaming")]
	public class Chart3DSettings
	{
		#region Member Variables

		/// <summary>
		/// Public fields are what XmlSerializer writes and reads. Their initializers are the
		/// factory defaults used when no file can be loaded.
		/// </summary>
		public GlobePoint Center; // Lat, Lon position
		public int Azimuth; // heading, in degrees true...
        public bool PhotoOverlay = false;
        public bool SyncToChart = false;
        public int MapScale = 10000; // scale in NM
        public double ZScale = 3.0;
        public bool ShowBoat = true;
        public int ShowBoatMode = 0; // 0 = Off, 1 = On All, 2 = On my Boat
        public int CamAngle = 15; // Pitch angle for view, in degrees
        /// <summary>
        /// Defaults to Off, the same value the feature check in LoadLocalSettings forces.
        /// </summary>
        public BathyModeEnum Bathymetric = BathyModeEnum.Off;

		#endregion

	}
}
