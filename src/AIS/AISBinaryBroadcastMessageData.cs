/*
 * Holds the fields of a broadcast binary AIS message; the constructor sets the inherited message
 * ID to 8 and the bit count to 1008.
 */
namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISBinaryBroadcastMessageData : AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public int SourceID;
        public byte Spare;
        public byte[] BinaryData;


        public AISBinaryBroadcastMessageData()
        {
            _MessageID = 8;
            _TotalNumberOfBits = 1008;
        }
    }
}
