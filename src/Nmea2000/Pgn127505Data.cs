/*
 * Holds one decoded fluid level message: a fluid instance, the fluid type, a signed 16-bit level
 * and a 32-bit tank capacity.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public struct Pgn127505Data : IInstance
    {
        private byte _FluidInstance;
        /// <summary>
        /// Exposes the fluid instance through IInstance.
        /// </summary>
        public byte Instance
        {
            get { return _FluidInstance; }
            set { _FluidInstance = value; }
        }
        public FluidTypeEnum FluidType;
        public Int16 FluidLevel;
        public Int32 TankCapacity;
    }
}
