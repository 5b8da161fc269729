/*
 * Holds one engine's dynamic readings (pressures, temperatures, rates, hours, load and torque)
 * plus a set of boolean alarm and status flags. The engine number is exposed through IInstance so
 * records for several engines can be told apart.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public struct Pgn127489Data : IInstance
    {
        /// <summary>
        /// Backing store for Instance, which is 0 in a default-constructed struct.
        /// </summary>
        private byte _EngineInstance;

        public ushort EngineOilPressure;
        public ushort EngineOilTemp;
        public ushort EngineTemp;
        /// <summary>
        /// AlternatorPotential and FuelRate are the only signed readings, so they can hold negative
        /// values.
        /// </summary>
        public short AlternatorPotential;
        public short FuelRate;
        /// <summary>
        /// TotalEngineHours is the only 32-bit field, giving the widest range of all the readings.
        /// </summary>
        public uint TotalEngineHours;
        public ushort EngineCoolantPressure;
        public ushort FuelPressure;
        public byte PercentEngineLoad;
        public byte PercentEngineTorque;
        
	    /// <summary>
	    /// The flags fall into three blocks of ten, ten and four fields, and nothing here ties them
	    /// to each other or to the numeric readings.
	    /// </summary>
	    public bool CheckEngine;
        public bool OverTemperature;
        public bool LowOilPressure;
        public bool LowOilLevel;
        public bool LowFuelPressure;
        public bool LowSystemVoltage;
        public bool LowCoolantLevel;
        public bool WaterFlow;
        public bool WaterInFuel;
        public bool ChargeIndicator;
        
	    public bool PreheatIndicator;
        public bool HighBoostPressure;
        public bool RevLimitExceeded;
        public bool EgrSystem;
        public bool ThrottlePositionSensor;
        public bool EngineEmergencyStopMode;
        public bool WarningLevel1;
        public bool WarningLevel2;
        public bool PowerReduction;
        public bool MaintenanceNeeded;
        
	    public bool EngineCommError;
        public bool SubOrSecondaryThrottle;
        public bool NeutralStartProtect;
        public bool EngineShuttingDown;

        #region IInstance Members

        public byte Instance
        { 
            get { return _EngineInstance; }
            set { _EngineInstance = value; }
        }

        #endregion
    }
}
