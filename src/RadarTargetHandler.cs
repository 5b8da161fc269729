/*
 * Keeps a local list of radar-tracked targets in step with a radar server and draws them as
 * symbols on attached canvases. Initialize creates the canvas and target lists, subscribes to the
 * event mediator and hooks network availability. Once both network and node are online, targets
 * are reloaded from the data cache and three network endpoints are started: control, state and
 * receiver. Receiver packets are split into 64-byte records, applied to the list and canvases,
 * then republished, while the state endpoint reports display and alarm settings that are cached
 * and republished on change. Public setters only send requests through the control endpoint, so
 * the fields change when the server reports back; lifecycle calls are serialised on _SyncRoot.
 */
#region using directives

using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Navsuite.Common;
using System.Collections.Generic;
using System.Data;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite;
using Torrimex.Navsuite.Alarm.Common;
using Torrimex.Toolkit.Collections;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Navsuite.Common.Geo;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Logging;
using Torrimex.Navsuite.Data.GlobalData.RadarTargets;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.RadarNetwork.Target;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.UICanvas;
using System.Diagnostics;
using System;
using System.Runtime.Remoting;

#endregion

namespace Torrimex.Navsuite.SharedLocalModules
{
	//===================================================================================
	public class RadarTargetHandler : DisposableBase, ISharedModule, IMasterAvailabilityHandler, ILayerCanvasHandler
	{
		#region private fields

		int _MaxTargetsNumber = 10;

		// Radar display settings reported back from radar Server
		int _VectorLength = 180;
		/// <summary>
		/// Mirrors the server-reported history length; also pushed into _TargetList whenever the
		/// state endpoint reports a new value.
		/// </summary>
		int _HistoryLength = 180;

		/// <summary>
		/// Danger zone distance and time (metres and seconds); overwritten by the server's alarm
		/// settings, and stepped locally by _Delta through the SafeZone methods.
		/// </summary>
		int _DangerZoneInM = 1852;
		int _DangerZoneInSec = 600;

		/// <summary>
		/// Step used by SafeZoneDistanceUp/Down (metres) and SafeZoneTimeUp/Down (seconds).
		/// </summary>
		readonly int _Delta = 10;
		/// <summary>
		/// Serialises Initialize, Suspend, Resume, ShutDown and the availability handlers; C# lock
		/// is re-entrant, so Initialize can call OnNetworkOrMasterAvailable while holding it.
		/// </summary>
		readonly object _SyncRoot = new object();
		/// <summary>
		/// True between Initialize/Resume and Suspend/ShutDown; while false, UpdateTarget and
		/// RemoveTarget return at once, so packets and alarms arriving then are dropped.
		/// </summary>
		bool _IsSubscribed = false;

		/// <summary>
		/// Created in Initialize; many members use it without a null check, so Initialize must run
		/// first.
		/// </summary>
		[Disposable]
		TargetList _TargetList = null;
		/// <summary>
		/// Canvases that receive target symbols; null before Initialize and after ShutDown.
		/// </summary>
		[Disposable]
		List<Canvas> _CanvasList = null;

		/// <summary>
		/// The three endpoints are created lazily in StartListening and set back to null in
		/// StopListening; null means not started.
		/// </summary>
		[Disposable]
        private TargetTrackedReceiver _NTReceiver;

		[Disposable]
		private TargetControl _NTControl;

		[Disposable]
		private TargetState _NTState;

		/// <summary>
		/// Held so ShutDown can unhook the same instance it hooked in Initialize.
		/// </summary>
		NetworkAvailabilityHandler _NetworkAvailabilityHandler;

		#endregion
		#region constructors
		//-----------------------------------------------------------------------------------
		internal RadarTargetHandler() { }
		//-----------------------------------------------------------------------------------
		#endregion
	
		#region private handlers for network availability(also has master)
		
