/*
 * Keeps a local, lock-guarded picture of the voyage: position, ground and water vectors, heading
 * source, magnetic variation, active route leg and track. Event-mediator handlers feed that
 * picture, and RefreshVoyageStatus reloads it in full from the model server. Navigation actions
 * are sent back to the model server as commands, and route changes are reported to other modules
 * as local events. Freshness is judged by comparing the time of each data kind's last update with
 * a configured timeout, so several reliability checks also downgrade the stored status or heading
 * source. An optional position generator plays simulated data through the same command-and-event
 * path.
 */
using System;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.ModelServer;

namespace Torrimex.Navsuite.SharedLocalModules 
{
    /// <summary>
    /// Shared module that other modules query for current navigation state; it only receives events
    /// after Initialize or Resume has subscribed it.
    /// </summary>
    public class VoyageHandler: SharedModule, Torrimex.Navsuite.Geo.IPosition
    {
          /// <summary>
          /// Fallback position, also reapplied by RefreshVoyageStatus when the model server reports
          /// a zero position.
          /// </summary>
          private Torrimex.Navsuite.Geo.GlobePoint _Position = Torrimex.Navsuite.Geo.GlobePoint.TorrimexNZ;
          /// <summary>
          /// Starts as Ready and becomes Normal only through an event; the reliability checks can
          /// demote it to NotReceiving.
          /// </summary>
          private Torrimex.Navsuite.VoyageControl.PositionStatus _PositionStatus =
            Torrimex.Navsuite.VoyageControl.PositionStatus.Ready;
          private Torrimex.Navsuite.Geo.Vector _Ground;
          private Torrimex.Navsuite.Geo.Vector _Water;
          /// <summary>
          /// Opaque value passed along with position events and returned unchanged to callers.
          /// </summary>
          private int _PositionInfo;        // Additional information
          
          /// <summary>
          /// File read by the position generator; changing it only matters for the next
          /// EnablePositionGenerator call.
          /// </summary>
          private String _NMEAFile = "NMEA.txt";
          /// <summary>
          /// Sent as the heading flag with simulated water vectors, so simulated water data is
          /// treated as sensor heading when true.
          /// </summary>
          private bool _SimHeadingSensorOn = true;
          private Torrimex.Navsuite.Geo.Depth _Depth;
          
          private Torrimex.Navsuite.Geo.GlobePoint _Origin;
          private Torrimex.Navsuite.Geo.GlobePoint _Destin;
          private Guid _CurrentRouteID;
          private Guid _CurrentRoutePointID;

          private Guid _CurrentTrackID;
          private Torrimex.Navsuite.SharedLocalModules.TrackStatus _TrackStatus;
          private bool _UnderwayForChart;
          
          /// <summary>
          /// Non-null exactly while simulation playback is running; the PositionGenerator property
          /// reports that.
          /// </summary>
          private Torrimex.Navsuite.SharedLocalModules.PositionGen.PositionGenerator _PositionGenerator;

          private bool _ShowWptArrivalLine = Torrimex.Navsuite.Common.AppSettingsHelper.WptArrivalLine;
          private Torrimex.Navsuite.SharedLocalModules.HeadingSource _HeadingSource;
          /// <summary>
          /// Effective variation: either the manual or the auto value, chosen by the variation
          /// source.
          /// </summary>
          private Torrimex.Navsuite.Geo.Angle _MagVar;

          /// <summary>
          /// Both stored values are kept so a source switch can pick one without waiting for a new
          /// reading.
          /// </summary>
          private Torrimex.Navsuite.Geo.Angle _ManualMagVar;
          private Torrimex.Navsuite.Geo.Angle _AutoMagVar;
          private Torrimex.Navsuite.Common.VariationSource _VariationSource;
          
          private Torrimex.Navsuite.Geo.Distance _WptArrivalDist;
          
          /// <summary>
          /// Timeout converted from milliseconds to DateTime ticks (10,000 per ms); e.g. a 5000 ms
          /// setting gives 50,000,000 ticks for CheckTimeOut.
          /// </summary>
          private long _DataTimeOut = Torrimex.Navsuite.Common.AppSettingsHelper.PositionTimeOut * TimeSpan.TicksPerMillisecond;
          /// <summary>
          /// Read once at construction; there is no setter, so a changed setting is only seen by a
          /// new instance.
          /// </summary>
          private Torrimex.Navsuite.Common.PosAccept _PosAcceptLevel = Torrimex.Navsuite.Common.AppSettingsHelper.PositionAcceptanceLevel;

          /// <summary>
          /// Set when the final waypoint is passed and cleared when a route starts, is aborted or
          /// arrives.
          /// </summary>
          private bool _NavigatingBeyond;

          /// <summary>
          /// Last heading channel reported by a heading event; compared with the configured bearing
          /// mode in IsHeadingAvailableForBearingMode.
          /// </summary>
          private Torrimex.Navsuite.Common.BearingMode _SelectedHeadingChannel =
            Torrimex.Navsuite.Common.BearingMode.TrueBearing;

          /// <summary>
          /// Last-update times for the three data kinds; a DateTime default (year 1) marks the data
          /// as unavailable because CheckTimeOut then fails.
          /// </summary>
          private DateTime _LastPositionTime;
          private DateTime _LastGroundVectorTime;
          private DateTime _LastWaterVectorTime;
          private bool _HasMagVar;

          /// <summary>
          /// When set, the matching incoming events are dropped, so the stored value stops updating
          /// and eventually times out.
          /// </summary>
          private bool _SuppressPosition = false;
          private bool _SuppressGroundVec = false;
          private bool _SuppressWaterVec = false;

        /// <summary>
        /// Internal so that only the owning assembly creates the instance.
        /// </summary>
        internal VoyageHandler()
        {
            _Water = Torrimex.Navsuite.Geo.Vector.Null;
            _Ground = Torrimex.Navsuite.Geo.Vector.Null;
            // All three variation fields start from the stored manual setting, so
            // MagneticVariation is valid before any variation event arrives.
            _AutoMagVar = _ManualMagVar =
                _MagVar = Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionManualVariation;

            _VariationSource = Torrimex.Navsuite.Common.VariationSource.Manual;
            
            // default to position generator off
            PositionGenerator = false;
        }
        
