/*
 * Holds the fields of a broadcast safety-related text message; the constructor sets the inherited
 * message ID to 14 and the total bit count to 1008.
 */
namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISSafetyRelatedBroadcastMessageData : AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public int SourceID;
        public byte Spare;
        public string SafetyRelatedText;                    // 968 bits
        public AISTransceiverInformation AISTransceiverInformation;

        public AISSafetyRelatedBroadcastMessageData()
        {
            _MessageID = 14;
            _TotalNumberOfBits = 1008;
        }
    }
}
