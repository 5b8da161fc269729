/*
 * Links the application to a networked sounder over UDP. It receives echo pings and state packets,
 * turns them into typed events, and forwards control commands. The receive and control objects run
 * only while both the master and the network are reported available, and they are rebuilt each
 * time either one comes back. A background thread sends a client watchdog every 2.5 s. A 5 s timer
 * raises a fallback "Starting" mode when state or ping data stops arriving. Each state packet is
 * decoded into a cached value, and an event is raised only when a compared field differs from the
 * previous value.
 */
using System;
using System.Diagnostics;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.Common;
using System.Threading;
using Torrimex.Navsuite.SharedLocalModules.Sounder;
using System.Timers;
using Torrimex.Navsuite.UDPChannelDataListener;
using System.Net;
using System.Net.Sockets;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Navsuite.PackagedEvents.PlatformEvents;
using Torrimex.Navsuite.SounderCommon;
using Torrimex.Navsuite.SharedLocalModules.Sounder.SounderNetwork;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder
{
   /// <summary>
   /// Two flags gate the work: _MasterAvailable, set by the master callbacks, and
   /// _NetworkAvailable, set by the network callbacks. Listening and every public command need both
   /// to be true. The watchdog thread and the server timer are started by either callback on its
   /// own.
   /// </summary>
   public class SounderHandler : DisposableBase, ISharedModule, IMasterAvailabilityHandler
   {
      #region New SounderWorkingPrincipal Members

      #region Declarations
      
      /// <summary>
      /// Lock taken by the lifecycle and availability methods, so that starts and stops from
      /// different threads do not interleave. The data handlers, the watchdog loop and the timer
      /// callback do not take it.
      /// </summary>
      [Disposable]
      private readonly object _SyncRoot = new object();
      /// <summary>
      /// Static, so every instance writes to the same trace filter.
      /// </summary>
      public static Logging.TraceLogFilter _TraceLogFilter = TraceLoggingFilters.TraceLogFilters.SounderUDPLogger;
      private NetworkAvailabilityHandler _NetworkAvailabilityHandler;
      [Disposable]
      private Thread _WorkingThread = null;
      [Disposable]
      private ManualResetEvent _StopWatchDog = new ManualResetEvent(false);
      private bool _NetworkAvailable;
      private bool _MasterAvailable;
      private bool _Enabled;
      /// <summary>
      /// Running counter behind GetPingID. It starts at 0, so the first ID handed out is 1.
      /// </summary>
      private int _PingID;
      [Disposable]
      private System.Timers.Timer _WatchServer = null;

      /// <summary>
      /// Random identity for this instance. It is sent with each client watchdog and with the range
      /// and frequency commands.
      /// </summary>
      private Guid _IdentityID = Guid.NewGuid();

      private bool _IsListening = false;
      /// <summary>
      /// Set by the server-watch timer when no mode packet has arrived for more than 5 s. Cleared
      /// by the next non-empty mode packet.
      /// </summary>
      private bool _NoWatchDogDataFromServer = false;
      [Disposable]
      private SounderControl _SounderControl = null;
      [Disposable]
      private SounderState _SounderState = null;
      [Disposable]
      private SounderSpokeReceiver _SounderSpokeReceiver = null;

      /// <summary>
      /// Set by the server-watch timer when no ping packet has arrived for more than 5 s. Cleared
      /// by the next non-empty ping packet.
      /// </summary>
      private bool _NoSpokesDataFromServer = false;
      /// <summary>
      /// Refreshed by every non-empty mode packet and reset by StartWatchServer. The timer measures
      /// staleness from this value.
      /// </summary>
      private DateTime _LastServerWatchDogReceivedTime;
      /// <summary>
      /// Refreshed by every non-empty ping packet and reset by StartWatchServer.
      /// </summary>
      private DateTime _LastSpokesReceivedTime;
      [Disposable]
      private Torrimex.Navsuite.UDPChannelDataListener.SounderMode _SounderMode = new Torrimex.Navsuite.UDPChannelDataListener.SounderMode();
      [Disposable]
      private Torrimex.Navsuite.UDPChannelDataListener.SounderSetup _SounderSetup = new Torrimex.Navsuite.UDPChannelDataListener.SounderSetup();
      [Disposable]
      private Torrimex.Navsuite.UDPChannelDataListener.SounderProperties _SounderProperties = new Torrimex.Navsuite.UDPChannelDataListener.SounderProperties();
      [Disposable]
      private Torrimex.Navsuite.UDPChannelDataListener.Sensor _Sensor = new Torrimex.Navsuite.UDPChannelDataListener.Sensor();
      [Disposable]
      private Torrimex.Navsuite.UDPChannelDataListener.SensorSetup _SensorSetup = new Torrimex.Navsuite.UDPChannelDataListener.SensorSetup();

      #endregion
      #region Constructor
      /// <summary>
      /// The constructor already treats the master as available. It starts the watchdog thread and
      /// the server timer at once, but listening waits until the network is also reported up.
      /// </summary>
      public SounderHandler()
      {
         HandleMasterAvailable();
      }
      #endregion
      #region IMasterAvailabilityHandler Members
      /// <summary>
      /// Runs WhenMasterAvailable under _SyncRoot.
      /// </summary>
      public void HandleMasterAvailable()
      {
         lock (_SyncRoot)
         {
            WhenMasterAvailable();
         }
      }
      public void HandleMasterUnavailable()
      {
         lock (_SyncRoot)
         {
         }
      }
      /// <summary>
      /// Starting locally is handled the same way as a master becoming available.
      /// </summary>
      public void HandleMasterStartingLocally()
      {
         lock (_SyncRoot)
         {
            WhenMasterAvailable();
         }
      }
      /// <summary>
      /// The flag must be set before StartListening runs, because StartListening only acts when
      /// both availability flags are true.
      /// </summary>
      private void WhenMasterAvailable()
      {
         _MasterAvailable = true;
         StartWatchDog();
         StartWatchServer();
         StartListening();
      }
      #endregion
      #region ISharedModule Members
      /// <summary>
      /// Subscribes to the event mediator, hooks the network availability callbacks, and returns
      /// true once they are hooked.
      /// </summary>
      public bool Initialize()
      {
         EventMediatorFacade.Subscribe(this);
         _NetworkAvailabilityHandler = NetworkAvailabilityHandler.Instance;
         _NetworkAvailabilityHandler.NetworkAvailable += new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkAvailable);
         _NetworkAvailabilityHandler.NetworkUnavailable += new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkUnavailable);
         // A network that is already up is handled immediately instead of waiting for an
         // availability change.
         if (_NetworkAvailabilityHandler.IsNetworkAvailable) OnNetworkAvailable();
         // _Enabled is only reported through the Enabled property. No method here checks it before
         // acting.
         _Enabled = true;
         return true;
      }
      /// <summary>
      /// Stops the server timer and tears down listening, but leaves the watchdog thread running.
      /// That loop skips sending while _SounderControl is null.
      /// </summary>
      public void Suspend()
      {
         lock (_SyncRoot)
         {
            _Enabled = false;
            EventMediatorFacade.Unsubscribe(this);
            // Removing the timer before the receivers means no timeout can fire while the
            // receivers are being torn down.
            StopWatchServer();
            StopListening();
         }
      }
      /// <summary>
      /// Re-subscribes and rebuilds the receivers. StartListening does nothing unless both the
      /// master and the network are still flagged available. StartWatchServer resets both "last
      /// received" times so the restarted timer does not time out at once.
      /// </summary>
      public void Resume()
      {
         lock (_SyncRoot)
         {
            _Enabled = true;
            EventMediatorFacade.Subscribe(this);
            StartListening();
            StartWatchServer();
         }
      }
      /// <summary>
      /// Full stop: detaches from the mediator and the network callbacks, stops the watchdog thread
      /// and the timer, and closes all receivers.
      /// </summary>
      public void ShutDown()
      {
         lock (_SyncRoot)
         {
            EventMediatorFacade.Unsubscribe(this);
            // Removing a newly created delegate works because delegates compare equal when their
            // target and method match.
            NetworkAvailabilityHandler.Instance.NetworkAvailable -= new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkAvailable);
            NetworkAvailabilityHandler.Instance.NetworkUnavailable -= new NetworkAvailabilityHandler.AvailabilityChangedHandler(OnNetworkUnavailable);
            _Enabled = false;
            StopWatchDog();
            StopWatchServer();
            StopListening();
            GC.Collect();
         }
      }
      #endregion
      #region Methods
      /// <summary>
      /// When the network becomes available start the watchdog, listening and the server watch.
      /// </summary>
      private void OnNetworkAvailable()
      {

         // Each availability change is applied under the lock, so a start and a stop cannot run at
         // the same time.
         lock (_SyncRoot)
         {
            _NetworkAvailable = true;
            StartWatchDog();
            StartListening();
            StartWatchServer();
         }
      }
      /// <summary>
      /// 
      /// After network is not available anymore stop all Threads and timer.
      /// </summary>
      private void OnNetworkUnavailable()
      {

         // Marks the network down before stopping anything. Public commands called during teardown
         // then return early.
         lock (_SyncRoot)
         {
            _NetworkAvailable = false;
            StopWatchDog();
            StopWatchServer();
            StopListening();
         }
      }
      /// <summary>
      /// Creates each network object only when its field is null, and attaches the handlers only at
      /// creation. Calling this again, from Resume or from another availability callback, reuses
      /// the existing objects and does not attach duplicate handlers.
      /// </summary>
      private void StartListening()
      {
         // Without both flags nothing is created and _IsListening stays as it was.
         if (_MasterAvailable && _NetworkAvailable)
         {
            if (_SounderSpokeReceiver == null)
            {
               _SounderSpokeReceiver = new SounderSpokeReceiver();
               _SounderSpokeReceiver.ReceivedDataEvent += new SounderSpokeReceiver.ReceivedDataHandler(_SounderSpokeReceiver_ReceivedDataEvent);
            }
            // Listen is called on every pass, including for an existing receiver.
            _SounderSpokeReceiver.Listen();

            if (_SounderState == null)
            {
               _SounderState = new SounderState();
               // event handler los lassen...
               _SounderState.ReceivedDataEvent += new SounderState.ReceivedDataHandler(_SounderState_ReceivedDataEvent);
               _SounderState.AdvancedSetupChangedEvent += new SounderState.AdvancedSetupChangedHandler(_SounderState_AdvancedSetupChangedEvent);
               _SounderState.SensorDataChangedEvent += new SounderState.SensorDataChangedHandler(_SounderState_SensorDataChangedEvent);
               _SounderState.DiagnosticsChangedEvent += new SounderState.DiagnosticsChangedHandler(_SounderState_DiagnosticsChangedEvent);
               _SounderState.SensorSetupChangedEvent += new SounderState.SensorSetupChangedHandler(_SounderState_SensorSetupChangedEvent);
               _SounderState.ModeChangedEvent += new SounderState.ModeChangedHandler(_SounderState_ModeChangedEvent);
               _SounderState.PropertiesChangedEvent += new SounderState.PropertiesChangedHandler(_SounderState_PropertiesChangedEvent);
               _SounderState.AlarmSetupChangedEvent += new SounderState.AlarmSetupChangedHandler(_SounderState_AlarmSetupChangedEvent);
               _SounderState.SetupChangedEvent += new SounderState.SetupChangedHandler(_SounderState_SetupChangedEvent);
            }
            // The control object gets no Listen call here. It is only created and has its send
            // handler attached.
            _SounderState.Listen();

            if (_SounderControl == null)
            {
               _SounderControl = new SounderControl();
               // event handler los lassen...
               _SounderControl.SendDataEvent += new SounderControl.SendDataHandler(_SounderControl_SendDataEvent);
            }
            // set listening...
            _IsListening = true;
         }
      }
      /// <summary>
      /// 
      /// Stops listening and also calls garbage collector.
      /// </summary>
      private void StopListening()
      {
         // Each object is stopped, detached, closed and then set to null. The next StartListening
         // builds a fresh instance with its handlers attached.
         if (_SounderSpokeReceiver != null)
         {
            _SounderSpokeReceiver.Stop();
            _SounderSpokeReceiver.ReceivedDataEvent -= new SounderSpokeReceiver.ReceivedDataHandler(_SounderSpokeReceiver_ReceivedDataEvent);
            _SounderSpokeReceiver.Close();
            _SounderSpokeReceiver = null;
         }

         if (_SounderState != null)
         {
            _SounderState.Stop();
            // event handler los lassen...
            _SounderState.ReceivedDataEvent -= new SounderState.ReceivedDataHandler(_SounderState_ReceivedDataEvent);
            _SounderState.AdvancedSetupChangedEvent -= new SounderState.AdvancedSetupChangedHandler(_SounderState_AdvancedSetupChangedEvent);
            _SounderState.SensorDataChangedEvent -= new SounderState.SensorDataChangedHandler(_SounderState_SensorDataChangedEvent);
            _SounderState.DiagnosticsChangedEvent -= new SounderState.DiagnosticsChangedHandler(_SounderState_DiagnosticsChangedEvent);
            _SounderState.SensorSetupChangedEvent -= new SounderState.SensorSetupChangedHandler(_SounderState_SensorSetupChangedEvent);
            _SounderState.ModeChangedEvent -= new SounderState.ModeChangedHandler(_SounderState_ModeChangedEvent);
            _SounderState.PropertiesChangedEvent -= new SounderState.PropertiesChangedHandler(_SounderState_PropertiesChangedEvent);
            _SounderState.AlarmSetupChangedEvent -= new SounderState.AlarmSetupChangedHandler(_SounderState_AlarmSetupChangedEvent);
            _SounderState.SetupChangedEvent -= new SounderState.SetupChangedHandler(_SounderState_SetupChangedEvent);
            _SounderState.Close();
            _SounderState = null;
         }
         if (_SounderControl != null)
         {
            _SounderControl.Stop();
            // event handler los lassen...
            _SounderControl.SendDataEvent -= new SounderControl.SendDataHandler(_SounderControl_SendDataEvent);
            _SounderControl.Close();
            _SounderControl = null;
         }
         // Reported false even when nothing was open.
         _IsListening = false;
         GC.Collect();
      }
      /// <summary>
      /// Hands out sequential IDs for the ping events. After 32767 the increment gives 32768, which
      /// wraps to 0, so the sequence runs 1…32767, 0, 1, …
      /// </summary>
      private int GetPingID()
      {
         if (++_PingID > 32767) _PingID = 0;
         return _PingID;
      }
      #endregion
      #region Event Handler

      void _SounderControl_SendDataEvent(object sender, byte[] e)
      {
      }

      /// <summary>
      /// Decodes a setup packet into _SounderSetup and raises OnSounderSetupEventHandler only when
      /// one of the listed fields differs from the previous value. The cache is replaced before the
      /// comparison, so the SounderSetup property always returns the latest packet, even when no
      /// event is raised.
      /// </summary>
      void _SounderState_SetupChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)
         {
            // Holds the previous value so it can be compared after the field has been overwritten.
            Torrimex.Navsuite.UDPChannelDataListener.SounderSetup toCheck = _SounderSetup;
            _SounderSetup = SounderStructConverter.BytesToSounderSetup(e);
            // Only these setup fields decide whether a change is reported. Fields not listed here
            // can change without raising an event.
            if (toCheck.AutoRange == _SounderSetup.AutoRange &&
                toCheck.FishFilter == _SounderSetup.FishFilter &&
                toCheck.FishSensitivity == _SounderSetup.FishSensitivity &&
                toCheck.Frequency == _SounderSetup.Frequency &&
                toCheck.InterferenceFilter == _SounderSetup.InterferenceFilter &&
                toCheck.NoiseFilter == _SounderSetup.NoiseFilter &&
                toCheck.PulseLength == _SounderSetup.PulseLength &&
                toCheck.PulsePower == _SounderSetup.PulsePower &&
                toCheck.PulseWidth == _SounderSetup.PulseWidth &&
                toCheck.RangeValue == _SounderSetup.RangeValue &&
                toCheck.ReceiverFilter == _SounderSetup.ReceiverFilter)
            {
               // nichts hat sich geaendert
               return;
            }
            else
            {
               OnSounderSetupChanged(this, _SounderSetup);
            }
         }
         else
         {
            // A null or empty packet changes no cached state. It is only logged.
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received Setup zero data length");
         }
      }

      /// <summary>
      /// Alarm setup packets are only logged with their length. They are neither decoded nor
      /// cached.
      /// </summary>
      void _SounderState_AlarmSetupChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)

            _TraceLogFilter.WriteLine(TraceLevel.Info, "SounderState received AlarmSetup data length: " + e.Length);
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received AlarmSetup zero data length");
         }
      }

      /// <summary>
      /// Same decode-compare-raise pattern as setup, over the properties fields listed below.
      /// </summary>
      void _SounderState_PropertiesChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)
         {
            Torrimex.Navsuite.UDPChannelDataListener.SounderProperties toCheck = _SounderProperties;
            _SounderProperties = SounderStructConverter.BytesToSounderProperties(e);
            if (toCheck.ActualHighFrequencyInKHz == _SounderProperties.ActualHighFrequencyInKHz &&
                toCheck.ActualLowFrequencyInKHz == _SounderProperties.ActualLowFrequencyInKHz &&
                toCheck.DeviceID == _SounderProperties.DeviceID &&
                toCheck.DriverRevisionMajor == _SounderProperties.DriverRevisionMajor &&
                toCheck.DriverRevisionManor == _SounderProperties.DriverRevisionManor &&
                toCheck.GWRevision == _SounderProperties.GWRevision &&
                toCheck.MaxRangeInCm == _SounderProperties.MaxRangeInCm &&
                toCheck.SonarDetailsSupported == _SounderProperties.SonarDetailsSupported &&
                toCheck.SonarFIFOSize == _SounderProperties.SonarFIFOSize &&
                toCheck.SonarID == _SounderProperties.SonarID &&
                toCheck.SonarVersion == _SounderProperties.SonarVersion &&
                toCheck.SWBuildDate == _SounderProperties.SWBuildDate &&
                toCheck.SWBuildTime == _SounderProperties.SWBuildTime &&
                toCheck.SWProtocolVersion == _SounderProperties.SWProtocolVersion &&
                toCheck.SWRevisionMajor == _SounderProperties.SWRevisionMajor &&
                toCheck.SWRevisionManor == _SounderProperties.SWRevisionManor)
            {
               // nichts hat sich geaendert
               return;
            }
            else
            {
               OnSounderPropertiesChanged(this, _SounderProperties);
            }
         }
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received Properties zero data length");
         }
      }

      /// <summary>
      /// Mode packets also act as the server heartbeat. Any non-empty mode packet refreshes the
      /// watchdog timestamp and clears the timeout flag, whether or not the mode changed.
      /// </summary>
      void _SounderState_ModeChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)
         {
            _LastServerWatchDogReceivedTime = DateTime.Now;
            _NoWatchDogDataFromServer = false;
            Torrimex.Navsuite.UDPChannelDataListener.SounderMode toCheck = _SounderMode;
            _SounderMode = SounderStructConverter.BytesToSounderMode(e);
            if (toCheck.DepthStatus == _SounderMode.DepthStatus &&
                toCheck.SonarState == _SounderMode.SonarState &&
                toCheck.SourceType == _SounderMode.SourceType)

            {
               // nichts hat sich geaendert
               return;
            }
            else
            {
               OnSounderModeChanged(this, _SounderMode);
               // A mode that is not Running is traced with its state, depth status and source
               // type. Running modes raise the event silently.
               if (_SounderMode.SonarState != SonarStateEnum.Running) _TraceLogFilter.WriteLine(TraceLevel.Info, "SounderState received Mode data length: " + e.Length + Environment.NewLine +
                       "State: " + _SounderMode.SonarState.ToString() +
                       "; DepthStatus: " + _SounderMode.DepthStatus.ToString() +
                       "; SourceType: " + _SounderMode.SourceType.ToString());
            }
         }
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received Mode zero data length");
         }
      }

      /// <summary>
      /// Sensor setup packets are always logged with their length. The event is raised only if the
      /// speed calibration, speed damping or temperature offset differ.
      /// </summary>
      void _SounderState_SensorSetupChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)
         {
            Torrimex.Navsuite.UDPChannelDataListener.SensorSetup toCheck = _SensorSetup;
            _SensorSetup = SounderStructConverter.BytesToSounderSensorSetup(e);
            _TraceLogFilter.WriteLine(TraceLevel.Info, "SounderState received SensorSetup data length: " + e.Length);
            if (toCheck.SpeedCalibration == _SensorSetup.SpeedCalibration &&
                toCheck.SpeedDampingFactor == _SensorSetup.SpeedDampingFactor &&
                toCheck.WaterTemperatureOffset == _SensorSetup.WaterTemperatureOffset)
            {
               // nichts hat sich geaendert
               return;
            }
            else
            {
               OnSounderSensorSetupChanged(this, _SensorSetup);
            }
         }
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received SensorSetup zero data length");
         }
      }

      /// <summary>
      /// Diagnostics packets are only logged by length. They are neither decoded nor cached.
      /// </summary>
      void _SounderState_DiagnosticsChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)

            _TraceLogFilter.WriteLine(TraceLevel.Info, "SounderState received Diagnostics data length: " + e.Length);
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received Diagnostics zero data length");
         }
      }

      /// <summary>
      /// Sensor data is logged on every packet. The event is raised only when one of the five
      /// compared readings differs from the previous packet.
      /// </summary>
      void _SounderState_SensorDataChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)
         {
            Torrimex.Navsuite.UDPChannelDataListener.Sensor toCheck = _Sensor;
            _Sensor = SounderStructConverter.BytesToSounderSensor(e);
            _TraceLogFilter.WriteLine(TraceLevel.Info, "SounderState received SensorData length: " + e.Length);

            if (toCheck.DistanceDataSupported == _Sensor.DistanceDataSupported &&
                toCheck.TotalDistanceInM == _Sensor.TotalDistanceInM &&
                toCheck.TripDistanceInM == _Sensor.TripDistanceInM &&
                toCheck.WaterSpeedInMBy10 == _Sensor.WaterSpeedInMBy10 &&
                toCheck.WaterTemperatureInDegBy10 == _Sensor.WaterTemperatureInDegBy10
                )
            {
               // nichts hat sich geaendert
               return;
            }
            else
            {
               OnSounderSensorChanged(this, _Sensor);
            }
         }
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received SensorData zero data length");
         }
      }

      /// <summary>
      /// Advanced setup packets are only logged by length.
      /// </summary>
      void _SounderState_AdvancedSetupChangedEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)
            _TraceLogFilter.WriteLine(TraceLevel.Info, "SounderState received AdvancedSetup data length: " + e.Length);
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderState received AdvancedSetup zero data length");
         }
      }

      void _SounderState_ReceivedDataEvent(object sender, byte[] e)
      {
      }

      /// <summary>
      /// Turns one ping packet into one OnSounderPingEvent per ping it contains. A non-empty packet
      /// also counts as fresh ping data for the server-watch timer.
      /// </summary>
      void _SounderSpokeReceiver_ReceivedDataEvent(object sender, byte[] e)
      {
         if (e != null && e.Length > 0)
         {
            _LastSpokesReceivedTime = DateTime.Now;
            _NoSpokesDataFromServer = false;

            // The packet is parsed by SounderPingPacket. NumberOfPings and Ping(i) give access to
            // the individual pings.
            SounderPingPacket pingPacket = new SounderPingPacket(e);
            for (int i = 0; i < pingPacket.NumberOfPings; i++)
            {
               PingData pingData = pingPacket.Ping(i);
               bool depthShallow = false;
               SounderPingFrequencys frequency;
               // Only header frequency values 0 (High) and 1 (Low) are accepted.
               if (pingData.PingHeader.Frequency == 0) frequency = SounderCommon.SounderPingFrequencys.High;
               else if (pingData.PingHeader.Frequency == 1) frequency = SounderCommon.SounderPingFrequencys.Low;
               else
               {
                  _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderUDPSpokeReceiver received invalid frequency");
                  // Any other frequency ends the whole packet. Pings before this one have already
                  // been raised, and the rest of the packet is dropped.
                  return;
               }
               // Each ping gets a new sequential ID. The shallow-depth flag is always false, and
               // the fifth argument is fixed at 0.
               SounderPingEventArgs sounderPingEventArgs = new SounderPingEventArgs(GetPingID(), pingData.PingHeader.Depth, (int)pingData.PingHeader.MaxAmplitude, (int)pingData.PingHeader.NoiseFloor, 0,
                  pingData.PingHeader.Range, pingData.PingHeader.NumberOfSamples, frequency, depthShallow, pingData.pData, pingData.Fish);

               OnSounderPing(this, sounderPingEventArgs);
            }
         }
         else
         {
            _TraceLogFilter.WriteLine(TraceLevel.Error, "SounderUDPSpokeReceiver received zero data length");
         }
      }

      /// <summary>
      /// Body of the watchdog thread. It loops until the object is disposed or the stop event is
      /// set.
      /// </summary>
      private void DoWatchDog()
      {
         ThreadMonitor.LogThreadID(Thread.CurrentThread);
         while (!_Disposed)
         {
            // While listening is torn down the control object is null and the heartbeat is
            // skipped, but the loop keeps running.
            if (_SounderControl != null) _SounderControl.ClientWatchDog(_IdentityID);
            
            // Waits up to 2500 ms. A true result means StopWatchDog set the event, so the loop
            // ends straight away instead of waiting out the interval.
            if (_StopWatchDog.WaitOne(2500, false))
            {
               break;
            }
         }
      }
      /// <summary>
      /// Creates a new background thread on each call. A background thread does not keep the
      /// process alive.
      /// </summary>
      private void StartWatchDog()
      {
         // create and fire the worker thread...
         _WorkingThread = new Thread(new ThreadStart(DoWatchDog));
         _WorkingThread.IsBackground = true;
         _WorkingThread.Name = "SounderUDPWatchDog";
         _WorkingThread.Start();
      }
      /// <summary>
      /// Sets the stop event to wake the loop, has ThreadKiller handle the thread reference, then
      /// resets the event.
      /// </summary>
      private void StopWatchDog()
      {

         if (_StopWatchDog != null) {
            _StopWatchDog.Set();
         }
         ThreadKiller.Kill(ref _WorkingThread);
         // Resetting is needed because the event is manual-reset. Left set, the next
         // StartWatchDog's loop would exit on its first wait.
         _StopWatchDog.Reset();
      }
      /// <summary>
      /// Both timestamps are reset before the timer is created, so the first tick, 5 s later,
      /// measures from now and not from a stale time.
      /// </summary>
      private void StartWatchServer()
      {
         _LastServerWatchDogReceivedTime = DateTime.Now;
         _LastSpokesReceivedTime = DateTime.Now;
         // The timer is created only when none exists, so repeated starts do not stack timers.
         if (_WatchServer == null)
         {
            _WatchServer = new System.Timers.Timer();
            _WatchServer.Interval = 5000;
            _WatchServer.Elapsed += new ElapsedEventHandler(_WatchServer_Elapsed);
            _WatchServer.Start();
         }
      }

      /// <summary>
      /// Runs every 5 s on a timer thread. For each stream, a silence of more than 5 s sets its
      /// flag and pushes a "Starting" mode. For example, a last mode packet 6.2 s before the tick
      /// gives TotalSeconds 6.2 &gt; 5, so a timeout is reported.
      /// </summary>
      void _WatchServer_Elapsed(object sender, ElapsedEventArgs e)
      {
         // StopWatchServer sets the field to null, and a tick that was already queued can still
         // arrive afterwards.
         if (_WatchServer == null) return;
         lock (_WatchServer)
         {
            DateTime now = DateTime.Now;
            TimeSpan timeSpan = now - _LastServerWatchDogReceivedTime;
            // The check is not latched. As long as no mode data arrives, every tick sends the
            // fallback mode and writes the warning again.
            if (timeSpan.TotalSeconds > 5)
            {
               _NoWatchDogDataFromServer = true;
               SendNoWatchDogDataFromServer();
            }
            timeSpan = now - _LastSpokesReceivedTime;
            // When both streams are silent, one tick sends the "Starting" mode twice, once for
            // each check.
            if (timeSpan.TotalSeconds > 5)
            {
               _NoSpokesDataFromServer = true;
               SendNoSpokeDataNotification();
            }
         }
      }

      /// <summary>
      /// Reports a ping data timeout by pushing the fallback mode and writing a warning.
      /// </summary>
      private void SendNoSpokeDataNotification()
      {
         SendSounderModeChange();
         _TraceLogFilter.WriteLine(TraceLevel.Warning, "SounderUDPServer data timeout");
      }

      /// <summary>
      /// Detaches and stops the timer, then sets the field to null. This lets StartWatchServer
      /// create a new one and makes late ticks return early.
      /// </summary>
      private void StopWatchServer()
      {
         if (_WatchServer == null) return;
         _WatchServer.Elapsed -= new ElapsedEventHandler(_WatchServer_Elapsed);
         _WatchServer.Stop();
         _WatchServer = null;
      }
      private void SendNoWatchDogDataFromServer()
      {
         SendSounderModeChange();
         _TraceLogFilter.WriteLine(TraceLevel.Warning, "SounderUDPServer watchdog time out");
      }
      /// <summary>
      /// Overwrites the cached mode with a default mode whose state is Starting, and raises the
      /// mode event. The next real mode packet will differ from this value, so it is reported.
      /// </summary>
      private void SendSounderModeChange()
      {
         Torrimex.Navsuite.UDPChannelDataListener.SounderMode sounderMode = new Torrimex.Navsuite.UDPChannelDataListener.SounderMode();
         sounderMode.SonarState = SonarStateEnum.Starting;
         _SounderMode = sounderMode;
         OnSounderModeChanged(this, sounderMode);
      }

      #endregion

      #region Properties
      /// <summary>
      /// True after StartListening has run with both flags set. Set back to false by every
      /// StopListening.
      /// </summary>
      public bool IsListening
      {
         get
         {
            return _IsListening;
         }
      }
      public bool Enabled
      {
         get
         {
            return _Enabled;
         }
      }
      public bool NoSpokeDataFromServer
      {
         get
         {
            return _NoSpokesDataFromServer;
         }
      }
      /// <summary>
      /// Reflects missing mode packets, the stream that refreshes the watchdog timestamp.
      /// </summary>
      public bool NoWatchDogDataFromServer
      {
         get
         {
            return _NoWatchDogDataFromServer;
         }
      }
      public DateTime LastServerWatchDogReceivedTime
      {
         get
         {
            return _LastServerWatchDogReceivedTime;
         }
      }
      public DateTime LastSpokesReceivedTime
      {
         get
         {
            return _LastSpokesReceivedTime;
         }
      }
      public Torrimex.Navsuite.UDPChannelDataListener.SounderMode SounderMode
      {
         get
         {
            return _SounderMode;
         }
      }
      public Torrimex.Navsuite.UDPChannelDataListener.SounderSetup SounderSetup
      {
         get
         {
            return _SounderSetup;
         }
      }
      public Torrimex.Navsuite.UDPChannelDataListener.SounderProperties SounderProperties
      {
         get
         {
            return _SounderProperties;
         }
      }
      public Torrimex.Navsuite.UDPChannelDataListener.Sensor Sensor
      {
         get
         {
            return _Sensor;
         }
      }
      public Torrimex.Navsuite.UDPChannelDataListener.SensorSetup SensorSetup
      {
         get
         {
            return _SensorSetup;
         }
      }
      #endregion
      #region events
      public delegate void SounderPingDelegate(object sender, SounderPingEventArgs args);
      public event SounderPingDelegate OnSounderPingEvent;
      /// <summary>
      /// Each raiser passes this as the sender, whatever sender argument it was given. Handlers run
      /// on the thread that received the data or on the timer thread.
      /// </summary>
      private void OnSounderPing(object sender, SounderPingEventArgs args)
      {
         if (OnSounderPingEvent != null)
         {
            OnSounderPingEvent(this, args);
         }
      }

      public delegate void SounderModeDelegate(object sender, Torrimex.Navsuite.UDPChannelDataListener.SounderMode args);
      public event SounderModeDelegate OnSounderModeEventHandler;
      private void OnSounderModeChanged(object sender, Torrimex.Navsuite.UDPChannelDataListener.SounderMode args)
      {
         if (OnSounderModeEventHandler != null)
         {
            OnSounderModeEventHandler(this, args);
         }
      }
      public delegate void SounderSetupDelegate(object sender, Torrimex.Navsuite.UDPChannelDataListener.SounderSetup args);
      public event SounderSetupDelegate OnSounderSetupEventHandler;
      private void OnSounderSetupChanged(object sender, Torrimex.Navsuite.UDPChannelDataListener.SounderSetup args)
      {
         if (OnSounderSetupEventHandler != null)
         {
            OnSounderSetupEventHandler(this, args);
         }
      }
      public delegate void SounderPropertiesDelegate(object sender, Torrimex.Navsuite.UDPChannelDataListener.SounderProperties args);
      public event SounderPropertiesDelegate OnSounderPropertiesEventHandler;
      private void OnSounderPropertiesChanged(object sender, Torrimex.Navsuite.UDPChannelDataListener.SounderProperties args)
      {
         if (OnSounderPropertiesEventHandler != null)
         {
            OnSounderPropertiesEventHandler(this, args);
         }
      }
      public delegate void SounderSensorDelegate(object sender, Torrimex.Navsuite.UDPChannelDataListener.Sensor args);
      public event SounderSensorDelegate OnSounderSensorEventHandler;
      private void OnSounderSensorChanged(object sender, Torrimex.Navsuite.UDPChannelDataListener.Sensor args)
      {
         if (OnSounderSensorEventHandler != null)
         {
            OnSounderSensorEventHandler(this, args);
         }
      }
      public delegate void SounderSensorSetupDelegate(object sender, Torrimex.Navsuite.UDPChannelDataListener.SensorSetup args);
      public event SounderSensorSetupDelegate OnSounderSensorSetupEventHandler;
      private void OnSounderSensorSetupChanged(object sender, Torrimex.Navsuite.UDPChannelDataListener.SensorSetup args)
      {
         if (OnSounderSensorSetupEventHandler != null)
         {
            OnSounderSensorSetupEventHandler(this, args);
         }
      }
     
      #endregion
      #region Public Methods
      /// <summary>
      /// set the depth range
      /// </summary>
      public void SetDepthRange(bool autoRange, int requestedRange)
      {
         // Every public command follows this pattern: it silently returns unless the master and
         // the network are flagged available and a control object exists. No error is returned or
         // logged.
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         // The range command carries this instance's identity. Most other commands below are sent
         // without it.
         _SounderControl.SetDepthRange(_IdentityID, autoRange, requestedRange);
      }
      
      public void SetPower(bool on)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;

         if (_SounderControl == null) return;
         _SounderControl.SetPower(on);
      }
      /// <summary>
      /// Starts or stops pinging
      /// </summary>
      public void Ping(bool on)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.Ping(on);
      }
      /// <summary>
      /// Set the current TX Frequency
      /// </summary>
      public void SetFrequency(byte Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetFrequency(_IdentityID, Value);
      }
      /// <summary>
      /// Set the current interference filter
      /// </summary>
      public void SetInterferenceFilter(byte Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetInterferenceFilter(Value);
      }
      /// <summary>
      /// Set the current Tx power pulse
      /// </summary>
      public void SetPulsePower(byte Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetPulsePower(Value);
      }
      /// <summary>
      /// set the current pulse length
      /// </summary>
      public void SetPulseLength(bool Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetPulseLength(Value);
      }
      /// <summary>
      /// Set the current noise filter
      /// </summary>
      public void SetNoiseFilter(byte Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetNoiseFilter(Value);
      }
      /// <summary>
      /// Set the current receiver filter
      /// </summary>
      public void SetReceiverFilter(bool Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetReceiverFilter(Value);
      }
      /// <summary>
      /// Set the usage mode
      /// </summary>
      public void SetUseMode(string Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetUseMode(Value);
      }
      public void SetOverrangeForAutorange(int percentage)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetOverrangeForAutorange(percentage);
      }
      public void SetSounderDephBelowKeel(int DephInCm)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetSounderDephBelowKeel(DephInCm);
      }
      /// <summary>
      /// reset the sounder
      /// </summary>
      public void Set9173Reset()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.Set9173Reset();
      }
      /// <summary>
      /// Address and subnet are passed through as integers without any conversion.
      /// </summary>
      public void SetNetworkAddress(int IPAddress, int Subnet)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetNetworkAddress(IPAddress, Subnet);
      }
      /// <summary>
      /// Request Query of all sounder data
      /// </summary>
      public void QueryAllSounder()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QueryAllSounder();
      }
      /// <summary>
      /// Request Query Mode
      /// </summary>
      public void QueryMode()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QueryMode();
      }
      /// <summary>
      /// Request Query Setup
      /// </summary>
      public void QuerySetup()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QuerySetup();
      }
      /// <summary>
      /// Request Query Properties
      /// </summary>
      public void QueryProperties()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QueryProperties();
      }
      public void QueryConfiguration()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QueryConfiguration();
      }
      public void QueryDiagnostics()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QueryDiagnostics();
      }
      public void QueryMeasurementDiagnostics()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QueryMeasurementDiagnostics();
      }
      public void QueryAdvancedSetup()
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.QueryAdvancedSetup();
      }
      /// <summary>
      /// Same guard as the other commands. Simulation mode is switched through the control object.
      /// </summary>
      public void SetSimulationMode(bool on)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetSimulationMode(on);
      }
      public void SetAlarmStatus(byte AlarmId, int AlarmType, int AlarmCommand)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SetAlarmStatus(AlarmId, AlarmType, AlarmCommand);
      }

      public void DebugConnection(bool connect)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.DebugConnection(connect);
      }

      public void AlarmControl(byte AlarmId, int AlarmType, int AlarmCommand)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.AlarmControl(AlarmId, AlarmType, AlarmCommand);
      }

      public void SounderDepthBelowKeel(int DepthInCm)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SounderDepthBelowKeel(DepthInCm);
      }
      public void SpeedCalibration(int Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SpeedCalibration(Value);
      }
      public void SpeedDamping(int Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.SpeedDamping(Value);
      }
      public void FuelCalibration(int Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.FuelCalibration(Value);
      }
      public void FuelDamping(int Value)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.FuelDamping(Value);
      }
      public void TemperatureOffset(int ValueInDegBy10)
      {
         if (!_MasterAvailable || !_NetworkAvailable) return;
         if (_SounderControl == null) return;
         _SounderControl.TemperatureOffset(ValueInDegBy10);
      }
      #endregion
      #endregion
   }
}
