/*
 * Gives typed access to one spoke record in unmanaged memory: a 24-byte header read as
 * native-order 16-bit fields, followed by 4-bit samples packed two per byte. The caller owns the
 * memory and must keep it valid for the object's lifetime; no access is bounds-checked.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class Spoke : ISpoke
    {
        public const int FirstSampleOffset = 24;

        unsafe private byte* _Spoke;
        unsafe private byte* _Samples;

        unsafe public Spoke(byte* spoke)
        {
            _Spoke = spoke;
            _Samples = spoke + FirstSampleOffset;
        }

        unsafe public void Fill(byte b)
        {
            byte* p = _Samples;

            // Writes NumSamples / 2 whole bytes, so b sets two samples at once. With 512 samples,
            // 256 bytes are written; an odd count leaves the last sample untouched.
            for (int i = NumSamples >> 1; i-- > 0; )
                *p++ = b;
        }

        unsafe public byte Raw(int i)
        {
            return _Spoke[i];
        }

        unsafe public int Sample(int i)
        {
            // Even indices read the low nibble and odd ones the high nibble of byte i / 2, so
            // Sample(5) is the high nibble of byte 2.
            if ((i & 1) == 0)
            {
                return _Samples[i >> 1] & 0x0F;
            }
            else
            {
                return (_Samples[i >> 1] >> 4) & 0x0F;
            }
        }

        unsafe public uint SampleBlock(int i)
        {
            // Blocks are in units of 32-bits or samples *8
            return *((uint*)_Samples + i);
        }

        unsafe public int Length
        {
            get { return *(UInt16*)_Spoke & 0xFFF; }
        }

        unsafe public int ClockSampleLength
        {
            get { return *(UInt16*)(_Spoke + 6); }
        }

        unsafe public int Number
        {
            get { return *(UInt16*)(_Spoke + 8) & 0x1FFF; }
        }

        unsafe public bool GetHeading(out bool trueHeading, out int heading)
        {
            // Bits 0 to 13 hold the heading and bit 14 marks it as true. Bit 15 set means no valid
            // heading, which makes the method return false.
            UInt16 h = *(UInt16*)(_Spoke + 10);

            heading = h & 0x3FFF;
            trueHeading = ((h & 0x4000) != 0);

            return ((h & 0x8000) == 0);
        }

        /// <summary>
        /// Setting bit 14 and clearing bit 15 makes GetHeading return true afterwards. The heading
        /// must fit in 14 bits, or it spills into the flag bits.
        /// </summary>
        unsafe public void SetTrueHeading(int heading)
        {
            *(UInt16*)(_Spoke + 10) = (UInt16)(0x4000 | heading);
        }

        unsafe public int Range
        {
            // Product of the 16-bit value at offset 6 and twice the one at offset 12: values of 10
            // and 50 give 10 × 100 = 1000.
            get { return (*(UInt16*)(_Spoke + 6) * (*(UInt16*)(_Spoke + 12) << 1)); }
        }

        unsafe public int NumSamples
        {
            get { return *(UInt16*)(_Spoke + 4) & 0xFFF; }
        }
    }
}
