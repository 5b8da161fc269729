/*
 * Decodes NMEA 2000 PGN 129283 frames into a Pgn129283Data record; encoding, data setting and
 * acknowledgement are left empty.
 */
using System;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.Components;
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class Pgn129283Data
    {
        public byte SID;
        public SatDataMode Mode;
        public XTEMode XTEMode;
        public NavigationTerminated NavigationTerminated;
        public Int32 XTE;
    }

    public class PgnFn129283 : PgnFn
    {
        public PgnFn129283()
        {
            _Pgn = (UInt32)PGNNumber.PGN129283;
            _Override = false;
            _UpdatePeriod = 1000; //recommended for crosstrack error 1000 ms
            _IsFastPacket = true;
            _IsSingleFrame = true;
        }

        public override void PgnDecodeFn(NmeaMessage nmeaMessage)
        {
            // Frames for other PGNs are ignored, as are frames with fewer than the six bytes
            // needed for the last field.
            if (nmeaMessage.PGN != _Pgn)
                return;
 
            Pgn129283Data pgnData = new Pgn129283Data();

            //decode data
            byte[] data = nmeaMessage.data;
            if (data == null || data.Length < 6)
                return;
            // Byte 1 packs two fields: the low nibble is the XTE mode and the top two bits are the
            // terminated flag; for example, 0xC3 gives mode 3 and terminated 3.
            pgnData.XTEMode = (XTEMode)(byte)((data[1] & 0x0F));
            pgnData.NavigationTerminated = (NavigationTerminated)(byte)((data[1] & 0xC0) >> 6);
            // XTE is a little-endian signed 32-bit value in bytes 2 to 5; shifting byte 5 into the
            // top bits carries its sign.
            pgnData.XTE = ((data[5] << 24) | (data[4] << 16) | (data[3] << 8) | (data[2]));
        }

        public override void PgnEncodeFn(byte sid)
        {
            //not required
        }

        public override void PgnSetDataFn(NmeaMessage message)
        {
            //not required
       }

        public override void PgnAckFn(byte sid)
        {
            //not required
        }
    }
}