          /// <summary>
          /// Reloads the whole state from the model server, publishing BeginActive for a known
          /// active route and an underway event; called when the master becomes available.
          /// </summary>
          public void RefreshVoyageStatus()
          {
              // Refresh from voyage engine
              Torrimex.Navsuite.VoyageControl.VoyageStatus status = (Torrimex.Navsuite.VoyageControl.VoyageStatus)
                    Torrimex.Navsuite.ModelServer.ModelServerFacade.ExecuteCommand (
                        new Torrimex.Navsuite.Core.Commands.GetVoyageStatusCmd());
              // A null status leaves every field unchanged.
              if (status != null)
              {
                  _Position = status.Position;
                  if (_Position.IsZero) _Position = Torrimex.Navsuite.Geo.GlobePoint.TorrimexNZ;
                  _Water = status.WaterVector;
                  _Ground = status.GroundVector;
                  
                  // Heading source becomes Sensor or COG only; a Radar or Unknown source set
                  // earlier is overwritten here.
                  this.HeadingSource = status.ReadsHeadingFromSensor
                      ? Torrimex.Navsuite.SharedLocalModules.HeadingSource.Sensor
                      : Torrimex.Navsuite.SharedLocalModules.HeadingSource.COG;
                  _WptArrivalDist = status.WaypointArrivalDistance;
                  
                  Guid id = status.ActiveRoute;
                  Route route = null;
                  // The route is fetched by ID first so the route handler has it locally before
                  // Route(id) is looked up.
                  if (id != Guid.Empty)
                  {
                      SharedModuleManager.RouteHandler.RetrieveRoutes(
                            Torrimex.Navsuite.RoutesTracks.RouteQueryType.ByID, id);
                      route = SharedModuleManager.RouteHandler.Route(id);
                      // Leg and route IDs are adopted only when the route exists locally;
                      // otherwise the previous leg values stay.
                      if (route != null)
                      {
                          _Origin = status.LegW1;
                          _Destin = status.LegW2;
                          _CurrentRouteID = status.ActiveRoute;
                          _CurrentRoutePointID = status.ActiveRoutePoint;
                      
                          // Local event
                          Torrimex.Navsuite.EventMediator.
                            EventMediatorFacade.Publish(new LocalRouteEventArgs(_CurrentRouteID, 
                                LocalRouteEventTypeEnum.BeginActive, null));
                      }
                  }
                  
                  // Active track?
                  id = status.ActiveTrack;
                  // An empty track ID keeps the previous _CurrentTrackID instead of clearing it.
                  if (id != Guid.Empty) _CurrentTrackID = id;
                  
                  _TrackStatus = status.IsTrackRecordingEnabled ? Torrimex.Navsuite.SharedLocalModules.TrackStatus.Recording : 
                      Torrimex.Navsuite.SharedLocalModules.TrackStatus.Paused;
                  
                  // Goes through SetUnderwayForChart so other modules receive the underway state
                  // as a local event.
                  SetUnderwayForChart(status.IsUnderwayForChart);
                  
                  SharedModuleManager.AnchorHandler.AnchorID = status.AnchorID;
              }
          }
        
          /// <summary>
          /// Stamps all three data times with now, so everything counts as fresh for one timeout
          /// window even if no update arrives during a long blocking operation.
          /// </summary>
          public void NotifyExpensiveGUIOperation()
          {
            _LastGroundVectorTime = _LastWaterVectorTime =
                _LastPositionTime = DateTime.Now;
          }
        
          public bool NavigatingBeyond
          {
              get { return _NavigatingBeyond; }
          }
          
          public TrackStatus TrackStatus
          {
              get { return _TrackStatus; }
          }

          /// <summary>
          /// Settings-panel properties in this group are exposed under the "SharedLocal" group.
          /// </summary>
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation(Feature="renaming")]
          public bool SuppressPosition
          {
              get { return _SuppressPosition; }
              set { _SuppressPosition = value; }
          }
          
