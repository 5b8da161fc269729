/*
 * Decodes single-frame NMEA 2000 transmission parameter messages (PGN 127493) into a reused
 * Pgn127493Data record and copies each field into the SimNet variable registered for that
 * transmission instance. PgnDecodeFn parses the bytes and then calls Update. Fields whose channel
 * has no registered variable are skipped without error. The encode, set-data and acknowledge
 * overrides have empty bodies, so only decoding has an effect.
 */
using System;
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn127493 : PgnFn
    {
        /// <summary>
        /// Holds the latest decoded message; each decode overwrites all of its fields before Update
        /// reads them.
        /// </summary>
        private Pgn127493Data _Data;

        public PgnFn127493()
        {
            _Pgn = 127493;
            _Override = false;
            _UpdatePeriod = 100;
            _IsFastPacket = false;
            _IsSingleFrame = true;
            _Data = new Pgn127493Data();
        }

        public override void PgnDecodeFn(NmeaMessage msg)
        {
            
            // Messages for other PGNs are ignored, leaving _Data and the variables unchanged.
            if (msg.PGN != _Pgn)
                return;

            _Data.Instance = msg.data[0];
            // Only the two low bits carry the gear, so a byte of 0xFD yields 1.
            _Data.TransmissionGear = (byte)(msg.data[1] & 0x03);
            // Pressure and temperature are 16-bit little-endian: data[2]=0x10 and data[3]=0x27
            // give 0x2710 = 10000.
            _Data.TransmissionOilPressure = (msg.data[3] << 8) | (msg.data[2]);
            _Data.TransmissionOilTemp = (msg.data[5] << 8) | (msg.data[4]);
            // The byte is cast directly, so a value with no named TransmissionStatusEnum member is
            // kept as its number.
            _Data.TransmissionStatus = (TransmissionStatusEnum)(msg.data[6]);
            Update(_Data);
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
        
        private void Update(Pgn127493Data data) 
        {
            byte instance = data.Instance;
            
            SimVarNumMultyInstance instanceVar;
            string svChannelID;

            // Each value is looked up by a channel ID built from the instance byte; if that ID is
            // not in the matching dictionary, the value is skipped and the variable is not marked
            // valid.
            svChannelID = SimNetVariables.GetTransmissionGearChannelID(instance, true);
            instanceVar = SimNetVariables.TransmissionGearVarNums.ContainsKey(svChannelID) ? SimNetVariables.TransmissionGearVarNums[svChannelID] : null;
            if (instanceVar != null)
            {
                instanceVar.SetScaledVal(data.TransmissionGear);
                instanceVar.Valid = true;
                Touch(instanceVar);
            }
            
            svChannelID = SimNetVariables.GetTransmissionOilPressureChannelID(instance, true);
            instanceVar = SimNetVariables.TransmissionOilPressureVarNums.ContainsKey(svChannelID) ? SimNetVariables.TransmissionOilPressureVarNums[svChannelID] : null;
            if (instanceVar != null)
            {
                instanceVar.SetScaledVal(data.TransmissionOilPressure);
                instanceVar.Valid = true;
                Touch(instanceVar);
            }
            
            svChannelID = SimNetVariables.GetTransmissionOilTempChannelID(instance, true);
            instanceVar = SimNetVariables.TransmissionOilTempVarNums.ContainsKey(svChannelID) ? SimNetVariables.TransmissionOilTempVarNums[svChannelID] : null;
            if (instanceVar != null)
            {
                // Temperature bypasses SetScaledVal: the raw count divided by the variable's Scale
                // is taken as kelvin and stored converted to Celsius.
                instanceVar.Value = Geo.Temperature.Kelvin(data.TransmissionOilTemp / instanceVar.Scale).InCelsius;
                instanceVar.Valid = true;
                Touch(instanceVar);
            }
            
            svChannelID = SimNetVariables.GetTransmissionStatusChannelID(instance, true);
            instanceVar = SimNetVariables.TransmissionStatusVarNums.ContainsKey(svChannelID) ? SimNetVariables.TransmissionStatusVarNums[svChannelID] : null;
            if (instanceVar != null)
            {
                instanceVar.SetScaledVal((int)data.TransmissionStatus);
                instanceVar.Valid = true;
                Touch(instanceVar);
            }
        }
    }

    public struct Pgn127493Data : IInstance
    {
        private byte _TransmissionInstance;
        public byte TransmissionGear;
        public Int32 TransmissionOilPressure;
        public Int32 TransmissionOilTemp;
        public TransmissionStatusEnum TransmissionStatus;
        public byte Instance { get {return _TransmissionInstance;} set {_TransmissionInstance = value;} }
    } 
}
