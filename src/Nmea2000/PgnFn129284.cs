/*
 * Decodes NMEA 2000 PGN 129284 navigation-data frames into a Pgn129284Data record; only decoding
 * is implemented, and the other PGN operations are empty.
 */
using System;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.Components;
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class Pgn129284Data
    {
        public byte SID;
        public Int32 DistToWpt;
        public CourseBrgRef CrsBrgMode;
        public PerpendicularCrossed PerpendicularCrossed;
        public ArrivalCircleEntered ArrivalCircleEntered;
        public CalculationType CalcType;
        public int ETATimeInSec;
        public int ETATimeInDays;
        public Int16 BrgOrgToDest;
        public Int16 BrgPosToDest;
        public int NumOfOrgWpt;
        public int NumOfDestWpt;
        public int DestLon;
        public int DestLat;
        public Int16 WaypointClosingVelosity;
    }

    public class PgnFn129284 : PgnFn
    {
        public PgnFn129284()
        {
            _Pgn = (UInt32)PGNNumber.PGN129284;
            _Override = false;
            _UpdatePeriod = 1000;
            _IsFastPacket = true;
            _IsSingleFrame = true;
        }

        public override void PgnDecodeFn(NmeaMessage nmeaMessage)
        {
            if (nmeaMessage.PGN != _Pgn)
                return;
 
            Pgn129284Data pgnData = new Pgn129284Data();
            
            //decode data
            byte[]data = nmeaMessage.data;
            // The last field read ends at byte 33, so frames shorter than 34 bytes are dropped
            // before any indexing.
            if (data == null || data.Length < 34)
                return;
            // Byte 5 holds four 2-bit fields, from the low bits to the high bits; for example,
            // 0x9C splits into bearing reference 0, perpendicular crossed 3, arrival circle 1 and
            // calculation type 2.
            pgnData.CrsBrgMode = (CourseBrgRef)(byte)(data[5] & 0x03);
            pgnData.PerpendicularCrossed = (PerpendicularCrossed)(byte)((data[5] & 0x0C) >> 2);
            pgnData.ArrivalCircleEntered = (ArrivalCircleEntered)(byte)((data[5] & 0x30) >> 4);
            pgnData.CalcType = (CalculationType)(byte)((data[5] & 0xC0) >> 6);
            // Multi-byte fields are little-endian: the lowest byte comes first, and each higher
            // byte is shifted eight bits further.
            pgnData.ETATimeInSec = ((data[9] << 24) | (data[8] << 16) | (data[7] << 8) | (data[6]));
            pgnData.ETATimeInDays = ((data[13] << 24) | (data[12] << 16) | (data[11] << 8) | (data[10]));
            // Bearings are 16-bit values; the Int16 cast turns values above 0x7FFF negative.
            pgnData.BrgOrgToDest = (Int16)(data[15] << 8 | data[14]);
            pgnData.BrgPosToDest = (Int16)(data[17] << 8 | data[16]);
            pgnData.NumOfOrgWpt = ((data[21] << 24) | (data[20] << 16) | (data[19] << 8) | (data[18]));
            pgnData.NumOfDestWpt = ((data[25] << 24) | (data[24] << 16) | (data[23] << 8) | (data[22]));
            // In the frame, latitude comes before longitude (bytes 26 to 29, then 30 to 33), which
            // is the opposite of the field order in the data class.
            pgnData.DestLat = ((data[29] << 24) | (data[28] << 16) | (data[27] << 8) | (data[26]));
            pgnData.DestLon = ((data[33] << 24) | (data[32] << 16) | (data[31] << 8) | (data[30]));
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