          [System.Reflection.Obfuscation(Feature="renaming")]
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          public bool SuppressGroundVec
          {
              get { return _SuppressGroundVec; }
              set { _SuppressGroundVec = value; }
          }
          
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation(Feature="renaming")]
          public bool SuppressWaterVec
          {
              get { return _SuppressWaterVec; }
              set { _SuppressWaterVec = value; }
          }
          
          /// <summary>
          /// Reading reports whether playback runs; writing starts a fresh generator or stops the
          /// current one, so writing true restarts a running one.
          /// </summary>
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation(Feature="renaming")]
          public bool PositionGenerator
          {
              get { return (_PositionGenerator != null); }
              set 
              { 
                  if (value)
                      EnablePositionGenerator();
                  else
                      DisablePositionGenerator();
              }
          }

          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation(Feature="renaming")]
          public string NMEAFile
          {
              get { return _NMEAFile; }
              set { _NMEAFile = value; }
          }

          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation (Feature="renaming")]
          public int PlaybackInterval
          {
              // Returns 0 and ignores writes while no generator is running.
              get { return (_PositionGenerator != null) ? _PositionGenerator.Interval : 0; }
              set { if (_PositionGenerator != null)
                        _PositionGenerator.Interval = value; }
          }

          [System.Reflection.Obfuscation(Feature="renaming")]
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          public string PosGenMagneticVariation
          {
              // "-" is shown when no generator is running.
              get { return (_PositionGenerator != null) ? _PositionGenerator.MagneticVariation : "-"; }
          }

          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation(Feature="renaming")]
          public bool UnderwayForChart
          {
              // Direct assignment here sets the flag without publishing the local underway event
              // that SetUnderwayForChart sends.
              get { return _UnderwayForChart; }
              set { _UnderwayForChart = value; }
          }
          
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation(Feature="renaming")]
          public bool SimHeadingSensorOn
          {
              get { return _SimHeadingSensorOn; }
              set { _SimHeadingSensorOn = value; }
          }

          [System.Reflection.Obfuscation(Feature="renaming")]
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          public Torrimex.Navsuite.SharedLocalModules.HeadingSource HeadingSource
          {
              get { return _HeadingSource; }
              set { _HeadingSource = value; }
          }
          
          [System.Reflection.Obfuscation(Feature="renaming")]
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          public Torrimex.Navsuite.Common.VariationSource MagVariationSource
          {
            // Delegates to the global setup properties; the change reaches the local fields only
            // through OnVariationSourceChanged.
            get { return Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionVariationSource; }
            set { Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionVariationSource = value; }
          }
          
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          [System.Reflection.Obfuscation(Feature="renaming")]
          public double MagVariationManual
          {
            // Exposed in degrees; the setter wraps the value with Angle.Deg before storing it
            // globally.
            get { return Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionManualVariation.InDeg; }
            set { Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionManualVariation =
                Torrimex.Navsuite.Geo.Angle.Deg(value); }
          }
          
          [System.Reflection.Obfuscation(Feature="renaming")]
          [Toolkit.SettingsPanel.Setting("SharedLocal")]
          public Torrimex.Navsuite.Common.PosAccept PositionAcceptanceLevel
          {
              get { return _PosAcceptLevel; }
          }
          
          /// <summary>
          /// Returns the status with its info, first demoting Normal to NotReceiving when the last
          /// accepted position is older than the timeout; the demotion persists until the next
          /// status event.
          /// </summary>
          public Torrimex.Navsuite.VoyageControl.PositionStatus GetPositionStatus(out int info)
          {
            lock (_Sync)
            {
                // Check for timeout of this status
                if (_PositionStatus == Torrimex.Navsuite.VoyageControl.PositionStatus.Normal)
                {
                  // CheckTimeOut is true while data is fresh, so the negation means the position
                  // has gone stale.
                  if (!CheckTimeOut(_LastPositionTime))
                      _PositionStatus = Torrimex.Navsuite.VoyageControl.PositionStatus.NotReceiving;
                }
                info = _PositionInfo;
                return _PositionStatus;
            }
          }
          
          public int PositionInfo
          {
              get { return _PositionInfo; }
          }
                    
          public Torrimex.Navsuite.Geo.Distance WptArrivalDist
          {
            get { return _WptArrivalDist; }
            // Stores the distance and also sends it to the model server as an
            // ArrivalDistanceCommand.
            set { SetArrivalDistance (_WptArrivalDist = value); }
          }
          
          public bool WptArrivalLine
          {
            get { return _ShowWptArrivalLine; }
            set { _ShowWptArrivalLine = value; }
          }
          
          // Handler called when arrival distance has changed
          [EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.NavigationWaypointArrivalDistanceChangedEventArgs))]
          private void OnWaypointArrivalDistance (Torrimex.Navsuite.Geo.Distance newDistance)
          {
              // Uses the property, so each received distance is also sent back to the model server
              // as a command.
              WptArrivalDist = newDistance;
          }
          
          // Handler called when position has changed
          [EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.PositionChangedEventArgs))]
          private void OnPositionChanged (Torrimex.Navsuite.Geo.GlobePoint position, 
              Torrimex.Navsuite.VoyageControl.PositionStatus status, int info)
          {
              // A suppressed position leaves both the stored position and its status untouched.
              if (_SuppressPosition) return;
              
              // A zero position is never stored; it only resets the status to Ready and the info
              // to 0.
              if (position.IsZero)
              {
                  _PositionStatus = Torrimex.Navsuite.VoyageControl.PositionStatus.Ready;
                  _PositionInfo = 0;
              }
              else
              {
                  // Whether the position is stored depends on the reported status and the
                  // acceptance level; status and info are recorded either way.
                  bool useit = false;
                  lock (_Sync)
                  {
                      switch (status)
                      {
                          // A Normal position is always accepted.
                          case Torrimex.Navsuite.VoyageControl.PositionStatus.Normal:
                              useit = true;
                              break;
                          
                          case Torrimex.Navsuite.VoyageControl.PositionStatus.Ready:
                          case Torrimex.Navsuite.VoyageControl.PositionStatus.Warning:
                              // Ready and Warning positions are accepted only when the acceptance
                              // level compares at or below Degraded.
                              if (_PosAcceptLevel <= Torrimex.Navsuite.Common.PosAccept.Degraded)
                                  useit = true;
                              break;
                          
                          case Torrimex.Navsuite.VoyageControl.PositionStatus.Error:
                              // Error positions are accepted only at the Ideal acceptance level.
                              if (_PosAcceptLevel == Torrimex.Navsuite.Common.PosAccept.Ideal)
                                  useit = true;
                              break;
                      }
                      // Only accepted positions refresh the timestamp, so rejected ones let the
                      // position time out.
                      if (useit)
                      {
                          _LastPositionTime = DateTime.Now;
                          _Position = position;
                      }
                  
                      _PositionStatus = status;
                      _PositionInfo = info;
                  }
              }
          }

          // Handler called when GPS quality has changed
          [EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.GPSQualityChangedEventArgs))]
          private void OnGPSQualityChanged (Torrimex.Navsuite.VoyageControl.GPSQuality quality)
          {
              lock (_Sync)
              {
                  // Quality values not listed leave the status unchanged.
                  switch (quality)
                  {
                      case Torrimex.Navsuite.VoyageControl.GPSQuality.Disabled:
                          _PositionStatus = Torrimex.Navsuite.VoyageControl.PositionStatus.Ready;
                          break;
                    
                      // Both of these qualities map to Warning.
                      case Torrimex.Navsuite.VoyageControl.GPSQuality.NotReadyToNavigate:
                      case Torrimex.Navsuite.VoyageControl.GPSQuality.CanNavigateWarning:
                          _PositionStatus = Torrimex.Navsuite.VoyageControl.PositionStatus.Warning;
                          break;
                    
                      // Degraded and simulated fixes are treated the same as a full fix here.
                      case Torrimex.Navsuite.VoyageControl.GPSQuality.CanNavigateNoDegradation: 
                      case Torrimex.Navsuite.VoyageControl.GPSQuality.CanNavigateSimulation:
                      case Torrimex.Navsuite.VoyageControl.GPSQuality.CanNavigateWithDegradation:
                          _PositionStatus = Torrimex.Navsuite.VoyageControl.PositionStatus.Normal;
                          break;
                  }
              }
          }
        
          // Handler called when ground vector has changed
          [EventMediatorInterface.EventHandler (
              typeof (Torrimex.Navsuite.EventMediatorPublishableEvents.GroundVectorChangedEventArgs))]
          private void OnGroundVectorChanged (Torrimex.Navsuite.Geo.Vector vec)
          {
              // Suppressed ground vectors are dropped before the timestamp is touched, so
              // HasGroundVector eventually fails.
              if (_SuppressGroundVec) return;
              
              lock (_Sync)
              {
                  _LastGroundVectorTime = DateTime.Now;
                  _Ground = vec;

                  // Once underway with a radar heading source, the ground vector takes over as the
                  // heading source.
                  if (_HeadingSource == Torrimex.Navsuite.SharedLocalModules.HeadingSource.Radar && _UnderwayForChart)
                      this.HeadingSource = Torrimex.Navsuite.SharedLocalModules.HeadingSource.COG;
              }
          }

          // Handler called when water vector has changed
          // - second parameter indicates whether course is a heading
          [EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.WaterVectorChangedEventArgs))]
          private void OnWaterVectorChanged (Torrimex.Navsuite.Geo.Vector vec, bool heading)
          {
              // If water data is suppressed but ground data is not, the vector is still used but
              // handled as a non-heading course (COG); if both are suppressed it is dropped.
              if (_SuppressWaterVec)
              {
                  if (_SuppressGroundVec) return;
                  heading = false;
              }
              
              lock (_Sync)
              {
                  // The timestamp is updated even when the vector itself is ignored below.
                  _LastWaterVectorTime = DateTime.Now;
                  // A true heading makes the sensor the heading source and stores the vector.
                  if (heading)
                  {
                      this.HeadingSource = Torrimex.Navsuite.SharedLocalModules.HeadingSource.Sensor;
                      _Water = vec;
                  }
                  else if (_HeadingSource != Torrimex.Navsuite.SharedLocalModules.HeadingSource.Radar)
                  {
                      this.HeadingSource = Torrimex.Navsuite.SharedLocalModules.HeadingSource.COG;
                      _Water = vec;
                  }
              }
          }

          // Handler called when heading sensor has been read
          [ EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.MagneticHeadingChangedEventArgs))]
          private void OnMagneticHeadingChanged (Geo.Angle heading)
          {
              // Keeps the current water speed and replaces only the course; the heading flag
              // passed on can still be cleared by water suppression.
              this.HeadingSource = Torrimex.Navsuite.SharedLocalModules.HeadingSource.Sensor;
              OnWaterVectorChanged(new Geo.Vector (heading, _Water.Speed), true);
          }
          
          // Handler called when the channel for reading heading has changed
          [ EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.HeadingChangedEventArgs))]
          private void OnHeadingChanged (Geo.Angle heading,
              Torrimex.Navsuite.Common.BearingMode channel, bool magvar)
          {
            // Both values feed IsHeadingAvailableForBearingMode.
            _SelectedHeadingChannel = channel;
            _HasMagVar = magvar;
          }
          
          public bool HasMagVar
          {
            get { return _HasMagVar; }
          }
          
          // Handler called when the source of magvar has changed (Setup - position)
          [ EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.PositionVariationSourceChangedEventArgs))]
          private void OnVariationSourceChanged (Torrimex.Navsuite.Common.VariationSource source)
          {
            lock (_Sync)
            {
                _VariationSource = source;
                // Picks the matching stored value, so a switch takes effect immediately without
                // waiting for a new variation reading.
                _MagVar = (source == Torrimex.Navsuite.Common.VariationSource.Manual) ? _ManualMagVar : _AutoMagVar;
            }
          }
          
          // Handler called when auto mag var updated
          [ EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.MagneticVariationEventArgs))]
          private void OnAutoMagneticVariationChanged (Geo.Angle magVar)
          {
            lock (_Sync)
            {
                // The auto value is always stored; it becomes effective only when the global
                // setting is Auto.
                _AutoMagVar = magVar;
                if (Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionVariationSource ==
                    Common.VariationSource.Auto)
                {
                    // The global setting is checked rather than _VariationSource, so the two can
                    // differ if the source event has not yet arrived.
                    _MagVar = magVar;
                }
            }
          }
          
          // Handler called when manual mag var updated - only if set to manual
          [ EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.PositionManualVariationChangedEventArgs))]
          private void OnManualMagneticVariationChanged (Geo.Angle magVar)
          {
            lock (_Sync)
            {
                // The manual value is always stored; it becomes effective only when the global
                // setting is Manual.
                _ManualMagVar = magVar;
                if (Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionVariationSource ==
                    Common.VariationSource.Manual)
                {
                    _MagVar = magVar;
                }
            }
          }
          
          // Handler called when anchor watch determines anchor is underway
          // - also fired by ground navigation model
          [ EventMediatorInterface.EventHandler (
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.UnderwayEventArgs))]
          public void OnUnderway (string id, bool isUnderway)
          {
            lock (_Sync)
            {
                // Only the "CHART" ID, compared case-insensitively, changes state here; other IDs
                // are ignored.
                if (string.Compare(id, "CHART", true) == 0)
                {
                    SetUnderwayForChart(isUnderway);
                }
            }
          }
          
          // Handler called when depth has changed
          [EventMediatorInterface.EventHandler(
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.DepthChangedEventArgs))]
          public void OnDepth (Geo.Depth depth)
          {
              lock (_Sync)
              {
                  _Depth = depth;
              }
          }

          // Handler called when position availability has changed
          [EventMediatorInterface.EventHandler(
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.PositionAvailableEventArgs))]
          public void OnPositionAvailable (bool available)
          {
              // Only loss of availability is handled; availability returning waits for the next
              // data event to refresh the time.
              if (available) return;
              
              lock (_Sync)
              {
                // A default DateTime makes the position immediately stale for HasReliablePosition
                // and GetPositionStatus.
                _LastPositionTime = new DateTime();
              }
          }
 
          // Handler called when heading availability has changed
          [EventMediatorInterface.EventHandler(
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.HeadingAvailableEventArgs))]
          public void OnHeadingAvailable (bool available)
          {
              if (available) return;

              lock (_Sync)
              {
                // Marks heading data stale and, if the sensor was the source, drops the source to
                // Unknown.
                _LastWaterVectorTime = new DateTime();
                if (_HeadingSource == Torrimex.Navsuite.SharedLocalModules.HeadingSource.Sensor)
                    this.HeadingSource = Torrimex.Navsuite.SharedLocalModules.HeadingSource.Unknown;
              }
          }
          
          [EventMediatorInterface.EventHandler (
              typeof (Torrimex.Navsuite.EventMediatorPublishableEvents.GroundVectorAvailableEventArgs))]
          public void OnGroundVectorAvailable (bool available)
          {
              if (available) return;

              lock (_Sync)
              {
                // Marks the ground vector stale so HasGroundVector and HasReliableGroundVector
                // fail.
                _LastGroundVectorTime = new DateTime();
              }
          }
          
          /// <summary>
          /// Stores the flag and publishes it locally under the same "CHART" ID that OnUnderway
          /// listens for.
          /// </summary>
          private void SetUnderwayForChart (bool isUnderway)
          {
              _UnderwayForChart = isUnderway;
              Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish(
                  new LocalUnderwayEventArgs("CHART", isUnderway));
          }

          /// <summary>
          /// The extra flag makes this handler receive voyage states during simulation as well.
          /// </summary>
          [EventMediatorInterface.EventHandler(
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.VoyageStateEventArgs),
              true)]              // receive even when in sim
          private void OnVoyageStateEvent (
              Torrimex.Navsuite.VoyageControl.VoyageState state, object[] args)
          {
              // Each state expects a fixed layout in args; a different layout makes the casts
              // below throw.
              SelectionHandler selection = SharedModuleManager.SelectionHandler;
              
              switch (state)
              {
                  // Args: leg start, leg end, route ID, and ID of the new active route point.
                  case Torrimex.Navsuite.VoyageControl.VoyageState.NewLegAchieved:
                    _Origin = (Geo.GlobePoint) args[0];
                    _Destin = (Geo.GlobePoint) args[1];
                    Guid routeID = (Guid) args[2];
                    _CurrentRoutePointID = (Guid) args[3];
                      
                    Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish(
                        new LocalRouteEventArgs(routeID,
                                                LocalRouteEventTypeEnum.LegChanged, null));
                    break;
              
                  // Args[0] is the route now followed; navigating beyond the final waypoint ends.
                  case Torrimex.Navsuite.VoyageControl.VoyageState.FollowedRouteStarted:
                    _CurrentRouteID = (Guid) args[0];
                                                          
                    _NavigatingBeyond = false;
                    break;
              
                  case Torrimex.Navsuite.VoyageControl.VoyageState.PassingWaypoint:
                    Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish(
                       new LocalRouteEventArgs(_CurrentRouteID,
                             LocalRouteEventTypeEnum.Update, null));
                    break;
              
                  // Args[0] decides whether the current route keeps navigating once it is deleted.
                  case Torrimex.Navsuite.VoyageControl.VoyageState.RouteAboutToBeDeleted:
                    Route route = SharedModuleManager.RouteHandler.Route(_CurrentRouteID);
                    if (route != null)
                        route.KeepNavigating = (bool) args[0];
                    break;
              
                  // Args[0] is the route ID; local route IDs are cleared only when it is the
                  // current route.
                  case Torrimex.Navsuite.VoyageControl.VoyageState.VoyageAborted:
                  case Torrimex.Navsuite.VoyageControl.VoyageState.ArrivedAtFinalWaypoint:
                    Guid rID = (Guid) args[0];
                    if (_CurrentRouteID == rID)
                    {
                        _CurrentRouteID = Guid.Empty;
                        _CurrentRoutePointID = Guid.Empty;
                    }
                      
                    route = SharedModuleManager.RouteHandler.Route(rID);
                    if (route != null)
                    {
                        Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish(
                            new LocalRouteEventArgs (route.ID,
                                LocalRouteEventTypeEnum.EndActive, null));

                        // Temporary routes are deleted locally when the voyage ends; permanent
                        // ones are only told to stop navigating.
                        if (route.IsTemporary)
                            SharedModuleManager.RouteHandler.DeleteRouteLocally (route.ID);
                        else
                            route.KeepNavigating = false;
                    }

                     _NavigatingBeyond = false;
                    break;
              
                  case Torrimex.Navsuite.VoyageControl.VoyageState.PassedFinalWaypoint:
                    _NavigatingBeyond = true;
                    break;
              }
              
              // Publish to remaining modules
              Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish (
                new LocalVoyageStateEventArgs (state, args));
          }
          
          [EventMediatorInterface.EventHandler(
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.TrackEventArgs))]
          public void OnTrackEvent (Torrimex.Navsuite.VoyageControl.TrackEventType type, Guid trackID, String args)
          {
              // Track events with other types are ignored.
              switch (type)
              {
                  case Torrimex.Navsuite.VoyageControl.TrackEventType.Started:
                    _CurrentTrackID = trackID;
                    _TrackStatus = SharedLocalModules.TrackStatus.Recording;
                    break;
              
                  case Torrimex.Navsuite.VoyageControl.TrackEventType.Stopped:
                    // A stop for some other track leaves the current track and status unchanged.
                    if (_CurrentTrackID == trackID)
                    {
                        _CurrentTrackID = Guid.Empty;
                        _TrackStatus = SharedLocalModules.TrackStatus.Paused;
                    }
                    break;
              
                  case Torrimex.Navsuite.VoyageControl.TrackEventType.TrackingStarted:
                    _TrackStatus = SharedLocalModules.TrackStatus.Recording;
                    break;
              
                  case Torrimex.Navsuite.VoyageControl.TrackEventType.TrackingStopped:
                    _TrackStatus = SharedLocalModules.TrackStatus.Paused;
                    break;

                  // Clears the track ID and pauses, whichever track was current.
                  case Torrimex.Navsuite.VoyageControl.TrackEventType.ClearedFromMemory:
                    _TrackStatus = SharedLocalModules.TrackStatus.Paused;
                    _CurrentTrackID = Guid.Empty;
                    break;
              }
          }
          
          [EventMediatorInterface.EventHandler(
              typeof(Torrimex.Navsuite.EventMediatorPublishableEvents.RouteEventArgs))]
          public void OnRouteEvent (Torrimex.Navsuite.VoyageControl.RouteEventType type, Guid routeID, params object[] details)
          {
              // Only Changed events are handled; details[0] must be the new destination point.
              if (type == Torrimex.Navsuite.VoyageControl.RouteEventType.Changed)
              {
                  lock (_Sync)
                  {
                      _Destin = (Geo.GlobePoint) details[0];
                  }
              }
          }

          /// <summary>
          /// Asks the model server to follow a route from a given point, returning false without a
          /// command when another user holds the edit lease on that same route.
          /// </summary>
          public bool FollowRoute (Guid routeID, Guid routePointID)
          {
            // The leg collapses to the current position before the lease check, so it stays
            // collapsed even when false is returned.
            _Origin = _Destin = _Position;

            if (SharedModuleManager.LeaseHandler.IsOtherEditingSelectedRoute()
                && SharedModuleManager.SelectionHandler.Edited == routeID)
            {
              return false;
            }

            ICommand cmd = new Torrimex.Navsuite.Core.Commands.FollowRouteCommand(routeID, SharedModuleManager.VoyageHandler.Position, routePointID);
            ModelServerFacade.ExecuteCommand (cmd);
            return true;
          }
          
          /// <summary>
          /// Heads for a position: an active temporary route has its single waypoint moved, unless
          /// its current point forbids GoTo; otherwise a new temporary route is created.
          /// </summary>
          public void GoToPosition (Geo.GlobePoint destination)
          {
            Route route = SharedModuleManager.RouteHandler.Route(CurrentRouteID);
            if (route != null && route.IsTemporary)
            {
                RoutePoint rp = route.Point (CurrentRoutePointID);
                UserObject obj = SharedModuleManager.UserObjectHandler.UserObject (rp);
                if (obj != null &&
                    obj.OneOf (Torrimex.Navsuite.VoyageControl.UserObjectFlags.NoGoTo))
                {
                    // After aborting, execution falls through and creates a new temporary route to
                    // the destination.
                    AbortVoyage();      // since not permitted to proceed
                }
                else
                {
                  // Moving the waypoint also resets cross-track error, and no new route is
                  // created.
                  MoveActive (destination, true);
                  return;
                }
            }
            
            // The leg is collapsed to the current position until the new route sends its own leg.
            _Origin = _Destin = _Position;
            SharedModuleManager.RouteHandler.CreateTempRoute (destination, false);
          }
          
          /// <summary>
          /// Moves the single waypoint of the active route on the model server; resetXTE restarts
          /// cross-track measurement.
          /// </summary>
          public void MoveActive (Geo.GlobePoint pos, bool resetXTE)
          {
            ICommand cmd = new Torrimex.Navsuite.Core.Commands.MoveActiveSingleWaypointCmd(pos, resetXTE);
            ModelServerFacade.ExecuteCommand (cmd);
          }
          
          public void AbortVoyage()
          {
              ModelServerFacade.ExecuteCommand (new Torrimex.Navsuite.Core.Commands.AbortCommand());
          }
          
          /// <summary>
          /// Each follow action sends the current position so the model server can use it to place
          /// the leg.
          /// </summary>
          public void ResetXTE()
          {
            ICommand cmd = new Torrimex.Navsuite.Core.Commands.FollowCommand(Core.Commands.FollowAction.ResetXTE, Position);
            ModelServerFacade.ExecuteCommand ( cmd );
          }
          
          public void FollowNext()
          {
            ICommand cmd = new Torrimex.Navsuite.Core.Commands.FollowCommand(Core.Commands.FollowAction.Next, Position);
            ModelServerFacade.ExecuteCommand ( cmd );
          }
          
          public void FollowPrevious()
          {
            ICommand cmd = new Torrimex.Navsuite.Core.Commands.FollowCommand(Core.Commands.FollowAction.Previous, Position);
            ModelServerFacade.ExecuteCommand ( cmd );
          }

          /// <summary>
          /// Jumps straight to the given route point; unlike the other follow actions, no position
          /// is sent.
          /// </summary>
          public void Follow(Guid routePointID)
          {
            ICommand cmd = new Torrimex.Navsuite.Core.Commands.FollowCommand(routePointID);
            ModelServerFacade.ExecuteCommand (cmd);
          }

          /// <summary>
          /// Passes the end flag, type name and extra arguments unchanged to the model server.
          /// </summary>
          public void SetArrivalCondition (bool end, string type, params object[] args)
          {
            ICommand cmd = new Torrimex.Navsuite.Core.Commands.ArrivalConditionCommand(end, type, args);
            ModelServerFacade.ExecuteCommand(cmd);
          }
          
          /// <summary>
          /// Sends the distance only; the local field is updated by the WptArrivalDist setter or
          /// the change event.
          /// </summary>
          public void SetArrivalDistance(Geo.Distance dist)
          {
            ICommand cmd = new Torrimex.Navsuite.Core.Commands.ArrivalDistanceCommand(dist);
            ModelServerFacade.ExecuteCommand(cmd);
          }

          public Torrimex.Navsuite.Geo.GlobePoint Position
          {
            get 
            { 
                lock (_Sync)
                {
                    return _Position;
                }
            }
            // Writes are ignored while the stored position is zero, e.g. after
            // HandleMasterUnavailable, until RefreshVoyageStatus stores a real one.
            set
            {
                lock (_Sync)
                {
                    if (!_Position.IsZero)
                      _Position = value;
                }
            }
          }
          
          /// <summary>
          /// These two getters lock on the instance, not on _Sync, which the event handlers use.
          /// </summary>
          public Torrimex.Navsuite.Geo.Vector Ground
          {
            get { lock(this) { return _Ground; }}
          }

          public Torrimex.Navsuite.Geo.Vector Water
          {
            get { lock(this) { return _Water; }}
          }
          
          /// <summary>
          /// Heading is the course part of the water vector, whatever the current heading source.
          /// </summary>
          public Torrimex.Navsuite.Geo.Angle Heading
          {
              get
              {
                  lock (_Sync)
                  {
                      return _Water.Course;
                  }
              }
          }
          
          public Torrimex.Navsuite.Geo.Angle MagneticVariation
          {
            get { lock (_Sync) { return _MagVar; }}
          }
          
          /// <summary>
          /// Sets the heading source and, unless the source is Unknown, overwrites the water course
          /// with the given heading.
          /// </summary>
          public void SetHeading (Torrimex.Navsuite.SharedLocalModules.HeadingSource source, Geo.Angle heading)
          {
              lock (_Sync)
              {
                  this.HeadingSource = source;
                  if (source != SharedLocalModules.HeadingSource.Unknown)
                      _Water.Course = heading;
              }
          }
          
          public Torrimex.Navsuite.Geo.Depth Depth
          {
              get { lock (_Sync) { return _Depth; }}
          }

          [ Torrimex.Toolkit.SettingsPanel.Setting("SharedLocal")]
          [ System.Reflection.Obfuscation (Feature = "renaming")]
          public bool ReadsFromHdgSensor
          {
              get { return (_HeadingSource == SharedLocalModules.HeadingSource.Sensor); }
          }

          /// <summary>
          /// Answers whether the heading comes from radar, or from a sensor with fresh data, and
          /// the bearing mode allows its use; a stale sensor is downgraded to Unknown as a side
          /// effect.
          /// </summary>
          public bool HasHighQualityHeading()
          {
              if (_HeadingSource == SharedLocalModules.HeadingSource.Radar)
                  return IsHeadingAvailableForBearingMode;
              
              if (_HeadingSource == SharedLocalModules.HeadingSource.Sensor)
              {
              
                  if (CheckTimeOut(_LastWaterVectorTime))
                    return IsHeadingAvailableForBearingMode;

                  // Staleness is recorded by changing the source, so later calls return false
                  // until new heading data arrives.
                  HeadingSource = SharedLocalModules.HeadingSource.Unknown;
              }
              return false;
          }
          
          // For radar EBL
          public bool HasReliableHeading()
          {
            if (HasHighQualityHeading()) return true;
            
            // else use ground
            return HasReliableGroundVector();
          }

          /// <summary>
          /// True when heading data carries magnetic variation, or when the configured bearing mode
          /// matches the reported channel and that channel is not TrueBearing.
          /// </summary>
          public bool IsHeadingAvailableForBearingMode
          {
            get
            {
                Torrimex.Navsuite.Common.BearingMode b =
                    Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.PositionBearingMode;
                return _HasMagVar ||
                            (b == _SelectedHeadingChannel && _SelectedHeadingChannel != Common.BearingMode.TrueBearing);
            }
          }
          
          /// <summary>
          /// True while the elapsed time since dt is below the timeout; with a 5000 ms timeout,
          /// data 4 s old passes and 6 s old fails.
          /// </summary>
          private bool CheckTimeOut(DateTime dt)
          {
              return (DateTime.Now - dt).Ticks < _DataTimeOut;
          }

          /// <summary>
          /// Only a Normal status can be reliable; a stale Normal is demoted to NotReceiving here,
          /// as in GetPositionStatus.
          /// </summary>
          public bool HasReliablePosition()
          {
            lock (_Sync)
            {
                if (_PositionStatus == Torrimex.Navsuite.VoyageControl.PositionStatus.Normal)
                {
                    bool chk = CheckTimeOut (_LastPositionTime);
                    if (!chk)
                        _PositionStatus = Torrimex.Navsuite.VoyageControl.PositionStatus.NotReceiving;
                    return chk;
                }
                return false;
            }
          }

          /// <summary>
          /// Reliable only when underway and the ground vector is fresh; otherwise a COG heading
          /// source is dropped to Unknown.
          /// </summary>
          public bool HasReliableGroundVector()
          {
            // Demanded to ensure raw ground vector is only used when underway.
            if (_UnderwayForChart && HasGroundVector()) return true;
              
            if (_HeadingSource == Torrimex.Navsuite.SharedLocalModules.HeadingSource.COG)
                HeadingSource = Torrimex.Navsuite.SharedLocalModules.HeadingSource.Unknown;
            return false;
          }
          
          /// <summary>
          /// Freshness only; unlike HasReliableGroundVector it ignores the underway flag.
          /// </summary>
          public bool HasGroundVector()
          {
              return CheckTimeOut(_LastGroundVectorTime);
          }
          
          /// <summary>
          /// Rhumb-line course from leg start to leg end; both being zero, as after
          /// HandleMasterUnavailable, gives a degenerate leg.
          /// </summary>
          public Geo.Angle LegCourse()
          {
            Geo.IGlobeCalc g = Geo.GlobeCalc.Instance (Geo.Curve.RhumbLine);
            return g.Course(_Origin, _Destin);
          }
          
          public Guid CurrentRoutePointID { get { return _CurrentRoutePointID; }} 
          
          public bool HasActiveRoute { get { return _CurrentRouteID != Guid.Empty; }}
          
          public Guid CurrentRouteID { get { return _CurrentRouteID; }}
          
          public Guid CurrentTrackID { get { return _CurrentTrackID; }}
          
          /// <summary>
          /// Ranks a route point against the current one by index difference; e.g. current at index
          /// 3 and id at 5 gives d = 2, so Future, while index 2 gives Previous.
          /// </summary>
          public Torrimex.Navsuite.SharedLocalModules.RoutePointRank Rank (Guid id)
          {
              // An empty ID, no local active route, or a point missing from it all count as not in
              // the active route.
              if (id == Guid.Empty) return RoutePointRank.NotInActiveRoute;
              Route route = SharedModuleManager.RouteHandler.Route (_CurrentRouteID);
              if (route == null) return RoutePointRank.NotInActiveRoute;
              
              int currIdx = route.Index (_CurrentRoutePointID);
              if (currIdx == -1) return RoutePointRank.NotInActiveRoute;

              int idx = route.Index (id);
              if (idx == -1) return RoutePointRank.NotInActiveRoute;

              int d = idx - currIdx;
              if (d == 0) return RoutePointRank.Current;
              else if (d == -1) return RoutePointRank.Previous;
              else if (d == 1) return RoutePointRank.Next;
              else if (d < -1) return RoutePointRank.Past;
              else if (d > 1) return RoutePointRank.Future;
              else return RoutePointRank.NotInActiveRoute;
          }
              
          // Return the ID of the routepoint in the active route that is <n> up or down from current
          // returns guid.empty if none
          public Guid RoutePointOffset (int n)
          {
              // Needs both an active route and a current point; otherwise there is nothing to
              // offset from.
              if (_CurrentRouteID == Guid.Empty || _CurrentRoutePointID == Guid.Empty) return Guid.Empty;
              Route route = SharedModuleManager.RouteHandler.Route (_CurrentRouteID);
              if (route == null) return Guid.Empty;
              return RoutePointOffset (route, _CurrentRoutePointID, n);
          }
          
          /// <summary>
          /// Offsets by index within the given route; e.g. a point at index 2 with n = -3 gives -1,
          /// outside the route, so Guid.Empty.
          /// </summary>
          public Guid RoutePointOffset (Route route, Guid rpID, int n)
          {
              int idx = route.Index (rpID);
              if (idx == -1) return Guid.Empty;
              idx += n;
              if (idx < 0 || idx >= route.Count) return Guid.Empty;
              return route.Point(idx).ID;
          }

          /// <summary>
          /// Rhumb-line cross-track distance of the current position from the leg line.
          /// </summary>
          public Geo.Distance XTE()
          {
            Geo.IGlobeCalc g = Geo.GlobeCalc.Instance(Geo.Curve.RhumbLine);
            return g.CrossTrackDistance (_Origin, _Destin, Position);
          }
          
          /// <summary>
          /// Rhumb-line distance along the leg line, measured from its start, of the current
          /// position's projection.
          /// </summary>
          public Geo.Distance ATD()
          {
            Geo.IGlobeCalc g = Geo.GlobeCalc.Instance(Geo.Curve.RhumbLine);
            return g.AlongTrackDistance (_Origin, _Destin, Position);
          }
          
          public Geo.GlobePoint Origin { get { return _Origin; }}
          
          public Geo.GlobePoint Destination { get { return _Destin; }}

          /// <summary>
          /// Subscribes this instance's event handlers and registers its settings properties.
          /// </summary>
          public override bool Initialize()
          {
            Torrimex.Navsuite.EventMediator.EventMediatorFacade.Subscribe (this);
            Toolkit.SettingsPanel.SettingsManager.Instance.Register(this);
            return true;
          }
          
          /// <summary>
          /// Only unsubscribes events; state is kept so Resume continues from it.
          /// </summary>
          public override void Suspend()
          {
            Torrimex.Navsuite.EventMediator.EventMediatorFacade.Unsubscribe (this);
          }
          
          public override void Resume()
          {
            Torrimex.Navsuite.EventMediator.EventMediatorFacade.Subscribe (this);
          }
          
          /// <summary>
          /// Stops simulation before unsubscribing, so the generator's published events end while
          /// settings are already unregistered.
          /// </summary>
          public override void ShutDown()
          {
            Toolkit.SettingsPanel.SettingsManager.Instance.Unregister(this);
            DisablePositionGenerator();
            Suspend();
          }
          
          public override void HandleMasterStartingLocally()
          {
              HandleMasterAvailable();
          }
          
          /// <summary>
          /// Times are stamped first so the data about to be loaded counts as fresh for one timeout
          /// window.
          /// </summary>
          public override void HandleMasterAvailable()
          {
              NotifyExpensiveGUIOperation();
              RefreshVoyageStatus();
          }
          
          /// <summary>
          /// Clears the local picture when the master is lost; a zero position also blocks Position
          /// writes until the next refresh.
          /// </summary>
          public override void HandleMasterUnavailable()
          {
              _Position = Geo.GlobePoint.Zero;
              _Water = Geo.Vector.Null;
              _Ground = Geo.Vector.Null;
              // Reuses the availability handler to mark heading stale and downgrade a sensor
              // source.
              OnHeadingAvailable (false);
              // Published so other modules also see the chart as not underway.
              SetUnderwayForChart (false);
              
              _Origin = _Destin = Geo.GlobePoint.Zero;
              _CurrentRouteID = Guid.Empty;
              _CurrentRoutePointID = Guid.Empty;
          }
          
          /// <summary>
          /// Replaces any running generator, starts playback from the NMEA file, switches devices
          /// to simulated mode and tells other publishers to stop raising events.
          /// </summary>
          private void EnablePositionGenerator()
          {
              if (_PositionGenerator != null)
              {
                  _PositionGenerator.Stop();
                  _PositionGenerator = null;
              }
              // The two callbacks route simulated data into HandlePositionChanged and
              // HandleHeadingChanged.
              _PositionGenerator = new SharedLocalModules.PositionGen.PositionGenerator (_NMEAFile,
                    new SharedLocalModules.PositionGen.SimPositionChangedHandler (HandlePositionChanged),
                    new SharedLocalModules.PositionGen.SimHeadingChangedHandler (HandleHeadingChanged));
              _PositionGenerator.Start();
              Torrimex.Navsuite.DeviceHandlers.NavDevices.Mode = Torrimex.Navsuite.DeviceHandlers.NavDevicesMode.Simulated;

              Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish (
                  new Torrimex.Navsuite.EventMediatorPublishableEvents.StopRaisingEventArgs(true));
          }
          
          /// <summary>
          /// Does nothing when no generator runs; otherwise stops it, lets event raising resume and
          /// returns devices to normal mode.
          /// </summary>
          private void DisablePositionGenerator()
          {
              if (_PositionGenerator != null)
              {
                  _PositionGenerator.Stop();
                  _PositionGenerator = null;
                
                  Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish (
                    new Torrimex.Navsuite.EventMediatorPublishableEvents.StopRaisingEventArgs(false));

                  Torrimex.Navsuite.DeviceHandlers.NavDevices.Mode =
                      Torrimex.Navsuite.DeviceHandlers.NavDevicesMode.Normal;
              }
          }
          
          /// <summary>
          /// Feeds one simulated fix to the model server as position, ground and water commands,
          /// then publishes the same data as events, which are the types this class handles itself.
          /// </summary>
          public void HandlePositionChanged (Torrimex.Navsuite.Geo.GlobePoint pos, Torrimex.Navsuite.Geo.Vector ground,
          Torrimex.Navsuite.Geo.Vector water)
          {
            Torrimex.Navsuite.ModelServer.ModelServerFacade.ExecuteCommand ( new Torrimex.Navsuite.Core.Commands.PositionCmd(pos));
            Torrimex.Navsuite.ModelServer.ModelServerFacade.ExecuteCommand ( new Torrimex.Navsuite.Core.Commands.GroundVectorCmd (ground));
            Torrimex.Navsuite.ModelServer.ModelServerFacade.ExecuteCommand ( new Torrimex.Navsuite.Core.Commands.WaterVectorCmd(water, _SimHeadingSensorOn));

            // Simulated positions are always published as Normal with info 1, so OnPositionChanged
            // accepts them at any acceptance level.
            Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish (
                new Torrimex.Navsuite.EventMediatorPublishableEvents.PositionChangedEventArgs(pos,
                    Torrimex.Navsuite.VoyageControl.PositionStatus.Normal, 1));
            Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish (
                new Torrimex.Navsuite.EventMediatorPublishableEvents.GroundVectorChangedEventArgs(ground));
            Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish (
                new Torrimex.Navsuite.EventMediatorPublishableEvents.WaterVectorChangedEventArgs(water, _SimHeadingSensorOn));
          }
          
          /// <summary>
          /// Sends a simulated heading as a zero-speed water vector flagged as heading, and reports
          /// it on the Manual channel with variation present.
          /// </summary>
          public void HandleHeadingChanged (Torrimex.Navsuite.Geo.Angle heading)
          {
              Torrimex.Navsuite.ModelServer.ModelServerFacade.ExecuteCommand (
                  new Torrimex.Navsuite.Core.Commands.WaterVectorCmd(new Geo.Vector (heading, Geo.Speed.Knots(0)), true));
              Torrimex.Navsuite.EventMediator.EventMediatorFacade.Publish (
                  new Torrimex.Navsuite.EventMediatorPublishableEvents.HeadingChangedEventArgs(heading,
                        Torrimex.Navsuite.Common.BearingMode.Manual, true));
          }
          
          /// <summary>
          /// Builds a one-line summary; the leg and route placeholders {7}-{10} are added only with
          /// an active route, and the unused arguments are ignored otherwise.
          /// </summary>
          public string GetStateString()
          {
            string text = "Pos {0}{1}; Dpt {2}; Wtr {3}; Grd {4}{5}{6}";
            if (_CurrentRouteID != Guid.Empty)
                text += "; Leg {7} to {8} @{9}m; Rt {10}";

            // Calling HasReliablePosition here can demote a stale Normal status as a side effect;
            // the route ID appears as the first 8 of its 32 hex digits, uppercased.
            return string.Format (text, _Position, HasReliablePosition() ? "" : "(n/r)", _Depth, _Water, _Ground, 
                _UnderwayForChart ? "; Underway":"", _HeadingSource, _Origin, _Destin, _WptArrivalDist.InMeters.ToString("0"), 
                    _CurrentRouteID.ToString ("N").Substring(0, 8).ToUpper());
          }
          
          /// <summary>
          /// Static, so one lock object is shared by every instance of the class.
          /// </summary>
          static object _Sync = new object();
    }
}
