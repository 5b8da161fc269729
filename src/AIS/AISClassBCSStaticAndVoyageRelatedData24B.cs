/*
 * Holds ship type, vendor ID, call sign, dimensions, reference point and mother-ship MMSI fields;
 * having no constructor, it sets no inherited message ID or bit count.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISClassBCSStaticAndVoyageRelatedData24B : AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public UInt32 UserID;
        public byte ShipCargoType;
        public string VendorID;
        public string CallSign;
        public UInt16 ShipLength;
        public UInt16 ShipBeam;
        public UInt16 PositionReferencePointFromStarboard;
        public UInt16 PositionReferencePointAftOfShipsBow;
        public Int32 MMSIOfMotherShip;
        public byte Spare;
        public byte Reserved;
    }
}
