/*
 * Decodes single-frame NMEA 2000 PGN 127245 rudder messages and pushes the rudder direction order,
 * angle order and position into the per-instance SimNet variables. PgnDecodeFn checks the PGN and
 * a minimum of six data bytes, then unpacks them into the reused _Data struct. It hands a copy to
 * Update, which writes each value only when a variable exists for that instance's channel. The
 * encode, set-data and acknowledge overrides are empty, so this handler only receives.
 */
using Torrimex.Toolkit.ExceptionManagement;

using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn127245 : PgnFn
    {
        /// <summary>
        /// Overwritten on every decode; since it is a struct, Update receives its own copy.
        /// </summary>
        private Pgn127245Data _Data;

        public PgnFn127245()
        {
            _Pgn = 127245;
            _Override = false;
            _UpdatePeriod = 10;
            _IsFastPacket = false;
            _IsSingleFrame = true;
            _Data = new Pgn127245Data();
        }

        public override void PgnDecodeFn(NmeaMessage msg)
        {
            if (msg.PGN != _Pgn)
                return;
            if (msg.data == null || msg.data.Length < 6)
                return;
            _Data.Instance = msg.data[0];
            // Only the two low bits of byte 1 carry the direction order; the upper six bits are
            // ignored.
            _Data.DirectionOrder = (RudderDirectionOrderEnum)((byte)(msg.data[1] & 3));
            // Bytes 2 and 3 form a little-endian signed 16-bit value: 0x10 then 0xFF gives 0xFF10,
            // which casts to -240.
            _Data.AngleOrder = (short)((msg.data[3] << 8) | msg.data[2]);
            _Data.Position = (short)((msg.data[5] << 8) | msg.data[4]);
            Update(_Data);
        }

        public override void PgnEncodeFn(byte sid) { }

        public override void PgnSetDataFn(NmeaMessage message) { }

        public override void PgnAckFn(byte sid) { }

        private void Update(Pgn127245Data data)
        {
            string channel = null;
            SimVarNumMultyInstance svn = null;

            byte instance = data.Instance;
            // The channel ID is derived from the instance byte, so each rudder instance updates
            // its own variables; unknown channels are skipped without error.
            channel = SimNetVariables.GetRudderDirectionOrderChannelID(instance, true);
            if (SimNetVariables.RudderDirectionOrderVarNums.ContainsKey(channel))
            {
                svn = SimNetVariables.RudderDirectionOrderVarNums[channel];
                if (svn != null)
                {
                    // The direction order is always marked valid, unlike the two angles below.
                    svn.SetScaledVal((int)data.DirectionOrder);
                    svn.Valid = true;
                    Touch(svn);
                }
            }

            channel = SimNetVariables.GetRudderAngleOrderChannelID(instance, true);
            if (SimNetVariables.RudderAngleOrderVarNums.ContainsKey(channel))
            {
                svn = SimNetVariables.RudderAngleOrderVarNums[channel];
                if (svn != null)
                {
                    svn.SetScaledVal(data.AngleOrder);
                    // The range test uses svn.Value after SetScaledVal has scaled the raw value.
                    // An out-of-range value is still stored but marked invalid and not touched.
                    if ((svn.Value <= 180) && (svn.Value >= -180))
                    {
                        svn.Valid = true;
                        Touch(svn);
                    }
                    else
                    {
                        svn.Valid = false;
                    }
                }
            }

            channel = SimNetVariables.GetRudderPositionChannelID(instance, true);
            if (SimNetVariables.RudderPositionVarNums.ContainsKey(channel))
            {
                svn = SimNetVariables.RudderPositionVarNums[channel];
                if (svn != null)
                {
                    svn.SetScaledVal(data.Position);

                    if ((svn.Value <= 180) && (svn.Value >= -180))
                    {
                        svn.Valid = true;
                        Touch(svn);
                    }
                    else
                    {
                        svn.Valid = false;
                    }
                }
            }
        }
    }
}
