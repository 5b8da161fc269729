/*
 * Decodes fast-packet NMEA 2000 messages with PGN 129795 into an AISBinaryAddressedMessageData,
 * including a variable-length binary payload, and stores it under the sender's user ID. It returns
 * at once when the PGN differs or the AIS handler is disabled.
 */
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.SharedLocalModules.AIS;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn129795 : PgnFn
    {
        public PgnFn129795()
        {
            _Pgn = 129795;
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

            AISBinaryAddressedMessageData data = new AISBinaryAddressedMessageData();
                
            byte[] dataField = nmeaMessage.data;
            data.AISMessageId = (byte)(dataField[0] & 0x3F);
            data.AISRepeatIndicator = (AISRepeatIndicator)(byte)(dataField[0] >> 6);
            // No uint cast is used here, so the ID is a signed int expression.
            data.UserID = dataField[1] | dataField[2] << 8 | dataField[3] << 16 | dataField[4] << 24;
            // Byte 5 packs the transceiver information in bits 1 to 5 and the sequence number in
            // bits 6 and 7.
            data.AISTransceiverInformation = (AISTransceiverInformation)(byte)((dataField[5] >> 1) & 0x1F);
            // Shifts bind tighter than &, so this is (byte >> 6) & 3.
            data.SequenceNumber = (byte)((dataField[5] >> 6 & 0x3));
            data.DestinationID = (uint)(dataField[6] | dataField[7] << 8 | dataField[8] << 16 | dataField[9] << 24);
            // Only bit 6 of byte 10 is read.
            data.Retransmitted = (AISRetransmitFlag)(byte)((dataField[10] >> 6) & 0x1);
            data.NumberOfBitsInBinaryDataField = (uint)(dataField[11] | (dataField[12] << 8));

            int numberOfBits = (int)data.NumberOfBitsInBinaryDataField;
            // The bit count is rounded up to whole bytes: 13 bits gives 2 bytes, 16 bits gives 2
            // bytes, and 0 bits gives an empty array.
            int len = (numberOfBits % 8 == 0) ? numberOfBits / 8 : (numberOfBits / 8) + 1;
            byte[] bits = new byte[len];
            // The payload starts at byte 13; BlockCopy throws if the message holds fewer than 13 +
            // len bytes.
            System.Buffer.BlockCopy(dataField, 13, bits, 0, len);
            data.BinaryData = bits;

            handler.UpdateData(data.UserID.ToString(), data);
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }
    }
}
