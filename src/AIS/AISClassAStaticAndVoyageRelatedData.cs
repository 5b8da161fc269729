using System;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// Field holder for AIS message 5. The constructor fixes only the ID and the 424-bit total, and
    /// every other field keeps its type default until a caller fills it.
    /// </summary>
    public class AISClassAStaticAndVoyageRelatedData : AISData
    {
        /// <summary>
        /// Separate from the base _MessageID. The constructor sets only that one, so this stays 0
        /// until assigned.
        /// </summary>
        public byte AISMessageId;

        /// <summary>
        /// The following referes to \ref AIS.RepeatIndicator
        /// 
        /// "2 bits. 
        /// 0: default, 
        /// 1: message has been retransmitted once, 
        /// 2: retransmitted twice, 
        /// 3: retransmitted three times, 
        /// and 0 by those stations not rebroadcasting 
        /// messages (see Rec ITU-R M.1371, § 4.6.1.3.1).
        /// </summary>
        public AISRepeatIndicator AISRepeatIndicator;

        /// <summary>
        /// MMSI number
        /// </summary>
        public UInt32 UserID;

        /// <summary>
        /// AIS Version
        /// </summary>
        public AISVersion AISVersion;

        /// <summary>
        /// IMO number. 
        /// 1 - 999999999; (0 - not available = default)
        /// 30 bits.
        /// </summary>
        public UInt32 IMO;

        /// <summary>
        /// 7 x 6 bit ASCII characters, "@@@@@@@" = not available = default.
        /// "@"s are trimmed from the end of the field.
        /// 42 bits.
        /// </summary>
        public string CallSign;

        /// <summary>
        /// pad characters ’@’ and trailing spaces trimmed.
        /// Variable length data type of Bit Length 120 Bits
        /// </summary>
        public string Name;

        /// <summary>
        /// Type of Ship and Cargo, See BitMap
        /// </summary>
        public byte ShipCargoType;

        /// <summary>
        /// Over all Length of the Ship defined by the ITU when the ship is 5 Meters Long it is considered to be an AIS Class A
        /// </summary>
        public UInt16 ShipLength;

        /// <summary>
        /// Over all beam of the ship defined by the ITU when the ship is 2 meters wide it is considered to be AIS Catagory A
        /// </summary>
        public UInt16 ShipBeam;

        /// <summary>
        /// reference point for reported position.
        /// Also indicates the position of the electronic positioning system antenna.
        /// 6 bits
        /// </summary>
        public UInt16 PositionReferencePointFromStarboard;

        /// <summary>
        /// reference point for reported position.
        /// Also indicates the position of the electronic positioning system antenna.
        /// 9 bits
        /// </summary>
        public UInt16 PositionReferencePointAftOfShipsBow;

        /// <summary>
        /// UTC Day and Time of ETA.
        /// ETA Minute = 0-59 and 60 for not available - The rest need to be calculated
        /// ETA Hour = 0 - 23 and 24 fot not available
        /// ETA Day = Day in the month the data is to be sent, Day = 1 - 31, for not available 0 (Not Available = Default) 
        /// ETA Month = (1-12;0 = Not Available = Default) 
        /// </summary>
        public UInt16 EstimatedDateOfArrival;

        /// <summary>
        /// UTC Day and Time of ETA.
        /// ETA Minute = 0-59 and 60 for not available - The rest need to be calculated
        /// ETA Hour = 0 - 23 and 24 fot not available
        /// ETA Day = Day in the month the data is to be sent, Day = 1 - 31, for not available 0 (Not Available = Default) 
        /// ETA Month = (1-12;0 = Not Available = Default) 
        /// </summary>
        public UInt32 EstimatedTimeOfArrival;

        /// <summary>
        /// Maximum present static draught, in metres diveded by 10
        /// eg, 205 = 20.5m (1 – 255; 0 = not available = default; 
        /// )
        /// 1/25m
        /// </summary>
        public UInt16 Draft;

        /// <summary>
        /// maximum 20 characters using 6-bit ASCII; 
        /// "@@@@@@@@@@@@@@@@@@@@" = not available. 
        /// </summary>
        public string Destination;

        /// <summary>
        /// Type of electronic position fixing device, See AIS Online defintion for AIS glossary
        /// </summary>
        public AISPositioningDeviceType AISPositioningDeviceType;

        /// <summary>
        /// see paras 5.1 and 5.3.3.8 (0 = available; 1 = not available = default) - See also § 3.3.7.2.3
        /// </summary>
        public AISDataTerminalEquipment DTE;

        /// <summary>
        /// Spare bits carried as a byte; nothing here sets or checks their value.
        /// </summary>
        public byte Spare;
        public AISTransceiverInformation AISTransceiverInformation;

        /// <summary>
        /// CallSign, Name and Destination start as null, not as the '@' not-available text
        /// described above, so readers must handle both.
        /// </summary>
        public AISClassAStaticAndVoyageRelatedData()
        {
            _TotalNumberOfBits = 424;
            _MessageID = 5;
        }
    }
}
