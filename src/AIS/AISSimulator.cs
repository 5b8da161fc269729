/*
 * Generates simulated AIS traffic on a timer. Each active tick places one vessel per AISShipType
 * value around the own ship and writes a class B position report and a class A static record for
 * it into the assigned ship list. It then raises AISUpdateEvent with that vessel's numeric user
 * ID. Ticks do nothing until the ship list is assigned. Ticks alternate between a long active
 * phase and a short silent phase, counted in _UpdateRound, to mimic lost reception. On the first
 * active tick a fixed set of safety messages is also pushed to the message list.
 */
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// Both lists are supplied by the caller through properties; the simulator only writes into
    /// them and never creates or replaces them itself.
    /// </summary>
    class AISSimulator : DisposableBase, IAISSimulator
    {
        [Disposable]
        private System.Timers.Timer _SimulateTimer = null;
        private IAISRemoteShipInfoList _AISObjectListToUpdate;   // Objekte, die generiert werden sollen
        private IAISSafetyMessageList _AISMsgListToUpdate;       // Messages, die generiert werden
        private int _UpdateTimeIntervalInMSec = 1000;            // millisecs
        /// <summary>
        /// _UpdateRound counts ticks in the current phase and is reset to 0 when it reaches
        /// _UpdateRoundMaxActive in the active phase or _UpdateRountMaxLost in the silent phase,
        /// and _LostRound then flips. With these defaults and a 1000 ms interval this gives about
        /// 200 s of updates followed by about 10 s without any.
        /// </summary>
        private int _UpdateRound = 0;                    //Anzahl die aktualisiert worden ist
        private int _UpdateRoundMaxActive = 200;         //maximale Anzahl die aktualisiert wird
        private int _UpdateRountMaxLost = 10;            //Anzahl wie die Aktualisiert werden solle
        private bool _LostRound = false;                 //true - verlust, keine aktualisierung, false - aktualisieren
        /// <summary>
        /// Never reset, so the safety messages are pushed at most once per simulator instance.
        /// </summary>
        private bool _SendMessages = false;              //true - Messages wurden schon mal versendet

        private string[] _Messages = { "Iceberg, right ahead!",     //einige Nachrichten, die verschickt werden
                                       "Man overboard!",
                                       "SOS!"};

        private Distance _SimDistance;                          //Abstand von eigenen Schiff bis die Objekten
        private Angle _SimAngle = Angle.Deg(10);                //Veränderung des Winkels

        public AISSimulator()
        {
            // Seeded from the configured minimum source distance in nautical miles and not changed
            // afterwards.
            _SimDistance = Distance.NM(AppSettingsHelper.AISSimulatorMinAisSourceDistanceInNM);
        }

        /// <summary>
        /// Runs on a thread-pool thread for each timer tick, since no synchronizing object is set.
        /// While no ship list is assigned it returns at once, leaving the timer running but idle.
        /// </summary>
        void _SimulateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_AISObjectListToUpdate == null)
                return;

            if (_SimulateTimer != null)
            {
                using (TimeLock.Try(_SimulateTimer))
                {
                    try
                    {
                        // The timer is stopped for the whole tick and restarted in finally, so a
                        // slow tick cannot overlap the next one. The interval therefore counts
                        // from the end of one tick to the start of the next.
                        _SimulateTimer.Stop();

                        // In the silent phase no positions, static data or events are produced;
                        // only the round counter advances.
                        if (_LostRound == false)
                        {
                            VoyageHandler ship = SharedModuleManager.VoyageHandler;

                            AISShipType[] objTypes = (AISShipType[])System.Enum.GetValues(typeof(AISShipType));

                            IGlobeCalc calc = GlobeCalc.Instance(Curve.WGS84GeodesicCurve);

                            foreach (AISShipType aType in objTypes)
                            {
                                // The enum's numeric value drives every simulated quantity, so
                                // each type gets its own spot. For value 3 the vessel lies on
                                // bearing 30° at 3/20 of _SimDistance along a WGS84 geodesic,
                                // steers own course plus 15° and moves at 1.5 knots. Value 0 would
                                // sit on the own ship's position with zero speed.
                                int factor = (byte)aType;       // legt die anordung der Mo der Schiffe fest

                                // Positions
                                double angle = factor * _SimAngle.InDeg;

                                GlobePoint point = calc.Travel(ship.Position, Angle.Deg(angle), Distance.NM(_SimDistance.InNM * factor / 20));

                                string userID = aType.ToString();

                                AISRemoteShipInfo shipInfo = _AISObjectListToUpdate[userID];

                                // Update PositionR
                                AISClassBPositionReportData classBPos = new AISClassBPositionReportData();
                                classBPos.UserID = (byte)aType;

                                // Course
                                Angle courseNew = ship.Ground.Course;
                                courseNew.InDeg += (5 * factor);

                                // Speed
                                Speed speedNew = Speed.Knots(0.5 * factor);

                                // Schnellere Objekte bekommen höhere Werte
                                classBPos.AISPositionAccuracy = AISPositionAccuracy.HIGH_ACCURACY;                                // position accuracy
                                // Angles and speed are converted to AIS integer units by dividing
                                // by the AISCommon prescale constants and truncating to ushort.
                                classBPos.COG = (ushort)(courseNew.InRad / AISCommon.PrescaleCOG);
                                classBPos.TrueHeading = (ushort)(courseNew.InRad / AISCommon.PrescaleTrueHeading);         // true heading is same as course for now
                                classBPos.SOG = (ushort)(speedNew.InMetersPerSecond / AISCommon.PrescaleSOG);

                                // Latitude and longitude become scaled integers the same way,
                                // truncated toward zero by the int cast.
                                classBPos.Latitude = (int)(point.LatDeg / AISCommon.PrescaleLat);
                                classBPos.Longitude = (int)(point.LonDeg / AISCommon.PrescaleLon);

                                // The position report and the static record below are passed to
                                // Update with the same key, the numeric user ID as a string.
                                _AISObjectListToUpdate.Update(classBPos.UserID.ToString(), classBPos);

                                // ces object
                                AISClassAStaticAndVoyageRelatedData aService = new AISClassAStaticAndVoyageRelatedData();
                                aService.UserID = (byte)aType;
                                // Synthetic name built from the numeric ID, e.g. Name3 for value
                                // 3.
                                aService.Name = "Name" + aService.UserID.ToString();
                                aService.ShipCargoType = (byte)aType;

                                _AISObjectListToUpdate.Update(aService.UserID.ToString(), aService);

                                // Einige Messages
                                if (_SendMessages == false)
                                {
                                    // _SendMessages is set right after the first vessel is
                                    // processed, so this loop runs once. It sends message IDs 0 to
                                    // 2, with the first value returned by Enum.GetValues as source
                                    // ID.
                                    for (int i = 0; i < _Messages.Length; i++)
                                    {
                                        // add some messages
                                        AISSafetyRelatedBroadcastMessageData messageInfo = new AISSafetyRelatedBroadcastMessageData();
                                        messageInfo.AISMessageId = (byte)i;
                                        messageInfo.SourceID = (int)aService.UserID;
                                        messageInfo.SafetyRelatedText = _Messages[i];
                                        messageInfo.AISTransceiverInformation = AISTransceiverInformation.CHANNEL_A_VDL_TRANSMISSION;
                                        messageInfo.AISRepeatIndicator = AISRepeatIndicator.DEFAULT;
                                        _AISMsgListToUpdate.Update(messageInfo);
                                    }
                                }
                                _SendMessages = true;

                                // Listen aktualisieren..
                                OnUpdate(this, new AISUpdateDataEventArgs(classBPos.UserID.ToString()));
                            }
                        }

                        //da die aktualisierung im Timer gemacht wird
                        System.Threading.Interlocked.Increment(ref _UpdateRound);
                        // Weiter aktualisieren bis auf 200
                        if (_LostRound == false)
                        {
                            // CompareExchange sets the counter to 0 only when it equals the phase
                            // limit and returns the previous value, so a match on the returned
                            // value is what flips the phase.
                            int test = System.Threading.Interlocked.CompareExchange(ref _UpdateRound, 0, _UpdateRoundMaxActive);
                            if (test == _UpdateRoundMaxActive)
                                _LostRound = true;
                        }
                        else
                        {
                            // stoppe bei 10
                            int test = System.Threading.Interlocked.CompareExchange(ref _UpdateRound, 0, _UpdateRountMaxLost);
                            if (test == _UpdateRountMaxLost)
                                _LostRound = false;
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Restart only while the field is still set. Stop and Dispose set it to
                        // null, which ends the cycle even if they run during a tick. Exceptions
                        // from the tick are caught by the empty catch and the timer is restarted
                        // anyway.
                        if (_SimulateTimer != null)
                            _SimulateTimer.Start();

                    }
                }
            }
        }

        /// <summary>
        /// Clearing the field also prevents a tick already in progress from restarting the timer in
        /// its finally block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_SimulateTimer != null)
            {
                _SimulateTimer.Stop();
                _SimulateTimer.Elapsed -= _SimulateTimer_Elapsed;
            }
            _SimulateTimer = null;

            base.Dispose(disposing);
        }

        #region IAISSimulator Members

        /// <summary>
        /// Raised once per simulated vessel per active tick, on the timer thread.
        /// </summary>
        public event AISUpdateDelegate AISUpdateEvent;
        private void OnUpdate(object sender, AISUpdateDataEventArgs e)
        {
            if (AISUpdateEvent != null)
                AISUpdateEvent(sender, e);
        }

        public int UpdateTimeIntervalInMSec
        {
            get
            {
                return _UpdateTimeIntervalInMSec;
            }
            set
            {
                _UpdateTimeIntervalInMSec = value;
            }
        }

        /// <summary>
        /// Creates and wires the timer on first use; later calls reuse it. The interval is copied
        /// on every Start, so a value set through UpdateTimeIntervalInMSec while running takes
        /// effect only at the next Start.
        /// </summary>
        public void Start()
        {
            if (_SimulateTimer == null)
            {
                _SimulateTimer = new System.Timers.Timer();
                _SimulateTimer.Elapsed += new System.Timers.ElapsedEventHandler(_SimulateTimer_Elapsed);
            }

            _SimulateTimer.Interval = _UpdateTimeIntervalInMSec;
            _SimulateTimer.Start();
        }

        /// <summary>
        /// Discards the timer reference, so a later Start builds a fresh timer.
        /// </summary>
        public void Stop()
        {
            if (_SimulateTimer != null)
            {
                _SimulateTimer.Stop();
                _SimulateTimer = null;
            }
        }

        public IAISRemoteShipInfoList AISObjectListToUpdate
        {
            get { return _AISObjectListToUpdate; }
            set { _AISObjectListToUpdate = value; }
        }

        public IAISSafetyMessageList AISMsgListToUpdate
        {
            get { return _AISMsgListToUpdate; }
            set { _AISMsgListToUpdate = value; }
        }


        #endregion
    }
}
