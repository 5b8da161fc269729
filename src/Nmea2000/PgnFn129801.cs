/*
 * Decodes fast-packet NMEA 2000 messages with PGN 129801 into an
 * AISSafetyRelatedAddressedMessageData. The text may be one byte per character or two-byte
 * little-endian. Unlike the position decoders, the result goes to the handler's UpdateMessage
 * without a key.
 */
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.SharedLocalModules.AIS;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn129801 : PgnFn
    {
        public PgnFn129801()
        {
            _Pgn = 129801;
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

            AISSafetyRelatedAddressedMessageData data = new AISSafetyRelatedAddressedMessageData();
                
            byte[] dataField = nmeaMessage.data;
            data.AISMessageId = (byte)(dataField[0] & 0x3F);
            data.AISRepeatIndicator = (AISRepeatIndicator)(byte)(dataField[0] >> 6);
            // Source and destination IDs are signed int expressions; byte 5 packs the transceiver
            // information in bits 1 to 5 and the sequence number in bits 6 and 7.
            data.SourceID = dataField[1] | dataField[2] << 8 | dataField[3] << 16 | dataField[4] << 24;
            data.AISTransceiverInformation = (AISTransceiverInformation)(byte)((dataField[5] >> 1) & 0x1F);
            data.SequenceNumber = (byte)((dataField[5] >> 6 & 0x3));
            data.DestinationID = dataField[6] | dataField[7] << 8 | dataField[8] << 16 | dataField[9] << 24;
            data.Retransmitted = (byte)((dataField[10] >> 6) & 0x1);

            // The length at byte 11 counts two header bytes, so the text is len - 2 bytes long.
            byte len = dataField[11];
            // A value of 1 in byte 12 selects one byte per character; any other value selects two
            // bytes per character.
            bool bitFixed = dataField[12] == 0x01;
            if (len > 2)//First 2 bytes is for protocol (bit fixed/variable) and text length
            {
                //variable bit protocol
                char[] safetySafetyRelatedTextChars = new char[len - 2];
                // The loop reads len - 2 single-byte characters or (len - 2) / 2 two-byte
                // characters; for example len 8 gives 6 or 3 characters.
                for (int i = 0; i < (bitFixed ? len - 2 : (len - 2) / 2); i++)
                {
                    if (bitFixed)
                    {
                        safetySafetyRelatedTextChars[i] = dataField[13 + i] != 0xFF ? (char)dataField[13 + i] : ' ';
                    }
                    else
                    {
                        //string is unicode
                        safetySafetyRelatedTextChars[i] = (char)((dataField[13 + 2 * i + 1] << 8) | dataField[13 + 2 * i]);
                    }
                }
                // In two-byte mode the unused half of the array stays '\0', and Replace drops
                // those slots.
                data.SafetyRelatedText = new string(safetySafetyRelatedTextChars).Replace("\0", "").Trim();
            }
            else
            {
                // A length of 2 or less means there is no text.
                data.SafetyRelatedText = string.Empty;
            }

            handler.UpdateMessage(data);
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }
    }
}
