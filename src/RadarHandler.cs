/*
 * Keeps the local view of a networked radar. It owns the control, state and spoke connections. It
 * turns property writes from settings panels into control commands, and it turns the server's
 * state, setup, configuration, properties and diagnostics messages back into cached structures and
 * published events. Connections open only while both the master and the network are reported
 * available, and close when either goes away. Most setters only send a command; the cached value
 * changes later, when the server echoes a new setup and per-field change handlers fire. Two timers
 * run: a 5-second watchdog for server silence and missing spokes, and a 1-second guard zone alarm
 * suppression timer.
 */
using System;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.RadarNetwork.Radar;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Navsuite.RadarNetwork;
using System.Reflection;
using Torrimex.Navsuite.Common.UnitConversion.Constants;
using Torrimex.Navsuite.SharedLocalModules.RequestResponce;
using Torrimex.Navsuite.TraceLoggingFilters;
using Torrimex.Navsuite.Logging;
using System.Diagnostics;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.SettingsLoader;
using Torrimex.Toolkit.SettingsPanel;
using System.Configuration;
using SettingAttribute = Torrimex.Toolkit.SettingsPanel.SettingAttribute;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.RadarCommands;
using System.Text;
using Torrimex.Navsuite.Common.UnitConversion;
using System.Threading;
using System.Timers;
using Torrimex.Navsuite.Common.DateTimeProvider;
using Torrimex.Navsuite.ServerStatusTracking;
using Timer = System.Timers.Timer;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// Shared module that also receives master availability callbacks. Initialize must be the first
	/// call and ShutDown the last; Suspend and Resume switch the event subscription in between.
	/// Nearly every command path first checks _MasterAvailable, _NetworkAvailable and a non-null
	/// _NRControl, and returns quietly when any check fails. Callers get no error in that case.
	/// </summary>
	[Obfuscation(Feature = "renaming")]
	public class RadarHandler : DisposableBase, ISharedModule, IMasterAvailabilityHandler
	{
		#region settings stored in memory

		/// <summary>
		/// Last diagnostics block from the server. Only its TTActive value is read here, to decide
		/// MARPA support and to publish the TT-enabled event when that value changes.
		/// </summary>
		[Disposable]
		private RadarDiagnostics _Diagnostics = new RadarDiagnostics();

		/// <summary>
		/// Default geometry used in two places. GZ1On applies it when guard zone 1 is switched on
		/// with an end range outside the current display range. SetGZType uses it to restore a
		/// sector shape. _GZ2Default plays the same role for zone 2.
		/// </summary>
		private GuardZoneDefaultHelper _GZ1Default = new GuardZoneDefaultHelper(1);

		private GuardZoneDefaultHelper _GZ2Default = new GuardZoneDefaultHelper(2);

		/// <summary>
		/// Range rider flags, this one for gain and _IsSeaRangeRiderSet for sea clutter.
		/// SendQueriesToServer loads them from the last-set global settings, and the range rider
		/// event handlers update them. While a flag is set, mode changes are sent as range rider
		/// reset commands, and control-mode change events are replaced by range rider
		/// notifications.
		/// </summary>
		private bool _IsGainRangeRiderSet = false;
		/// <summary>
		/// True from the first suppression request until the timer tick that lifts suppression. It
		/// stops the suppress command from being resent on every edit while a guard zone is being
		/// adjusted.
		/// </summary>
		private bool _IsGZAlarmsSuppressed = false;
		private bool _IsInitialised = false;
		/// <summary>
		/// Set in Initialize only for Instrumented mode, but SimulateModeChanged sets it for any
		/// mode other than Normal. While it is true, a watchdog timeout does not mark the server
		/// offline.
		/// </summary>
		private bool _IsInSimulateMode = false;
		/// <summary>
		/// Mirrors the master's MasterInitialized flag. It is refreshed from global settings in
		/// SendQueriesToServer, by the RadarMasterInitialized event, and by the watchdog while the
		/// flag is still false.
		/// </summary>
		private bool _IsReady = false;
		private bool _IsSeaRangeRiderSet = false;
		private bool _IsShutDowned = false;
		private bool _IsSubscribed = false;

		/// <summary>
		/// Time of the last mode message. The watchdog compares it with _RadarSendTimeOutInSeconds
		/// to detect a silent server.
		/// </summary>
		private DateTime _LastServerNotification;
		/// <summary>
		/// Time of the last non-empty spoke packet, or of entering Transmit. While transmitting, a
		/// gap of more than 5 seconds counts as missing spokes.
		/// </summary>
		private DateTime _LastSpokesReceivedTime;
		/// <summary>
		/// This flag and _NetworkAvailable must both be true for StartListening to open connections
		/// and for any command to be sent.
		/// </summary>
		private bool _MasterAvailable;

		private NetworkAvailabilityHandler _NetworkAvailabilityHandler;
		private bool _NetworkAvailable;

		/// <summary>
		/// Command channel to the radar. It is null whenever connections are closed, and every
		/// setter checks for that before sending.
		/// </summary>
		[Disposable]
		private RadarControl _NRControl;

		/// <summary>
		/// Receives mode, properties, setup, configuration and diagnostics messages. Each message
		/// arrives as a byte array at one of the _NRState_ handlers.
		/// </summary>
		[Disposable]
		private RadarState _NRState;

		/// <summary>
		/// Used here only to timestamp spoke arrival for the no-spokes check in CheckSpokesData.
		/// </summary>
		[Disposable]
		private RadarSpokeReceiver _NSpokeReceiver;

		[Disposable]
		private readonly RadarLocalSettingsLoader _LocalSettingsLoader = new RadarLocalSettingsLoader();

		[Disposable]
		private readonly RadarMultipleInstancesManager _MultyClientsManager = new RadarMultipleInstancesManager();

		private bool _NoSpokesData = false;
		/// <summary>
		/// Overwritten by the OneSweepTime local setting at load time and by the OneSweepTime
		/// setting property afterwards.
		/// </summary>
		private int _OneSweepTime = 2000;
		private double _PPIZoomFactor = 1.0;

		[Disposable]
		private RadarAlarmSetup _RadarAlarmSetup = new RadarAlarmSetup();

		private RadarConfiguration _RadarConfiguration = new RadarConfiguration();

		[Disposable]
		private readonly RadarGlobalRadarSettingsAccessor _RadarGlobalRadarSettingsAccessor = new RadarGlobalRadarSettingsAccessor();

		private RadarProperties _RadarProperties = new RadarProperties();

		[Disposable]
		private RadarSetup _RadarSetup = new RadarSetup();

		private int _RadarSendTimeOutInSeconds;
		/// <summary>
		/// Client-side range value. RetrieveRange seeds it from the stored setting divided by 10,
		/// and PublishRangeChangedLocally recomputes it from each setup echo. _RangeFactor scales a
		/// client value into the value sent to the radar, and the two limit fields clamp that
		/// scaled value.
		/// </summary>
		private double _Range = 231.5;
		private bool _RangeBlocked = false;
		private decimal _RangeFactor = 2.5m;
		private double _RangeHeighLimit = 144 * 1000;
		/// <summary>
		/// When true, ranges sent to the radar are multiplied by 10 and echoed ranges are divided
		/// by 10.
		/// </summary>
		private bool _RangeInMetersBy10 = false;
		private double _RangeLowLimit = 0;

		[Disposable]
		private ScannerSettings _ScannerSettings = new ScannerSettings();

		/// <summary>
		/// Replace the normal range limits in Initialize when the handler starts in Instrumented
		/// mode.
		/// </summary>
		private double _SimulateRangeHeighLimit = 40000;
		private double _SimulateRangeLowLimit = 0;

		/// <summary>
		/// One-second timer created in Initialize but started only by the first suppression
		/// request. The timer object is also the lock for all suppression state.
		/// </summary>
		[Disposable]
		private Timer _SupressGZAlarmTimer = null;

		[Disposable]
		private readonly object _SyncRoot = new object();

		private bool _TestMode = false;

		/// <summary>
		/// Refreshed by every suppression request. The timer keeps suppression on until this time
		/// is old enough.
		/// </summary>
		private DateTime _SuppressGZStart;
		private RadarStatusEnum _Status;
		private int _TimedTransmitCount;
		private int _TimedTransmitState;

		[Disposable]
		private Timer _WatchServer = null;

		private int _WarmRemainInSec;

		/// <summary>
		/// Step sizes for the offset nudge methods. The bearing moves by 10 × this × acceleration;
		/// the range offset moves by _ZeroRangeOffsetDelta × acceleration.
		/// </summary>
		private byte _ZeroBearingDelta = 1;
		/// <summary>
		/// Saved by the Set...PresetValue methods so that the Cancel... methods can restore the
		/// value later.
		/// </summary>
		private ushort _ZeroBearingPreviousValue;
		private int _ZeroRangeOffsetDelta = 1;
		private int _ZeroRangeOffsetPreviousValue;
		private bool _Disconnected;
		private float _TargetHistoryCurveTension = 0.1f;
		private byte _TargetTrailHiThresh = 9;

		#region init via properties

		/// <summary>
		/// Returned by IsMARPASupported instead of the diagnostics value when _EmulateMARPASupport
		/// is set from configuration.
		/// </summary>
		private bool _EmulatedMARPASupportValue = false;
		private bool _EmulateMARPASupport = false;
		private int _IsMARPAEnabled = 1;
		private bool _IsRangeInsideActiveWindow = true;

		#endregion

		#endregion

		/// <summary>
		/// Reads the MARPA options from application settings. TryParse writes its out argument even
		/// when parsing fails. A missing RadarMARPAEnabled entry therefore leaves _IsMARPAEnabled
		/// at 0, not the initializer's 1, and IsMARPASupported then returns false. A missing
		/// RadarEmulateMARPASupport entry leaves emulation off.
		/// </summary>
		internal RadarHandler()
		{
			bool.TryParse(ConfigurationManager.AppSettings["RadarEmulateMARPASupport"], out _EmulateMARPASupport);
			Int32.TryParse(System.Configuration.ConfigurationManager.AppSettings["RadarMARPAEnabled"], out _IsMARPAEnabled);
		}

		/// <summary>
		/// Resets both timestamps so the first ticks start from a fresh baseline. The 5-second
		/// watchdog is created only once; later calls from the master and network callbacks just
		/// reread the timeout and reset the clocks. Convert.ToInt32 turns a missing timeout setting
		/// into 0. In that case, any tick with no mode message since the previous one counts as a
		/// timeout.
		/// </summary>
		private void StartWatchServer()
		{
			_RadarSendTimeOutInSeconds = Convert.ToInt32(ConfigurationManager.AppSettings["RadarWatchDogFromServerTimeOutInSeconds"]);
			_LastServerNotification = DateTime.UtcNow;
			_LastSpokesReceivedTime = DateTime.UtcNow;
			if (_WatchServer == null)
			{
				_WatchServer = new Timer();
				_WatchServer.Interval = 5000;
				_WatchServer.Elapsed += new ElapsedEventHandler(_WatchServer_Elapsed);
				_WatchServer.Start();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread every 5 seconds. On a timeout, the notification clock is
		/// reset before acting, so the offline transition fires at most once per timeout period.
		/// Otherwise the spoke check runs. Until the master reports ready, the MasterInitialized
		/// global setting is polled on each tick while both master and network are up.
		/// </summary>
		private void _WatchServer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (_WatchServer != null)
			{
				lock (_WatchServer)
				{
					DateTime currentTime = DateTime.UtcNow;
					TimeSpan difference = currentTime - _LastServerNotification;
					if (difference.TotalSeconds > _RadarSendTimeOutInSeconds)
					{
						_LastServerNotification = DateTime.UtcNow;
						SetTimeOut();
					}
					else
					{
						CheckSpokesData();
					}

					if (!_IsReady)
					{
						if ((_MasterAvailable) && (_NetworkAvailable))
						{
							Boolean.TryParse(_RadarGlobalRadarSettingsAccessor.GetLastSetSetting("MasterInitialized"), out _IsReady);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only acts while transmitting; in any other status the flag is cleared. Example: last
		/// spoke at t = 0 s, tick at t = 6 s. The gap of 6 s is over 5, so the PPIs are cleared,
		/// LocalNoSpokesDataEventArgs is published and the clock restarts. The event therefore
		/// repeats at most about every 5 seconds while spokes stay absent.
		/// </summary>
		private void CheckSpokesData()
		{
			if (_Status == RadarStatusEnum.Transmit)
			{
				DateTime currentTime = DateTime.UtcNow;
				if ((currentTime - _LastSpokesReceivedTime).TotalSeconds > 5)
				{
					_NoSpokesData = true;
					SharedModuleManager.RadarSpokeHandler.ClearAllPPIs();
					EventMediatorFacade.Publish(new LocalNoSpokesDataEventArgs());
					_LastSpokesReceivedTime = DateTime.UtcNow;
				}
				else
				{
					_NoSpokesData = false;
				}
			}
			else
			{
				_NoSpokesData = false;
			}
		}

		/// <summary>
		/// Unhooks the handler before stopping. A tick already in flight sees the null field and
		/// does nothing, and the next StartWatchServer creates a fresh timer.
		/// </summary>
		private void StopWatchServer()
		{
			if (_WatchServer == null) return;
			//stop check
			_WatchServer.Elapsed -= _WatchServer_Elapsed;
			_WatchServer.Stop();
			_WatchServer = null;
		}

		/// <summary>
		/// In simulate mode, server silence is tolerated and the status is left unchanged.
		/// </summary>
		private void SetTimeOut()
		{
			if (!_IsInSimulateMode)
				RadarServerOffLine();
		}

		public bool IsShutDowned { get { return this._IsShutDowned; } }

		/// <summary>
		/// A second call while subscribed throws. The order of steps matters. The range is read
		/// before subscribing. The simulate limits are chosen before local settings load. The
		/// suppression timer exists before network availability can let guard zone setters reach
		/// it. If the network is already up, OnNetworkAvailable runs synchronously before this
		/// returns.
		/// </summary>
		public bool Initialize()
		{
			if (_IsSubscribed) throw new ApplicationException("Initialisation Error: Rada rHandler has been initialised already");

			_TargetHistoryCurveTension = AppSettingsHelper.RadarTargetHistoryDrawingTension;

			_Range = RetrieveRange();

			// subscribe to events
			EventMediatorFacade.Subscribe(this);
			_IsSubscribed = true;
			_IsShutDowned = false;
			_IsInitialised = false;
			SettingsManager.Instance.Register(this);

			SimulateModeEnum mode = GlobalProperties.Instance.SimulateMode;
			// Only Instrumented counts as simulated here, unlike SimulateModeChanged.
			_IsInSimulateMode = mode == SimulateModeEnum.Instrumented;
			//now work out the limits
			if (_IsInSimulateMode)
			{
				// These copies take whatever the simulate fields hold at this point.
				// LoadLocalSettings runs afterwards, and its RangeHeighLimitStr and
				// RangeLowLimitStr setters, if invoked, assign the normal limit fields again.
				_RangeHeighLimit = _SimulateRangeHeighLimit;
				_RangeLowLimit = _SimulateRangeLowLimit;
			}

			// Invokes the private [SettingsLoader] string setters near the end of the class
			// through _LocalSettingsLoader.
			LoadLocalSettings();

			// Created stopped; SendSuppressGZAlarms starts it on the first suppression request.
			this._SupressGZAlarmTimer = new Timer();
			this._SupressGZAlarmTimer.Interval = 1000;
			this._SupressGZAlarmTimer.Elapsed += new ElapsedEventHandler(this._SupressGZAlarmTimer_Elapsed);

			_NetworkAvailabilityHandler = NetworkAvailabilityHandler.Instance;
			_NetworkAvailabilityHandler.NetworkAvailable += OnNetworkAvailable;
			_NetworkAvailabilityHandler.NetworkUnavailable += OnNetworkUnavailable;
			if (_NetworkAvailabilityHandler.IsNetworkAvailable) OnNetworkAvailable();

			return true;
		}

		/// <summary>
		/// Same steps as HandleMasterAvailable. Connections open only if the network is also up.
		/// The queries ask the server to resend setup, mode, configuration, properties and
		/// diagnostics, and the replies refill the caches through the _NRState handlers.
		/// </summary>
		public void HandleMasterStartingLocally()
		{
			lock (_SyncRoot)
			{
				_MasterAvailable = true;
				StartListening();
				StartWatchServer();
				SendQueriesToServer();
				EventMediatorFacade.Publish(new RadarCanvasLayerRefreshEventArgs(false));
			}
		}

		/// <summary>
		/// Whichever of master availability or network availability arrives second is the one that
		/// actually opens the connections in StartListening.
		/// </summary>
		public void HandleMasterAvailable()
		{
			lock (_SyncRoot)
			{
				_MasterAvailable = true;
				StartListening();
				StartWatchServer();
				SendQueriesToServer();
				EventMediatorFacade.Publish(new RadarCanvasLayerRefreshEventArgs(false));
			}
		}

		/// <summary>
		/// Closes the connections and the watchdog. RadarCanvasLayerRefreshEventArgs is published
		/// with true here and with false when the master returns.
		/// </summary>
		public void HandleMasterUnavailable()
		{
			lock (_SyncRoot)
			{
				_MasterAvailable = false;
				StopWatchServer();
				StopListening();
				EventMediatorFacade.Publish(new RadarCanvasLayerRefreshEventArgs(true));
			}
		}

		/// <summary>
		/// Requires a prior Initialize or Resume and throws otherwise. The state and control
		/// connections are stopped but kept, so Resume can call Listen on the same _NRState. While
		/// suspended, configuration messages are dropped because _IsSubscribed is false.
		/// </summary>
		public void Suspend()
		{
			lock (_SyncRoot)
			{

				if (!_IsSubscribed) throw new ApplicationException("Suspend Error: RadarHandler has not been initialised.");

				// unsubscribe from events
				EventMediatorFacade.Unsubscribe(this);
				_IsSubscribed = false;

				if (_NRState != null) _NRState.Stop();

				if (_NRControl != null) _NRControl.Stop();

				if (_SupressGZAlarmTimer != null)
				{
					_SupressGZAlarmTimer.Stop();
				}
				GC.Collect();
			}
		}

		/// <summary>
		/// Throws unless the handler is suspended. The suppression timer is restarted
		/// unconditionally. Its next tick either re-arms it, if the last request is recent, or
		/// lifts suppression for both zones. Fresh queries then refill the caches.
		/// </summary>
		public void Resume()
		{
			lock (_SyncRoot)
			{
				if (_IsSubscribed) throw new ApplicationException("Resume Error: RadarHandler has not been suspended.");

				// subscribe to events
				EventMediatorFacade.Subscribe(this);
				_IsSubscribed = true;

				if (_NRState != null) _NRState.Listen();

				if (_SupressGZAlarmTimer != null)
				{
					_SupressGZAlarmTimer.Start();
				}
				SendQueriesToServer();
			}
		}

		/// <summary>
		/// Can be called repeatedly: unsubscribing happens only while subscribed. Every exception
		/// is swallowed, so a failure partway through leaves the remaining steps undone and reports
		/// nothing.
		/// </summary>
		public void ShutDown()
		{

			try
			{
				lock (_SyncRoot)
				{
					if (_IsSubscribed)
					{
						EventMediatorFacade.Unsubscribe(this);
						SettingsManager.Instance.Unregister(this);
					}
					_IsSubscribed = false;
					_IsShutDowned = true;
					NetworkAvailabilityHandler.Instance.NetworkAvailable -= OnNetworkAvailable;
					NetworkAvailabilityHandler.Instance.NetworkUnavailable -= OnNetworkUnavailable;

					StopWatchServer();

					StopListening();

					if (_SupressGZAlarmTimer != null)
					{
						_SupressGZAlarmTimer.Stop();
						_SupressGZAlarmTimer.Elapsed -= new ElapsedEventHandler(_SupressGZAlarmTimer_Elapsed);
					}

					GC.Collect();
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// To request the max range (seaclutter setup) to check the validness
		/// 
		/// </summary>
		/// <param name="requestedRange"></param>
		/// <param name="up"></param>
		/// <returns></returns>
		public double ExternalRangeChangeRequest(double requestedRange, bool up)
		{
			// Returns the value of the assignment expression, which is the validated requested
			// range itself. The Range setter may still ignore, clamp or only forward that value,
			// so the result is not the range the server later echoes.
			lock (_SyncRoot)
			{
				return Range = up ? RangeInfo.GetValidUpRange(requestedRange) : RangeInfo.GetValidDownRange(requestedRange);
			}
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public int OneSweepTime
		{
			get { return this._OneSweepTime; }
			set
			{
				if (this._OneSweepTime != value)
				{
					// Interlocked.Exchange makes the store atomic for readers on timer and event
					// threads.
					Interlocked.Exchange(ref this._OneSweepTime, value);
				}
			}
		}
		public GuardZoneDefaultHelper GZ1Default { get { return _GZ1Default; } }
		public GuardZoneDefaultHelper GZ2Default { get { return _GZ2Default; } }

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int SimulateGZ1AlarmType
		{
			// Write-only. Zone indices sent to the radar are 0 for guard zone 1 and 1 for guard
			// zone 2, as in every guard zone call below.
			set
			{

				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				_NRControl.SimulateGuardZoneAlarm(0, value);

			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("GuardZones")]
		public int SimulateGZ2AlarmType
		{
			set
			{

				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				_NRControl.SimulateGuardZoneAlarm(1, value);

			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("GuardZones")]
		public int GuardZone1AlarmSetup
		{
			get { return _RadarSetup.GuardZone1AlarmSetup; }
			// Like every guard zone setter here, it only sends a command. The getter keeps
			// returning the old value until the server echoes a new setup, and an unchanged value
			// is not resent. Alarms are suppressed before the change is sent.
			set
			{

				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GuardZone1AlarmSetup != value)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZoneAlarm(0, value);




				}

			}
		}


		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int GuardZone2AlarmSetup
		{
			get { return _RadarSetup.GuardZone2AlarmSetup; }
			set
			{

				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GuardZone2AlarmSetup != value)
				{
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZoneAlarm(1, value);
				}


			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("GuardZones")]
		public byte GZSensitivity
		{
			get { return _RadarSetup.GZSensitivity; }
			// The sensitivity is shared by both zones, so suppression is requested for both.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZSensitivity != value)
				{
					this.SendSuppressGZAlarms(0, true);
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZoneSensitivity(value);

				}

			}
		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public byte GZ1On
		{
			get { return _RadarSetup.GZ1On; }
			// Switching the zone on with an end range beyond _Range, or under a tenth of it,
			// applies the default geometry instead, which also switches the zone on. Example: with
			// _Range 800 and RangeEnd 50, 50 < 80, so SetGZ1Default runs and no separate on
			// command is sent.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ1On != value)
				{
					this.SendSuppressGZAlarms(0, true);
					if (value == 1)
					{
						if (_RadarSetup.GZ1.RangeEnd > _Range || _RadarSetup.GZ1.RangeEnd < _Range * 0.1)
						{
							this.SetGZ1Default();
							return;
						}
					}

					_NRControl.SetGuardZoneOn(0, value);


				}

			}
		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public byte GZ2On
		{
			get { return _RadarSetup.GZ2On; }
			// Same range rule as GZ1On, for zone 2. Here the suppression request is sent only when
			// switching the zone on.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ2On != value)
				{
					if (value == 1)
					{
						this.SendSuppressGZAlarms(1, true);
						if (_RadarSetup.GZ2.RangeEnd > _Range || _RadarSetup.GZ2.RangeEnd < _Range * 0.1)
						{
							this.SetGZ2Default();
							return;
						}
					}

					_NRControl.SetGuardZoneOn(1, value);

				}
			}
		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int GZ1NorthRel
		{
			get { return _RadarSetup.GZ1.NorthRel; }
			// Resends the whole zone with only the north-relative flag changed. Convert.ToByte
			// throws OverflowException for values outside 0–255.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ1.NorthRel != value)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(0, Convert.ToByte(value), _RadarSetup.GZ1.RangeStart, _RadarSetup.GZ1.RangeEnd, _RadarSetup.GZ1.Azimuth, _RadarSetup.GZ1.Width);

				}
			}
		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int GZ2NorthRel
		{
			get { return _RadarSetup.GZ2.NorthRel; }
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ2.NorthRel != value)
				{
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZone(1, Convert.ToByte(value), _RadarSetup.GZ2.RangeStart, _RadarSetup.GZ2.RangeEnd, _RadarSetup.GZ2.Azimuth, _RadarSetup.GZ2.Width);
				}
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("GuardZones")]
		public int GZ1RangeStart
		{
			get { return _RadarSetup.GZ1.RangeStart; }
			// A start at or beyond the current end is ignored, which keeps the start below the
			// end.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ1.RangeStart != value && value < _RadarSetup.GZ1.RangeEnd)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(0, Convert.ToByte(_RadarSetup.GZ1.NorthRel), value, _RadarSetup.GZ1.RangeEnd, _RadarSetup.GZ1.Azimuth, _RadarSetup.GZ1.Width);

				}
			}

		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int GZ2RangeStart
		{
			get { return _RadarSetup.GZ2.RangeStart; }
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ2.RangeStart != value && value < _RadarSetup.GZ2.RangeEnd)
				{
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZone(1, Convert.ToByte(_RadarSetup.GZ2.NorthRel), value, _RadarSetup.GZ2.RangeEnd, _RadarSetup.GZ2.Azimuth, _RadarSetup.GZ2.Width);

				}
			}

		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int GZ1RangeEnd
		{
			get { return _RadarSetup.GZ1.RangeEnd; }
			// An end at or below the current start is ignored, which keeps the end above the
			// start.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ1.RangeEnd != value && value > _RadarSetup.GZ1.RangeStart)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(0, Convert.ToByte(_RadarSetup.GZ1.NorthRel), _RadarSetup.GZ1.RangeStart, value, _RadarSetup.GZ1.Azimuth, _RadarSetup.GZ1.Width);

				}

			}

		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int GZ2RangeEnd
		{
			get { return _RadarSetup.GZ2.RangeEnd; }
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ2.RangeEnd != value && value > _RadarSetup.GZ2.RangeStart)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(1, Convert.ToByte(_RadarSetup.GZ2.NorthRel), _RadarSetup.GZ2.RangeStart, value, _RadarSetup.GZ2.Azimuth, _RadarSetup.GZ2.Width);
				}
			}

		}

		[Obfuscation(Feature = "renaming")]
		[Setting("GuardZones")]
		public short GZ1Azimuth
		{
			get { return _RadarSetup.GZ1.Azimuth; }
			// Azimuth and width use the same scale as SetGZType, where defaults are multiplied by
			// 10 and a full ring is sent with width 3600.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ1.Azimuth != value)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(0, Convert.ToByte(_RadarSetup.GZ1.NorthRel), _RadarSetup.GZ1.RangeStart, _RadarSetup.GZ1.RangeEnd, value, _RadarSetup.GZ1.Width);

				}
			}
		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public short GZ2Azimuth
		{
			get { return _RadarSetup.GZ2.Azimuth; }
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ2.Azimuth != value)
				{
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZone(1, Convert.ToByte(_RadarSetup.GZ2.NorthRel), _RadarSetup.GZ2.RangeStart, _RadarSetup.GZ2.RangeEnd, value, _RadarSetup.GZ2.Width);

				}
			}

		}

		[Obfuscation(Feature = "renaming")]
		[Setting("GuardZones")]
		public short GZ1Width
		{
			get { return _RadarSetup.GZ1.Width; }
			set
			{

				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ1.Width != value)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(0, Convert.ToByte(_RadarSetup.GZ1.NorthRel), _RadarSetup.GZ1.RangeStart, _RadarSetup.GZ1.RangeEnd, _RadarSetup.GZ1.Azimuth, value);
				}

			}
		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public short GZ2Width
		{
			get { return _RadarSetup.GZ2.Width; }
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				if (_RadarSetup.GZ2.Width != value)
				{
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZone(1, Convert.ToByte(_RadarSetup.GZ2.NorthRel), _RadarSetup.GZ2.RangeStart, _RadarSetup.GZ2.RangeEnd, _RadarSetup.GZ2.Azimuth, value);
				}



			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("GuardZones")]
		public int GZ1Range
		{
			get { return _RadarSetup.GZ1.RangeEnd; }
			// Moves the zone so that it ends at value while keeping its radial length. The new
			// start, RangeStart + change, equals value − prevRange, and it must be positive.
			// Example: start 100, end 300, value 500 gives prevRange 200, change 200 and a new
			// zone 300–500. Value 150 gives 150 − 200 = −50, so the request is ignored.
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				int prevRange = _RadarSetup.GZ1.RangeEnd - _RadarSetup.GZ1.RangeStart;
				int change = value - _RadarSetup.GZ1.RangeEnd;
				if (change == 0) return;
				if (value - prevRange > 0)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(0, Convert.ToByte(_RadarSetup.GZ1.NorthRel), _RadarSetup.GZ1.RangeStart + change, value,
						_RadarSetup.GZ1.Azimuth, _RadarSetup.GZ1.Width);
				}

			}
		}

		[Setting("GuardZones")]
		[Obfuscation(Feature = "renaming")]
		public int GZ2Range
		{
			get { return _RadarSetup.GZ2.RangeEnd; }
			set
			{


				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				int prevRange = _RadarSetup.GZ2.RangeEnd - _RadarSetup.GZ2.RangeStart;
				int change = value - _RadarSetup.GZ2.RangeEnd;
				if (change == 0) return;
				if (value - prevRange > 0)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(1, Convert.ToByte(_RadarSetup.GZ2.NorthRel), _RadarSetup.GZ2.RangeStart + change, value, _RadarSetup.GZ2.Azimuth, _RadarSetup.GZ2.Width);
				}
			}
		}



		/// <summary>
		/// North-relative is stored as 1 in the cached zone; any other value reads as false.
		/// </summary>
		public bool IsGZ1NothRelative()
		{
			return (_RadarSetup.GZ1.NorthRel == 1);
		}

		public bool IsGZ2NothRelative()
		{
			return (_RadarSetup.GZ2.NorthRel == 1);
		}

		/// <summary>
		/// Sending the Suppress Alarm flag with true or false and handling the timer for reset GZ Alarms 
		/// in 10sec if there will be no more cursor moving in GZ 1 or 2
		/// </summary>
		/// <param name="gzId">first or second GZ</param>
		/// <param name="suppress">true or false for suppress flag</param>
		private void SendSuppressGZAlarms(byte gzId, bool suppress)
		{
			// Locking the timer requires Initialize to have created it, because locking a null
			// reference throws. A suppress request always refreshes _SuppressGZStart, but it sends
			// the command and starts the timer only on the first request, so repeated edits just
			// extend the window. An unsuppress request always sends.
			lock (_SupressGZAlarmTimer)
			{

				if (suppress)
				{
					_SuppressGZStart = NSDateTime.Instance.UtcNow;

					if (!_IsGZAlarmsSuppressed)
					{
						_IsGZAlarmsSuppressed = suppress;
						_NRControl.SetGuardZoneSuppressAlarm(gzId, suppress);
						_SupressGZAlarmTimer.Start();

					}
				}
				else
				{
					_IsGZAlarmsSuppressed = suppress;
					_NRControl.SetGuardZoneSuppressAlarm(gzId, suppress);
				}

			}

		}

		/// <summary>
		/// Stops the timer while deciding what to do. With a tick every second, the first tick at
		/// which the seconds part of the gap since the last request reaches 10 clears the flag and
		/// sends unsuppress for both zones. The calls back into SendSuppressGZAlarms re-enter the
		/// same lock, which a C# lock allows on the same thread.
		/// </summary>
		private void _SupressGZAlarmTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (_SupressGZAlarmTimer)
			{

				_SupressGZAlarmTimer.Stop();

				DateTime now = NSDateTime.Instance.UtcNow;
				TimeSpan difference = now - _SuppressGZStart;
				bool enoughCursorReset = difference.Seconds < 10;

				if (enoughCursorReset)
				{
					_SupressGZAlarmTimer.Start();
				}
				else
				{
					_IsGZAlarmsSuppressed = false;
					this.SendSuppressGZAlarms(0, false);
					this.SendSuppressGZAlarms(1, false);
				}
			}
		}

		/// <summary>
		/// Raw zone write with explicit geometry. The id is passed unchanged to both the
		/// suppression request and the command.
		/// </summary>
		public void SetGuardZone(byte id, byte northrelative, int rangeStart, int rangeEnd, short bearing, short width)
		{


			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			this.SendSuppressGZAlarms(id, true);
			_NRControl.SetGuardZone(id, northrelative, rangeStart, rangeEnd, bearing, width);


		}

		/// <summary>
		/// FullRing sends bearing 0 and width 3600. Any other type restores the sector from the
		/// zone's defaults scaled by 10; for example, a default width of 45 becomes 450. Any zoneId
		/// other than 0 takes zone 2's cached ranges and defaults.
		/// </summary>
		public void SetGZType(byte zoneId, GuardZoneEnum type)
		{


			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			if (type == GuardZoneEnum.FullRing)
			{
				if (zoneId == 0)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(zoneId, Convert.ToByte(_RadarSetup.GZ1.NorthRel), _RadarSetup.GZ1.RangeStart, _RadarSetup.GZ1.RangeEnd, 0, 3600);

				}
				else
				{
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZone(zoneId, Convert.ToByte(_RadarSetup.GZ2.NorthRel), _RadarSetup.GZ2.RangeStart, _RadarSetup.GZ2.RangeEnd, 0, 3600);
				}
			}
			else
			{
				if (zoneId == 0)
				{
					this.SendSuppressGZAlarms(0, true);
					_NRControl.SetGuardZone(zoneId, Convert.ToByte(_RadarSetup.GZ1.NorthRel), _RadarSetup.GZ1.RangeStart,
						_RadarSetup.GZ1.RangeEnd, Convert.ToInt16(_GZ1Default.Bearing * 10), Convert.ToInt16(_GZ1Default.Width * 10));
				}
				else
				{
					this.SendSuppressGZAlarms(1, true);
					_NRControl.SetGuardZone(zoneId, Convert.ToByte(_RadarSetup.GZ2.NorthRel), _RadarSetup.GZ2.RangeStart,
						_RadarSetup.GZ2.RangeEnd, Convert.ToInt16(_GZ2Default.Bearing * 10), Convert.ToInt16(_GZ2Default.Width * 10));
				}
			}


		}

		/// <summary>
		/// These change handlers are called from SetRadarSetup after _RadarSetup already holds the
		/// new value, so each one publishes the echoed value.
		/// </summary>
		protected void OnGuardZone1AlarmSetupChanged()
		{

			EventMediatorFacade.Publish(new LocalGZAlarmEventArgs(0, _RadarSetup.GuardZone1AlarmSetup));
		}

		protected void OnGuardZone2AlarmSetupChanged()
		{

			EventMediatorFacade.Publish(new LocalGZAlarmEventArgs(1, _RadarSetup.GuardZone2AlarmSetup));
		}

		protected void OnGZSensitivityChanged()
		{

			// Published as a percentage through Conversion.BytesToPercentage, not as the raw byte.
			EventMediatorFacade.Publish(new LocalGZSensetivityEventArgs(Convert.ToByte(Conversion.BytesToPercentage(_RadarSetup.GZSensitivity))));
		}

		protected void OnGZ1OnChanged()
		{

			EventMediatorFacade.Publish(new LocalGZSetupEventArgs(0, _RadarSetup.GZ1On, _RadarSetup.GZ1.NorthRel, _RadarSetup.GZ1.RangeStart,
				_RadarSetup.GZ1.RangeEnd, _RadarSetup.GZ1.Azimuth, _RadarSetup.GZ1.Width));
		}

		protected void OnGZ2OnChanged()
		{

			EventMediatorFacade.Publish(new LocalGZSetupEventArgs(1, _RadarSetup.GZ2On, _RadarSetup.GZ2.NorthRel, _RadarSetup.GZ2.RangeStart,
				_RadarSetup.GZ2.RangeEnd, _RadarSetup.GZ2.Azimuth, _RadarSetup.GZ2.Width));
		}



		protected void OnGZ1Changed()
		{

			EventMediatorFacade.Publish(new LocalGZSetupEventArgs(0, _RadarSetup.GZ1On, _RadarSetup.GZ1.NorthRel, _RadarSetup.GZ1.RangeStart,
				_RadarSetup.GZ1.RangeEnd, _RadarSetup.GZ1.Azimuth, _RadarSetup.GZ1.Width));
		}

		protected void OnGZ2Changed()
		{

			EventMediatorFacade.Publish(new LocalGZSetupEventArgs(1, _RadarSetup.GZ2On, _RadarSetup.GZ2.NorthRel, _RadarSetup.GZ2.RangeStart,
				_RadarSetup.GZ2.RangeEnd, _RadarSetup.GZ2.Azimuth, _RadarSetup.GZ2.Width));
		}


		/// <summary>
		/// Builds zone 1 from defaults scaled to the current range. InnerInPercent and
		/// OuterInPercent multiply _Range directly, so with _Range 1000, factors 0.2 and 0.6 give
		/// 200 and 600. Bearing and width are multiplied by 10. There are no availability checks
		/// and no suppression here; GZ1On, its caller, has done both.
		/// </summary>
		private void SetGZ1Default()
		{

			int inner = Convert.ToInt32(this.GZ1Default.InnerInPercent * this._Range);
			int outer = Convert.ToInt32(this.GZ1Default.OuterInPercent * this._Range);
			_NRControl.SetGuardZone(0, Convert.ToByte(this.GZ1Default.NorthRelative), inner, outer, Convert.ToInt16(this.GZ1Default.Bearing * 10), Convert.ToInt16(this.GZ1Default.Width * 10));
			_NRControl.SetGuardZoneOn(0, 1);

		}

		private void SetGZ2Default()
		{

			int inner = Convert.ToInt32(this.GZ2Default.InnerInPercent * this._Range);
			int outer = Convert.ToInt32(this.GZ2Default.OuterInPercent * this._Range);
			_NRControl.SetGuardZone(1, Convert.ToByte(this.GZ2Default.NorthRelative), inner, outer, Convert.ToInt16(this.GZ2Default.Bearing * 10), Convert.ToInt16(this.GZ2Default.Width * 10));
			_NRControl.SetGuardZoneOn(1, 1);

		}

		/// <summary>
		/// Replaces both ends of zone 1 at once, without the start-before-end checks that the
		/// single-field setters apply.
		/// </summary>
		public void SetGZ1Range(int inner, int outer)
		{
			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			this.SendSuppressGZAlarms(0, true);
			_NRControl.SetGuardZone(0, Convert.ToByte(_RadarSetup.GZ1.NorthRel), inner, outer, _RadarSetup.GZ1.Azimuth, _RadarSetup.GZ1.Width);
		}

		public void SetGZ2Range(int inner, int outer)
		{
			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			this.SendSuppressGZAlarms(0, true);
			_NRControl.SetGuardZone(1, Convert.ToByte(_RadarSetup.GZ2.NorthRel), inner, outer, _RadarSetup.GZ2.Azimuth, _RadarSetup.GZ2.Width);
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte TargetTrailHiThresh
		{
			// Local only: the value is stored and published, and nothing is sent to the radar.
			get { return _TargetTrailHiThresh; }
			set
			{
				_TargetTrailHiThresh = value;
				EventMediatorFacade.Publish(new LocalTargetTrailHiThreshEventArgs(value));
			}
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte GainMode
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						// The low byte of ControlGain holds the mode.
						return Convert.ToByte((_RadarSetup.ControlGain) & (0xff));
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
					if (_NRControl == null) return;


					// Mode 8 asks the server to turn on the gain range rider.
					if (value == 8)
					{
						Exception exception;
						RadarServerFacade.TryExecuteCommand(new RadarSetRangeRiderForGainCommand(), out exception);
					}
					else
					{
						// While the rider is active, leaving mode 8 is sent as a reset command
						// that carries the new mode.
						if (_IsGainRangeRiderSet)
						{
							Exception exception;
							RadarServerFacade.TryExecuteCommand(new RadarResetRangeRiderForGainCommand(value), out exception);
						}
						else
						{
							// Manual mode resends the last manual gain from global settings.
							// TryParse leaves 0 if that setting is missing or cannot be parsed.
							byte gain;
							byte.TryParse(_RadarGlobalRadarSettingsAccessor.GetLastSetSetting("GainManual"), out gain);

							_NRControl.SetGain(value, gain);
						}
					}


				}
			}
		}


		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte GainValue
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return _RadarSetup.Gain;
					}
					catch (Exception)
					{
						return 0;
					}
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					// Keeps the current mode. Reading GainMode re-enters _SyncRoot, which the lock
					// allows on the same thread.
					this.SetGain(this.GainMode, value);
				}
			}
		}

		/// <summary>
		/// While the gain rider is active, a rider notification replaces the control-gain event.
		/// The gain percentage is published in either case.
		/// </summary>
		protected void OnGainChanged()
		{
			byte p = Convert.ToByte(Conversion.BytesToPercentage(_RadarSetup.Gain));

			if (_IsGainRangeRiderSet)
				EventMediatorFacade.Publish(new LocalGainRangeRiderModeChangedEventArgs(true));
			else EventMediatorFacade.Publish(new LocalControlGainEventArgs(_RadarSetup.ControlGain));

			EventMediatorFacade.Publish(new LocalGainEventArgs(p));
		}

		protected void OnControlGainChanged()
		{

			if (_IsGainRangeRiderSet)
				EventMediatorFacade.Publish(new LocalGainRangeRiderModeChangedEventArgs(true));
			else EventMediatorFacade.Publish(new LocalControlGainEventArgs(_RadarSetup.ControlGain));
		}

		public void SetGain(byte mode, byte gain)
		{
			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			_NRControl.SetGain(mode, gain);
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte STCSeaValue
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return _RadarSetup.STCSea;
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
					if (_NRControl == null) return;
					// Sends the new sea value together with the current mode read from the cached
					// setup.
					_NRControl.SetSTCSea(this.STCSeaMode, value);
				}
			}
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte STCSeaMode
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return Convert.ToByte((_RadarSetup.ControlSTCSea) & (0xff));
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
					if (_NRControl == null) return;

					// Mode 8 asks the server to turn on the sea range rider. The other branches
					// mirror GainMode.
					if (value == 8)
					{
						Exception exception;
						RadarServerFacade.TryExecuteCommand(new RadarSetRangeRiderForSeaCommand(), out exception);
					}
					else
					{
						if (_IsSeaRangeRiderSet)
						{
							Exception exception;
							RadarServerFacade.TryExecuteCommand(new RadarResetRangeRiderForSeaCommand(value), out exception);

						}
						else
						{
							byte sea;
							// TryParse leaves 0 if the stored manual sea value is missing or
							// cannot be parsed.
							byte.TryParse(_RadarGlobalRadarSettingsAccessor.GetLastSetSetting("STCSeaManual"), out sea);
							_NRControl.SetSTCSea(value, sea);
						}
					}
				}
			}
		}

		protected void OnSTCSeaChanged()
		{
			byte p = Convert.ToByte(Conversion.BytesToPercentage(_RadarSetup.STCSea));

			if (_IsSeaRangeRiderSet)
				EventMediatorFacade.Publish(new LocalSeaRangeRiderModeChangedEventArgs(true));
			else EventMediatorFacade.Publish(new LocalControlSTCSeaEventArgs(_RadarSetup.ControlSTCSea));
			EventMediatorFacade.Publish(new LocalSTCSeaEventArgs(p));
		}

		protected void OnControlSTCSeaChanged()
		{
			if (_IsSeaRangeRiderSet)
				EventMediatorFacade.Publish(new LocalSeaRangeRiderModeChangedEventArgs(true));
			else EventMediatorFacade.Publish(new LocalControlSTCSeaEventArgs(_RadarSetup.ControlSTCSea));
		}

		public void SetSea(byte mode, byte sea)
		{
			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			_NRControl.SetSTCSea(mode, sea);
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte STCRainValue
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return _RadarSetup.STCRain;
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
					if (_NRControl == null) return;
					// The rain value is always sent with mode 0.
					_NRControl.SetSTCRain(0, value);
				}
			}
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte STCRainMode
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return Convert.ToByte((_RadarSetup.ControlSTCRain) & (0xff));
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
					if (_NRControl == null) return;
					// Sends the new mode together with the cached rain value.
					_NRControl.SetSTCRain((int)value, this.STCRainValue);
				}
			}
		}

		protected void OnSTCRainChanged()
		{
			byte p = Convert.ToByte(Conversion.BytesToPercentage(_RadarSetup.STCRain));
			EventMediatorFacade.Publish(new LocalFTCEventArgs(p));
		}

		protected void OnControlSTCRainChanged()
		{
			EventMediatorFacade.Publish(new LocalControlFTCEventArgs(_RadarSetup.ControlSTCRain));
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte FTCValue
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return _RadarSetup.FTC;
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				// Setting FTC throws ApplicationException. The FTC values are only read from the
				// echoed setup.
				throw new ApplicationException("FTC Error");
			}
		}

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte FTCMode
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return Convert.ToByte(_RadarSetup.ControlFTC);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
		}

		protected void OnControlFTCChanged()
		{
			EventMediatorFacade.Publish(new LocalControlFTCEventArgs(_RadarSetup.ControlFTC));
		}

		//---------------

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte IR
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return Convert.ToByte(_RadarSetup.InterferenceReject);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
					if (_NRControl == null) return;
					_NRControl.SetInterferenceReject(value);
				}
			}
		}

		protected void OnInterferenceRejectChanged()
		{
			EventMediatorFacade.Publish(new LocalInterferenceRejectEventArgs(_RadarSetup.InterferenceReject));
		}

		protected void OnTargetExpansionChanged()
		{
			EventMediatorFacade.Publish(new LocalTargetExpansionEventArgs(_RadarSetup.TargetExpansion));
		}


		protected void OnCoarseTuneChanged()
		{
			EventMediatorFacade.Publish(new LocalCoarseTuneEventArgs(_RadarSetup.CoarseTune));
		}

		protected void OnFineTuneChanged()
		{
			EventMediatorFacade.Publish(new LocalFineTuneEventArgs(_RadarSetup.FineTune));
		}

		protected void OnControlTuneChanged()
		{
			EventMediatorFacade.Publish(new LocalControlTuneEventArgs(_RadarSetup.ControlTune));
		}

		//---------------

		[Setting("RImage")]
		[Obfuscation(Feature = "renaming")]
		public byte TargetExpansion
		{
			get
			{
				lock (_SyncRoot)
				{
					try
					{
						return Convert.ToByte(_RadarSetup.TargetExpansion);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(ex);
						return 0;
					}
				}
			}
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				lock (_SyncRoot)
				{
					// Here the availability checks run before the lock is taken; the command is
					// sent inside it.
					_NRControl.SetTargetExpansion(value );
				}
			}
		}

		/// <summary>
		/// Shared multi client manager for Radar commands
		/// </summary>
		/// <returns></returns>
		public RadarMultipleInstancesManager GetMultyClientsManager()
		{

			return _MultyClientsManager;


		}

		/// <summary>
		/// Event mediator handler for the master's readiness flag. The same flag is also polled by
		/// the watchdog and refreshed in SendQueriesToServer.
		/// </summary>
		[EventHandler(typeof(RadarMasterInitialized))]
		private void OnMasterInitialisationChanged(bool isReady)
		{
			_IsReady = isReady;
		}

		#region Log handling

		/// <summary>
		/// Turn spoke log on or off.
		/// </summary>
		[Setting("RTest")]
		[Obfuscation(Feature = "renaming")]
		public bool LogSpokes
		{
			get
			{
				lock (_SyncRoot)
				{
					// Each read queries the server synchronously and converts the returned object
					// to bool. The logging setters use TryExecuteCommand and ignore any exception
					// it reports.
					object result = RadarServerFacade.ExecuteCommand(new RadarLoggingSpokesGetCommand());
					return Convert.ToBoolean(result);
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					Exception exception;
					RadarServerFacade.TryExecuteCommand(new RadarLoggingSpokesEnableCommand(Convert.ToInt32(value)), out exception);
				}
			}
		}

		/// <summary>
		/// To write the server radar logs to the log directory
		/// 
		/// </summary>
		[Setting("RTest")]
		[Obfuscation(Feature = "renaming")]
		public bool WriteLogStart
		{
			set
			{
				lock (_SyncRoot)
				{
					Exception exception;
					// Write-only trigger that passes the flag straight to the server command.
					RadarServerFacade.TryExecuteCommand(new RadarLogDataWriteCommand(value), out exception);
				}
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("RTest")]
		public bool LogRadarState
		{
			get
			{
				lock (_SyncRoot)
				{
					object result = RadarServerFacade.ExecuteCommand(new RadarLoggingRadarStateGetCommand());
					return Convert.ToBoolean(result);
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					Exception exception;
					RadarServerFacade.TryExecuteCommand(new RadarLoggingRadarStateDataEnableCommand(Convert.ToInt32(value)), out exception);
				}
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("RTest")]
		public bool LogTargetState
		{
			get
			{
				lock (_SyncRoot)
				{
					object result = RadarServerFacade.ExecuteCommand(new RadarLoggingTargetStateGetCommand());
					return Convert.ToBoolean(result);
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					Exception exception;
					RadarServerFacade.TryExecuteCommand(new RadarLoggingTargetStateDataEnableCommand(Convert.ToInt32(value)), out exception);
				}
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("RTest")]
		public bool LogTargetAlarmSettings
		{
			get
			{
				lock (_SyncRoot)
				{
					object result = RadarServerFacade.ExecuteCommand(new RadarLoggingTargetAlarmGetCommand());
					return Convert.ToBoolean(result);
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					Exception exception;
					RadarServerFacade.TryExecuteCommand(new RadarLoggingTargetAlarmDataEnableCommand(Convert.ToInt32(value)), out exception);
				}
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("RTest")]
		public bool LogTargetData
		{
			get
			{
				lock (_SyncRoot)
				{
					object result = RadarServerFacade.ExecuteCommand(new RadarLoggingTargetDataGetCommand());
					return Convert.ToBoolean(result);
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					Exception exception;
					RadarServerFacade.TryExecuteCommand(new RadarLoggingTargetDataEnableCommand(Convert.ToInt32(value)), out exception);
				}
			}
		}

		/// <summary>
		/// To clear the server radar logs
		/// </summary>
		[Obfuscation(Feature = "renaming")]
		[Setting("RTest")]
		public bool LogClear
		{
			set
			{
				lock (_SyncRoot)
				{
					// Only true triggers the clear; false does nothing.
					if (value)
					{
						Exception exception;
						RadarServerFacade.TryExecuteCommand(new RadarLoggingClearCommand(), out exception);
					}
				}
			}
		}

		#endregion

		[Setting("RTest")]
		[Obfuscation(Feature = "renaming")]
		public bool TestMode
		{
			get
			{
				lock (_SyncRoot)
				{
					return _TestMode;
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					_TestMode = value;
				}
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("RTest")]
		public bool IsInSimulateMode
		{
			get
			{
				lock (_SyncRoot)
				{
					return _IsInSimulateMode;
				}
			}
		}

		[Setting("RTest")]
		[Obfuscation(Feature = "renaming")]
		public bool NoSpokesData
		{
			get
			{
				lock (_SyncRoot)
				{
					return _NoSpokesData;
				}
			}
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public RadarStatusEnum Status
		{
			get
			{
				lock (_SyncRoot)
				{
					// DebugRadar forces Transmit regardless of the real status.
					if (AppSettingsHelper.DebugRadar) return RadarStatusEnum.Transmit;

					return _Status;
				}
			}

			set
			{
				lock (_SyncRoot)
				{
					if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
					if (_NRControl == null) return;
					// Compares against the cached status, so requesting the current status sends
					// nothing.
					if (_Status == value) return;
					// Test mode updates and publishes the status locally, and the commands below
					// are still sent.
					if (_TestMode)
					{
						_Status = value;
						EventMediatorFacade.Publish(new LocalStatusEventArgs(_Status));
					}

					switch (value)
					{
						// Power is switched on before transmit is enabled, and transmit is
						// disabled before power goes off.
						case RadarStatusEnum.Transmit:
							_NRControl.SetPower(true);
							_NRControl.SetTransmit(true);
							break;
						case RadarStatusEnum.Standby:
							_NRControl.SetPower(true);
							_NRControl.SetTransmit(false);
							break;
						case RadarStatusEnum.Off:
							_NRControl.SetTransmit(false);
							_NRControl.SetPower(false);
							break;
						// Other statuses, such as the timed and warming ones, send nothing.
						default:
							break;
					}

				}
				
			}
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public double PPIZoomFactor
		{
			get { return _PPIZoomFactor; }
			set
			{
				// Local only: stored and published, and nothing is sent to the radar.
				_PPIZoomFactor = value;
				EventMediatorFacade.Publish(new PPIZoomFactorEventArgs(_PPIZoomFactor));
			}
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public int TimedTransmitState
		{
			get
			{
				// Mirrors of the scanner settings, written with Interlocked.Exchange by the
				// mode-message handlers.
				return _TimedTransmitState;
			}
		}
		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public int WarmRemainInSec
		{
			get
			{
				return _WarmRemainInSec;
			}
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public int TimedTransmitCount
		{
			get
			{
				return _TimedTransmitCount;
			}
		}

		public override string ToString()
		{
			return this.GetType().Name;
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public int SWProtocolVersion
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.SWProtocolVersion;
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public bool ScannerDetail
		{
			get
			{
				lock (_SyncRoot)
				{
					return Convert.ToBoolean(_RadarProperties.ScannerDetail);
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public bool ScannerTransmitAreas
		{
			get
			{
				lock (_SyncRoot)
				{
					return Convert.ToBoolean(_RadarProperties.ScannerTransmitAreas);
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public bool Parking
		{
			get
			{
				lock (_SyncRoot)
				{
					return Convert.ToBoolean(_RadarProperties.Parking);
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public int MaxRangeInM
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.MaxRangeInM;
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public int ScanerID
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.ScannerID;
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public RadarScannerEnum ScanerType
		{
			get
			{
				lock (_SyncRoot)
				{
					return (RadarScannerEnum)_RadarProperties.ScannerType;
				}
			}
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				_NRControl.SetScannerType((byte)value);
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public string ScanerSWVersion
		{
			get
			{
				lock (_SyncRoot)
				{
					// Formats as major_minor; for example, 3 and 12 give 3_12.
					return string.Format("{0}_{1}", _RadarProperties.ScanerSWVersionMajor, _RadarProperties.ScanerSWVersionMinor);

				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public string SWVersion
		{
			get
			{
				lock (_SyncRoot)
				{
					return string.Format("{0}_{1}", _RadarProperties.SWRevisionMajor, _RadarProperties.SWRevisionMinor);
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public string SWBuildDate
		{
			get
			{
				lock (_SyncRoot)
				{
					// Both fields are byte arrays, decoded as UTF-16 little-endian
					// (Encoding.Unicode) with NUL padding removed and joined as "date, time". If
					// either array is null, an empty string is returned.
					if (_RadarProperties.SWBuildDate != null && _RadarProperties.SWBuildTime != null)
					{
						Encoding win = Encoding.Unicode;
						char[] chars = new char[win.GetCharCount(_RadarProperties.SWBuildDate, 0, _RadarProperties.SWBuildDate.Length)];
						win.GetChars(_RadarProperties.SWBuildDate, 0, _RadarProperties.SWBuildDate.Length, chars, 0);
						string date = (new string(chars, 0, chars.Length)).Replace("\0", "");

						chars = new char[win.GetCharCount(_RadarProperties.SWBuildTime, 0, _RadarProperties.SWBuildTime.Length)];
						win.GetChars(_RadarProperties.SWBuildTime, 0, _RadarProperties.SWBuildTime.Length, chars, 0);
						string time = (new string(chars, 0, chars.Length)).Replace("\0", "");

						return string.Format("{0}, {1}", date, time);

					}
					else return string.Empty;
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public string Driver
		{
			get
			{
				lock (_SyncRoot)
				{
					return string.Format("{0}_{1}", _RadarProperties.DriverRevisionMajor, _RadarProperties.DriverRevisionMinor);
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public int DeviceID
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.DeviceID;
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public string NRPRevision
		{
			get
			{
				lock (_SyncRoot)
				{
					// X8 gives eight uppercase hex digits with leading zeros; for example, 255
					// becomes 000000FF.
					return _RadarProperties.NRPRevision.ToString("X8");
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public string FESRevision
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.FESRevision.ToString("X8");
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public string RSPRevision
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.RSPRevision.ToString("X8");
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public int OperationTime
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.OperationTime;
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public int WarmingUpTime
		{
			get
			{
				lock (_SyncRoot)
				{
					return _RadarProperties.WarmUpTime;
				}
			}
		}

		[Setting("RProperties")]
		[Obfuscation(Feature = "renaming")]
		public bool SaveRadarConfig
		{
			set
			{
				lock (_SyncRoot)
				{
					// Write-only trigger. True writes the configuration dump through the radar
					// config trace filter and flushes the trace listeners; false does nothing.
					if (value)
					{

						string config = GetCurrentConfiguration();
						TraceLogFilter.WriteLine(TraceLevel.Info, config);


						Trace.Flush();
					}
				}
			}
		}

		public static TraceLogFilter TraceLogFilter = TraceLogFilters.RadarConfig;

		/// <summary>
		/// Writes every public field of the cached properties and configuration on its own line,
		/// with the name left-aligned in 35 characters. SWBuildDate is replaced by its decoded
		/// text, which already contains the time, so SWBuildTime is skipped. Because Contains is
		/// used, any field name containing those words gets the same treatment.
		/// </summary>
		private string GetCurrentConfiguration()
		{
			lock (_SyncRoot)
			{
				StringBuilder sb = new StringBuilder();

				Type type = typeof(RadarProperties);
				FieldInfo[] fieldInfos = type.GetFields();
				foreach (FieldInfo fieldInfo in fieldInfos)
				{
					if (fieldInfo.Name.Contains("SWBuildDate")) sb.AppendFormat("{0,-35}: {1}{2}", fieldInfo.Name, SWBuildDate, Environment.NewLine);
					else
						if (!fieldInfo.Name.Contains("SWBuildTime")) sb.AppendFormat("{0,-35}: {1}{2}", fieldInfo.Name, fieldInfo.GetValue(_RadarProperties), Environment.NewLine);
				}

				type = typeof(RadarConfiguration);
				fieldInfos = type.GetFields();
				foreach (FieldInfo fieldInfo in fieldInfos)
				{

					sb.AppendFormat("{0,-35}: {1}{2}", fieldInfo.Name, fieldInfo.GetValue(_RadarConfiguration), Environment.NewLine);

				}

				return sb.ToString();


			}

		}

		/// <summary>
		/// Sends only the factory reset. SetFactoryDefaults also publishes the local defaults
		/// event.
		/// </summary>
		public void ResetToTheFactoryDefaultSetting()
		{
			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			_NRControl.SetFactoryDefaults();
		}

		[Setting("RConfig")]
		[Obfuscation(Feature = "renaming")]
		public int ParkPosition
		{
			get
			{
				lock (_SyncRoot)
				{
					return (_RadarConfiguration.ParkPosition);
				}
			}
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				_NRControl.SetParkPosition(value);
			}
		}

		[Setting("RConfig")]
		[Obfuscation(Feature = "renaming")]
		public ushort ZeroBearingOffset
		{
			get
			{
				lock (_SyncRoot)
				{
					return (_RadarConfiguration.ZeroBearingOffset);
				}
			}
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				// GlobalProperties is updated before the command is sent.
				// _NRState_ConfigChangedEvent sets it again when the echo arrives.
				GlobalProperties.Instance.RadarZeroAzimuth = value;
				_NRControl.SetZeroBearingOffset(value);

			}
		}

		[Setting("RConfig")]
		[Obfuscation(Feature = "renaming")]
		public int ZeroRangeOffset
		{
			get
			{
				lock (_SyncRoot)
				{
					return (_RadarConfiguration.ZeroRangeOffset);

				}
			}
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				// Same pattern as ZeroBearingOffset: the global value is updated first and set
				// again from the echoed configuration.
				GlobalProperties.Instance.RadarRangeOffset = value;
				_NRControl.SetZeroRangeOffset(value);

			}
		}


		[Setting("RConfig")]
		[Obfuscation(Feature = "renaming")]
		public int AntennaHeight
		{
			get
			{
				lock (_SyncRoot)
				{
					return (_RadarConfiguration.AntennaHeight);
				}
			}
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				_NRControl.ConfigBoatAntennaHeight(value);
			}
		}

		[Setting("RConfig")]
		[Obfuscation(Feature = "renaming")]
		public int CableLength
		{
			// Write-only; the value is not cached here.
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				_NRControl.ConfigBoatCableLength(value);
			}
		}

		[Setting("RConfig")]
		[Obfuscation(Feature = "renaming")]
		public int AntennaSubType
		{
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				_NRControl.ConfigBoatAntennaSubType(value);
			}
		}


		[Setting("RConfig")]
		[Obfuscation(Feature = "renaming")]
		public int MainBangLevel
		{
			get
			{
				lock (_SyncRoot)
				{
					return (_RadarConfiguration.MainBangSuppressionLevel);
				}
			}
			set
			{
				if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
				if (_NRControl == null) return;
				// The cast keeps the low 8 bits in an unchecked context; for example, 260 becomes
				// 4.
				_NRControl.ConfigMBSLevel((byte)value);
			}
		}

		/// <summary>
		/// Call before a series of nudges so that CancelZeroBearingOffset can restore the starting
		/// value.
		/// </summary>
		public void SetZeroBearingOffsetPresetValue()
		{
			lock (_SyncRoot)
			{
				_ZeroBearingPreviousValue = _RadarConfiguration.ZeroBearingOffset;
			}
		}

		public void CancelZeroBearingOffset()
		{
			// Goes through the setter, so the restore is dropped while the master or network is
			// unavailable.
			ZeroBearingOffset = _ZeroBearingPreviousValue;
		}

		/// <summary>
		/// Steps in units of 10 × _ZeroBearingDelta × acceleration and wraps at the ends instead of
		/// taking a modulus. Example: 3580 up with acceleration 2 gives 3600, which is over 3590,
		/// so it becomes 0. 10 down with acceleration 2 gives −10, which becomes 3590. Each step
		/// starts from the cached configuration, which changes only on an echo, so two nudges
		/// before an echo send the same value.
		/// </summary>
		public void ZeroBearingChanged(bool up, int accelerationFactor)
		{

			try
			{
				int offset = _RadarConfiguration.ZeroBearingOffset;
				if (up)
				{
					offset += 10 * _ZeroBearingDelta * accelerationFactor;
					if (offset > 3590)
						offset = 0;
				}
				else
				{
					offset -= 10 * _ZeroBearingDelta * accelerationFactor;
					if (offset < 0)
						offset = 3590;
				}

				ZeroBearingOffset = Convert.ToUInt16(offset);

			}
			catch (Exception) { }
		}

		public void SetZeroRangeOffsetPresetValue()
		{
			lock (_SyncRoot)
			{
				_ZeroRangeOffsetPreviousValue = _RadarConfiguration.ZeroRangeOffset;
			}

		}

		public void CancelZeroRangeOffset()
		{
			ZeroRangeOffset = _ZeroRangeOffsetPreviousValue;
		}

		/// <summary>
		/// Same scheme in the range 0–255, with a step of _ZeroRangeOffsetDelta × acceleration.
		/// Example: 250 up with acceleration 10 gives 260, which becomes 0. 3 down with
		/// acceleration 5 gives −2, which becomes 255. Any exception from the setter path is
		/// swallowed.
		/// </summary>
		public void ZeroRangeOffsetChanged(bool up, int accelerationFactor)
		{
			try
			{
				int offset = _RadarConfiguration.ZeroRangeOffset;
				if (up)
				{
					offset += _ZeroRangeOffsetDelta * accelerationFactor;
					if (offset > 255)
						offset = 0;
				}
				else
				{
					offset -= _ZeroRangeOffsetDelta * accelerationFactor;
					if (offset < 0)
						offset = 255;
				}

				ZeroRangeOffset = offset;

			}
			catch (Exception) { }
		}

		/// <summary>
		/// Targets for _LocalSettingsLoader. Each one converts the stored string, and Convert
		/// throws FormatException on malformed text.
		/// </summary>
		[SettingsLoader("InstrumentedRangeInside")]
		[Obfuscation(Feature = "renaming")]
		private string InstrumentedRangeInside { set { this._IsRangeInsideActiveWindow = Convert.ToBoolean(value); } }

		[SettingsLoader("RangeBlocked")]
		[Obfuscation(Feature = "renaming")]
		private string RangeBlockedStr { set { _RangeBlocked = Convert.ToBoolean(value); } }

		[SettingsLoader("RangeInMetersBy10")]
		[Obfuscation(Feature = "renaming")]
		private string RangeInMetersBy10Str { set { _RangeInMetersBy10 = Convert.ToBoolean(value); } }

		[SettingsLoader("SimulateRangeHeighLimit")]
		[Obfuscation(Feature = "renaming")]
		private string SimulateRangeHeighLimitStr { set { _SimulateRangeHeighLimit = Convert.ToDouble(value); } }

		[SettingsLoader("SimulateRangeLowLimit")]
		[Obfuscation(Feature = "renaming")]
		private string SimulateRangeLowLimitStr { set { _SimulateRangeLowLimit = Convert.ToDouble(value); } }

		[SettingsLoader("RangeHeighLimit")]
		[Obfuscation(Feature = "renaming")]
		private string RangeHeighLimitStr { set { _RangeHeighLimit = Convert.ToDouble(value); } }

		[SettingsLoader("RangeLowLimit")]
		[Obfuscation(Feature = "renaming")]
		private string RangeLowLimitStr { set { _RangeLowLimit = Convert.ToDouble(value); } }

		[SettingsLoader("TestMode")]
		[Obfuscation(Feature = "renaming")]
		private string TestModeStr { set { _TestMode = Convert.ToBoolean(value); } }

		/// <summary>
		/// A RangeFactor of 0 is later replaced by 1 in PublishRangeChangedLocally before dividing.
		/// </summary>
		[SettingsLoader("RangeFactor", ConfigValueEnum.ConfigAndSharedConfig)]
		[Obfuscation(Feature = "renaming")]
		private string RangeFactorStr { set { _RangeFactor = Convert.ToDecimal(value); } }

		[SettingsLoader("OneSweepTime")]
		[Obfuscation(Feature = "renaming")]
		private string OneSweepTimeStr
		{
			set
			{
				this._OneSweepTime = Convert.ToInt32(value);
			}
		}

		private void LoadLocalSettings()
		{
			lock (_SyncRoot)
			{
				_LocalSettingsLoader.LoadSettings(this);
			}
		}

		/// <summary>
		/// Besides opening connections and the watchdog, switches on listening in the shared spoke
		/// handler if it is off.
		/// </summary>
		private void OnNetworkAvailable()
		{
			lock (_SyncRoot)
			{
				_NetworkAvailable = true;
				StartListening();
				StartWatchServer();
				SendQueriesToServer();

				RadarSpokeHandler spokeHandler = SharedModuleManager.RadarSpokeHandler;

				 if (!spokeHandler.IsListening)
					spokeHandler.IsListening = true;
			}

		}

		private void OnNetworkUnavailable()
		{
			lock (_SyncRoot)
			{
				_NetworkAvailable = false;
				StopWatchServer();
				StopListening();
			}
		}

		/// <summary>
		/// Creates only the connections that are missing, so repeated calls keep the existing ones.
		/// The spoke receiver and the state listener start listening at once; the control is only
		/// created.
		/// </summary>
		private void StartListening()
		{
			if (_MasterAvailable && _NetworkAvailable)
			{

				if (_NRControl == null)
				{
					_NRControl = new RadarControl();

				}

				if (_NSpokeReceiver == null)
				{
					_NSpokeReceiver = new RadarSpokeReceiver();
					_NSpokeReceiver.ReceivedDataEvent += _NSpokeReceiver_ReceivedDataEvent;
					_NSpokeReceiver.Listen();
				}

				if (_NRState == null)
				{
					_NRState = new RadarState();
					_NRState.ModeChangedEvent += _NRState_ModeChangedEvent;
					_NRState.PropertiesChangedEvent += _NRState_PropertiesChangedEvent;
					_NRState.SetupChangedEvent += _NRState_SetupChangedEvent;
					_NRState.ConfigChangedEvent += _NRState_ConfigChangedEvent;
					_NRState.DiagnosticsChangedEvent += _NRState_DiagnosticsChangedEvent;
					_NRState.Listen();
				}
				

			}
		}

		private void _NSpokeReceiver_ReceivedDataEvent(object sender, byte[] e)
		{
			// Empty or null packets do not count as spokes.
			if (e != null && e.Length > 0)
			{
				_LastSpokesReceivedTime = DateTime.UtcNow;
				if (_NoSpokesData) _NoSpokesData = false;
			}
		}

		private void _NRState_ConfigChangedEvent(object sender, byte[] data)
		{
			try
			{
				// The old offsets are captured first so that only real changes update
				// GlobalProperties and publish. Messages that arrive while suspended are dropped.
				// If parsing throws, the exception is published and the previous configuration
				// stays.
				ushort azimut = _RadarConfiguration.ZeroBearingOffset;
				int offstet = _RadarConfiguration.ZeroRangeOffset;
				lock (_SyncRoot)
				{
					if (!_IsSubscribed) return;
					_RadarConfiguration = StructConvertor.BytesToRadarConfiguration(data);
					if (_RadarConfiguration.ZeroBearingOffset != azimut)
					{
						GlobalProperties.Instance.RadarZeroAzimuth = _RadarConfiguration.ZeroBearingOffset;
						EventMediatorFacade.Publish(new LocalBearingOffsetChangedEventArgs(_RadarConfiguration.ZeroBearingOffset));
					}
					if (_RadarConfiguration.ZeroRangeOffset != offstet)
					{
						GlobalProperties.Instance.RadarRangeOffset = _RadarConfiguration.ZeroRangeOffset;
						EventMediatorFacade.Publish(new LocalRangeOffsetChangedEventArgs(_RadarConfiguration.ZeroRangeOffset));
					}

				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}


		private void _NRState_SetupChangedEvent(object sender, byte[] e)
		{
			// Setups are ignored during timed standby, timed transmit, server offline and warming,
			// so the cached setup and its change events hold still in those states.
			if (_Status == RadarStatusEnum.TimedStandby ||
				_Status == RadarStatusEnum.TimedTransmit ||
				_Status == RadarStatusEnum.SpokeServerOffLine ||
				_Status == RadarStatusEnum.Warming) return;
			SetRadarSetup(StructConvertor.BytesToRadarSetup(e));
		}

		private void _NRState_PropertiesChangedEvent(object sender, byte[] data)
		{
			try
			{
				// Replaced as a whole; no events are published.
				_RadarProperties = StructConvertor.BytesToRadarProperties(data);
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}

		private void _NRState_ModeChangedEvent(object sender, byte[] e)
		{
			// Every mode message counts as proof of server life for the watchdog.
			_LastServerNotification = DateTime.UtcNow;
			SetScannerSettings(StructConvertor.BytesToScannerSettings(e));
		}

		private void StopListening()
		{
			// Each connection is stopped, unhooked, closed and set to null, so the next
			// StartListening builds fresh ones.
			if (_NRControl != null)
			{
				_NRControl.Stop();
				_NRControl.Close();
				_NRControl = null;
			}
			if (_NSpokeReceiver != null)
			{
				_NSpokeReceiver.Stop();
				_NSpokeReceiver.ReceivedDataEvent -= _NSpokeReceiver_ReceivedDataEvent; 
				_NSpokeReceiver.Close();
				_NSpokeReceiver = null;
			}

			if (_NRState != null)
			{
				_NRState.Stop();
				_NRState.ModeChangedEvent -= _NRState_ModeChangedEvent;
				_NRState.PropertiesChangedEvent -= _NRState_PropertiesChangedEvent;
				_NRState.ConfigChangedEvent -= _NRState_ConfigChangedEvent;
				_NRState.SetupChangedEvent -= _NRState_SetupChangedEvent;
				_NRState.DiagnosticsChangedEvent -= _NRState_DiagnosticsChangedEvent;
				_NRState.Stop();
				_NRState.Close();
				_NRState = null;
			}

		}

		private void SendQueriesToServer()
		{
			lock (_SyncRoot)
			{
				//fill out the get status boolean parameters from the last setting loaded.
				// this is required since the client has got views which must maintain the last set state, 
				// so these params need to be updated first.

				Boolean.TryParse(_RadarGlobalRadarSettingsAccessor.GetLastSetSetting("MasterInitialized"),out _IsReady);
				// TryParse sets false when a setting is missing, which clears the rider flags.
				Boolean.TryParse(_RadarGlobalRadarSettingsAccessor.GetLastSetSetting("RangeRiderGainActive"),out _IsGainRangeRiderSet);
				Boolean.TryParse(_RadarGlobalRadarSettingsAccessor.GetLastSetSetting("RangeRiderSeaActive"),out _IsSeaRangeRiderSet);

				// Without a control connection only the flags are refreshed. Otherwise the replies
				// arrive later through the _NRState handlers.
				if (_NRControl != null)
				{
					_NRControl.QuerySetup();
					_NRControl.QueryMode();
					_NRControl.QueryConfiguration();
					_NRControl.QueryProperties();
					_NRControl.QueryDiagnostics();
				}
			}
		}

		private void _NRState_DiagnosticsChangedEvent(object sender, byte[] e)
		{
			if (e != null)
			{
				// Payloads that are not exactly 562 bytes are ignored. A change in TTActive
				// publishes RadarTTEnabledEventArgs even while emulation makes IsMARPASupported
				// ignore that value.
				if (e.Length != 562)
				{
					return;
				}
				var oldDiagnostics = _Diagnostics.TTActive;
				_Diagnostics = StructConvertor.BytesToRadarDiagnostics(e);

				if (_Diagnostics.TTActive != oldDiagnostics)
				{
					EventMediatorFacade.Publish(new RadarTTEnabledEventArgs(_Diagnostics.TTActive == 1));
				}

			}
			else
			{
				return;
			}

		}

		public bool IsMARPASupported
		{
			get
			{
				// Precedence is as follows. MARPA disabled in configuration wins, then emulation,
				// then the diagnostics value. The setter acts only under emulation, and other
				// writes are ignored.
				if (_IsMARPAEnabled == 0) return false;
				else
					if (this._EmulateMARPASupport)
					{
						return this._EmulatedMARPASupportValue;
					}
					else return _Diagnostics.TTActive == 1 ? true : false;
			}
			set
			{
				if (this._EmulateMARPASupport)
				{
					if (this._EmulatedMARPASupportValue != value)
					{
						this._EmulatedMARPASupportValue = value;
						EventMediatorFacade.Publish(new RadarTTEnabledEventArgs(value));
					}
				}
			}
		}

		public double RetrieveRange()
		{
			lock (_SyncRoot)
			{
				// The stored setting is an integer scaled by 10: "2315" gives 231.5. A missing or
				// unparsable value falls back to RangeInfo.GetDefaultRangeInMeters.
				string rangeStr = _RadarGlobalRadarSettingsAccessor.GetLastSetSetting("Range");
				int intMeters;
				if (int.TryParse(rangeStr, out intMeters))
				{
					return intMeters/10d;
				}
				return RangeInfo.GetDefaultRangeInMeters();
			}
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public double Range
		{
			get
			{
				lock (_SyncRoot)
					return _Range;
			}
			set
			{
				lock (_SyncRoot)
				{
					// Zero, blocked or unchanged requests are ignored. The comparison is against
					// the client value held in _Range.
					if (value == 0) return;
					if (_RangeBlocked) return;
					if (_Range == value) return;

					// Example with factor 2.5: 100 becomes 250. That is clamped between the limits
					// (0 and 144000 by default) and becomes 2500 if RangeInMetersBy10 is set.
					double val = value * Convert.ToDouble(_RangeFactor);
					double range = ((val > _RangeHeighLimit) ? _RangeHeighLimit : ((val < _RangeLowLimit) ? _RangeLowLimit : val));
					double clientRange = range;
					range = _RangeInMetersBy10 ? clientRange * 10.0 : clientRange;

					// In test mode, the scaled value is stored and published directly, and nothing
					// is sent.
					if (_TestMode)
					{
						this._Range = range;
						EventMediatorFacade.Publish(new LocalRangeEventArgs(Convert.ToInt32(range)));
					}
					else
					{
						// Outside test mode, _Range is not changed here; it follows the server's
						// echo through PublishRangeChangedLocally.
						if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
						if (_NRControl == null) return;

						int intMeters = Convert.ToInt32(range);

						// Requests above the radar's maximum are replaced by
						// RangeInfo.GetValidRange of that maximum. With RangeInMetersBy10, the
						// maximum is first integer-divided by 10, for example 72005 becomes 7200,
						// and then multiplied back by 10.
						if (intMeters > _RadarProperties.MaxRangeInM)
						{
							double maxRange = _RangeInMetersBy10 ? RangeInfo.GetValidRange((double)(_RadarProperties.MaxRangeInM / 10)) : RangeInfo.GetValidRange((double)_RadarProperties.MaxRangeInM);
							intMeters = _RangeInMetersBy10 ? Convert.ToInt32(maxRange * 10.0) : Convert.ToInt32(maxRange);
						}

						_NRControl.SetRange(intMeters);
					}
				}
			}
		}


		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public bool IsRangeInsideActiveWindow
		{
			get
			{
				lock (_SyncRoot)
				{
					return (_IsRangeInsideActiveWindow);
				}
			}
			set
			{
				lock (_SyncRoot)
				{
					if (value == _IsRangeInsideActiveWindow) return;
					_IsRangeInsideActiveWindow = value;
					EventMediatorFacade.Publish(new LocalInstrumentedRangeEventArgs(_IsRangeInsideActiveWindow));
				}
			}
		}

		/// <summary>
		/// we should recalculate the current range value with new units
		/// </summary>
		[EventHandler(typeof(LocalUnitFormatChangedEventArgs))]
		private void OnDistanceLargeUnitsChanged(string measurement)
		{
			// Only the large distance measurement matters. Unrecognised display units fall back to
			// nautical miles. The converted range goes through the Range setter, so it is scaled,
			// clamped and sent like any other request.
			if (measurement != "DistanceLarge") return;
			var currentRange = _Range;

			var item = NauticalFormatProvider.Instance.GetUnitInfo(measurement);

			DistanceUnitsLarge changedUnits;

			switch (item.CurrentDisplayUnit)
			{
				case "NauticalMiles":
					changedUnits = DistanceUnitsLarge.NauticalMiles;
					break;
				case "Miles":
					changedUnits = DistanceUnitsLarge.Miles;
					break;
				case "Kilometers":
					changedUnits = DistanceUnitsLarge.Kilometers;
					break;
				default:
					changedUnits = DistanceUnitsLarge.NauticalMiles;
					break;
			}
			Range = RangeInfo.GetValidRangeForChangedUnit(changedUnits, currentRange);
		}

		public void RangeUp()
		{
			lock (this)
			{
				// Steps from the cached _Range. A blocked range is rejected here before the setter
				// would reject it.
				if (_RangeBlocked) return;
				Range = RangeInfo.GetNextUpRange(_Range);
			}
		}

		public void RangeDown()
		{
			lock (this)
			{
				if (_RangeBlocked) return;
				Range = RangeInfo.GetNextDownRange(_Range);
			}
		}

		private void PublishRangeChangedLocally()
		{
			lock (this)
			{
				// Inverse of the setter's scaling: 2500 with factor 2.5 gives 1000, and with
				// RangeInMetersBy10 gives 100. A zero setup range is skipped. A zero factor is
				// replaced by 1, because decimal division by zero throws DivideByZeroException.
				if (_RadarSetup.Range == 0) return;
				if (_RangeFactor == 0m) _RangeFactor = 1m;
				double range = Convert.ToDouble(_RadarSetup.Range / _RangeFactor);
				range = _RangeInMetersBy10 ? range / 10.0 : range;
				this._Range = range;
				EventMediatorFacade.Publish(new LocalRangeEventArgs(this._Range));
			}
		}

		public bool Active
		{
			get
			{
				lock (_SyncRoot)
				{
					return _Status == RadarStatusEnum.Transmit;
				}
			}
		}

		#region Moved from RadarInterface


		public void SetFactoryDefaults()
		{
			if ((!_MasterAvailable) || (!_NetworkAvailable)) return;
			if (_NRControl == null) return;
			_NRControl.SetFactoryDefaults();
			// Unlike ResetToTheFactoryDefaultSetting, this also publishes
			// RadarSetLocalDefaultSettingsEventArgs so that local settings reset too.
			SetLocalDefaultsSettings();

		}

		private static void SetLocalDefaultsSettings()
		{
			EventMediatorFacade.Publish(new RadarSetLocalDefaultSettingsEventArgs());
		}

		protected void OnStateChanged(RadarStatusEnum newStatus)
		{
			lock (_SyncRoot)
			{
				// Leaving Transmit clears the PPIs. Entering Transmit restarts the spoke clock, so
				// the 5-second no-spokes check counts from now rather than from the last spoke of
				// an earlier transmit period.
				if (_Status == newStatus) return;
				this._Status = newStatus;
				if (this._Status != RadarStatusEnum.Transmit)
					SharedModuleManager.RadarSpokeHandler.ClearAllPPIs();
				else _LastSpokesReceivedTime = DateTime.UtcNow;

				EventMediatorFacade.Publish(new LocalStatusEventArgs(_Status));
			}
		}

		protected void OnTimedTransmitStateChanged()
		{
			Interlocked.Exchange(ref _TimedTransmitState, _ScannerSettings.TimedTransmitState);
		}

		protected void OnWarmRemainInSecChanged()
		{
			// Only the warm-up countdown is published; the timed-transmit mirrors are just stored.
			Interlocked.Exchange(ref _WarmRemainInSec, _ScannerSettings.WarmRemainInSec);
			EventMediatorFacade.Publish(new LocalWarmRemainInSecChangedEventArgs(_ScannerSettings.WarmRemainInSec));
		}

		protected void OnTimedTransmitCountChanged()
		{
			Interlocked.Exchange(ref _TimedTransmitCount, _ScannerSettings.TimedTransmitCount);
		}

		private void SetScannerSettings(ScannerSettings newValue)
		{
			ScannerSettings oldvalue = new ScannerSettings();
			oldvalue = this._ScannerSettings;
			this._ScannerSettings = newValue;

			#region add publisher for status, timeout, timedtransmitsatate

			// Every mode message passes its State to OnStateChanged, which ignores repeats. The
			// enum cast does not validate, so an unknown State becomes an unnamed enum value.
			this.OnStateChanged((RadarStatusEnum)newValue.State);

			if (oldvalue.TimedTransmitCount != newValue.TimedTransmitCount) OnTimedTransmitCountChanged();
			if (oldvalue.TimedTransmitState != newValue.TimedTransmitState) OnTimedTransmitStateChanged();
			if (oldvalue.WarmRemainInSec != newValue.WarmRemainInSec) OnWarmRemainInSecChanged();
 
			#endregion

			

			if (!this._IsInitialised)
			{
				// Set on the first mode message and never cleared afterwards.
				this._IsInitialised = true;
			}
		}

		private void SetRadarSetup(RadarSetup newValue)
		{
			RadarSetup oldvalue = new RadarSetup();
			oldvalue = this._RadarSetup;
			// The new setup is stored before any handler runs, so the handlers publish new values.
			// Each field is compared with the previous setup, and only changed fields fire; the
			// zone structures are compared with Equals. Control-mode events for gain and sea are
			// skipped while their range rider is active, but value changes still fire.
			this._RadarSetup = newValue;

			if (oldvalue.Range != newValue.Range) PublishRangeChangedLocally();
			if (oldvalue.CoarseTune != newValue.CoarseTune) OnCoarseTuneChanged();
			if (oldvalue.ControlFTC != newValue.ControlFTC) OnControlFTCChanged();


			if (!_IsGainRangeRiderSet)
			{
				if (oldvalue.ControlGain != newValue.ControlGain) OnControlGainChanged();
			}

			if (oldvalue.ControlSTCRain != newValue.ControlSTCRain) OnControlSTCRainChanged();

			if (!_IsSeaRangeRiderSet)
			{
				if (oldvalue.ControlSTCSea != newValue.ControlSTCSea) OnControlSTCSeaChanged();
			}

			if (oldvalue.ControlTune != newValue.ControlTune) OnControlTuneChanged();
			if (oldvalue.FineTune != newValue.FineTune) OnFineTuneChanged();
			if (oldvalue.Gain != newValue.Gain) OnGainChanged();
			if (oldvalue.GuardZone1AlarmSetup != newValue.GuardZone1AlarmSetup) OnGuardZone1AlarmSetupChanged();
			if (oldvalue.GuardZone2AlarmSetup != newValue.GuardZone2AlarmSetup) OnGuardZone2AlarmSetupChanged();
			if (!oldvalue.GZ1.Equals(newValue.GZ1)) OnGZ1Changed();
			if (oldvalue.GZ1On != newValue.GZ1On) OnGZ1OnChanged();
			if (!oldvalue.GZ2.Equals(newValue.GZ2)) OnGZ2Changed();
			if (oldvalue.GZ2On != newValue.GZ2On) OnGZ2OnChanged();
			if (oldvalue.GZSensitivity != newValue.GZSensitivity) OnGZSensitivityChanged();
			if (oldvalue.InterferenceReject != newValue.InterferenceReject) OnInterferenceRejectChanged();
			if (oldvalue.STCRain != newValue.STCRain) OnSTCRainChanged();
			if (oldvalue.STCSea != newValue.STCSea) OnSTCSeaChanged();
			if (oldvalue.TargetExpansion != newValue.TargetExpansion) OnTargetExpansionChanged();
		}

		private void RadarServerOffLine()
		{
			// Goes through OnStateChanged, so the PPIs are cleared and the offline status is
			// published once.
			if (this._Status != RadarStatusEnum.SpokeServerOffLine)
			{
				this.OnStateChanged(RadarStatusEnum.SpokeServerOffLine);
			}
		}

		[EventHandler(typeof(RadarSetRangeRiderForSeaEventArgs), true)]
		private void RangeRiderSeaModeToSet(bool set)
		{
			// Event mediator handlers for the server's rider state. The flag decides between the
			// rider command path and the manual command path in the mode setters.
			_IsSeaRangeRiderSet = set;
			EventMediatorFacade.Publish(new LocalSeaRangeRiderModeChangedEventArgs(set));
		}

		[EventHandler(typeof(RadarSetRangeRiderForGainEventArgs), true)]
		private void RangeRiderGainModeToSet(bool set)
		{
			_IsGainRangeRiderSet = set;
			EventMediatorFacade.Publish(new LocalGainRangeRiderModeChangedEventArgs(set));
		}

		[EventHandler(typeof(SimulateModeChangedEventArgs), true)]
		private void SimulateModeChanged(SimulateModeEnum newMode)
		{
			// Ignored unless both master and network are up, so a change while disconnected leaves
			// _IsInSimulateMode unchanged. Any mode other than Normal counts as simulated. The
			// state listener is stopped, reinitialised and restarted, and the control is
			// reinitialised, without closing the connections.
			if (_MasterAvailable && _NetworkAvailable)
			{
				bool isSimulated = newMode != SimulateModeEnum.Normal;
				_IsInSimulateMode = isSimulated;

				if (_NRControl != null)
				{
					_NRControl.Initialize();
				}

				if (_NRState != null)
				{
					_NRState.Stop();
					_NRState.Initialize();
					_NRState.Listen();
				}

				EventMediatorFacade.Publish(new LocalSimulateModeChangedEventArgs(isSimulated));
			}
		}

		#region local settings

		public bool IsReady
		{
			get
			{
				return _IsReady;
			}
		}

		[Setting("RDebug")]
		[Obfuscation(Feature = "renaming")]
		public float TargetHistoryCurveTension
		{
			get
			{
				return _TargetHistoryCurveTension;
			}
			set
			{
				_TargetHistoryCurveTension = value;
			}
		}


		[Setting("RDebug")]
		[Obfuscation(Feature = "renaming")]
		public bool Disconnected
		{
			get
			{
				return _Disconnected;
			}
			set
			{
				// Debug switch that closes or reopens connections without touching the watchdog or
				// the availability flags. StartListening still needs both flags to be true.
				if (_Disconnected == value)
					return;
				_Disconnected = value;

				if (_Disconnected)
					StopListening();
				else
					StartListening();
			}
		}

		[Setting("RDebug")]
		[Obfuscation(Feature = "renaming")]
		public RadarAlarmSetup RadarAlarmSetup
		{
			get
			{
				return (_RadarAlarmSetup);
			}
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public bool IsGainRangeRiderSet
		{
			get { return this._IsGainRangeRiderSet; } 
		}

		[Setting("RCommon")]
		[Obfuscation(Feature = "renaming")]
		public bool IsSeaRangeRiderSet
		{
			get { return this._IsSeaRangeRiderSet; } 
		}
		#endregion

		#endregion

	}
}
