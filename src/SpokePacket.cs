/*
 * Presents a spoke packet through ISpokeCollection. The spoke count is byte 5, and the spokes are
 * laid out back to back from byte 8. SetPointer must be called before NumSpokes or Spoke, because
 * both depend on the pointer and on the spoke table it builds. VesselPosition is only stored here
 * and is never read from the packet.
 */
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Wraps a byte array in ISpokeCollection API.
    /// Can be used for CloneSpoke I/O
    /// </summary> 
    public unsafe class SpokePacket : ISpokeCollection
    {
        public const int NumSpokesOffset = 5;
        public const int FirstSpokeOffset = 8;

        private byte* _Packet;
        private byte[] _Array;
        private Spoke[] _Spokes;
        private GlobePoint _VesselPosition;
        
        public static int GetNumSpokes(byte[] packet)
        {
            // This reads the same count byte from a managed array, so no pointer is needed; the
            // count is one byte, so it is at most 255.
            return packet[NumSpokesOffset];
        }

        public SpokePacket(byte[] packet)
        {
            _Array = packet;
        }

        public byte[] GetArray()
        {
            return _Array;
        }

        public void SetPointer(byte* packet)
        {
            // The pointer is kept because NumSpokes reads through it on every call, so it must
            // stay valid while NumSpokes is used.
            _Packet = packet;
            
            int numSpokes = NumSpokes;
            _Spokes = new Spoke[numSpokes];
            byte* spokePtr = packet + FirstSpokeOffset;
            for (int i = 0; i < numSpokes; i++)
            {
                Spoke spoke = new Spoke(spokePtr);
                _Spokes[i] = spoke;
                // Each spoke's Length moves to the next spoke's start, so spokes must be
                // contiguous.
                spokePtr += spoke.Length;
            }
        }

        public int NumSpokes
        {
            get
            {
                return *(_Packet + NumSpokesOffset);
            }
        }

        public ISpoke Spoke(int i)
        {
            // An index outside 0 to NumSpokes - 1 throws IndexOutOfRangeException.
            return _Spokes[i];
        }

        public GlobePoint VesselPosition
        {
            get
            {
                return _VesselPosition;
            }

            set
            {
                _VesselPosition = value;
            }
        }
    }
}
