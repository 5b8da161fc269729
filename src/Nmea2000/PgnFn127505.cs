/*
 * Decodes NMEA 2000 PGN 127505 fluid level messages and writes them into shared simulator
 * variables. PgnDecodeFn ignores other PGNs, unpacks the bytes into a Pgn127505Data and passes it
 * to Update. Update uses the fluid type and instance to find the level variable and the capacity
 * variable in SimNetVariables. It marks each variable valid or not and touches the valid ones.
 * Encoding, set-data and acknowledgement are not handled.
 */
using System;
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn127505 : PgnFn
    {
        private Pgn127505Data _Data;

        /// <summary>
        /// Declares a single-frame, non-fast-packet handler for PGN 127505.
        /// </summary>
        public PgnFn127505() : base()
        {
            _Pgn = 127505;
            _Override = false;
            _UpdatePeriod = 0x19;
            _IsFastPacket = false;
            _IsSingleFrame = true;
            _Data = new Pgn127505Data();
        }

        public override void PgnDecodeFn(NmeaMessage msg)
        {
            // A message for another PGN changes no state.
            if (msg.PGN != _Pgn)
            {
                return;
            }
            // The low four bits of byte 0 give the instance and the high four bits give the fluid
            // type; 0x23 gives instance 3 and type 2. The code reads bytes 0 to 6, so the data
            // must hold at least seven bytes.
            this._Data.Instance = (byte) (msg.data[0] & 15);
            this._Data.FluidType = (FluidTypeEnum) ((byte) ((msg.data[0] & 240) >> 4));
            // The level is little-endian in bytes 1 and 2 and signed; bytes 0x10, 0x27 give
            // 0x2710, which is 10000.
            this._Data.FluidLevel = (short) ((msg.data[2] << 8) | msg.data[1]);
            // The capacity is little-endian in bytes 3 to 6. A byte 6 of 0x80 or more gives a
            // negative Int32.
            this._Data.TankCapacity = ((msg.data[6] << 0x18) | (msg.data[5] << 0x10)) | (msg.data[4] << 8) | msg.data[3];
            Update(this._Data);
        }

        public override void PgnEncodeFn(byte sid)
        {
        }

        public override void PgnSetDataFn(NmeaMessage message)
        {
        }

        public override void PgnAckFn(byte sid)
        {
        }

        private void Update(Pgn127505Data data)
        {
            byte instance = data.Instance;
            string channelID;
            bool valid = false;
            SimVarNumMultyInstance simVarNum = null;
            // Only these five fluid types set valid. Any other type updates nothing, not even the
            // capacity.
            switch (data.FluidType)
            {
                case FluidTypeEnum.Fuel:
                    channelID = SimNetVariables.GetTankFuelLevelChannelID(instance, true);
                    // A channel with no registered variable leaves simVarNum null, so the level
                    // step is skipped.
                    simVarNum = SimNetVariables.TankFuelLevelVarNums.ContainsKey(channelID) ? SimNetVariables.TankFuelLevelVarNums[channelID] : null;
                    valid = true;
                    break;

                case FluidTypeEnum.Oil:
                    channelID = SimNetVariables.GetTankOilLevelChannelID(instance, true);
                    simVarNum = SimNetVariables.TankOilLevelVarNums.ContainsKey(channelID) ? SimNetVariables.TankOilLevelVarNums[channelID] : null;
                    valid = true;
                    break;

                case FluidTypeEnum.FreshWater:
                    channelID = SimNetVariables.GetTankFreshWaterLevelChannelID(instance, true);
                    simVarNum = SimNetVariables.TankFreshWaterLevelVarNums.ContainsKey(channelID) ? SimNetVariables.TankFreshWaterLevelVarNums[channelID] : null;
                    valid = true;
                    break;

                case FluidTypeEnum.WasteWater:
                    channelID = SimNetVariables.GetTankWasteWaterLevelChannelID(instance, true);
                    simVarNum = SimNetVariables.TankWasteWaterLevelVarNums.ContainsKey(channelID) ? SimNetVariables.TankWasteWaterLevelVarNums[channelID] : null;
                    valid = true;
                    break;

                case FluidTypeEnum.Sewage:
                    channelID = SimNetVariables.GetTankSewageLevelChannelID(instance, true);
                    simVarNum = SimNetVariables.TankSewageLevelVarNums.ContainsKey(channelID) ? SimNetVariables.TankSewageLevelVarNums[channelID] : null;
                    valid = true;
                    break;
            }

            if (valid)
            {
                if (simVarNum != null)
                {
                    simVarNum.SetScaledVal((int) data.FluidLevel);
                    // The check uses the scaled value after SetScaledVal. A magnitude above 124
                    // marks the level invalid and leaves it untouched.
                    if (Math.Abs(simVarNum.Value) > 124.0)
                    {
                        simVarNum.Valid = false;
                    }
                    else
                    {
                        simVarNum.Valid = true;
                        Touch(simVarNum);
                    }
                }
                // The capacity is keyed by instance alone. When its variable exists it is always
                // marked valid and touched.
                channelID = SimNetVariables.GetTankCapacityChannelID(instance, true);
                simVarNum = SimNetVariables.TankCapacityVarNums.ContainsKey(channelID) ? SimNetVariables.TankCapacityVarNums[channelID] : null;
                if (simVarNum != null)
                {
                    simVarNum.SetScaledVal(data.TankCapacity);
                    simVarNum.Valid = true;
                    Touch(simVarNum);
                }
            }
        }
    }
}
