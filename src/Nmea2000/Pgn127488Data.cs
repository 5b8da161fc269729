/*
 * Holds one engine's speed, boost pressure and tilt/trim values as PgnFn127488 decodes them, with
 * the engine number exposed through IInstance.
 */
namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public struct Pgn127488Data : IInstance
    {
        /// <summary>
        /// Backing store for Instance, which starts at 0 in a default struct.
        /// </summary>
        private byte _EngineInstance;

        public ushort EngineSpeed;
        public ushort EngineBoostPressure;
        public byte EngineTiltTrim;
        
        #region IInstance Members

        public byte Instance
        { 
            get { return _EngineInstance; }
            set { _EngineInstance = value; }
        }

        #endregion
    }
}
