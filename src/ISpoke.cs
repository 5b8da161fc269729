namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This interface provides access to a spoke of data coming from the radar spoke packet. These spokes of
    /// data are buffered up so that it is possible to operate on them for noise filtering and the like
    /// </summary>
    public interface ISpoke
    {
        /// <summary>
        /// Fill the entire spoke with a single byte value of data
        /// </summary>
        /// <param name="b">Byte value to fill the spoke array with</param>
        void Fill(byte b);

        /// <summary>
        /// Retrieves a raw byte value from ther spoke at the given offset
        /// </summary>
        /// <param name="i">Offset into the spoke array to retrieve</param>
        /// <returns></returns>
        byte Raw(int i);

        /// <summary>
        /// Gets the Length of the entire spoke list of raw bytes
        /// </summary>
        int Length { get;}

        /// <summary>
        /// This valutes used to be the currently received 0-255 spoke number, but these days its essentially a redundant field
        /// There is a number at the start of the spoke that I can't account for yet
        /// </summary>
        int Number { get; }


        /// <summary>
        /// Both out parameters are always assigned, as C# requires before return; trueHeading flags
        /// whether heading is a true heading. The bool result is separate from those outputs.
        /// </summary>
        bool GetHeading(out bool trueHeading, out int heading);

        /// <summary>
        /// Stores a heading marked as true. Range below counts 512ths, so 256 is half a unit and
        /// 1024 is two; Sample returns 12-bit values, 0-4095.
        /// </summary>
        void SetTrueHeading(int heading);

        /// <summary>
        /// Gets the range value in 512ths for this spoke
        /// </summary>
        int Range { get; }

        /// <summary>
        /// Gets the number of actually populated samples
        /// </summary>
        int NumSamples { get; }

        /// <summary>
        /// Gets the actual sample data as 12 bit quantity. For this the Length field should be 256 elements
        /// </summary>
        /// <param name="i">The offset into the sample array</param>
        /// <returns></returns>
        int Sample(int i);

        /// <summary>
        /// Used by detector averagers to block get 32 upper 4 bit samples
        /// </summary>
        /// <param name="k">The blockoffset to use to index samples</param>
        /// <returns></returns>
        uint SampleBlock(int k);
    }
}
