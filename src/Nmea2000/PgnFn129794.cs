/*
 * Decodes fast-packet NMEA 2000 messages with PGN 129794 into an
 * AISClassAStaticAndVoyageRelatedData and stores it in the shared AIS handler under the user ID's
 * decimal text. The ID fields come first, then three fixed-width text fields (call sign, name and
 * destination). Dimension, arrival and draft values are read as little-endian integers, and two
 * trailing bytes hold packed bit fields. Processing stops early on a PGN mismatch or a disabled
 * handler.
 */
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.SharedLocalModules.AIS;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn129794 : PgnFn
    {
        public PgnFn129794()
        {
            _Pgn = 129794;
            _Override = false;
            _UpdatePeriod = 10;
            _IsFastPacket = true;
            _IsSingleFrame = false;
        }

        public override void PgnDecodeFn(NmeaMessage nmeaMessage)
        {
            if (nmeaMessage.PGN != _Pgn) return;

            AISHandler handler = SharedModuleManager.AISHandler;
            if (!handler.Enabled) return;

            AISClassAStaticAndVoyageRelatedData data = new AISClassAStaticAndVoyageRelatedData();
                
            byte[] dataField = nmeaMessage.data;
            data.AISMessageId = (byte)(dataField[0] & 0x3F);
            data.AISRepeatIndicator = (AISRepeatIndicator)(byte)(dataField[0] >> 6);
            data.UserID = (uint)(dataField[1] | dataField[2] << 8 | dataField[3] << 16 | dataField[4] << 24);
            // Bytes 5 to 8 are assembled little-endian and cast to uint.
            data.IMO = (uint)(dataField[5] | dataField[6] << 8 | dataField[7] << 16 | dataField[8] << 24);
            char[] callSignChars = new char[7];
            // The call sign occupies bytes 9 to 15, with 0xFF padding turned into spaces.
            for (int i = 0; i < 7; i++) { callSignChars[i] = dataField[9 + i] != 0xFF ? (char)dataField[9 + i] : ' '; }
            // NULs are removed, then surrounding spaces are trimmed.
            data.CallSign = new string(callSignChars).Replace("\0", "").Trim();
            char[] nameChars = new char[20];
            // The name is 20 bytes at offsets 16 to 35 and follows the call sign directly.
            for (int i = 0; i < 20; i++) { nameChars[i] = dataField[16 + i] != 0xFF ? (char)dataField[16 + i] : ' '; }
            data.Name = new string(nameChars).Replace("\0", "").Trim();
            data.ShipCargoType = dataField[36];
            data.ShipLength = (ushort)(dataField[37] | dataField[38] << 8);
            data.ShipBeam = (ushort)(dataField[39] | dataField[40] << 8);
            data.PositionReferencePointFromStarboard = (ushort)(dataField[41] | dataField[42] << 8);
            data.PositionReferencePointAftOfShipsBow = (ushort)(dataField[43] | dataField[44] << 8);
            // Arrival date and time are kept as raw integers, 2 bytes and 4 bytes.
            data.EstimatedDateOfArrival = (ushort)(dataField[45] | dataField[46] << 8);
            data.EstimatedTimeOfArrival = (uint)(dataField[47] | dataField[48] << 8 | dataField[49] << 16 | dataField[50] << 24);
            data.Draft = (ushort)(dataField[51] | dataField[52] << 8);
            char[] destChars = new char[20];
            // The destination is 20 bytes at offsets 53 to 72, cleaned the same way as the name.
            for (int i = 0; i < 20; i++) { destChars[i] = dataField[53 + i] != 0xFF ? (char)dataField[53 + i] : ' '; }
            data.Destination = new string(destChars).Replace("\0", "").Trim();
            // Byte 73 packs the version in bits 0 and 1, the device type in bits 2 to 5 and DTE in
            // bit 6.
            data.AISVersion = (AISVersion)(byte)(dataField[73] & 0x3);
            data.AISPositioningDeviceType = (AISPositioningDeviceType)(byte)((dataField[73] >> 2) & 0xF);
            data.DTE = (AISDataTerminalEquipment)(byte)((dataField[73] >> 6) & 0x1);
            // Only the low 5 bits of byte 74 are used.
            data.AISTransceiverInformation = (AISTransceiverInformation)(byte)(dataField[74] & 0x1F);

            handler.UpdateData(data.UserID.ToString(), data);
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }
    }
}
