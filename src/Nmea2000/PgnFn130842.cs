/*
 * Decodes fast-packet NMEA 2000 PGN 130842, whose byte 2 selects the kind of message carried, and
 * forwards AIS class B static data parts A and B to the AIS handler keyed by user ID. The handler
 * must be enabled and at least three bytes must be present before the selector is read; each part
 * decoder then checks its own minimum length. Selectors 2 and 3 reach methods with empty bodies,
 * and any other selector value is ignored, so only parts A and B produce updates.
 */
using System;

using Torrimex.Toolkit.ExceptionManagement;

using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class PgnFn130842 : PgnFn
    {
        public PgnFn130842()
        {
            _Pgn = 130842;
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

            if (nmeaMessage.data == null || nmeaMessage.data.Length < 3)
                return;

            switch (Get130842Index(nmeaMessage))
            {
                case 0: DecodeAISMessage24A(nmeaMessage); break;
                case 1: DecodeAISMessage24B(nmeaMessage); break;
                case 2: DecodeAISMessage23(nmeaMessage); break;
                case 3: DecodeSimNetDSCMessage(nmeaMessage); break;
            }
        }

        public override void PgnEncodeFn(byte sid) { }
        public override void PgnSetDataFn(NmeaMessage message) { }
        public override void PgnAckFn(byte sid) { }

        private byte Get130842Index(NmeaMessage nmeaMessage)
        {
            return nmeaMessage.data[2];
        }

        private void DecodeAISMessage24A(NmeaMessage nmeaMessage)
        {
            var obj = new AIS.AISClassBCSStaticAndVoyageRelatedData24A();
            var data = nmeaMessage.data;
            if (data == null || data.Length < 29)
                return;

            // Bytes 4 to 8 hold the AIS header: ID and repeat indicator in byte 4, and the user ID
            // little-endian in bytes 5 to 8.
            obj.AISMessageId = (byte)(data[4] & 0x3F);
            obj.AISRepeatIndicator = (AIS.AISRepeatIndicator)(byte)(data[4] >> 6);
            obj.UserID = data[5] + ((uint)data[6] << 8) + ((uint)data[7] << 16) + ((uint)data[8] << 24);
            var nameChars = new char[20];
            for (int i = 0; i < 20; i++)
            {
                // Each byte becomes a char with the same code value. 0xFF padding turns into
                // spaces and NUL bytes are removed afterwards, so "ABC" followed by seventeen 0xFF
                // bytes yields "ABC" once trimmed.
                nameChars[i] = (char)((data[9 + i] == 0xFF) ? 32 : data[9 + i]);
            }

            obj.Name = new string(nameChars).Replace("\0", "").Trim();
            SharedModuleManager.AISHandler.UpdateData(obj.UserID.ToString(), obj);
        }

        private void DecodeAISMessage24B(NmeaMessage nmeaMessage)
        {
            var obj = new AIS.AISClassBCSStaticAndVoyageRelatedData24B();
            var data = nmeaMessage.data;
            // Part B needs 36 bytes because the mother ship MMSI ends at byte 35.
            if (data == null || data.Length < 36)
                return;

            obj.AISMessageId = (byte)(data[4] & 0x3F);
            obj.AISRepeatIndicator = (AIS.AISRepeatIndicator)(byte)(data[4] >> 6);
            obj.UserID = data[5] + ((uint)data[6] << 8) + ((uint)data[7] << 16) + ((uint)data[8] << 24);
            // Byte offsets: cargo type at 9, vendor ID at 10 to 16, call sign at 17 to 23, then
            // 16-bit little-endian length, beam and the two reference-point distances at 24 to 31.
            obj.ShipCargoType = data[9];
            obj.ShipLength = (ushort)((ushort)data[24] + (((ushort)data[25]) << 8));
            obj.ShipBeam = (ushort)((ushort)data[26] + (((ushort)data[27]) << 8));
            obj.PositionReferencePointFromStarboard = (ushort)((ushort)data[28] + (((ushort)data[29]) << 8));
            obj.PositionReferencePointAftOfShipsBow = (ushort)((ushort)data[30] + (((ushort)data[31]) << 8));
            var callSignChars = new char[7];
            for (int i = 0; i < 7; i++)
            {
                callSignChars[i] = (char)((data[17 + i] == 0xFF) ? 32 : data[17 + i]);
            }
            obj.CallSign = new string(callSignChars).Replace("\0", "").Trim();
            var vendorChars = new char[7];
            for (int i = 0; i < 7; i++)
            {
                vendorChars[i] = (char)((data[10 + i] == 0xFF) ? 32 : data[10 + i]);
            }
            obj.VendorID = new string(vendorChars).Replace("\0", "").Trim();
            // Assembled in int arithmetic, unlike the uint user ID above, so a top byte of 0x80 or
            // more gives a negative value.
            obj.MMSIOfMotherShip = data[32] + (data[33] << 8) + (data[34] << 16) + (data[35] << 24);
            SharedModuleManager.AISHandler.UpdateData(obj.UserID.ToString(), obj);
        }

        private void DecodeAISMessage23(NmeaMessage nmeaMessage)
        {

        }

        private void DecodeSimNetDSCMessage(NmeaMessage nmeaMessage)
        {

        }
    }
}
