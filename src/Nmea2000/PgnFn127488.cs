/*
 * Decodes single-frame PGN 127488 messages into a reused Pgn127488Data and pushes each value into
 * the shared SimNet variable for that engine instance. A value at or near the top of its raw range
 * marks its variable invalid, and only valid values are touched. Encode, set-data and ack are
 * no-ops, so this handler only receives.
 */
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn127488 : PgnFn
    {
        Pgn127488Data _Data;

        /// <summary>
        /// Configures the base PgnFn as a single-frame, non-fast-packet handler with no override
        /// and an update period of 50.
        /// </summary>
        public PgnFn127488()
        {
            _Pgn = 127488;
            _Override = false;
            _UpdatePeriod = 50;
            _IsFastPacket = false;
            _IsSingleFrame = true;

            _Data = new Pgn127488Data();
        }

        public override void PgnDecodeFn(NmeaMessage msg)
        {
            // Messages for any other PGN return early, so this decoder can be handed every
            // incoming message safely.
            if (msg.PGN != _Pgn)
                return;

            // Byte 0 carries the engine instance, which later selects which engine's variables get
            // updated.
            _Data.Instance = msg.data[0];
            // Multi-byte fields are little-endian. For example, data[1]=0x10 and data[2]=0x27 give
            // 0x2710 = 10000 raw, which is scaled later by SetScaledVal.
            _Data.EngineSpeed = (ushort)((msg.data[2] << 8) | msg.data[1]);
            _Data.EngineBoostPressure = (ushort)((msg.data[4] << 8) | msg.data[3]);
            _Data.EngineTiltTrim = msg.data[5];

            Update(_Data);

        }

        public override void PgnEncodeFn(byte sid)
        {
            // Don't encode this PGN
        }

        public override void PgnSetDataFn(NmeaMessage message)
        {
            // Don't set this PGN
        }

        public override void PgnAckFn(byte sid)
        {
            // Don't ack this PGN.
        }

        private void Update(Pgn127488Data data)
        {
            string channelId;
            byte instance = data.Instance;
            
            instance = data.Instance;
            // The channel ID comes from the engine instance, so engines 0 and 1 write to different
            // variables in the shared dictionaries.
            channelId = SimNetVariables.GetEngineSpeedChannelID(instance, true);
            SimVarNumMultyInstance engineSpeed = SimNetVariables.EngineSpeedVarNums[channelId];
            if (engineSpeed != null)
            {
                engineSpeed.SetScaledVal(data.EngineSpeed);
                // Raw 65533 to 65535 mark the reading invalid. The value is still stored but not
                // touched, while 65532 and below are valid.
                if (data.EngineSpeed > 65532)
                    engineSpeed.Valid = false;
                else
                {
                    engineSpeed.Valid = true;
                    Touch(engineSpeed);
                }
            }

            channelId = SimNetVariables.GetEngineBoostPressureChannelID(instance, true);
            SimVarNumMultyInstance engineBoost = SimNetVariables.EngineBoostPressureVarNums[channelId];
            if (engineBoost != null)
            {
                engineBoost.SetScaledVal(data.EngineBoostPressure);
                if (data.EngineBoostPressure > 65532)
                    engineBoost.Valid = false;
                else
                {
                    engineBoost.Valid = true;
                    Touch(engineBoost);
                }
            }

            channelId = SimNetVariables.GetEngineTiltTrimChannelID(instance, true);
            SimVarNumMultyInstance tiltTrim = SimNetVariables.EngineTiltTrimVarNums[channelId];
            if (tiltTrim != null)
            {
                // The tilt/trim byte is read as signed, so 0xFF becomes -1. Since a signed byte
                // tops out at 127, only raw 125 to 127 (0x7D to 0x7F) are flagged invalid.
                tiltTrim.SetScaledVal((sbyte)data.EngineTiltTrim);
                if ((sbyte)data.EngineTiltTrim > 124)
                    tiltTrim.Valid = false;
                else
                {
                    tiltTrim.Valid = true;
                    Touch(tiltTrim);
                }
            }
        }
    }
}
