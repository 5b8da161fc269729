/*
 * Decodes fast-packet NMEA 2000 messages with PGN 129040 into an AISClassBExtPositionReportData,
 * adding cargo type, dimensions, positioning device and a 20-character name to the position
 * fields. It returns early on a PGN mismatch or a disabled AIS handler. The result is stored under
 * the user ID's decimal text. The position fields in bytes 0 to 17 and the heading use the same
 * offsets as the PGN 129039 decoder.
 */
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.SharedLocalModules.AIS;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn129040 : PgnFn
    {
        public PgnFn129040()
        {
            _Pgn = 129040;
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

            AISClassBExtPositionReportData data = new AISClassBExtPositionReportData();
                
            byte[] dataField = nmeaMessage.data;
            data.AISMessageId = (byte)(dataField[0] & 0x3F);
            data.AISRepeatIndicator = (AISRepeatIndicator)(byte)(dataField[0] >> 6);
            data.UserID = (uint)(dataField[1] | dataField[2] << 8 | dataField[3] << 16 | dataField[4] << 24);
            data.Longitude = dataField[5] | dataField[6] << 8 | dataField[7] << 16 | dataField[8] << 24;
            data.Latitude = dataField[9] | dataField[10] << 8 | dataField[11] << 16 | dataField[12] << 24;
            data.AISPositionAccuracy = (AISPositionAccuracy)(byte)(dataField[13] & 0x1);
            data.AISRaimFlag = (AISRaimFlag)(byte)((dataField[13] >> 1) & 0x1);
            // The top 6 bits of byte 13 are the timestamp, from 0 to 63.
            data.Timestamp = (byte)(dataField[13] >> 2);
            data.COG = (ushort)(dataField[14] | dataField[15] << 8);
            data.SOG = (ushort)(dataField[16] | dataField[17] << 8);
            // Bytes 18 and 19 are skipped, and the whole of byte 20 is the cargo type.
            data.ShipCargoType = dataField[20];
            data.TrueHeading = (ushort)(dataField[21] | dataField[22] << 8);
            // Only the upper nibble of byte 23 is used.
            data.AISPositioningDeviceType = (AISPositioningDeviceType)(byte)((dataField[23] >> 4) & 0xF);
            data.ShipLength = (ushort)(dataField[24] | dataField[25] << 8);
            data.ShipBeam = (ushort)(dataField[26] | dataField[27] << 8);
            data.PositionReferencePointFromStarboard = (ushort)(dataField[28] | dataField[29] << 8);
            data.PositionReferencePointAftOfShipsBow = (ushort)(dataField[30] | dataField[31] << 8);
            char[] nameChars = new char[20];
            for (int i = 0; i < 20; i++)
            {
                // Each byte maps straight to a char in the range U+0000 to U+00FF, and 0xFF
                // padding becomes a space so the Trim below removes it.
                nameChars[i] = dataField[32 + i] != 0xFF ? (char)dataField[32 + i] : ' ';
            }
            // NULs are removed and spaces trimmed; for example "AB" followed by eighteen 0xFF
            // bytes gives "AB".
            data.Name = new string(nameChars).Replace("\0", "").Trim();
            data.DTE = (AISDataTerminalEquipment)(byte)(dataField[52] & 0x1);
            // Only the low 5 bits of byte 53 are used.
            data.AISTransceiverInformation = (AISTransceiverInformation)(byte)(dataField[53] & 0x1F);

            handler.UpdateData(data.UserID.ToString(), data);
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }
    }
}
