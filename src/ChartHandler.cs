/*
 * Wraps one C-MAP CM93 chart manager COM object and the map canvases drawn through it. Initialize
 * releases any earlier manager, writes a chart database name to the registry, and creates and
 * initializes the manager, falling back to a low-detail database if that fails. It then applies
 * stored supplementary-layer states and loads chart settings for each mode. Canvases must be
 * attached only after that, because Attach uses the manager and the settings tables. The four
 * shared modes load and save their settings through model-server commands, while the unshared
 * settings use a local XML file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Text;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Win32;
using Torrimex.Navsuite.Logging;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.CMapHelper;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.SettingsLoader;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.TraceLoggingFilters;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.SettingsPanel;
using CMGeoCtlLib;
using CMapSDKInterop.GeoDatabase;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Manages the C-MAP chart, including global settings.
    /// </summary>
    public class ChartHandler : SharedModule 
    {
        public const string AppName = "Cyvofen8000i";

        /// <summary>
        /// Shared trace channel that Initialize, the layer loader, the registry writer and the
        /// cleanup all log through.
        /// </summary>
        public static TraceLogFilter TraceLogFilter = TraceLogFilters.ChartHandler;

        /// <summary>
        /// Detailed charts are required
        /// </summary>
        private const string HighDetailChart = ""; 

        /// <summary>
        /// Low detail world charts
        /// </summary>
        private const string LowDetailWorldChart = "MAX Pro Test";

        /// <summary>
        /// Constants for chart chart datasets
        /// </summary>
        public const string Anchored = "Ch.Anchored";
        /// <summary>
        /// Together with the other mode IDs, these strings are the keys of the shared settings and
        /// dispatcher tables. Unshared is special: it selects the local-file settings rather than
        /// the model server.
        /// </summary>
        public const string Cancel = "Cancel";
        public const string Fishing = "Ch.Fishing";
        public const string Planning = "Ch.Planning";
        public const string SuppDataLayers = "SuppDataLayers";
        public const string Underway = "Ch.Underway";
        public const string Unshared = "Ch.Unshared";

        /// <summary>
        /// Meta data for supplementary data VADs
        /// </summary>
        public class VADInfo
        {
            /// <summary>
            /// Filled from the supplementary data manager by GetSupplementaryDatabases, which reads
            /// description, comment and enabled state for one section ID.
            /// </summary>
            public string Comment;
            public string Description;
            public bool Enabled;
            public int ID;

            /// <summary>
            /// Internal so that only this assembly, in practice GetSupplementaryDatabases, builds
            /// instances.
            /// </summary>
            internal VADInfo(int id, string descr, string comment, bool enabled)
            {
                ID = id;
                Description = descr;
                Comment = comment;
                Enabled = enabled;
            }
        }

        #region Attributes

        /// <summary>
        /// Compared with each canvas's ViewName by ActiveCanvas; nothing here checks that a canvas
        /// with this name is attached.
        /// </summary>
        private string _ActiveViewName;

        /// <summary>
        /// All individual chart canvas.
        /// </summary>
        private ArrayList _CanvasList;

        /// <summary>
        /// Settings for supplementary data layers.
        /// </summary>
        private ChartOverlaySettings _ChartOverlaySettings;

        /// <summary>
        /// Settings for supplementary data layers local path.
        /// </summary>
        private string _ChartOverlaySettingsPath;

        /// <summary>
        /// Manages the C-MAP chart database.
        /// </summary>
        private CMapCM93Manager _CM93Manager;

        /// <summary>
        /// The current CM93 database for the entire chart system.  Used by various clients.
        /// </summary>
        private CM93v3Database _Database;

        /// <summary>
        /// Indicates that chart detail are available
        /// </summary>
        private bool _ChartDetailAvailable = false;

        /// <summary>
        /// Local settings path.
        /// </summary>
        private string _LocalSettingsPath;

        /// <summary>
        /// Graphics.
        /// </summary>
        private ChartPalette _Palette;

        /// <summary>
        /// Chart settings dispatchers.
        /// </summary>
        private IDictionary _SettingsDispatcher;

        /// <summary>
        /// Shared chart settings.
        /// </summary>
        private IDictionary _SharedSettings;

        /// <summary>
        /// Supplementary data manager
        /// </summary>
        private ICM93v3GeoDatabaseSupplementaryDataManager _SupDataManager;

        /// <summary>
        /// Unshared chart settings.
        /// </summary>
        private IChartSettings _UnsharedSettings;

        /// <summary>
        /// Viewport state (extents)
        /// </summary>
        private ViewportState _ViewportState;

        /// <summary>
        /// Unit formatting.
        /// </summary>
        private NauticalFormatProvider fmt = NauticalFormatProvider.Instance;

        #endregion

        #region Constructors

        /// <summary>
        /// Only the canvas list is created here. The manager, database and settings tables stay
        /// null until Initialize runs, so Attach, Settings and Dispatcher depend on that call.
        /// </summary>
        public ChartHandler()
        {
            _CanvasList = new ArrayList();
        }

        #endregion

        #region Public Properties

        public ViewportState LastViewportState
        {
            get {
                return _ViewportState;
            }

            set {
                _ViewportState = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the active view.
        /// </summary>
        /// <value>Name of the active view.</value>
        public string ActiveViewName
        {
            get {
                return _ActiveViewName;
            }
            set {
                _ActiveViewName = value;
            }
        }

        /// <summary>
        /// Gets the chart canvas count.
        /// </summary>
        /// <value>Chart canvas count.</value>
        public int CanvasCount
        {
            // Counts canvases added by Attach and not yet removed by Detach.
            get {
                return _CanvasList.Count;
            }
        }


        /// <summary>
        /// Encapsulated chart database.
        /// </summary>
        /// <value>CMapCM93Manager instance.</value>
        public object Implementation
        {
            // Exposes the raw manager, or null before Initialize succeeds and after cleanup.
            get {
                return _CM93Manager;
            }
        }

        /// <summary>
        /// Gets the C-MAP chart database.
        /// </summary>
        /// <value>The current chart database.</value>
        public CM93v3Database Database
        {
            // Set by LoadChartLayers from the manager's default database. It is cleared in
            // cleanup, so callers can get null after ShutDown.
            get {
                return _Database;
            }
        }

        /// <summary>
        /// Gets or sets the chart palette.
        /// </summary>
        /// <value>Chart palette.</value>
        [SettingAttribute("SharedLocal")]
        [Obfuscation(Feature = "renaming")]
        public ChartPalette ChartPalette
        {
            get {
                return _Palette;
            }
            // The new palette is stored and pushed to the manager only when a manager exists and
            // its current index differs. Otherwise the assignment is dropped and the getter keeps
            // returning the old value.
            set {
                if (_CM93Manager != null
                    && _CM93Manager.PaletteIndex != (int)value)
                {
                    _Palette = value;
                    _CM93Manager.PaletteIndex = (int)_Palette;
                }
            }
        }

        /// <summary>
        /// Indicates whether the chart service is available.
        /// </summary>
        /// <value>True if the chart service is available; otherwise false.</value>
        public bool Available
        {
            // True from a successful manager construction until CleanupCMapChartManagement sets
            // the manager back to null.
            get {
                return _CM93Manager != null;
            }
        }

        /// <summary>
        /// Indicates whether there are chart detail charts available
        /// </summary>
        [SettingAttribute("SharedLocal")]
        [Obfuscation(Feature = "renaming")]
        public bool ChartDetailAvailable
        {
            // Has no setter; only LoadChartLayers sets the backing field true or false, and
            // cleanup resets it to false. Initialize uses it to decide whether to rebuild
            // everything.
            get {
                return _ChartDetailAvailable;
            }
        }

        [SettingAttribute("SuppDataLayers")]
        [Obfuscation(Feature = "renaming")]
        public bool LandElevations
        {
            // Uses a fixed section ID. Reading goes through IsLayerEnabled, and writing goes
            // through SetLayerEnabled, which also saves the overlay settings file.
            get {
                return IsLayerEnabled(187);
            }
            set {
                SetLayerEnabled(187, value);
            }
        }

        [SettingAttribute("SuppDataLayers")]
        [Obfuscation(Feature = "renaming")]
        public bool OverviewCharts
        {
            get {
                return IsLayerEnabled(189);
            }
            set {
                SetLayerEnabled(189, value);
            }
        }

        [SettingAttribute("SuppDataLayers")]
        [Obfuscation(Feature = "renaming")]
        public bool SeaRoutes
        {
            get {
                return IsLayerEnabled(190);
            }
            set {
                SetLayerEnabled(190, value);
            }
        }

        [SettingAttribute("SuppDataLayers")]
        [Obfuscation(Feature = "renaming")]
        public bool NavTex
        {
            get {
                return IsLayerEnabled(191);
            }
            set {
                SetLayerEnabled(191, value);
            }
        }

        /// <summary>
        /// Reports bit 0 of the section state. For example, state 3 gives true and state 2 gives
        /// false. If there is no supplementary manager, or the call throws, the result is false.
        /// </summary>
        public bool IsLayerEnabled(int vadID)
        {
            try {
                if (_SupDataManager == null)
                    return false;

                uint sectionState = _SupDataManager.GetSectionState(vadID);
                return ((sectionState & 1) != 0);
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Applies the state to the database first and records it in the overlay file only if that
        /// step reports success. So the saved file only holds states that were accepted, or the
        /// tolerated bathymetric ID.
        /// </summary>
        public bool SetLayerEnabled(int vadID, bool enabled)
        {
            if (InitLayerEnabled(vadID, enabled))
            {
                _ChartOverlaySettings.Set(vadID, enabled);
                // Saves on every change, so the next LoadChartLayers replays this state after a
                // restart.
                _ChartOverlaySettings.Save(_ChartOverlaySettingsPath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used both for user changes and for replaying saved states at startup. It does not touch
        /// the overlay settings file. For any ID other than the bathymetric one, any exception,
        /// including a null supplementary manager, gives false.
        /// </summary>
        public bool InitLayerEnabled(int vadID, bool enabled)
        {
            try {
                // Only 0 or 1 is written, the same bit that IsLayerEnabled reads back.
                uint state = enabled ? (uint)1 : (uint)0;
                _SupDataManager.PutSectionState(vadID, state, 1);
                return true;
            } catch {
                // Ignore this fail because vadID == 194 doesn't exist in current database
                return (vadID == Overlays.Bathymetric);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the currently active chart canvas.
        /// </summary>
        /// <returns>Active chart canvas.</returns>
        public IMapCanvas ActiveCanvas()
        {
            // Linear search that returns the first canvas whose view name matches. It returns null
            // when nothing matches, including when no active name has been set.
            for (int i = 0; i < _CanvasList.Count; i++)
            {
                IMapCanvas canvas = (IMapCanvas)_CanvasList[i];
                if (canvas.ViewName == _ActiveViewName)
                    return canvas;
            }
            return null;
        }

        /// <summary>
        /// Redraws all IMapCanvas.
        /// </summary>
        public void RedrawAll()
        {
            // Redraws in attach order; an exception from one canvas stops the rest.
            foreach (IMapCanvas canvas in _CanvasList) {
                canvas.Redraw();
            }
        }

        /// <summary>
        /// Attaches a canvas to this instance of the chart.
        /// </summary>
        /// <param name="canvas">The ChartHandler object.</param>
        /// <param name="chartSettingsID">Settings ID</param>
        public void Attach(IMapCanvas canvas, string chartSettingsID)
        {
            // The manager's palette index is synced to the stored palette before the control is
            // linked. That way a newly attached canvas draws with the current palette, even if it
            // was never pushed because the ChartPalette setter skipped it.
            int PaletteIndex = (int)_Palette;
            if (_CM93Manager.PaletteIndex != PaletteIndex)
                    _CM93Manager.PaletteIndex = PaletteIndex;

            // Links the canvas's native control to the manager under its view name. The later
            // symbolization call is keyed by that same view name.
            _CM93Manager.AttachControl(canvas.Implementation, "", canvas.ViewName);
            _CM93Manager.PutSymbolization("C-Map", canvas.ViewName);

            _CanvasList.Add(canvas);

            // An empty settings ID attaches the canvas without a settings copy and without setting
            // its SettingsID. Such a canvas then matches no group in OnChartSettings.
            if (chartSettingsID != string.Empty)
            {
                canvas.SettingsID = chartSettingsID;

                try 
                {
                    // The dispatcher is switched off while settings are reloaded and copied into
                    // the canvas. The finally block turns it back on even if the reload or copy
                    // throws. This requires a dispatcher for the ID, which exists only for the
                    // five IDs built in LoadChartSettings.
                    Dispatcher(chartSettingsID).Enabled = false;
                    // Refreshes the settings table entry from its store first, so the canvas gets
                    // the latest saved values rather than the copy loaded at startup.
                    ReloadChartSettings(chartSettingsID);
                    this.Settings(chartSettingsID).CopyTo(canvas.Settings);
                } 
                finally 
                {
                    Dispatcher(chartSettingsID).Enabled = true;
                }
            }
            
            // Subscribes the canvas to mediator events before its properties are set;
            // RegisterEvents is called last.
            EventMediatorFacade.Subscribe(canvas, true);                
            //set properties
            DepthUnits depth;
            // Maps the display unit name for depth onto the canvas enum. For example, "Fathoms"
            // gives DepthUnits.Fathoms, and any name not listed falls back to feet.
            switch (fmt.GetUnitInfo("Depth").CurrentDisplayUnit) 
            {
                case "Feet":
                    depth = DepthUnits.Feet; break;
                case "Meters":
                    depth = DepthUnits.Meters; break;
                case "Fathoms":
                    depth = DepthUnits.Fathoms; break;
                default:
                    depth = DepthUnits.Feet; break;
            }
            canvas.SetDepthUnits(depth);
            canvas.SetShallowContour(GlobalProperties.Instance.VesselStatisticsDraft);
            canvas.SetSafetyContour(GlobalProperties.Instance.ChartingSafetyContour);
            canvas.SetDeepContour(GlobalProperties.Instance.ChartingDeepContour);
            canvas.SetAngleDelay(GlobalProperties.Instance.NavigationAngleDelay);
            // The global value is converted to double before dividing by 100, so the division is
            // not truncated. For example, 25 becomes a radius factor of 0.25; the look-ahead
            // radius on the next line is scaled the same way.
            canvas.SetCenterRadius(Convert.ToDouble(GlobalProperties.Instance.NavigationCenterCircleToUpdate) / 100);
            canvas.SetLookAheadRadius(Convert.ToDouble(GlobalProperties.Instance.NavigationLookAheadDistance) / 100);
            canvas.RegisterEvents();
        }

        /// <summary>
        /// Detaches the specified canvas from this instance of the chart.
        /// </summary>
        /// <param name="canvas">The ChartHandler object.</param>
        public void Detach(IMapCanvas canvas)
        {
            // The reverse of Attach: mediator and events are dropped and the canvas is removed
            // from the list before its native control is detached.
            EventMediatorFacade.Unsubscribe(canvas);
            canvas.CleanUp();
            canvas.UnregisterEvents();
            _CanvasList.Remove(canvas);

            // Skipped when the canvas has no native control or the manager was already released by
            // cleanup, so Detach also works after ShutDown.
            object impl = canvas.Implementation;
            if (impl != null && _CM93Manager != null)
            {
                _CM93Manager.DetachControl(impl);
            }
        }

        /// <summary>
        /// Returns settings for the matching IMapCanvas.
        /// </summary>
        /// <param name="id">The ID (e.g. Anchored, Underway).</param>
        /// <returns>Chart Settings that match.</returns>
        public IChartSettings Settings(string id) 
        {
            // A null or Unshared ID returns the local settings object. Any other ID is looked up
            // in the shared table, where a missing key gives null.
            if (id == Unshared || id == null)
                return _UnsharedSettings;

            if (_SharedSettings == null)
                return null;

            return (IChartSettings)_SharedSettings[id];
        }

        /// <summary>
        /// Re-reads one settings ID from its backing store: Unshared from the local file, anything
        /// else from the model server. A failed read keeps the existing object.
        /// </summary>
        private void ReloadChartSettings(string id) 
        {
            if (id == Unshared)
                LoadLocalSettings();
            else
                LoadGlobalSettings(id);
        }

        /// <summary>
        /// Counterpart of ReloadChartSettings, with the same split between the local file and the
        /// model server.
        /// </summary>
        public void SaveSettings(string id) 
        {
            if (id == Unshared)
                SaveLocalSettings();
            else
                SaveGlobalSettings(id);
        }

        /// <summary>
        /// Writes the unshared settings to the local settings path as indented UTF-8 XML. Writing
        /// with XmlTextWriter over the path replaces the file's contents.
        /// </summary>
        private void SaveLocalSettings() 
        {
            XmlTextWriter writer = new XmlTextWriter(_LocalSettingsPath, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 2;

            // The serializer is built for ChartSettings, the concrete type that LoadLocalSettings
            // and LoadChartSettings put into the unshared field.
            XmlSerializer serializer = new XmlSerializer(typeof(ChartSettings));
            serializer.Serialize(writer, _UnsharedSettings);
            writer.Close();
        }

        /// <summary>
        /// Serializes the shared entry for the ID and hands the bytes to the model server by
        /// command. The exception reported through the out parameter is not examined, and nothing
        /// is returned either way.
        /// </summary>
        private void SaveGlobalSettings(string id) 
        {
            byte[] data = SerializeChartSettings(id);

            ICommand cmd = new SaveChartSettingsCmd(id, data);
            System.Exception caughtException;
            ModelServerFacade.TryExecuteCommand(cmd, out caughtException);
        }

        /// <summary>
        /// Like SaveGlobalSettings, but the command also carries the changed property name and
        /// value along with the full serialized settings.
        /// </summary>
        public void SaveAndPublishGlobalSettings(string id, string propertyName, object val)
        {
            byte[] data = SerializeChartSettings(id);

            ICommand cmd = new SaveAndPublishChartSettingsCmd(id, data, propertyName, val);
            System.Exception caughtException;
            ModelServerFacade.TryExecuteCommand(cmd, out caughtException);
        }

        /// <summary>
        /// Serializes the shared entry for the ID into memory and returns the bytes. The stream is
        /// disposed after ToArray has copied them out.
        /// </summary>
        private byte[] SerializeChartSettings(string id) 
        {
           using (MemoryStream memStream = new MemoryStream()) 
           {
                XmlSerializer serializer = new XmlSerializer(typeof(ChartSettings));
                serializer.Serialize(memStream, _SharedSettings[id]);
                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Returns false and leaves the current unshared settings untouched when the file is
        /// missing or cannot be read or deserialized.
        /// </summary>
        private bool LoadLocalSettings() 
        {
            try
            {
                if (!File.Exists(_LocalSettingsPath))
                    return false;

                // The whole file is read into memory before parsing, so the file is closed before
                // XML deserialization starts.
                byte[] data = File.ReadAllBytes(_LocalSettingsPath);
                XmlSerializer serializer = new XmlSerializer(typeof(ChartSettings));
                _UnsharedSettings = (ChartSettings)serializer.Deserialize(new MemoryStream(data));
            } 
            catch  
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the model server for the stored bytes. A null or empty reply, or any exception,
        /// returns false and keeps the current table entry. LoadChartSettings uses that false
        /// result to install defaults instead.
        /// </summary>
        public bool LoadGlobalSettings(string id) 
        {
            try 
            {
                ICommand cmd = new LoadChartSettingsCmd(id);

                byte[] data = (byte[])ModelServerFacade.ExecuteCommand(cmd);
                if (data == null)
                    return false;
                if (data.Length == 0)
                    return false;

                XmlSerializer serializer = new XmlSerializer(typeof(ChartSettings));
                // Replaces the table entry for this ID. This only works after LoadChartSettings
                // has created the table; before that the indexer throws, which is caught and gives
                // false.
                _SharedSettings[id] = serializer.Deserialize(new MemoryStream(data));
            } 
            catch  
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the dispatcher for a specific chart settings ID.
        /// </summary>
        /// <param name="id">Chart settings ID (e.g. Underway).</param>
        /// <returns>Dispatcher for ID specified</returns>
        public ChartSettingsDispatcher Dispatcher(string id) 
        {
            // Returns null for an ID that has no dispatcher; the cast of null succeeds.
            return (ChartSettingsDispatcher)_SettingsDispatcher[id];
        }

        #endregion

        #region SharedModule implementation

        /// <summary>
        /// Raised when the chart is initialized successfully.
        /// </summary>
        public event EventHandler InitializeSucceeded;

        /// <summary>
        /// Raised when the chart failed to initialize.
        /// </summary>
        public event EventHandler InitializeFailed;

        /// <summary>
        /// Initializes the C-MAP chart.
        /// </summary>
        /// <returns>True if succeeded, false if failed.</returns>
        public override bool Initialize()
        {
            TraceLogFilter.WriteLine(TraceLevel.Info, "## Initializing chart system (available={0}, detail={1})",
                Available, ChartDetailAvailable);

            try
            {
                // The lock stops Initialize, Resume and ShutDown on the same instance from
                // building and tearing down the manager at the same time.
                lock (this)
                {   
                    // Once a manager exists and detail is available, later calls return true
                    // without rebuilding or raising InitializeSucceeded. A manager started on the
                    // low-detail fallback leaves detail unavailable, so every later call tears it
                    // down and tries the full database again.
                    if (!Available || !ChartDetailAvailable)
                    {
                        // Releases any earlier manager, database and subscriptions before a new
                        // attempt, so repeated calls do not pile up COM objects or duplicate
                        // subscriptions.
                        CleanupCMapChartManagement();

                        // Try initializing the C-MAP chart system.
                        bool success = false;
                        try
                        {   
                            // The registry database value is written before the chart service
                            // restarts and the manager is created.
                            SetCMapChartDatabase("");
                            CmapServiceHelper.Restart();
                            _CM93Manager = new CMapCM93ManagerClass();
                            _CM93Manager.Initialize(AppName);

                            success = true;
                        }
                        catch 
                        {   // Failure, try initializing the low detail charts that don't require a key.
                            // The fallback reuses the manager created by the first attempt. It
                            // switches only the registry database name before initializing again.
                            try
                            {
                                SetCMapChartDatabase(LowDetailWorldChart);
                                _CM93Manager.Initialize(AppName);
                                TraceLogFilter.WriteLine(TraceLevel.Info, "## (CM93Manager init done for low detail)");                            
                            }
                            catch (Exception ex)
                            {
                                // The error is published and cleanup raises InitializeFailed; the
                                // method returns false with no manager left.
                                ExceptionManager.Publish(ex);

                                // Failure, give up and do not try initializing again.
                                HandleFailedInitialization();
                                return false;
                            }
                        }
                        
                        try
                        {                        
                            // Errors here are swallowed, so initialization continues even if the
                            // property cannot be set.
                            _CM93Manager.set_Property(MGR_PROPERTY_MESSAGE_FILTER, AppSettingsHelper.DCOMTimeout);
                        }
                        catch
                        {
                        }
                        

                        // CAUTION: Do not move the following block above the above success test
                        //          because CM93Manager.Initialize() must be called first by
                        //          API constraint and the set_Property() function always return
                        //          S_OK...
                        if (success) 
                        {   // Only try initializing now standard charts are installed
                            LoadChartLayers();
                        }

                        // Local settings live in the current schema's chart-options data folder,
                        // next to the overlay settings file that LoadChartLayers uses.
                        _LocalSettingsPath = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.ChartOptions), "ChartSettings.xml");
                        // Rebuilds the settings and dispatcher tables on every full
                        // initialization, replacing any objects that canvases were given before.
                        LoadChartSettings();

                        // Re-registers with the mediator and settings manager; cleanup
                        // unregistered both at the start of this attempt.
                        EventMediatorFacade.Subscribe(this, true);
                        SettingsManager.Instance.Register(this);

                        if (InitializeSucceeded != null)
                            InitializeSucceeded(this, EventArgs.Empty);
                        return true;
                    }

                    return true;
                }
            }
            finally
            {
                // Runs on every path, including the early returns and the failure return.
                TraceLogFilter.WriteLine(TraceLevel.Info, "## End Initializing chart system");
            }
        }

        /// <summary>
        /// Initializes supplementary data layers.
        /// </summary>
        private void LoadChartLayers()
        {
            // Stays true unless some layer cannot be applied or an exception occurs. The final
            // value becomes ChartDetailAvailable.
            bool success = true;

            try
            {
                object database, mapSetType;
                // Asks the manager for its default database. The supplementary manager is the same
                // object cast to a second interface, so both fields refer to one COM object.
                _CM93Manager.GetDatabase(null, out database, out mapSetType);
                _Database = (CM93v3Database)database;
                _SupDataManager = database as ICM93v3GeoDatabaseSupplementaryDataManager;

                // A database without supplementary data support counts as full detail: detail is
                // marked available and no overlay settings are loaded.
                if (_SupDataManager == null)
                {
                    _ChartDetailAvailable = success;
                    return;
                }

                _ChartOverlaySettingsPath = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.ChartOptions), "ChartOverlaySettings.xml");
                _ChartOverlaySettings = ChartOverlaySettings.Load(_ChartOverlaySettingsPath);

                // Saved enabled states are replayed first, then saved disabled states. Each ID
                // that cannot be applied is logged as a warning and marks detail unavailable, and
                // the loop carries on with the remaining IDs.
                foreach (int vadID in _ChartOverlaySettings.GetEnabled())
                {
                    bool res;
                    try
                    {
                        res = !InitLayerEnabled(vadID, true);
                    }
                    catch
                    {
                        res = true;
                    }
                    
                    if (res)
                    {
                        string warning = string.Format("Could not enable layer {0}", vadID);
                        TraceLogFilter.WriteLine(TraceLevel.Warning, warning);
                        success = false;
                    }
                }
                
                foreach (int vadID in _ChartOverlaySettings.GetDisabled())
                {
                    bool res;
                    try
                    {
                        res = !InitLayerEnabled(vadID, false);
                    }
                    catch
                    {
                        res = true;
                    }

                    if (res)
                    {
                        string warning = string.Format("Could not disable layer {0}", vadID);
                        TraceLogFilter.WriteLine(TraceLevel.Warning, warning);
                        success = false;
                    }
                }
            }
            catch
            {
                success = false;
            }

            _ChartDetailAvailable = success;
        }

        /// <summary>
        /// Writes the default value of a key under HKEY_LOCAL_MACHINE. CreateSubKey opens the key
        /// or creates it, which needs write access to that hive.
        /// </summary>
        private static void SetCMapChartDatabase(string databaseString)
        {   // Set the database in the registry
            RegistryKey subKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\C-Map\\CM93v3\\Enum");
            if (subKey != null)
            {
                TraceLogFilter.WriteLine(TraceLevel.Info, "## Set C-Map database in registry: \"{0}\"", databaseString);
                subKey.SetValue("", databaseString);
            }
        }

        /// <summary>
        /// Releases everything first, then raises InitializeFailed, so subscribers see the handler
        /// with no manager.
        /// </summary>
        private void HandleFailedInitialization()
        {   
            CleanupCMapChartManagement();

            if (InitializeFailed != null)
                InitializeFailed(this, EventArgs.Empty);
        }

        const int MGR_PROPERTY_MESSAGE_FILTER = 14;

        /// <summary>
        /// Removes the database from the manager before the COM references are released. Then it
        /// releases the supplementary manager reference and the manager itself. Close or release
        /// errors on the manager are ignored, so cleanup always completes.
        /// </summary>
        private void CleanupCMapChartManagement()
        {
            EventMediatorFacade.Unsubscribe(this);
            SettingsManager.Instance.Unregister(this);

            // Sums the values returned by FinalReleaseComObject; it is logged only when the total
            // is nonzero.
            int totalReleaseObject = 0;

            // Free any C-MAP managers...
            if (_Database != null)
            {
                _CM93Manager.RemoveDatabase(_Database.Name);
                if (Marshal.IsComObject(_Database)) totalReleaseObject += Marshal.FinalReleaseComObject(_Database);
                _Database = null;
            }

            if (_SupDataManager != null)
            {
                if (Marshal.IsComObject(_SupDataManager)) totalReleaseObject += Marshal.FinalReleaseComObject(_SupDataManager);
                _SupDataManager = null;
            }

            if (_CM93Manager != null)
            {
                try
                {
                    _CM93Manager.Close();
                    totalReleaseObject += Marshal.FinalReleaseComObject(_CM93Manager);
                }
                catch { }

                _CM93Manager = null;
            }

            if (totalReleaseObject != 0)
                TraceLogFilter.WriteLine("Final Release Com Object total = {0}", totalReleaseObject);

            // Resetting this means the next Initialize call always performs a full rebuild.
            _ChartDetailAvailable = false;

            // Be nice and clean up after ourselves...
            GC.Collect();
        }

        /// <summary>
        /// Lists supplementary sections for display, sorted by ID. Without a supplementary manager,
        /// an empty array is returned.
        /// </summary>
        public VADInfo[] GetSupplementaryDatabases()
        {
            if (_SupDataManager == null)
                return new VADInfo[0];

            // These VADIDs are not to be displayed (e.g. they are required to be on)
            int[] filteredVADs = new int[] { Overlays.TidesCurrents, Overlays.PortsMarinas, Overlays.Photo };

            Dictionary<int, VADInfo> vadList = new Dictionary<int, VADInfo>();
            int[] vadIDs = new int[256];
            uint numIDs;
            // Up to 256 section IDs are requested into a fixed buffer, and a negative result is
            // treated as failure. Only the first numIDs entries are read.
            if (_SupDataManager.SectionsArePresent(256, vadIDs, out numIDs) >= 0)
            {
                for (int i = 0; i < numIDs; ++i)
                {
                    // ID 0 and the fixed filtered IDs are skipped. The dictionary is keyed by ID,
                    // so a repeated ID keeps only its last entry.
                    int id = vadIDs[i];
                    
                    // Filter this VAD?
                    if (id == 0 || Array.Exists(filteredVADs, delegate(int x) { return id == x; } ))
                        continue;                    

                    try 
                    {
                        string description = _SupDataManager.SectionDescription(vadIDs[i]);
                        string comment     = _SupDataManager.SectionComment(vadIDs[i]);
                        uint sectionState = _SupDataManager.GetSectionState(vadIDs[i]);
                        bool enabled = ((sectionState & 1) != 0);
                        vadList[id] = new VADInfo(id, description, comment, enabled);
                    }
                    catch (Exception ex) 
                    {
                        // A section whose details cannot be read is published as an error and left
                        // out; the rest are still listed.
                        ExceptionManager.Publish(ex);
                    }
                }
            }

            VADInfo[] result = new VADInfo[vadList.Count];
            vadList.Values.CopyTo(result, 0);
            // Sorting by ID difference gives ascending order; for example, IDs 190 and 187 end up
            // as 187 then 190.
            Array.Sort(result, delegate(VADInfo s1, VADInfo s2) { return s1.ID - s2.ID; });  // By ID
            return result;
        }

        #endregion

        #region Threaded infinite loops for updating values

        /// <summary>
        /// Suspends the worker thread for the object.
        /// </summary>
        public override void Suspend()
        {
            // Suspending is a full shutdown: the COM objects are released, and Resume has to
            // rebuild them.
            ShutDown();
        }

        /// <summary>
        /// Resumes the worker thread for the object.
        /// </summary>
        public override void Resume()
        {
            // Resume runs a normal Initialize, including the fallback and the failure event.
            Initialize();
        }

        /// <summary>
        /// Shuts down the worker thread for the object.
        /// </summary>
        public override void ShutDown()
        {
            lock (this)
            {
                SharedModuleManager.TraceLogFilter.WriteLine(TraceLevel.Info,
                    "## Shutting down chart system (available={0})", Available);

                // Cleanup is skipped when no manager exists, so repeated shutdowns do nothing
                // extra.
                if (Available)
                {
                    // Doing this because when a WinMain ends, the CMapCM93Manager (the chart)
                    // needs cleaning so that we can later update the chart...
                    CleanupCMapChartManagement();
                }
            }
        }

        public override void HandleMasterStartingLocally()
        {
            HandleMasterAvailable();
        }

        /// <summary>
        /// Asks the route, user object and track handlers to reload their caches. The work is
        /// passed to SingletonApplicationContext.Invoke rather than run directly.
        /// </summary>
        public override void HandleMasterAvailable()
        {   // Request data refresh...
			ThreadStart work = delegate
			{
				SharedModuleManager.RouteHandler.RefreshCache();
				SharedModuleManager.UserObjectHandler.RefreshCache();
				SharedModuleManager.TrackHandler.RefreshCache();
			};

			SingletonApplicationContext.Invoke(work);
        }

        /// <summary>
        /// Null entries in the canvas list are skipped; every other attached canvas is cleared.
        /// </summary>
        public override void HandleMasterUnavailable()
        {   // Clear all native objects etc...
            foreach (IMapCanvas canvas in _CanvasList)
            {
                if (canvas != null)
                {   // This one clears the navigation objects from the chart BUT the track remains on the physical chart...
                    canvas.ClearNavObjects();
                    // This one will clear the track from the chart
                    canvas.ViewHandler.ReturnToMainMenu();
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Fresh tables are created each time. Each shared mode loads its settings from the model
        /// server, or else gets default settings with mode-specific overrides. For example,
        /// Planning defaults to scale 150000, north up, with two shades and safe contour off.
        /// </summary>
        private void LoadChartSettings()
        {
            // Load settings
            _SharedSettings = new HybridDictionary();
            _SettingsDispatcher = new HybridDictionary();

            IChartSettings defaultSettings = new DefaultSettings();

            ChartSettings settings;
            if (!LoadGlobalSettings(Planning)) 
            {
                settings = new ChartSettings(defaultSettings);
                settings.MapScale = 150000;
                settings.Orientation = Orientation.NorthUp;
                settings.TwoShades = settings.SafeContour = false;
                _SharedSettings[Planning] = settings;
            }
            
            // A dispatcher is created for each mode whether its settings were loaded or defaulted.
            _SettingsDispatcher[Planning] = new ChartSettingsDispatcher(Planning);

            if (!LoadGlobalSettings(Underway)) 
            {
                settings = new ChartSettings(defaultSettings);
                settings.Orientation = Orientation.CourseUp;
                settings.SafeSoundings = false;
                settings.RadarOverlay = true;
                settings.Detail = ChartDetail.Standard;
                settings.ObjectInfo = false;
                settings.PredictorLine = true;
                settings.VesselOffset = VesselOffsetEnum.LookAhead;
                settings.ShowTrack = true;
                settings.GuardZone = true;
                settings.TideInfo = false;
                _SharedSettings[Underway] = settings;
            }

            _SettingsDispatcher[Underway] = new ChartSettingsDispatcher(Underway);

            if (!LoadGlobalSettings(Fishing))
            {
                settings = new ChartSettings(defaultSettings);
                settings.RadarOverlay = true;
                settings.TwoShades = settings.SafeContour = false;
                _SharedSettings[Fishing] = settings;
            }

            _SettingsDispatcher[Fishing] = new ChartSettingsDispatcher(Fishing);

            if (!LoadGlobalSettings(Anchored))
            {
                settings = new ChartSettings(defaultSettings);
                settings.Orientation = Orientation.NorthUp;
                settings.PredictorLine = true;
                settings.TideInfo = false;
                _SharedSettings[Anchored] = settings;
            }

            _SettingsDispatcher[Anchored] = new ChartSettingsDispatcher(Anchored);

            // Unshared settings come from the local file or from defaults. They are kept in their
            // own field rather than the shared table.
            if (!LoadLocalSettings()) 
            {
                settings = new ChartSettings(defaultSettings);
                settings.TwoShades = settings.SafeContour = false;
                _UnsharedSettings = settings;
            }

            _SettingsDispatcher[Unshared] = new ChartSettingsDispatcher(Unshared);
        }

        /// <summary>
        /// Pushes one changed setting to every attached canvas whose settings ID equals the group.
        /// Canvases attached with other IDs, or none, are left alone.
        /// </summary>
        [EventHandler(typeof(ChartSettingChangedEventArgs))]
        public void OnChartSettings(string group, string methodName, Object val) 
        {
            foreach (IMapCanvas canvas in _CanvasList) 
            {
                if (canvas.SettingsID == group)
                    ChartSettingsDispatcher.Update(canvas.Settings, methodName, val);
            }
        }

        /// <summary>
        /// Local changes are routed through the same path using the Unshared group.
        /// </summary>
        [EventHandler(typeof(LocalChartSettingChangedEventArgs))]
        public void OnLocalChartSettings(string methodName, Object val) 
        {
            OnChartSettings(Unshared, methodName, val);
        }

        [EventHandler(typeof(ShowBoatEventArgs), true)]
        public void OnShowBoat(bool show, string settingsID)
        {
            // Assumes a dispatcher exists for the ID; only the five IDs built in LoadChartSettings
            // have one.
            Dispatcher(settingsID).ShowBoat = show;
        }

        #endregion

    }
}