		private void OnNetworkOrMasterAvailable()
		{
			// Both NetworkAvailable and NetworkUnavailable lead here, so the condition rechecks
			// the real state; on loss nothing happens here.
			lock (this._SyncRoot)
			{
				if (NetworkAvailabilityHandler.Instance.IsNetworkAvailable &&
					NodeStatusRegister.Instance.Online)
				{
					// A failure in either step is published and swallowed; if the restore throws,
					// StartListening is not reached.
					try
					{
						// Reload first so the list holds the server's targets before live packets
						// start updating it.
						RestoreDataFromServer();
						StartListening();
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
					}
				}
			}
		}

		//
		//-----------------------------------------------------------------------------------

		private void StartListening()
		{
			// There should [only] be a need to stop listening for tracked target if the network
			// is lost ...
			if ((NodeStatusRegister.Instance.Online) &&
				NetworkAvailabilityHandler.Instance.IsNetworkAvailable)
			{
				// Each endpoint is checked on its own, so repeated calls from availability and
				// master events only create what is missing and leave running ones alone.
				if (_NTControl == null)
				{

					_NTControl = new TargetControl();
				}

				if (_NTState == null)
				{
					_NTState = new TargetState();
					// Handlers are attached before Listen so the first notifications reach them.
					_NTState.AlarmSetupDataChangedEvent +=_NTState_AlarmSetupDataChangedEvent;
					_NTState.TrackedTargetDisplayDataChangedEvent += _NTState_TrackedTargetDisplayDataChangedEvent;

					// Listen runs only on creation; after Suspend stopped them, Resume calls
					// Listen again on the same instances.
					_NTState.Listen();
				}
				if (_NTReceiver == null)
                {
                    _NTReceiver = new TargetTrackedReceiver();
					_NTReceiver.ReceivedDataEvent += _NTReceiver_ReceivedDataEvent;

					_NTReceiver.Listen();
				}
			}
		}

		//*****************************
		private void StopListening()
		{
			// Each endpoint is stopped, unhooked, closed and nulled, so a later StartListening
			// builds fresh ones.
			if (_NTControl != null)
			{
				_NTControl.Stop();
                _NTControl.Close();
				_NTControl = null;
			}

			if (_NTState != null)
			{
				_NTState.Stop();
				_NTState.AlarmSetupDataChangedEvent -= _NTState_AlarmSetupDataChangedEvent;
				_NTState.TrackedTargetDisplayDataChangedEvent -= _NTState_TrackedTargetDisplayDataChangedEvent;
				_NTState.Close();
				_NTState = null;
			}

			if (_NTReceiver != null)
			{
				_NTReceiver.Stop();
				_NTReceiver.ReceivedDataEvent -= _NTReceiver_ReceivedDataEvent;
				_NTReceiver.Close();
				_NTReceiver = null;
			}
		}

		#endregion

		#region handlers for internal notificstions(from radar integration module)

		//***************************************

