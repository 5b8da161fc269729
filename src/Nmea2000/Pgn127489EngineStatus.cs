namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    /// <summary>
    /// Bits of the engine discrete status 1 (fault status) of PGN 127489
    /// </summary>
    public enum Pgn127489EngineFaultStatus : ushort
    {
        /// <summary>
        /// Single-bit masks over the 16-bit little-endian word at bytes 20 and 21 of the message.
        /// Any combination can be set at once.
        /// </summary>
        CheckEngine = 0x0001,
        OverTemperature = 0x0002,
        LowOilPressure = 0x0004,
        LowOilLevel = 0x0008,
        LowFuelPressure = 0x0010,
        LowSystemVoltage = 0x0020,
        LowCoolantLevel = 0x0040,
        WaterFlow = 0x0080,
        WaterInFuel = 0x0100,
        ChargeIndicator = 0x0200,
        PreheatIndicator = 0x0400,
        HighBoostPressure = 0x0800,
        RevLimitExceeded = 0x1000,
        EgrSystem = 0x2000,
        ThrottlePositionSensor = 0x4000,
        EngineEmergencyStopMode = 0x8000
    }

    /// <summary>
    /// Bits of the engine discrete status 2 of PGN 127489
    /// </summary>
    public enum Pgn127489EngineStatus1 : ushort
    {
        /// <summary>
        /// Masks over the word at bytes 22 and 23; only the low eight bits are defined here.
        /// </summary>
        WarningLevel1 = 0x0001,
        WarningLevel2 = 0x0002,
        PowerReduction = 0x0004,
        MaintenanceNeeded = 0x0008,
        EngineCommError = 0x0010,
        SubOrSecondaryThrottle = 0x0020,
        NeutralStartProtect = 0x0040,
        EngineShuttingDown = 0x0080
    }
}
