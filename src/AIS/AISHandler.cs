/*
 * Keeps the AIS ship-target list and the safety-message list, and tells subscribers of
 * AISUpdateEvent and AISUpdateSafetyMessageEvent whenever either list changes. Data enters through
 * UpdateData and UpdateMessage, or from an AISSimulator that writes into the same list instances.
 * Initialize must run before almost every other member, because it creates the lists and the
 * canvas list, loads the settings and wires the simulator. Mediator events then switch listening
 * on or off through the attributed handlers. Settings come from two stores: per-node values live
 * in _LocalSettings and are saved on change, while shared values go straight to
 * GlobalProperties.Instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Toolkit.DisposableBase;
using System.Drawing;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Navsuite.Calculations;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.AlarmManagement;
using Torrimex.Navsuite.AlarmManagement.Remote;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SetupProperties;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{

    public class AISHandler : DisposableBase, ISharedModule, Torrimex.Navsuite.ServerStatusTracking.IMasterAvailabilityHandler
        , ILayerCanvasHandler, IAISSettings, IAISLocalSettings, IAISGlobalSettings
    {
        #region AIS Local Fields

        /// <summary>
        /// Ship-target store. Initialize creates it and hands the same instance to the simulator,
        /// and ShutDown sets it to null, so members that read it throw outside that window.
        /// </summary>
        [Disposable]
        private IAISRemoteShipInfoList _DataList;
        /// <summary>
        /// Safety-message store, with the same lifetime and sharing as _DataList.
        /// </summary>
        [Disposable]
        private IAISSafetyMessageList _MessageList;

        #endregion

        #region Private Methods

        /// <summary>
        /// Empties both lists so that listening starts from nothing, and starts the simulator only
        /// when simulation is on. Errors are published, not thrown, so callers holding _SyncRoot
        /// are never interrupted.
        /// </summary>
        private void StartListening()
        {
            try
            {
                // In simulation mode the early return skips the second clear below, and the
                // simulator becomes the only source that fills the lists.
                if (SimulationOn)
                {
                    if (_DataList != null)
                        _DataList.Clear();
                    if (_MessageList != null)
                        _MessageList.Clear();
                    if (_Simulator != null) _Simulator.Start();
                    return;
                }

                // With simulation off the lists are still cleared, so simulated targets do not
                // linger. No source is started here, and data arrives only through UpdateData and
                // UpdateMessage.
                if (_DataList != null)
                    _DataList.Clear();
                if (_MessageList != null)
                    _MessageList.Clear();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Stops the simulator if one exists, then empties both lists so that no targets are shown
        /// while listening is off.
        /// </summary>
        private void StopListening()
        {
            try
            {
                if (_Simulator != null) _Simulator.Stop();

                if (_DataList != null)
                    _DataList.Clear();
                if (_MessageList != null)
                    _MessageList.Clear();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Passes the simulator's data arguments on unchanged. It also raises the safety-message
        /// event with empty arguments on every simulator tick, because this one event stands for
        /// changes to both lists.
        /// </summary>
        private void _Simulator_AISUpdateEvent(object sender, AISUpdateDataEventArgs e)
        {
            OnUpdate(this, e);
            OnUpdateSafetyMessage(this, new AISUpdateSafetyMessageEventArgs());
        }

        #region IAISUpdate Methods

        /// <summary>
        /// Stores the data under its key and then notifies listeners with that key. It takes no
        /// lock, and it throws if called before Initialize or after ShutDown.
        /// </summary>
        public void UpdateData(string key, object data)
        {
            _DataList.Update(key, data);
            OnUpdate(this, new AISUpdateDataEventArgs(key));
        }

        /// <summary>
        /// Same pattern as UpdateData, but for a safety message. The notification carries no key,
        /// so listeners must reread the list.
        /// </summary>
        public void UpdateMessage(object data)
        {
            _MessageList.Update(data);
            OnUpdateSafetyMessage(this, new AISUpdateSafetyMessageEventArgs());
        }

        #endregion
        #endregion // Private methods

        #region Public Methods

        #region IAISSettings Members

        /// <summary>
        /// Counts the filtered list, not the full list, so it matches what GetFilteredDataList
        /// returns.
        /// </summary>
        public int AISObjectsCount
        {
            get { return _DataList.GetFilteredList().Count; }
        }

        /// <summary>
        /// Unlike AISObjectsCount, this returns 0 instead of throwing when the message list does
        /// not exist yet or has been released.
        /// </summary>
        public int AISMsgCount
        {
            get {
                   if (_MessageList == null)
                        return 0;
                   else
                        return _MessageList.GetList().Count; 
                }
        }

        public List<AISRemoteShipInfo> GetDataList()
        {
            return _DataList.GetList();
        }

        /// <summary>
        /// Sorts the filtered list in place using the comparer chosen by the saved ShipListSortBy
        /// setting, then returns that same list.
        /// </summary>
        public List<AISRemoteShipInfo> GetFilteredAndSortedList()
        {
            List<AISRemoteShipInfo> result = _DataList.GetFilteredList();

            // The switch has no default case, so a sort value not listed here leaves the list in
            // the order GetFilteredList produced.
            switch (ShipListSortBy)
            {
                case AISDataSort.AIS_SORT_BRG:
                    result.Sort(AISRemoteShipInfo.BrgSorter);
                    break;
                case AISDataSort.AIS_SORT_COG:
                    result.Sort(AISRemoteShipInfo.COGSorter);
                    break;
                case AISDataSort.AIS_SORT_CPA:
                    result.Sort(AISRemoteShipInfo.CPASorter);
                    break;
                case AISDataSort.AIS_SORT_DST:
                    result.Sort(AISRemoteShipInfo.DistSorter);
                    break;
                case AISDataSort.AIS_SORT_MMSI:
                    result.Sort(AISRemoteShipInfo.IDSorter);
                    break;
                case AISDataSort.AIS_SORT_NAME:
                    result.Sort(AISRemoteShipInfo.NameSorter);
                    break;
                case AISDataSort.AIS_SORT_SOG:
                    result.Sort(AISRemoteShipInfo.SOGSorter);
                    break;
                case AISDataSort.AIS_SORT_TCPA:
                    result.Sort(AISRemoteShipInfo.TCPASorter);
                    break;
            }

            return result;
        }

        public List<AISRemoteShipInfo> GetFilteredDataList()
        {
            return _DataList.GetFilteredList();
        }

        public List<AISRemoteShipInfo> GetDangerousList()
        {
            return _DataList.GetDangerousList();
        }

        public List<AISRemoteShipInfo> GetInGZList()
        {
            return _DataList.GetInGZList();
        }

        /// <summary>
        /// Resets the local settings to defaults and saves them right away while holding the sync
        /// root. Global values kept in GlobalProperties are left as they are.
        /// </summary>
        public void RestoreToFactoryDefaults()
        {
            using (TimeLock.Try(_SyncRoot))
            {
                _LocalSettings.SetToDefault();
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        /// <summary>
        /// A null or empty selection is ignored. The selection starts empty, so this does nothing
        /// until SelectedAISSourceKey has been set.
        /// </summary>
        public void ClearHistoryForSelectedAISSource()
        {
            if (string.IsNullOrEmpty(_SelectedAISSourceKey)) return;
            _DataList.ClearHistory(_SelectedAISSourceKey);
        }

        public string SelectedAISSourceKey
        {
            get { return _SelectedAISSourceKey; }
            set { _SelectedAISSourceKey = value; }
        }

        public string SelectedAISMsgKey
        {
            get { return _SelectedAISMsgKey; }
            set { _SelectedAISMsgKey = value; }
        }

        /// <summary>
        /// Hit test: converts the geographic point to device coordinates and returns the first
        /// filtered ship for which InCircle, with radius 25, reports the point. When targets
        /// overlap, the one earliest in filtered order wins. It returns null when AIS is disabled.
        /// Position.Value assumes each filtered ship has a position.
        /// </summary>
        public AISRemoteShipInfo Find(Torrimex.Navsuite.Geo.IGlobeContext g, Torrimex.Navsuite.Geo.GlobePoint pos)
        {
            if (!Enabled) return null;
            Point p = g.ToDev(pos);
            List<AISRemoteShipInfo> list = GetFilteredDataList();
            if (list == null)
                return null;
            foreach (AISRemoteShipInfo ship in list)
            {
                if (g.InCircle(ship.Position.Value, 25, p))
                    return ship;
            }
            return null;
        }

        /// <summary>
        /// Linear scan of the filtered list for the first ship whose ID equals the key. Ships
        /// removed by filtering are not found, and null is returned when AIS is disabled.
        /// </summary>
        public AISRemoteShipInfo Find(string key)
        {
            if (!Enabled) return null;
            List<AISRemoteShipInfo> list = GetFilteredDataList();
            if (list == null)
                return null;
            foreach (AISRemoteShipInfo ship in list)
            {
                if (ship.ID.Equals(key))
                    return ship;
            }
            return null;
        }

        /// <summary>
        /// Same in-place sorting as GetFilteredAndSortedList, driven by SafetyMessagesListSortBy.
        /// An unlisted value leaves the list in its original order.
        /// </summary>
        public List<AISSafetyMessage> GetSortedMessageList()
        {
            List<AISSafetyMessage> result = GetMessageList();

            switch (SafetyMessagesListSortBy)
            {
                case AISMessageSort.AIS_MSG_SORT_DATE:
                    result.Sort(AISSafetyMessage.UpdateTimeSorter);
                    break;
                case AISMessageSort.AIS_MSG_SORT_DST:
                    result.Sort(AISSafetyMessage.DestinationSorter);
                    break;
                case AISMessageSort.AIS_MSG_SORT_GUID:
                    result.Sort(AISSafetyMessage.GuidSorter);
                    break;
                case AISMessageSort.AIS_MSG_SORT_SRC:
                    result.Sort(AISSafetyMessage.SourceSorter);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads the message list while holding the sync root, like the other message accessors
        /// below. This keeps reads apart from ClearMessages.
        /// </summary>
        public List<AISSafetyMessage> GetMessageList()
        {
            using (TimeLock.Try(_SyncRoot))
            {
                return _MessageList.GetList();
            }
        }

        public void ClearMessages()
        {
            using (TimeLock.Try(_SyncRoot))
            {
                _MessageList.Clear();
            }
        }

        public AISSafetyMessage GetMessage(Guid id)
        {
            using (TimeLock.Try(_SyncRoot))
            {
                return _MessageList.GetMessage(id);
            }
        }

        public AISSafetyMessage GetMessage(string key)
        {
            using (TimeLock.Try(_SyncRoot))
            {
                return _MessageList.GetMessage(key);
            }
        }

        /// <summary>
        /// Sets up the handler under the sync root. The lists are recreated on every call, but the
        /// settings manager and settings object are created only if missing, so a repeated call
        /// reuses them. LoadSettings takes the settings by ref and may replace the instance.
        /// </summary>
        public bool Initialize()
        {
            lock (_SyncRoot)
            {
                _DataList = new AISRemoteShipInfoList();
                _MessageList = new AISSafetyMessageList();
                _CanvasList = new List<Canvas>();

                if (_SettingsManager == null)
                    _SettingsManager = new AISSettingsManager();
                if (_LocalSettings == null)
                    _LocalSettings = new AISSettings();
                _SettingsManager.LoadSettings(ref _LocalSettings);

                // The simulator gets references to the handler's own lists, so its updates go
                // directly into what the getters return. Its event is relayed through
                // _Simulator_AISUpdateEvent, ticking every 500 ms.
                _Simulator = new AISSimulator();
                _Simulator.UpdateTimeIntervalInMSec = 500;
                _Simulator.AISObjectListToUpdate = _DataList;
                _Simulator.AISMsgListToUpdate = _MessageList;
                _Simulator.AISUpdateEvent += _Simulator_AISUpdateEvent;

                // The global Enabled flag decides the starting state. Both branches clear the
                // lists.
                if (Enabled)
                    StartListening();
                else
                    StopListening();

                // Subscribing last means mediator handlers can only run once the lists and the
                // simulator exist. The method always returns true.
                EventMediatorFacade.Subscribe(this);

                return true;
            }
        }

        /// <summary>
        /// Suspend and Resume are not symmetric: Suspend always stops, while Resume restarts only
        /// if AIS is enabled.
        /// </summary>
        public void Suspend()
        {
            lock (_SyncRoot)
            {
                StopListening();
            }
        }

        public void Resume()
        {
            lock (_SyncRoot)
            {
                if (Enabled)
                    StartListening();
            }
        }

        /// <summary>
        /// Unsubscribes first so that mediator events cannot restart listening during teardown.
        /// After this, the lists and canvas list are null, and Initialize must run again before the
        /// handler is used.
        /// </summary>
        public void ShutDown()
        {
            lock (_SyncRoot)
            {
                EventMediatorFacade.Unsubscribe(this);
                StopListening();

                if (_CanvasList != null)
                {
                    _CanvasList.Clear();
                    _CanvasList = null;
                }
                if (_Simulator != null)
                {
                    // The handler is detached before Stop and Dispose, so no further updates are
                    // relayed from this simulator.
                    _Simulator.AISUpdateEvent -= _Simulator_AISUpdateEvent;
                    _Simulator.Stop();
                    _Simulator.Dispose();
                    _Simulator = null;
                }
                if (_DataList != null) _DataList = null;
                if (_MessageList != null) _MessageList = null;

                GC.Collect();
            }
        }

        /// <summary>
        /// The three master-availability callbacks do nothing. The alarm methods below check the
        /// master role themselves, each time they are called.
        /// </summary>
        public void HandleMasterStartingLocally()
        {
            return;
        }

        public void HandleMasterAvailable()
        {
            return;
        }

        public void HandleMasterUnavailable()
        {
            return;
        }

        #endregion

        #region ILayerCanvasHandler Members

        public List<Canvas> CanvasList
        {
            get { return _CanvasList; }
        }

        /// <summary>
        /// Tracks the canvas and makes sure it has an "AIS" layer. A missing layer is created,
        /// enabled and given one AISShape. An existing layer gets another AISShape only when the
        /// canvas was not already tracked, so attaching the same canvas twice adds nothing. Before
        /// Initialize, _CanvasList is null, and the resulting exception is published.
        /// </summary>
        public void AttachCanvas(Canvas canvas)
        {
            try
            {
                bool added = !_CanvasList.Contains(canvas);
                if (added)
                    _CanvasList.Add(canvas);

                Layer layer = canvas.GetLayer("AIS");
                if (layer == null)
                {
                    AISShape shape = new AISShape(canvas);
                    layer = new Layer("AIS");
                    layer.Enabled = true;
                    layer.Add(shape);
                    canvas.Add(layer);
                }
                else if (added)
                    layer.Add(new AISShape(canvas));
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Only tracked canvases are affected. Their "AIS" layer is emptied but stays on the
        /// canvas, so a later AttachCanvas finds it and adds a new shape. Untracked canvases and a
        /// null list are ignored.
        /// </summary>
        public void DetachCanvas(Canvas canvas)
        {
            try
            {
                if (_CanvasList == null)
                    return;

                if (_CanvasList.Contains(canvas))
                {
                    Layer layer = canvas.GetLayer("AIS");
                    if (layer != null)
                        layer.Clear();
                    _CanvasList.Remove(canvas);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        #endregion

        public AISSettingsManager SettingsManager
        {
            get { return _SettingsManager; }
        }

        #endregion //Public Method

        #region Handling Events

        #region Event Handlers

        /// <summary>
        /// Handlers marked with EventHandler are dispatched by the event mediator after
        /// Subscribe(this) in Initialize, keyed by the event-args type.
        /// </summary>
        [EventHandler(typeof(AISRestoreLocalSettingsEventArgs))]
        private void OnRestoreLocalsettings()
        {
            RestoreToFactoryDefaults();
        }

        /// <summary>
        /// Applies the new enabled value under the sync root. True restarts listening, which clears
        /// the lists; false stops it.
        /// </summary>
        [EventHandler(typeof(AISEnabledChangedEventArgs))]
        private void OnAISEnabledChanged(bool _value)
        {
            lock (_SyncRoot)
            {
                if (_value)
                    StartListening();
                else
                    StopListening();
            }
        }

        /// <summary>
        /// Suspend followed by Resume restarts listening, so StartListening reads SimulationOn
        /// again and either starts the simulator or leaves it stopped. If AIS is disabled, Resume
        /// does not restart anything.
        /// </summary>
        [EventHandler(typeof(AISSimulateChangedEventArgs))]
        private void OnAISSimulateChanged(bool _value)
        {
            lock (this)
            {
                Suspend();
                Resume();
            }
        }

        #endregion
        #endregion

        #region IAISLocalSettings
        #region Disposables
        [Disposable]
        private AISSettingsManager _SettingsManager = null;
        #endregion

        #region Private Fields

        /// <summary>
        /// Guards list setup, teardown, settings resets and message access. The lifecycle methods
        /// use lock, while the accessors use TimeLock.Try.
        /// </summary>
        [Disposable]
        private object _SyncRoot = new object();

        [Disposable]
        private List<Canvas> _CanvasList = null;

        [Disposable]
        private AISSettings _LocalSettings = null;

        [Disposable]
        private AISSimulator _Simulator = null;

        /// <summary>
        /// Both selection keys start empty. ClearHistoryForSelectedAISSource treats empty as no
        /// selection.
        /// </summary>
        private string _SelectedAISSourceKey = string.Empty;

        private string _SelectedAISMsgKey = string.Empty;

        #endregion

        #region IAISLocalSettings Members

        /// <summary>
        /// These two members act on the handler's settings object and do nothing before Initialize
        /// has created it.
        /// </summary>
        public void SetToDefault()
        {
            if (_LocalSettings != null)
                _LocalSettings.SetToDefault();
        }

        public void CopyTo(AISSettings settings)
        {
            if (_LocalSettings != null)
                _LocalSettings.CopyTo(settings);
        }

        /// <summary>
        /// Local settings setters return early when the value is unchanged, so an unchanged value
        /// never triggers a save. A changed value is written and then persisted right away through
        /// the settings manager.
        /// </summary>
        public AISMessageSort SafetyMessagesListSortBy
        {
            get { return _LocalSettings.SafetyMessagesListSortBy; }
            set
            {
                if (_LocalSettings.SafetyMessagesListSortBy == value)
                    return;
                _LocalSettings.SafetyMessagesListSortBy = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public AISDataSort ShipListSortBy
        {
            get { return _LocalSettings.ShipListSortBy; }
            set
            {
                if (_LocalSettings.ShipListSortBy == value)
                    return;
                _LocalSettings.ShipListSortBy = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }
        #endregion
        #region IAISGlobalSettings

        /// <summary>
        /// This property, like DangerousShipAlarmOn, TCPAMin, CPAMin, ProximityRadius, the alarm
        /// switches and SimulationOn, reads and writes GlobalProperties.Instance. The settings
        /// manager does not save it here.
        /// </summary>
        public bool Enabled
        {
            get { return GlobalProperties.Instance.AISEnabled; }
            set { GlobalProperties.Instance.AISEnabled = value; }
        }

        /// <summary>
        /// Local getters and setters dereference _LocalSettings and _SettingsManager, so they need
        /// Initialize to have run.
        /// </summary>
        public bool TimeLine
        {
            get { return _LocalSettings.TimeLine; }
            set
            {
                if (_LocalSettings.TimeLine == value)
                    return;
                _LocalSettings.TimeLine = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool FilterCargo
        {
            get { return _LocalSettings.FilterCargo; }
            set
            {
                if (_LocalSettings.FilterCargo == value)
                    return;
                _LocalSettings.FilterCargo = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool FilterTanker
        {
            get { return _LocalSettings.FilterTanker; }
            set
            {
                if (_LocalSettings.FilterTanker == value)
                    return;
                _LocalSettings.FilterTanker = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool FilterPassenger
        {
            get { return _LocalSettings.FilterPassenger; }
            set
            {
                if (_LocalSettings.FilterPassenger == value)
                    return;
                _LocalSettings.FilterPassenger = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool FilterTug
        {
            get { return _LocalSettings.FilterTug; }
            set
            {
                if (_LocalSettings.FilterTug == value)
                    return;
                _LocalSettings.FilterTug = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool FilterHiSpeed
        {
            get { return _LocalSettings.FilterHiSpeed; }
            set
            {
                if (_LocalSettings.FilterHiSpeed == value)
                    return;
                _LocalSettings.FilterHiSpeed = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool FilterOther
        {
            get { return _LocalSettings.FilterOther; }
            set
            {
                if (_LocalSettings.FilterOther == value)
                    return;
                _LocalSettings.FilterOther = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool DangerousOnly
        {
            get { return _LocalSettings.DangerousOnly; }
            set
            {
                if (_LocalSettings.DangerousOnly == value)
                    return;
                _LocalSettings.DangerousOnly = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool DangerousShipAlarmOn
        {
            get { return GlobalProperties.Instance.AISDangerousShipAlarm; }
            set { GlobalProperties.Instance.AISDangerousShipAlarm = value; }
        }

        public int RangeRings
        {
            get { return _LocalSettings.RangeRings; }
            set
            {
                if (_LocalSettings.RangeRings == value)
                    return;
                _LocalSettings.RangeRings = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public bool ProjectedCourse
        {
            get { return _LocalSettings.ProjectedCourse; }
            set
            {
                if (_LocalSettings.ProjectedCourse == value)
                    return;
                _LocalSettings.ProjectedCourse = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public int ProjectedTime
        {
            get { return _LocalSettings.ProjectedTime; }
            set
            {
                if (_LocalSettings.ProjectedTime == value)
                    return;
                _LocalSettings.ProjectedTime = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public int TCPAMin
        {
            get { return GlobalProperties.Instance.AISTCPAMin; }
            set { GlobalProperties.Instance.AISTCPAMin = value; }
        }

        public int LostTimeOutInSec
        {
            get { return _LocalSettings.LostTimeOutInSec; }
            set
            {
                if (_LocalSettings.LostTimeOutInSec == value)
                    return;
                _LocalSettings.LostTimeOutInSec = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public int GoneTimeOutInSec
        {
            get { return _LocalSettings.GoneTimeOutInSec; }
            set
            {
                if (_LocalSettings.GoneTimeOutInSec == value)
                    return;
                _LocalSettings.GoneTimeOutInSec = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public double CPAMin
        {
            get { return GlobalProperties.Instance.AISCPAMin; }
            set { GlobalProperties.Instance.AISCPAMin = value; }
        }

        public double FilterDistanceMax
        {
            get { return _LocalSettings.FilterDistanceMax; }
            set
            {
                if (_LocalSettings.FilterDistanceMax == value)
                    return;
                _LocalSettings.FilterDistanceMax = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        /// <summary>
        /// Unlike the other local setters, this one has no equality check, so it saves even when
        /// the value is unchanged.
        /// </summary>
        public double FilterSpeedMin
        {
            get { return _LocalSettings.FilterSpeedMin; }
            set { _LocalSettings.FilterSpeedMin = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }

        public double ProximityRadius
        {
            get { return GlobalProperties.Instance.AISProximityRadius; }
            set { GlobalProperties.Instance.AISProximityRadius = value; }
        }

        public bool ProximityAlarmOn
        {
            get { return GlobalProperties.Instance.AISProximityAlarmOn; }
            set { GlobalProperties.Instance.AISProximityAlarmOn = value; }
        }

        public bool LostShipAlarmOn
        {
            get { return GlobalProperties.Instance.AISLostShipAlarmOn; }
            set { GlobalProperties.Instance.AISLostShipAlarmOn = value; }
        }

        /// <summary>
        /// Changing this flag does not restart listening by itself. The simulator is switched on or
        /// off only when StartListening next runs, for example from OnAISSimulateChanged.
        /// </summary>
        public bool SimulationOn
        {
            get { return GlobalProperties.Instance.AISSimulationOn; }
            set { GlobalProperties.Instance.AISSimulationOn = value; }
        }

        public bool TrackingHistoryOn
        {
            get { return _LocalSettings.TrackingHistoryOn; }
            set
            {
                if (_LocalSettings.TrackingHistoryOn == value)
                    return;
                _LocalSettings.TrackingHistoryOn = value;
                _SettingsManager.SaveSettings(_LocalSettings);
            }
        }
        #endregion

        #region IAISUpdate Members

        /// <summary>
        /// Backing delegate for the custom event accessors. MethodImplOptions.Synchronized makes
        /// add and remove lock on this instance.
        /// </summary>
        private AISUpdateDelegate _UpdateHandlers;
        public event AISUpdateDelegate AISUpdateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _UpdateHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _UpdateHandlers -= value; }
        }

        /// <summary>
        /// Subscribers run synchronously on the thread that called UpdateData, or on the thread
        /// that raised the simulator event. A handler that throws propagates back to that caller.
        /// </summary>
        private void OnUpdate(object sender, AISUpdateDataEventArgs e)
        {
            if (_UpdateHandlers != null)
            {
                _UpdateHandlers(sender, e);
            }
        }

        /// <summary>
        /// Backing delegate for the safety-message event, with the same synchronized accessors and
        /// synchronous invocation as _UpdateHandlers.
        /// </summary>
        private AISUpdateSafetyMessageDelegate _SafetyMessageHandlers;
        public event AISUpdateSafetyMessageDelegate AISUpdateSafetyMessageEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _SafetyMessageHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _SafetyMessageHandlers -= value; }
        }

        private void OnUpdateSafetyMessage(object sender, AISUpdateSafetyMessageEventArgs e)
        {
            if (_SafetyMessageHandlers != null)
            {
                _SafetyMessageHandlers(sender, e);
            }
        }

        /// <summary>
        /// Raises a dynamic alarm only on the master node, and only while the matching switch is
        /// on. Otherwise it returns false. The key is used both as the numeric alarm identifier,
        /// through int.Parse (so "1234" gives 1234), and as text. A non-numeric key, or one above
        /// 2147483647, throws from int.Parse, and this method does not catch it.
        /// </summary>
        public bool RaiseAISLostAlarm(string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return false;

            if (LostShipAlarmOn)
            {
                return AlarmManager.Instance.RaiseDynamicAlarm("AIS.LostAISObject", int.Parse(key), key);
            }
            return false;
        }

        /// <summary>
        /// Same rules as RaiseAISLostAlarm, gated by DangerousShipAlarmOn and using the
        /// "AIS.DangerousAISObject" alarm name.
        /// </summary>
        public bool RaiseAISDangerousAlarm(string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return false;
            
            if (DangerousShipAlarmOn)
            {
                return AlarmManager.Instance.RaiseDynamicAlarm("AIS.DangerousAISObject", int.Parse(key), key);
            }
            return false;
        }

        /// <summary>
        /// Same rules again, gated by ProximityAlarmOn and using the "AIS.Proximity" alarm name.
        /// </summary>
        public bool RaiseAISInGZAlarm(string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return false;

            if (ProximityAlarmOn)
            {
                return AlarmManager.Instance.RaiseDynamicAlarm("AIS.Proximity", int.Parse(key), key);
            }
            return false;
        }

        /// <summary>
        /// Builds display strings keyed by ship ID, in the current sort order, using the "aisshort"
        /// format of AISFormatProvider. Dictionary.Add throws if two listed ships share an ID.
        /// </summary>
        public Dictionary<string, string> GetSortedAISSourcesStrings()
        {
            List<AISRemoteShipInfo> result = GetFilteredAndSortedList();

            using (TimeLock.Try(result))
            {
                Dictionary<string, string> items = new Dictionary<string, string>();

                for (int i = 0; i < result.Count; i++)
                {
                    string key = result[i].ID;
                    string value = string.Format(new AISFormatProvider(), "{0:aisshort}", result[i]);
                    items.Add(key, value);
                }

                return items;
            }
        }

        /// <summary>
        /// Keys are each message Guid in the default ToString form. These are the same ids
        /// GetMessage(Guid) can take after parsing.
        /// </summary>
        public Dictionary<string, string> GetSortedAISMessagesStrings()
        {
            List<AISSafetyMessage> result = GetSortedMessageList();
            using (TimeLock.Try(result))
            {
                Dictionary<string, string> items = new Dictionary<string, string>();

                for (int i = 0; i < result.Count; i++)
                {
                    string key = result[i].Guid.ToString();
                    string value = string.Format(new AISFormatProvider(), "{0:aisshort}", result[i]);
                    items.Add(key, value);
                }

                return items;
            }
        }

        /// <summary>
        /// Clearing is checked only against the master role, not against the alarm switch. This
        /// lets an alarm raised before its switch was turned off still be cleared. The alarm name
        /// must match the one used when raising it.
        /// </summary>
        public void ClearAISLostAlarm(string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return;

            AlarmManager.Instance.ClearDynamicAlarm("AIS.LostAISObject", key);
        }

        public void ClearAISDangerousAlarm(string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return;

            AlarmManager.Instance.ClearDynamicAlarm("AIS.DangerousAISObject", key);
        }

        public void ClearAISInGZAlarm(string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return;

            AlarmManager.Instance.ClearDynamicAlarm("AIS.Proximity", key);
        }
        #endregion
        #endregion
    }
}
