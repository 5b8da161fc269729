using System;

using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    /// <summary>
    /// Данные сообщения 127245
    /// </summary>
    public struct Pgn127245Data : IInstance
    {
        /// <summary>
        /// Exposed through Instance. PgnFn127245 uses it to select the per-rudder channel
        /// variables.
        /// </summary>
        private byte _RudderInstance;
        /// <summary>
        /// Рулевой приставки
        /// </summary>
        public byte Instance
        {
            get { return _RudderInstance; }
            set { _RudderInstance = value; }
        }

        /// <summary>
        /// Команда для руля
        /// </summary>
        public Torrimex.Navsuite.SimNetInterface.RudderDirectionOrderEnum DirectionOrder;
        /// <summary>
        /// Заданный угол руля
        /// </summary>
        public Int16 AngleOrder;
        /// <summary>
        /// Положение руля
        /// </summary>
        public Int16 Position;
    }
}
