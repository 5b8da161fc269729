/*
 * Holds the fields of an addressed safety-related AIS message: source, destination, sequence
 * number and text. The constructor sets the inherited message ID to 12 and the bit count to 1008.
 */
namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISSafetyRelatedAddressedMessageData : AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public int SourceID;
        public byte SequenceNumber;
        public int DestinationID;
        public byte Retransmitted;
        public byte Spare;
        public string SafetyRelatedText;
        public AISTransceiverInformation AISTransceiverInformation;

        public AISSafetyRelatedAddressedMessageData()
        {
            _MessageID = 12;
            _TotalNumberOfBits = 1008;
        }
    }
}
