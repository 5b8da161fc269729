/*
 * Decodes fast-packet NMEA 2000 messages with PGN 129039 into an AISClassBPositionReportData and
 * hands it to the shared AIS handler. The handler is keyed by the user ID's decimal text. It does
 * nothing when the PGN differs or the handler is disabled. Bytes 0 to 22 use the same offsets and
 * bit packing as the PGN 129038 decoder.
 */
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.SharedLocalModules.AIS;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn129039 : PgnFn
    {
        public PgnFn129039()
        {
            _Pgn = 129039;
            _Override = false;
            _UpdatePeriod = 10;
            _IsFastPacket = true;
            _IsSingleFrame = false;
        }

        public override void PgnDecodeFn(NmeaMessage nmeaMessage)
        {
            if (nmeaMessage.PGN == _Pgn)
            {
                AISHandler handler = SharedModuleManager.AISHandler;
                if (!handler.Enabled)
                {
                    return;
                }

                AISClassBPositionReportData data = new AISClassBPositionReportData();
                
                byte[] dataField = nmeaMessage.data;
                // The low 6 bits are the message ID and the top 2 bits are the repeat indicator.
                data.AISMessageId = (byte)(dataField[0] & 0x3F);
                data.AISRepeatIndicator = (AISRepeatIndicator)(byte)(dataField[0] >> 6);
                data.UserID = (uint)(dataField[1] | dataField[2] << 8 | dataField[3] << 16 | dataField[4] << 24);
                data.Longitude = dataField[5] | dataField[6] << 8 | dataField[7] << 16 | dataField[8] << 24;
                data.Latitude = dataField[9] | dataField[10] << 8 | dataField[11] << 16 | dataField[12] << 24;
                data.AISPositionAccuracy = (AISPositionAccuracy)(byte)(dataField[13] & 0x1);
                data.AISRaimFlag = (AISRaimFlag)(byte)((dataField[13] >> 1) & 0x1);
                // Bit 0 of byte 13 is accuracy, bit 1 is RAIM and the remaining 6 bits are the
                // timestamp.
                data.Timestamp = (byte)(dataField[13] >> 2);
                data.COG = (ushort)(dataField[14] | dataField[15] << 8);
                data.SOG = (ushort)(dataField[16] | dataField[17] << 8);
                // Three bytes give 19 bits here: the low 3 bits of byte 20 are the top of the
                // value, and the other 5 bits are read on the next line.
                data.CommunicationState = (uint)(dataField[18] | dataField[19] << 8 | (dataField[20] & 0x7) << 16);
                data.AISTransceiverInformation = (AISTransceiverInformation)(byte)(dataField[20] >> 3);
                data.TrueHeading = (ushort)(dataField[21] | dataField[22] << 8);
                // Only bit 0 of byte 25 is decoded, and bytes 23 and 24 are not read.
                data.AISCommunicationStateSelectorFlag = (AISCommunicationStateSelectorFlag)(byte)(dataField[25] & 0x1);

                // The same key form, the user ID as a string, is used by the other position and
                // static decoders.
                handler.UpdateData(data.UserID.ToString(), data);
            }
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }
    }
}
