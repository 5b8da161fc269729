/*
 * Decodes fast-packet NMEA 2000 messages with PGN 129802 into an
 * AISSafetyRelatedBroadcastMessageData and passes it to the AIS handler's UpdateMessage. The text
 * follows the same length-and-encoding scheme as the PGN 129801 decoder but starts five bytes
 * earlier, because there is no sequence, destination or retransmit field.
 */
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.SharedLocalModules.AIS;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn129802 : PgnFn
    {
        public PgnFn129802()
        {
            _Pgn = 129802;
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

            AISSafetyRelatedBroadcastMessageData data = new AISSafetyRelatedBroadcastMessageData();
                
            byte[] dataField = nmeaMessage.data;
            data.AISMessageId = (byte)(dataField[0] & 0x3F);
            data.AISRepeatIndicator = (AISRepeatIndicator)(byte)(dataField[0] >> 6);
            // Built as a signed int from bytes 1 to 4.
            data.SourceID = dataField[1] | dataField[2] << 8 | dataField[3] << 16 | dataField[4] << 24;
            data.AISTransceiverInformation = (AISTransceiverInformation)(byte)((dataField[5] >> 1) & 0x1F);

            // The length at byte 6 includes two header bytes, and byte 7 selects the encoding; 1
            // means one byte per character.
            byte len = dataField[6];
            bool bitFixed = dataField[7] == 0x01;
            if (len > 2)//First 2 bytes is for protocol (bit fixed/variable) and text length
            {
                //variable bit protocol
                char[] safetySafetyRelatedTextChars = new char[len - 2];
                // For example, len 12 gives 10 single-byte characters at offsets 8 to 17, or 5
                // two-byte characters at offsets 8 to 17.
                for (int i = 0; i < (bitFixed ? len - 2 : (len - 2) / 2); i++)
                {
                    if (bitFixed)
                    {
                        safetySafetyRelatedTextChars[i] = dataField[8 + i] != 0xFF ? (char)dataField[8 + i] : ' ';
                    }
                    else
                    {
                        //string is unicode
                        safetySafetyRelatedTextChars[i] = (char)((dataField[8 + 2 * i + 1] << 8) | dataField[8 + 2 * i]);
                    }
                }
                // Unfilled slots stay NUL and are removed before trimming.
                data.SafetyRelatedText = new string(safetySafetyRelatedTextChars).Replace("\0", "").Trim();
            }
            else
            {
                data.SafetyRelatedText = string.Empty;
            }

            handler.UpdateMessage(data);
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }
    }
}
