/*
 * Decodes NMEA 2000 PGN 127489 messages into shared engine variables and invalidates those
 * variables when fresh values stop arriving. PgnDecodeFn assembles little-endian fields and status
 * bits into one reused Pgn127489Data. Update then looks up each quantity's variable by engine
 * instance, writes the value and sets Valid from a per-field limit. Each valid write calls the
 * base class's Touch, which records the time in a lock-guarded dictionary. A one-second timer in
 * the base class clears Valid on any valid variable that has gone untouched longer than the
 * timeout. Dispose stops that timer.
 */
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.Geo;
using System;

/*********************************************************************
  Engine Parameters Dynamic PGN: 127489
 *********************************************************************/


namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    /// <summary>
    /// PGN decode funxtions
    /// </summary>
    public abstract class PgnFn : IPgnFn, IDisposable
    {

        #region Constructor, destructor
        protected PgnFn()
        {
        }

        /// <summary>
        /// Default age in ms after which a touched, valid variable is invalidated. It is read
        /// through timeoutInMilliseconds, which the protected property below can change.
        /// </summary>
        private const int DefaultSimnetVariableTimeoutInMilliseconds = 5000;
        /// <summary>
        /// Tick interval of the timeout timer, so expiry is detected up to one tick late. With the
        /// defaults, a variable touched at t=0 is invalidated at the first tick after t=5 s.
        /// </summary>
        private const int DefaultSimnetVariableTicInMilliseconds = 1000;

        /// <summary>
        /// Set by Dispose, so a second Dispose call skips the cleanup.
        /// </summary>
        private bool disposed = false;
        private int timeoutInMilliseconds = DefaultSimnetVariableTimeoutInMilliseconds;
        /// <summary>
        /// timerLock, timeoutList and timeoutTimer stay null until the first Touch call creates
        /// them together.
        /// </summary>
        private object timerLock;
        /// <summary>
        /// Maps each touched variable to the time of its last Touch. Entries are only added or
        /// updated, never removed. Invalid ones stay in the map, and the timer skips them until
        /// they become valid again.
        /// </summary>
        private System.Collections.Generic.Dictionary<SimNetInterface.SimVar, DateTime> timeoutList;
        private System.Timers.Timer timeoutTimer;

        /// <summary>
        /// This virtual method must be overridden to create an NMEAMessage decoder.
        /// Called when a new NMEAMessage has been received.
        /// </summary>
        /// <param name="message">The NMEA message that was received.</param>
        public abstract void PgnDecodeFn(NmeaMessage message);
        public abstract void PgnEncodeFn(byte sid);
        public abstract void PgnSetDataFn(NmeaMessage message);
        public abstract void PgnAckFn(byte sid);
        #endregion

        #region Properties

        /// <summary>
        /// The PGN number this decoder handles. Subclasses set it through _Pgn, and PgnDecodeFn
        /// compares each incoming message against it.
        /// </summary>
        public uint Pgn
        {
            get { return this._Pgn; }
        }

        public bool IsFastPacket
        {
            get { return this._IsFastPacket; }
            set { this._IsFastPacket = value; }
        }

        public bool IsSingleFrame
        {
            get { return this._IsSingleFrame; }
            set { this._IsSingleFrame = value; }
        }

        public bool Override
        {
            get { return this._Override; }
            set { this._Override = value; }
        }

        public int UpdatePeriod
        {
            get { return this._UpdatePeriod; }
            set { this._UpdatePeriod = value; }
        }
       
        #endregion

        #region Members
        protected uint _Pgn = 0;
        protected bool _IsFastPacket = false;
        protected bool _IsSingleFrame = false;
        protected bool _Override = false;
        protected int _UpdatePeriod = 50;
        #endregion

        #region Public interface

        /// <summary>
        /// Public disposal path: calls Dispose(true) to stop and release the timer, then suppresses
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Privates
        /// <summary>
        /// Each timer tick reads this value, so a change applies to every tracked variable from the
        /// next tick on.
        /// </summary>
        protected int SimnetVariableTimeoutInMilliseconds
        {
            get { return this.timeoutInMilliseconds; }
            set { this.timeoutInMilliseconds = value; }
        }

        /// <summary>
        /// Adds the given variable to or touches the SimVars list to accomodate timeouts.
        /// Timeout occurs if 'Touch' for the SimVar isn't called before x milliseconds.  The time in milliseconds after which a value is considered timed out is
        /// set by the SimnetVariableTimeoutInMilliseconds property.
        /// </summary>
        /// <param name="ToTouch">The SimVar to monitor.</param>
        protected void Touch(SimVar ToTouch)
        {
            // The first call lazily creates the lock, the map and the timer. The timer starts
            // ticking immediately and keeps running until Dispose.
            if (this.timeoutTimer == null)
            {
                this.timerLock = new object();
                this.timeoutList = new System.Collections.Generic.Dictionary<SimVar, DateTime>();
                this.timeoutTimer = new System.Timers.Timer(DefaultSimnetVariableTicInMilliseconds);

                this.timeoutTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.timeoutTimer_Elapsed);
                this.timeoutTimer.Start();
            }

            // The lock is needed because the Elapsed handler enumerates this dictionary on a
            // thread-pool thread. Changing the dictionary during that enumeration would make it
            // throw.
            lock (this.timerLock)
            {
                if (this.timeoutList.ContainsKey(ToTouch))
                {
                    this.timeoutList[ToTouch] = DateTime.Now;
                }
                else
                {
                    this.timeoutList.Add(ToTouch, DateTime.Now);
                }
            }

        }

        /// <summary>
        /// Only the timer is released. With disposing false, nothing is cleaned up, but the object
        /// is still marked disposed.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.timeoutTimer != null)
                    {
                        this.timeoutTimer.Stop();
                        this.timeoutTimer.Dispose();
                        this.timeoutTimer = null;
                    }
                }
            }

            this.disposed = true;
        }

        /// <summary>
        /// Runs on each tick. Under the lock it collects valid variables whose last Touch is older
        /// than the timeout. It then sets them invalid after the lock is released.
        /// </summary>
        private void timeoutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
           System.Collections.Generic.List<SimVar> removalList = new System.Collections.Generic.List<SimVar>();

            lock (this.timerLock)
            {
                foreach (SimVar simVar in this.timeoutList.Keys)
                {
                    // Example: a variable touched 5.5 s ago gives 5500 ms. That exceeds the
                    // default 5000, so it is collected.
                    TimeSpan timeSinceLastTouch = DateTime.Now - this.timeoutList[simVar];

                    // Variables that are already invalid are ignored, including those Update
                    // marked invalid for an out-of-range value.
                    if (simVar.Valid)
                    {
                        if (timeSinceLastTouch.TotalMilliseconds > this.timeoutInMilliseconds)
                        {
                            removalList.Add(simVar);
                        }
                    }
                }
            }

            foreach (SimVar simVar in removalList)
            {
                simVar.Valid = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// PGN decode funxtions
    /// </summary>
    public class PgnFn127489 : PgnFn
    {
         /// <summary>
         /// A single decode target reused for every message. Each decode overwrites the fields that
         /// Update reads before Update runs.
         /// </summary>
         private Pgn127489Data _Data;

       #region Constructor, destructor
        /// <summary>
        /// Registers PGN 127489 and marks it as fast-packet and not single-frame. The decoder reads
        /// payload bytes up to index 25.
        /// </summary>
        public PgnFn127489()
        {
            _Pgn = 127489;
            _Override = false;
            _UpdatePeriod = 50;
            _IsFastPacket = true;
            _IsSingleFrame = false;
            _Data = new Pgn127489Data();
        }

        /// <summary>
        /// Called when a new NMEAMessage has been received.
        /// </summary>
        /// <param name="msg">The NMEA message that was received.</param>
        public override void PgnDecodeFn(NmeaMessage msg)
        {
            // Messages for any other PGN are ignored, so nothing in _Data or in the engine
            // variables changes.
            if (msg.PGN != this._Pgn)
                return;

            // Byte 0 is the engine instance. Update uses it to pick the per-instance variable for
            // each quantity.
            _Data.Instance = msg.data[0];

            // Multi-byte fields are little-endian, with the higher-index byte shifted left by 8.
            // For example, data[1]=0x34 and data[2]=0x12 give 0x1234, which is 4660.
            _Data.EngineOilPressure = (ushort)((msg.data[2] << 8) | (msg.data[1]));
            _Data.EngineOilTemp = (ushort)((msg.data[4] << 8) | (msg.data[3]));
            _Data.EngineTemp = (ushort)((msg.data[6] << 8) | (msg.data[5]));
            // Alternator potential and fuel rate are cast to short, so a high byte of 0x80 or more
            // yields a negative value. For example, 0xFF,0xFF decodes to -1.
            _Data.AlternatorPotential = (short)((msg.data[8] << 8) | (msg.data[7]));
            _Data.FuelRate = (short)((msg.data[10] << 8) | (msg.data[9]));
            // Bytes 11 through 14 are combined, lowest byte first, into a 32-bit hours count.
            _Data.TotalEngineHours = (uint)(msg.data[14] << 24 | (msg.data[13] << 16) | (msg.data[12] << 8) | (msg.data[11]));
            _Data.EngineCoolantPressure = (ushort)((msg.data[16] << 8) | (msg.data[15]));
            _Data.FuelPressure = (ushort)((msg.data[18] << 8) | (msg.data[17]));

            //  Fault status bits
            ushort stat = (ushort)((msg.data[21] << 8) | (msg.data[20]));
            // The fault word comes from bytes 20 and 21. Each flag is true when its enum mask bit
            // is set, independently of the others.
            _Data.CheckEngine = (((stat & (ushort)Pgn127489EngineFaultStatus.CheckEngine) == 0x0000) ? false : true);
            _Data.OverTemperature = (((stat & (ushort)Pgn127489EngineFaultStatus.OverTemperature) == 0x0000) ? false : true);
            _Data.LowOilPressure = (((stat & (ushort)Pgn127489EngineFaultStatus.LowOilPressure) == 0x0000) ? false : true);
            _Data.LowOilLevel = (((stat & (ushort)Pgn127489EngineFaultStatus.LowOilLevel) == 0x0000) ? false : true);
            _Data.LowFuelPressure = (((stat & (ushort)Pgn127489EngineFaultStatus.LowFuelPressure) == 0x0000) ? false : true);
            _Data.LowSystemVoltage = (((stat & (ushort)Pgn127489EngineFaultStatus.LowSystemVoltage) == 0x0000) ? false : true);
            _Data.LowCoolantLevel = (((stat & (ushort)Pgn127489EngineFaultStatus.LowCoolantLevel) == 0x0000) ? false : true);
            _Data.WaterFlow = (((stat & (ushort)Pgn127489EngineFaultStatus.WaterFlow) == 0x0000) ? false : true);
            _Data.WaterInFuel = (((stat & (ushort)Pgn127489EngineFaultStatus.WaterInFuel) == 0x0000) ? false : true);
            _Data.ChargeIndicator = (((stat & (ushort)Pgn127489EngineFaultStatus.ChargeIndicator) == 0x0000) ? false : true);
            _Data.PreheatIndicator = (((stat & (ushort)Pgn127489EngineFaultStatus.PreheatIndicator) == 0x0000) ? false : true);
            _Data.HighBoostPressure = (((stat & (ushort)Pgn127489EngineFaultStatus.HighBoostPressure) == 0x0000) ? false : true);
            _Data.RevLimitExceeded = (((stat & (ushort)Pgn127489EngineFaultStatus.RevLimitExceeded) == 0x0000) ? false : true);
            _Data.EgrSystem = (((stat & (ushort)Pgn127489EngineFaultStatus.EgrSystem) == 0x0000) ? false : true);
            _Data.ThrottlePositionSensor = (((stat & (ushort)Pgn127489EngineFaultStatus.ThrottlePositionSensor) == 0x0000) ? false : true);
            _Data.EngineEmergencyStopMode = (((stat & (ushort)Pgn127489EngineFaultStatus.EngineEmergencyStopMode) == 0x0000) ? false : true);

            //  Status 1
            stat = (ushort)((msg.data[23] << 8) | (msg.data[22]));
            // The second status word, from bytes 22 and 23, is decoded the same way against the
            // Pgn127489EngineStatus1 masks.
            _Data.WarningLevel1 = (((stat & (ushort)Pgn127489EngineStatus1.WarningLevel1) == 0x0000) ? false : true);
            _Data.WarningLevel2 = (((stat & (ushort)Pgn127489EngineStatus1.WarningLevel2) == 0x0000) ? false : true);
            _Data.PowerReduction = (((stat & (ushort)Pgn127489EngineStatus1.PowerReduction) == 0x0000) ? false : true);
            _Data.MaintenanceNeeded = (((stat & (ushort)Pgn127489EngineStatus1.MaintenanceNeeded) == 0x0000) ? false : true);
            _Data.EngineCommError = (((stat & (ushort)Pgn127489EngineStatus1.EngineCommError) == 0x0000) ? false : true);
            _Data.SubOrSecondaryThrottle = (((stat & (ushort)Pgn127489EngineStatus1.SubOrSecondaryThrottle) == 0x0000) ? false : true);
            _Data.NeutralStartProtect = (((stat & (ushort)Pgn127489EngineStatus1.NeutralStartProtect) == 0x0000) ? false : true);
            _Data.EngineShuttingDown = (((stat & (ushort)Pgn127489EngineStatus1.EngineShuttingDown) == 0x0000) ? false : true);

            // Load and torque each come from a single byte, 24 and 25.
            this._Data.PercentEngineLoad = msg.data[24];
            this._Data.PercentEngineTorque = msg.data[25];

            // Update publishes only the numeric fields. The status flags stay in _Data.
            Update(_Data);
        }
        
        public override void PgnEncodeFn( byte sid)
        {
        }

        public override void PgnSetDataFn(NmeaMessage message)
        {
        }

        public override void PgnAckFn(byte sid )
        {

        }

        /// <summary>
        /// For each quantity: get the channel ID for this instance and take the entry as
        /// SimVarNumMultyInstance. If that cast yields null, the quantity is skipped. Otherwise the
        /// value is written, then the variable is marked invalid if it exceeds the field's limit,
        /// or valid and touched if not. The value is written even when it is then flagged invalid.
        /// </summary>
        void Update(Pgn127489Data data)
        {
            SimVarNumMultyInstance num;

            byte inst = data.Instance;

            string name = SimNetInterface.SimNetVariables.GetEngineFuelRateChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineFuelRateVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.SetScaledVal(data.FuelRate);
                // Signed fields use an absolute-value limit, so magnitudes 32765 through 32768 are
                // rejected and -100 passes. The int cast matters here, because Math.Abs on a short
                // of -32768 would throw OverflowException.
                if (Math.Abs((int)data.FuelRate) > 32764)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    // Only valid values are touched. An invalid variable is therefore never
                    // refreshed, and the timer ignores it.
                    Touch(num);
                }
            }

            name = SimNetInterface.SimNetVariables.GetEngineAlternatorPotentialChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineAlternatorPotentialVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.SetScaledVal(data.AlternatorPotential);
                if (Math.Abs((int)data.AlternatorPotential) > 32764)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }
            }

            name = SimNetInterface.SimNetVariables.GetEngineCoolantPressureChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineCoolantPressureVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.SetScaledVal(data.EngineCoolantPressure);
                // Unsigned 16-bit fields are rejected above 65532, so only 65533 through 65535
                // mark the variable invalid. Math.Abs has no effect on these non-negative values.
                if (Math.Abs(data.EngineCoolantPressure) > 65532)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }
            }

            name = SimNetInterface.SimNetVariables.GetEngineOilPressureChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineOilPressureVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.SetScaledVal(data.EngineOilPressure);
                if (Math.Abs(data.EngineOilPressure) > 65532)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }
            }

            name = SimNetInterface.SimNetVariables.GetEngineOilTempChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineOilTempVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                // Temperatures bypass SetScaledVal. The raw value divided by the variable's Scale
                // is taken as kelvin and stored converted to Celsius.
                num.Value = Temperature.Kelvin(data.EngineOilTemp / num.Scale).InCelsius;
                if (Math.Abs(data.EngineOilTemp) > 65532)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }
            }

            name = SimNetInterface.SimNetVariables.GetEngineTempChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineTempVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.Value = Temperature.Kelvin(data.EngineTemp / num.Scale).InCelsius;
                if (Math.Abs(data.EngineTemp) > 65532)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }
            }

            name = SimNetInterface.SimNetVariables.GetEngineFuelPressureChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineFuelPressureVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.SetScaledVal(data.FuelPressure);
                if (Math.Abs(data.FuelPressure) > 65532)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }

            }

            name = SimNetInterface.SimNetVariables.GetEnginePercentLoadChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EnginePercentLoadVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.SetScaledVal(data.PercentEngineLoad); 
                // Percent fields are limited to 124, so a raw value of 125 or more marks the
                // variable invalid, while 80 passes.
                if (Math.Abs((short)data.PercentEngineLoad) > 124)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }

            }

            name = SimNetInterface.SimNetVariables.GetEnginePercentTorqueChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EnginePercentTorqueVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                num.SetScaledVal(data.PercentEngineTorque);
                if (Math.Abs((short)data.PercentEngineTorque) > 124)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }
            }

            name = SimNetInterface.SimNetVariables.GetEngineTotalHoursChannelID(inst, true);
            num = SimNetInterface.SimNetVariables.EngineTotalHoursVarNums[name] as SimNetInterface.SimVarNumMultyInstance;
            if (num != null)
            {
                // The hours count is cast to int for SetScaledVal, but the validity test uses the
                // unsigned value. Only 0xFFFFFFFD through 0xFFFFFFFF are rejected.
                num.SetScaledVal((int)data.TotalEngineHours); 
                if (data.TotalEngineHours > 0xFFFFFFFC)
                    num.Valid = false;
                else
                {
                    num.Valid = true;
                    Touch(num);
                }
            }
        }
        #endregion
   }

}
