/*
 * Holds the fields of an addressed binary AIS message. The constructor sets the inherited message
 * ID to 6 and the total bit count to 1008, and BinaryData carries the payload bytes.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISBinaryAddressedMessageData: AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public int UserID;
        public byte SequenceNumber;
        public UInt32 DestinationID;
        public AISRetransmitFlag Retransmitted;
        public AISTransceiverInformation AISTransceiverInformation;
        public byte Spare;
        public UInt32 NumberOfBitsInBinaryDataField;
        public byte[] BinaryData;

        public AISBinaryAddressedMessageData() 
        {
            _MessageID = 6;
            _TotalNumberOfBits = 1008;
        }
    }
}
