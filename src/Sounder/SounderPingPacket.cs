/*
 * Parses a sounder ping packet from a byte array. The constructor marshals the first 8 bytes into
 * the packet header and copies the rest into a working buffer. FillPingData walks that buffer with
 * a running offset. For each ping it marshals a 16-byte header, an 8-byte details block and a
 * 76-byte fish block, extracts six fish entries and copies the sample bytes. Pings sit back to
 * back, so each ping's sample length decides where the next one starts.
 */
using System;
using Torrimex.Navsuite.SounderCommon;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder
{
    public class SounderPingPacket
    {
        private PingPacketHeader _Header;       //data header in the packet
        private byte[] _RawData;                //whole data from the packet
        private PingData[] _Pings;              //array of pings

        //currently these values are all constant
        private const byte _HeaderLength = 8;
        private const byte _PingHeaderLength = 16;
        private const byte _PingDetailsLength = 8;
        private const byte _FishDetailsLength = 76;
        private const byte _NumOfFish = 6;
        private const byte _FishOffset = 12;
        
        /// <summary>
        /// The ping count comes from the header. If the buffer holds fewer pings than that count, a
        /// copy call throws partway through.
        /// </summary>
        private void FillPingData()
        {
            _Pings = new PingData[_Header.NumPings];
            int i = 0;
            
            //for each ping get the header etc.
            for (int p = 0; p < _Header.NumPings; p++)
            {
                // Each block goes through a temporary unmanaged buffer: allocate it, copy the
                // fixed byte count, convert to the struct, then free it.
                IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(PingHeader)));
                Marshal.Copy(_RawData, i, ptr, _PingHeaderLength);
                _Pings[p].PingHeader = (PingHeader)Marshal.PtrToStructure(ptr, typeof(PingHeader));
                Marshal.FreeCoTaskMem(ptr);
                i += _PingHeaderLength;
                
                //ping data
                ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(PingDetails)));
                Marshal.Copy(_RawData, i, ptr, _PingDetailsLength);
                _Pings[p].PingDetails = (PingDetails)Marshal.PtrToStructure(ptr, typeof(PingDetails));
                Marshal.FreeCoTaskMem(ptr);
                i += _PingDetailsLength;

                //fish details (fish + padding)
                ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(FishDetails)));
                Marshal.Copy(_RawData, i, ptr, _FishDetailsLength);
                _Pings[p].FishDetails = (FishDetails)Marshal.PtrToStructure(ptr, typeof(FishDetails));
                Marshal.FreeCoTaskMem(ptr);
                i += _FishDetailsLength;

                //fill in fish data
                _Pings[p].Fish = new Fish[_NumOfFish];
                byte fi = 0;
                // Six 12-byte entries are read from the start of the fish block, using 72 of its
                // 76 bytes. Only depth and size are kept from each.
                for (int f = 0; f < _NumOfFish; f++)
                {
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(FishEx)));
                    Marshal.Copy(_Pings[p].FishDetails.Fish, fi, ptr, _FishOffset);
                    FishEx fe = (FishEx)Marshal.PtrToStructure(ptr, typeof(FishEx));
                    Marshal.FreeCoTaskMem(ptr);

                    _Pings[p].Fish[f]._Depth = fe.Depth;
                    _Pings[p].Fish[f]._Size = (int)fe.FishSize;
                    fi += _FishOffset;
                }
                //ping raw data
                int dataSize = _Pings[p].PingHeader.NumberOfSamples * _Pings[p].PingDetails.BitsPerSample / 8;
                // Sample bytes equal samples times bits per sample divided by 8. For example, 400
                // samples give 400 bytes at 8 bits and 200 at 4 bits. The offset then moves past
                // them to the next ping.
                _Pings[p].pData = new byte[dataSize];
                Buffer.BlockCopy(_RawData, i, _Pings[p].pData, 0, dataSize);
                i += dataSize;
            }
        }

        public short Version
        {
            get { return _Header.Version; }
        }
        public short ServerID
        {
            get { return _Header.ServerID; }
        }
        public byte NetworkByteOrder
        {
            get { return _Header.NetworkByteOrder; }
        }
        public byte NumberOfPings
        {
            get { return _Header.NumPings; }
        }
        /// <summary>
        /// i must be below NumberOfPings, or the array access throws.
        /// </summary>
        public PingData Ping (int i)
        {
            return _Pings[i];
        }

        /// <summary>
        /// Creates SounderPingPacket. It is best to use this method for creating the class.
        /// </summary>
        /// <param name="data">byte array of sounder ping packet</param>
        public SounderPingPacket(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("SounderPingPacket", "SounderPingPacket is empty.");

            //header of the ping
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(PingPacketHeader)));
            // Data shorter than 8 bytes makes this copy throw before any ping is parsed.
            Marshal.Copy(data, 0, ptr, _HeaderLength);
            _Header = (PingPacketHeader)Marshal.PtrToStructure(ptr, typeof(PingPacketHeader));
            Marshal.FreeCoTaskMem(ptr);

            
            //actual data
            int sz = data.Length - _HeaderLength;
            _RawData = new byte[sz];
            Buffer.BlockCopy(data, _HeaderLength, _RawData, 0, sz);
               
            //pings
            FillPingData();
        }
    }
}
