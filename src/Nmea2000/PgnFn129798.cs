/*
 * Decodes fast-packet NMEA 2000 PGN 129798 into an AIS SAR position report object and passes it to
 * the AIS handler, keyed by the sender's user ID. Nothing is decoded while the AIS handler is
 * disabled or when fewer than 27 data bytes arrived; the other overrides are empty.
 */
using System;

using Torrimex.Toolkit.ExceptionManagement;

using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.SimNetInterface;

using DateTime = System.DateTime;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn129798 : PgnFn
    {
        public PgnFn129798()
        {
            _Pgn = 129798;
            _Override = false;
            _UpdatePeriod = 10;
            _IsFastPacket = true;
            _IsSingleFrame = false;
        }

        public override void PgnDecodeFn(NmeaMessage nmeaMessage)
        {
            if (nmeaMessage.PGN != _Pgn)
                return;

            var hAIS = SharedModuleManager.AISHandler;
            if (!hAIS.Enabled)
                return;

            var obj = new AIS.AISSARPositionReportData();
            var data = nmeaMessage.data;
            if (data == null || data.Length < 27)
                return;

            // Byte 0 carries the message ID in its low six bits and the repeat indicator in its
            // top two.
            obj.AISMessageId = (byte)(data[0] & 0x3F);
            obj.AISRepeatIndicator = (AIS.AISRepeatIndicator)(byte)(data[0] >> 6);
            // Four bytes little-endian: 0x15, 0xCD, 0x5B, 0x07 give 0x075BCD15, which is
            // 123456789. A top byte of 0x80 or more wraps to a negative int in an unchecked
            // context.
            obj.UserID = data[1] + (data[2] << 8) + (data[3] << 16) + (data[4] << 24);
            obj.Longitude = data[5] + (data[6] << 8) + (data[7] << 16) + (data[8] << 24);
            obj.Latitude = data[9] + (data[10] << 8) + (data[11] << 16) + (data[12] << 24);
            obj.AISPositionAccuracy = (AIS.AISPositionAccuracy)(byte)(data[13] & 0x01);
            obj.AISRaimFlag = (AIS.AISRaimFlag)(byte)((data[13] >> 1) & 0x01);
            // Byte 13 packs accuracy in bit 0, the RAIM flag in bit 1 and the timestamp in the
            // remaining six bits.
            obj.Timestamp = (byte)(data[13] >> 2);
            obj.COG = (ushort)((ushort)data[14] + (((ushort)data[15]) << 8));
            obj.SOG = (ushort)((ushort)data[16] + (((ushort)data[17]) << 8));
            // Communication state takes 19 bits: bytes 18 and 19 plus the low three bits of byte
            // 20, whose upper five bits hold the transceiver information.
            obj.CommunicationState = (uint)(data[18] + ((uint)data[19] << 8) + ((uint)(data[20] & 0x07) << 16));
            obj.AISTransceiverInformation = (AIS.AISTransceiverInformation)(byte)(data[20] >> 3);
            obj.Altitude = data[21] + (data[22] << 8) + (data[23] << 16) + (data[24] << 24);
            // Byte 25 is not read; only bit 0 of byte 26 is used.
            obj.DTE = (AIS.AISDataTerminalEquipment)(byte)(data[26] & 0x01);

            hAIS.UpdateData(obj.UserID.ToString(), obj);
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }
    }
}