		private void _NTReceiver_ReceivedDataEvent(object sender, byte[] e)
		{
			try
			{
				if (e != null && e.Length > 0)
				{
					// Records are fixed at 64 bytes: 192 bytes give 3 records, while 100 bytes
					// throw here (caught below) and no record is processed.
					if (e.Length % 64 != 0)
                        throw new ArgumentException("Tracked Target Packet length is not valid.");

					int packets = e.Length / 64;
					// One buffer serves every record; each iteration overwrites it before calling
					// UpdateTarget.
					byte[] data = new byte[64];

					for (int i = 0; i < packets; i++)
					{
						Buffer.BlockCopy(e, i * 64, data, 0,
							64);
						UpdateTarget(data);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}
		//***************************************
		private void _NTState_TrackedTargetDisplayDataChangedEvent(object sender, byte[] data)
		{
			TargetDisplaySettings setting;

			try
			{
				if (data != null && data.Length > 0)
				{
					// Each setting is compared separately; only a changed value is stored and
					// republished, so a repeated report with equal values publishes nothing.
					setting = StructConvertor.BytesToTargetDisplaySettings(data);
					if (setting.VectorLength != this._VectorLength)
					{
						_VectorLength = setting.VectorLength;
						EventMediatorFacade.Publish(new LocalDurationEventArgs( this._VectorLength));
					}
					if (setting.HistoryLength != this._HistoryLength)
					{
						_HistoryLength = setting.HistoryLength;//changed event is rethrown here
						// The target list may not exist yet if settings arrive before Initialize;
						// the field and the event still update.
						if (this._TargetList != null)
							this._TargetList.HistoryLength = setting.HistoryLength;
						EventMediatorFacade.Publish(new LocalHistoryDurationEventArgs( this._HistoryLength));
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}

		//**************************************

		private void _NTState_AlarmSetupDataChangedEvent(object sender, byte[] e)
		{
			TargetAlarmSettings setting;

			try
			{
				if (e != null && e.Length > 0)
				{
					// Same pattern as the display settings: store and publish only the values that
					// differ.
					setting = StructConvertor.BytesToTargetAlarmSettings(e);

					if (setting.DangerZoneInM != this._DangerZoneInM)
					{
						_DangerZoneInM = setting.DangerZoneInM;
						EventMediatorFacade.Publish(new LocalDangerZoneDistanceEventArgs(_DangerZoneInM));
					}

					if (setting.DangerZoneInSec != this._DangerZoneInSec)
					{
						_DangerZoneInSec = setting.DangerZoneInSec;
						EventMediatorFacade.Publish(new LocalDangerZoneTimeEventArgs(_DangerZoneInSec));
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}

		#endregion

		#region handlers

		/// <summary>
		/// Invoked by the mediator; when the master is not ready the local list is emptied, and
		/// symbols already on canvases are left in place.
		/// </summary>
		[EventHandler(typeof(RadarMasterInitialized))]
		private void OnMasterInitialisationChanged(bool isReady)
		{
			if (!isReady)
				this._TargetList.ClearTargetsList();
		}


		/// <summary>
		/// The attribute lets the mediator call this on refresh requests as well as the direct
		/// calls from the lifecycle and master handlers.
		/// </summary>
		[EventHandler(typeof(RadarRefreshTargetsEventArgs), true)]
		private void RestoreDataFromServer()
		{
			//clean up, will then fetch tracked and display targets from server
			_TargetList.ClearTargetsList();

			// The list is cleared, then rebuilt row by row from the cached targets table under a
			// lock on the list object.
			lock (_TargetList)
			{
				TargetsDataTable dt = DataCache.Instance.AccessDataCache(
					new TargetGetAllTargetsCacheAccessor()) as TargetsDataTable;

				// A missing or empty table leaves the list empty after the clear above.
				if (dt != null && dt.Count > 0)
				{
					DataRowCollection drc = dt.Rows;

					foreach (TargetsRow dr in drc)
					{
						TrackedTarget record = new TrackedTarget();

						record._TrueInvalid = dr.TrueInvalid;
						record.AutoAcquired = dr.AutoAcquired;
						record.CPA = dr.CPA;
						record.RelBearing = dr.RelBearing;
						record.RelCourse = dr.RelCourse;
						record.RelDistance = dr.RelDistance;
						record.RelSpeed = dr.RelSpeed;
						record.ServerTargetId = dr.ServerTargetId;
						record.StatusType = dr.StatusType;
						record.TargetId = dr.TargetId;
						record.TargetType = dr.TargetType;
						record.TCPA = dr.TCPA;
						record.TowardsCPA = dr.TowardsCPA;
						record.TrueBearing = dr.TrueBearing;
						record.TrueCourse = dr.TrueCourse;
						record.TrueDistance = dr.TrueDistance;
						record.TrueSpeed = dr.TrueSpeed;
						record.TrueTarget = dr.TrueTarget;
						record.Valid = dr.Valid;

						// The position columns are passed to LoadTarget rather than set on the
						// record.
						_TargetList.LoadTarget(record, dr.PositionLatRad, dr.PositionLonRad);
					}
				}
			}
		}
		#endregion
		#region target symbol editing

		/// <summary>
		/// Lets UpdateTargetSymbol marshal the work through SingletonApplicationContext.Invoke.
		/// </summary>
		delegate void UpdateTargetSymbolDel(Canvas canvas, Target target);

		//*****************************************
		private void UpdateTargetSymbol(Canvas canvas, Target target)
		{
			// Radar target tracking only works over Gui thread ...
			SingletonApplicationContext.Invoke(new UpdateTargetSymbolDel(UpdateTargetSymbol_OnGui), true, canvas, target);
		}
		//*******************************************
		private void UpdateTargetSymbol_OnGui(Canvas canvas, Target target)
		{
			// Symbols are keyed by the server id as a string, the same key used by _TargetList and
			// RemoveTarget.
			string key = target.ServerID.ToString();

			Layer layer = canvas.GetLayer(RadarLayerEnum.Target.ToString());

			// Without a Target layer nothing is drawn, not even history.
			if (layer == null)
				return;
		
			TargetSymbol symbol = layer.FindFirst(new SearchBySymbolIdentity(key, typeof(TargetSymbol))) as TargetSymbol;

			// An existing symbol means the target is already drawn; the method returns, so the
			// history symbol is also added only once per target.
			if (symbol != null)
				return;

			layer.Add(new TargetSymbol(target, canvas));

			// The History layer is optional; AttachCanvas creates only the Target layer.
			layer = canvas.GetLayer(RadarLayerEnum.History.ToString());

			if (layer != null)
				layer.Add(new HistorySymbol(key, this._TargetList.GetPositionsHistory(key), canvas));
		}


		//*************************************
		private static bool IsTargetVisible(TargetEnum status)
		{
			// Any status outside this set is ignored by UpdateTarget: it is neither stored nor
			// drawn.
			return  status == TargetEnum.Auto_acquire ||
					status == TargetEnum.Guard_zone ||
					status == TargetEnum.Auto_standby ||
					status == TargetEnum.Manual_standby ||
					status == TargetEnum.Hostile ||
					status == TargetEnum.Manual_acquire;
		}
		//*****************************************
		private void UpdateTarget(byte[] data)
		{
			try
			{
				if (!_IsSubscribed)
					return;

				TrackedTarget target = StructConvertor.BytesToTrackedTarget(data);

				// A record marked invalid removes the target locally and announces the deletion
				// instead of updating it.
				if (target.Valid == 0)// no need display
				{
					this.RemoveTarget(target.ServerTargetId);
					EventMediatorFacade.Publish(new DeleteTargetEventArgs(target.ServerTargetId));
					return;
				}

				// The cast through byte keeps only the low byte of StatusType to pick the status.
				if (!IsTargetVisible((TargetEnum)(byte)target.StatusType))
					return;

				string key = target.ServerTargetId.ToString();

				// keep data up to date
				_TargetList.UpdateTarget(target);

				// The predicate accepts every canvas; each one gets the freshly updated target,
				// drawn only if it has no symbol yet.
				DoActionPerItems<Canvas>.Execute(this._CanvasList, a => (true),
					item => {UpdateTargetSymbol(item, _TargetList[key]);} );

				// The raw 64-byte record is republished after the local update.
				EventMediatorFacade.Publish(new UpdateTargetEventArgs(data));
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}
		#endregion

		#region ILayerCanvasHandler Members
		//----------------------------------------------------------------------------
		// ILayerCanvasHandler Members

		//***************************

		public bool IsCanvasAttached(Canvas canvas)
		{
			// Matches canvases by ID, whereas AttachCanvas and DetachCanvas use List.Contains.
			SearchCanvas sc = new SearchCanvas();
			sc.ID = canvas.ID;
			return this._CanvasList.Exists(sc.Search);
		}
		#endregion

		#region remove symbols

		private static void DeleteTargetSymbol(Canvas canvas, string key)
		{
			try
			{
				Layer layer = canvas.GetLayer(RadarLayerEnum.Target.ToString());

				// A missing Target layer is raised and published, while DeleteTargetHistorySymbol
				// just skips a missing History layer.
				if (layer == null)
					throw new ArgumentException("DeleteTargetSymbolException: No layer Target");

				TargetSymbol ts = layer.FindFirst(new SearchBySymbolIdentity(key, typeof(TargetSymbol))) as TargetSymbol;
       
				if (ts != null)
					layer.Remove(ts);
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}
		//*************************************
		private static void DeleteTargetHistorySymbol(Canvas canvas, string key)
		{
			try
			{
				Layer layer = canvas.GetLayer(RadarLayerEnum.History.ToString());

				if (layer != null)
				{
					HistorySymbol hs = layer.FindFirst(new SearchBySymbolIdentity(key, typeof(HistorySymbol))) as HistorySymbol;

					if (hs != null)
						layer.Remove(hs);
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}
		//***********
		private void RemoveTarget(int id)
		{
			try
			{
				if (!_IsSubscribed)
					return;

				string key = id.ToString();

				// Every canvas loses both symbols and is redrawn before the entry leaves the list.
				DoActionPerItems<Canvas>.Execute(this._CanvasList, a => (true),
					(canvas) =>
					{
						RadarTargetHandler.DeleteTargetSymbol(canvas, key);
						RadarTargetHandler.DeleteTargetHistorySymbol(canvas, key);
						canvas.Redraw();
					});

				_TargetList.DeleteTarget(key);
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}
		#endregion
		#region QueryServer

		//**************************************
		void QueryServer()
		{
			// Does nothing until StartListening has created the control endpoint; the replies
			// arrive through the state and receiver handlers.
			if (this._NTControl != null)
			{    // ask for all tracked and hist etc
				_NTControl.QueryAllTargets();
				_NTControl.QueryAlarmSetup();
				_NTControl.QueryDisplaySetup();
			}
		}
		#endregion

		#region handling radar alarm

		/// <summary>
		/// Only active alarms count; the first alarm value carries the target id.
		/// </summary>
		[EventHandler(typeof(AlarmEventArgs), true)]
		private void DoListenForRadarAlarms(Guid alarmEventID, string alarmID, AttributeSetting majorVisualNotification, AttributeSetting minorVisualNotification,
			AttributeSetting clearsAfterTimeout, int timeOut, AlarmLevel alarmLevel, Audible audible, State state, string message, string[] alarmValues, string alarmUnits, AttributeSetting userSettable)
		{
			// ignore if no active
			if (state == State.Inactive)
				return;

			// alarmValues cannot be null, 
			// and the first element in it is designated to be the target ID
			if ((alarmValues != null) && (alarmValues.Length > 0))
			{
				int targetId;

				switch (alarmID)
				{
					case "Radar.UnableToAcquireTarget":
						{
							// If parsing fails, targetId is 0, which is not -10, so removal of id
							// 0 is attempted.
							int.TryParse(alarmValues[0], out targetId);

							// there is no target at all
							if (targetId != -10)
								this.RemoveTarget(targetId);
						}
						break;

					case "Radar.TargetLost":
						{
							int.TryParse(alarmValues[0], out targetId);

							// there is no target at all
							if (targetId != -10)
								this.RemoveTarget(targetId);
						}
						break;

					case "Radar.TargetLostOutOfRange":
						{
							int.TryParse(alarmValues[0], out targetId);

							// there is no target at all
							if (targetId != -10)
								this.RemoveTarget(targetId);
						}
						break;
					// Any other alarm id is ignored.
					default:
						// nothing to do, quiet
						return;
				}
			}
		}
		#endregion
		#region public methods

		public int MaxTargetsNumber
		{
			get { return this._MaxTargetsNumber; }
			set { this._MaxTargetsNumber = value; }
		}
		
		//**************************************
		public int GetSafeZoneDMin() { return 0; }

		//**************************************
		public int GetSafeZoneDMax() { return int.MaxValue; }

		//**************************************
		public int GetSafeZoneTMin() { return 0; }

		//**************************************
		public int GetSafeZoneTMax() { return int.MaxValue; }

		/// <summary>
		/// The setter does not store the value: it asks the server only when the value differs and
		/// the control endpoint exists, and the field changes when the display-settings event
		/// reports back.
		/// </summary>
		public int HistoryLength
		{
			get { return _HistoryLength; }
			set
			{
				if (_HistoryLength != value && _NTControl != null)
				{
					_NTControl.SetHistoryLength(value);
				}
			}
		}
		//===
		public int VectorLength
		{
			get { return _VectorLength; }
			set
			{
				if (_VectorLength != value && _NTControl != null)
				{
					_NTControl.SetVectorLength(value);	
				}
			}
		}

		/// <summary>
		/// Same request-only pattern; _DangerZoneInM changes when the alarm-settings event arrives,
		/// and without a control endpoint the value is dropped.
		/// </summary>
		public int DangerZoneInM
		{
			get { return _DangerZoneInM; }
			set
			{
				if (_DangerZoneInM != value && _NTControl != null)
				{
					_NTControl.SetDangerZoneDistance(value);
				}
			}
		}
		//===
		public int DangerZoneInSec
		{
			get { return _DangerZoneInSec; }
			set
			{
				if (_DangerZoneInSec != value && _NTControl != null)
				{
					_NTControl.SetDangerZoneTime(value);
				}
			}
		}

		//******************************

		public void SafeZoneDistanceUp()
		{
			// Steps the local field only, without telling the server or publishing. The
			// subtraction against int.MaxValue keeps the addition from overflowing.
			if (GetSafeZoneDMax() - _DangerZoneInM > _Delta)
				_DangerZoneInM += _Delta;
		}

		//******************************
		public void SafeZoneTimeUp()
		{
			if (GetSafeZoneTMax() - _DangerZoneInSec > _Delta)
				_DangerZoneInSec += _Delta;
		}

		//******************************
		public void SafeZoneDistanceDown()
		{
			// Example: at 15 the check 0 + 10 < 15 passes and the value becomes 5; at 5, 10 < 5
			// fails, so it never goes below the step.
			if (GetSafeZoneDMin() + _Delta < _DangerZoneInM)
				_DangerZoneInM -= _Delta;
		}

		//******************************
		public void SafeZoneTimeDown()
		{
			if (GetSafeZoneTMin() + _Delta < _DangerZoneInSec)
				_DangerZoneInSec -= _Delta;
		}

		//******************************

		public Dictionary<string, Target> GetTargets()
		{
			// Returns whatever TargetList.GetTargets returns; no copy is made here.
			return this._TargetList.GetTargets();
		}

		//******************************

		public List<GlobePoint> GetPositionsHistory(string key)
		{
			return this._TargetList.GetPositionsHistory(key);
		}

		//----
		[System.Runtime.CompilerServices.IndexerName("Target")]
		public Target this[string key] { get { return this._TargetList[key]; } }
		
		//----
		public TargetList TargetList
		{
			get { return _TargetList; }
		}
	
		//******************************

		public void AcquireTarget(int range, int bearing, bool motion, int type)
		{
			// The first argument is always 0 here; without a control endpoint the request is
			// dropped.
			if (_NTControl != null)
				_NTControl.AquireTarget(0, range, bearing, motion, type);
		}

		//******************************

		public void AcquireTarget(GlobePoint pos)
		{
			// determine range and bearing
			IGlobeCalc gc = GlobeCalc.Instance(Curve.Orthodrome);

			VoyageHandler vi = SharedModuleManager.VoyageHandler;

			GlobePoint myPos = vi.Position;

			// Relative bearing is taken against the water course from VoyageHandler.
			Angle heading = vi.Water.Course;
	
			Distance rng = gc.Length(myPos, pos);
			Angle brg = gc.Course(myPos, pos);

			brg.To360(); heading.To360();

			double relBrg = brg.InDeg - heading.InDeg;
			// Wraps negatives: bearing 20°, heading 350° gives -330, then 30°.
			if (relBrg < 0) relBrg += 360;
 
			TraceLogFilter.Default.WriteLine(
				TraceLevel.Info, "Acquire target brg:{0}-hdg{1}:{2}, rng={3}",
				brg, heading, relBrg, rng);

			// Range goes in whole metres and the bearing in tenths of a degree: 30° is sent as
			// 300.
			AcquireTarget(Convert.ToInt32(rng.InMeters), Convert.ToInt32(relBrg * 10), false, 0);
		}

		//******************************

		public void DeleteTarget(int id)
		{
			// Only asks the server; the local list and symbols are not touched here.
			if (_NTControl != null)
				_NTControl.CancelTarget(id);
		}

		//******************************

		public void DeleteAllTargets()
		{
			if (_NTControl != null)
				_NTControl.CancelAll();
		}
		#endregion

		#region ISharedModule methods

		public bool Initialize()
		{
			lock (this._SyncRoot)
			{
				// A second Initialize while subscribed throws.
				if (_IsSubscribed)
					throw new ApplicationException("Initialisation Error: RadarTargetHandler has been initialised already");

				// Lists are created before subscribing so mediator handlers never see them null.
				this._CanvasList = new List<Canvas>();
				this._TargetList = new TargetList();
				
				EventMediatorFacade.Subscribe(this);

				_IsSubscribed = true;

				_NetworkAvailabilityHandler = NetworkAvailabilityHandler.Instance;
				// Wait for the network or master to become available before starting the client ...
				_NetworkAvailabilityHandler.NetworkAvailable += new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkOrMasterAvailable);
				// Both events use the same handler, which rechecks availability itself.
				_NetworkAvailabilityHandler.NetworkUnavailable += new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkOrMasterAvailable);					

				// If the network is already up, start at once instead of waiting for an event.
				if (_NetworkAvailabilityHandler.IsNetworkAvailable)
					OnNetworkOrMasterAvailable();

				return true;
			}
		}
		//***********************************************

		public void Suspend()
		{
			lock (this._SyncRoot)
			{
				// Suspend on a handler that isn't subscribed throws.
				if (!_IsSubscribed)
					throw new ApplicationException("Suspend Error: RadarHandler has not been initialised.");

				// removes event subscriptions AND frees up the current event subscriber counter
				EventMediatorFacade.Unsubscribe(this);

				_IsSubscribed = false;

				// Endpoints are stopped but kept, so Resume can call Listen on them again.
				if (_NTState != null)
					_NTState.Stop();

				if (_NTControl != null)
					_NTControl.Stop();

				if (_NTReceiver != null)
					_NTReceiver.Stop();

				GC.Collect();
			}
		}
		//******************************
		public void Resume()
		{
			lock (this._SyncRoot)
			{
				// Subscribes only if needed, so Resume after Initialize without Suspend does not
				// subscribe twice.
				if (!_IsSubscribed)
				{
					EventMediatorFacade.Subscribe(this);
					_IsSubscribed = true;
				}

				// Finally, be sure we've been subscribed before this !!!
				// if missed target create events ,no subscribed at the time,  and didnot refresh
				// targets,will just follow as "autoacquired" by symbol.
				RestoreDataFromServer();

				// Restart recievers,
				// should be done after refreshing,
				// otherwise,incomming events will not be received
				if (_NTState != null)
					_NTState.Listen();

				if (_NTReceiver != null)
					_NTReceiver.Listen();
			}
		}
		
		//**********************************************
		public void ShutDown()
		{
			try
			{
				lock (this._SyncRoot)
				{
					// Every exception in ShutDown is swallowed; after it the canvas list is null,
					// so most members will fail until Initialize runs again.
					if (_IsSubscribed)// shut down before the resume first,lifecycle manager issue
					{
						EventMediatorFacade.Unsubscribe(this);
						_IsSubscribed = false;
					}

					_IsSubscribed = false;

					if (_NetworkAvailabilityHandler != null)
					{
						_NetworkAvailabilityHandler.NetworkAvailable -= new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkOrMasterAvailable);
						_NetworkAvailabilityHandler.NetworkUnavailable -= new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkOrMasterAvailable);
					}

					// Stop local threads
					StopListening();
					
					// Symbols stay on the canvases; only the handler's references to them are
					// dropped.
					if (_CanvasList != null)
					{
						_CanvasList.Clear();
						_CanvasList = null;
					}
					GC.Collect();
					Close();
				}
			}
			catch (Exception)
			{
				//Ignore exceptions
			}
		}
		#endregion

		#region IMasterAvailabilityHandler Members

		//------------------------

		public void HandleMasterStartingLocally()
		{
			lock (this._SyncRoot)
			{
				// QueryServer must follow StartListening because it needs _NTControl to exist.
				RestoreDataFromServer();
				StartListening();
				QueryServer();
			}
		}

		//------------------------

		public void HandleMasterAvailable()
		{
			lock (this._SyncRoot)
			{
				// Same sequence as HandleMasterStartingLocally: reload, start endpoints, ask the
				// server for current data.
				RestoreDataFromServer();
				StartListening();
				QueryServer();
			}
		}

		//------------------------

		public void HandleMasterUnavailable()
		{
			// Tears the endpoints down; the next availability event creates new instances.
			lock (this._SyncRoot)
			{
				// Stopping of network connections should probably only
				// occur if the actual network connection is lost ...
				StopListening();
			}
		}
		#endregion
		#region ILayerCanvasHandler Members
		//----------------------------------------------------------------------------
		// ILayerCanvasHandler Members

		public List<Canvas> CanvasList
		{
			get { return this._CanvasList; }
		}
		//***************************

		public void AttachCanvas(Canvas canvas)
		{
			try
			{				  	
				// A repeated attach is not added twice, but every known target is still pushed to
				// the canvas below.
				if (!_CanvasList.Contains(canvas))
					_CanvasList.Add(canvas);

				Layer layer = canvas.GetLayer(RadarLayerEnum.Target.ToString());

				if (layer == null)
				{
					// Only the Target layer is created, named by literal; history symbols appear
					// only on canvases that already have a History layer.
					layer = new Navsuite.UICanvas.Layer("Target");
					layer.Enabled = true;
					canvas.Add(layer);
				}

				// Targets already known are drawn onto the new canvas, each call marshalled to the
				// GUI thread.
				DoActionPerItems<Target>.Execute(this._TargetList.GetTargets(), a => (true),
					item => {this.UpdateTargetSymbol(canvas, item);});
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}

		//*********************************
		public void DetachCanvas(Canvas canvas)
		{
			try
			{
				// Detach after ShutDown is a no-op.
				if (this._CanvasList == null) return;

				if (this._CanvasList.Contains(canvas))
				{
					// Both layers are cleared entirely, not just of this handler's symbols.
					Layer layer = canvas.GetLayer(RadarLayerEnum.Target.ToString());

					if (layer != null)
						layer.Clear();

					layer = canvas.GetLayer(RadarLayerEnum.History.ToString());

					if (layer != null)
						layer.Clear();

					this._CanvasList.Remove(canvas);
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}
		#endregion
	}

	/// <summary>
	/// Predicate object for List.Exists that matches a canvas by its ID.
	/// </summary>
	public class SearchCanvas
	{
		Guid _ID;

		public Guid ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		//***********************
		public bool Search(Canvas canvas)
		{
			return canvas.ID.Equals(this.ID);
		}
	}
}
