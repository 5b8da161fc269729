/*
 * Plain data holders for decoded AIS messages, one class per message kind, all deriving from a
 * common base that carries the message number and the message length in bits. Each derived
 * constructor writes those two protected fields once, and the base exposes them only through
 * getters, so callers can read them but not change them. Every other member is a public field with
 * no checks, filled in and read directly by whatever code builds or consumes these objects.
 */
namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    // AIS protocol related attributes copied from AIS datasheet, so the naming is different from C# convention.

    public abstract class AISData
    {
        // the common attributes for AIS messages
        protected byte _MessageID;
        protected int  _TotalNumberOfBits;

        // use property to return readonly attributes
        public byte MessageID 
        {
            get {return _MessageID;}
        }
        public int TotalNumberOfBits 
        {
            get { return _TotalNumberOfBits; }
        }
    }

    /// <summary>
    /// Class A position report; the constructor fixes message number 3 and a length of 168 bits,
    /// which is 21 bytes. Besides the shared position fields it carries rate of turn and navigation
    /// status, which the class B reports here do not have.
    /// </summary>
    public class AISClassAPositionReportData : AISData
    {
        /// <summary>
        /// AISMessageId is a separate public field from the inherited MessageID; the constructor
        /// sets only the inherited value, so this field stays 0 until some code assigns it.
        /// </summary>
        public byte             AISMessageId;
        public uint             UserID;
        public int              Longitude;
        public int              Latitude;
        public AISRepeatIndicator    AISRepeatIndicator;
        public AISPositionAccuracy   AISPositionAccuracy;
        public AISRaimFlag           AISRaimFlag;
        public byte             Timestamp;
        public ushort           COG;
        public ushort           SOG;
        public uint             CommunicationState;
        public AISTransceiverInformation AISTransceiverInformation;  
        public ushort           TrueHeading;
        public short            RateOfTurn;
        public AISNavigationStatus      AISNavigationStatus;
        public AISClassAPositionReportData()
        { _MessageID = 3; _TotalNumberOfBits = 168;}
    }
    /// <summary>
    /// Class B position report, message number 18 and 168 bits; in place of rate of turn and
    /// navigation status it holds the communication state selector flag.
    /// </summary>
    public class AISClassBPositionReportData : AISData
    {
        public byte             AISMessageId;
        public uint             UserID;
        public int              Longitude;
        public int              Latitude;
        public AISRepeatIndicator    AISRepeatIndicator;
        public AISPositionAccuracy   AISPositionAccuracy;
        public AISRaimFlag           AISRaimFlag;
        public byte             Timestamp;
        public ushort           COG;
        public ushort           SOG;
        public uint CommunicationState;
        public AISTransceiverInformation AISTransceiverInformation;
        public ushort TrueHeading;
        public AISCommunicationStateSelectorFlag  AISCommunicationStateSelectorFlag;

        public AISClassBPositionReportData()
        { _MessageID = 18; _TotalNumberOfBits = 168;}
    }

    /// <summary>
    /// Aids-to-navigation report, message number 21 and 272 bits, the only class here with an
    /// off-position indicator; Name is a string and stays null until assigned.
    /// </summary>
    public class AISAidsToNavigationPositionReportData : AISData
    {
        public byte             AISMessageId;
        public AISRepeatIndicator    AISRepeatIndicator;
        public uint             UserID;
        public AISAidsToNavigationType AISAidsToNavigationType;
        public string           Name;
        public AISPositionAccuracy   AISPositionAccuracy;
        public int              Longitude;
        public int              Latitude;
        public ushort           PositionReferencePointFromStarboard;
        public ushort           PositionReferencePointAftOfShipsBow;
        public AISPositioningDeviceType   AISPositioningDeviceType;
        public byte             Timestamp;
        public byte             OffPositionIndicator;
        public byte             Reserved;
        public AISRaimFlag           AISRaimFlag;
        public byte             Spare;
        public AISAidsToNavigationPositionReportData()
        { _MessageID = 21; _TotalNumberOfBits = 272;}
    }
    /// <summary>
    /// Search-and-rescue report, message number 9 and 168 bits, which adds altitude and the data
    /// terminal equipment flag to position, speed and course.
    /// </summary>
    public class AISSARPositionReportData : AISData
    {
        public byte             AISMessageId;
        public AISRepeatIndicator    AISRepeatIndicator;
        public int              UserID;
        public int              Altitude;
        public ushort           SOG;
        public AISPositionAccuracy   AISPositionAccuracy;
        public int              Longitude;
        public int              Latitude;
        public ushort           COG;
        public byte             Timestamp;
        public int              Reserved;
        public byte             Spare;
        public AISRaimFlag           AISRaimFlag;
        public uint CommunicationState;
        public AISDataTerminalEquipment   DTE;
        public AISTransceiverInformation  AISTransceiverInformation;

        public AISSARPositionReportData()
        { _MessageID = 9; _TotalNumberOfBits = 168;}
    }
    /// <summary>
    /// Base station report, message number 4 and 168 bits; the UTC date and time are kept as
    /// separate fields, the year as int and the rest as bytes, and nothing checks that they form a
    /// valid date.
    /// </summary>
    public class AISBaseStationPositionReportData : AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public uint UserID;
        public int UTCYear;
        public byte UTCMonth;
        public byte UTCDay;
        public byte UTCHour;
        public byte UTCMinute;
        public byte UTCSecond;
        public AISPositionAccuracy   AISPositionAccuracy;
        public int Longitude;
        public int Latitude;
        public AISPositioningDeviceType   AISPositioningDeviceType;
        public byte Spare;
        public AISRaimFlag AISRaimFlag;
        public uint CommunicationState;

        public AISBaseStationPositionReportData()
        { _MessageID = 4; _TotalNumberOfBits = 168;}
    }
    /// <summary>
    /// Has the same fields in the same order as the base station report; only the constructor
    /// differs, giving message number 11.
    /// </summary>
    public class AISMobileStationPositionReportData : AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public uint UserID;
        public int UTCYear;
        public byte UTCMonth;
        public byte UTCDay;
        public byte UTCHour;
        public byte UTCMinute;
        public byte UTCSecond;
        public AISPositionAccuracy AISPositionAccuracy;
        public int Longitude;
        public int Latitude;
        public AISPositioningDeviceType AISPositioningDeviceType;
        public byte Spare;
        public AISRaimFlag AISRaimFlag;
        public uint CommunicationState;
        public AISMobileStationPositionReportData()
        { _MessageID = 11; _TotalNumberOfBits = 168; }
    }

    /// <summary>
    /// Extended class B report, message number 19 and 312 bits, the longest here; it combines the
    /// class B position fields with ship dimensions, cargo type, name and reference point offsets,
    /// and keeps the numbered reserved bytes as plain fields.
    /// </summary>
    public class AISClassBExtPositionReportData : AISData
    {
        public byte AISMessageId;
        public uint UserID;
        public int Longitude;
        public int Latitude;
        public AISRepeatIndicator AISRepeatIndicator;
        public AISPositionAccuracy AISPositionAccuracy;
        public AISRaimFlag AISRaimFlag;
        public byte Timestamp;
        public ushort COG;
        public ushort SOG;
        public byte   Res1;
        public byte   Res2;
        public byte   Res3;
        public byte   ShipCargoType;
        public ushort TrueHeading;
        public byte   Res4;
        public AISPositioningDeviceType AISPositioningDeviceType;
        public ushort ShipLength;
        public ushort ShipBeam;
        public ushort PositionReferencePointFromStarboard;
        public ushort PositionReferencePointAftOfShipsBow;
        public string Name;
        public AISDataTerminalEquipment DTE;
        public byte   Spare;
        public AISTransceiverInformation AISTransceiverInformation;
        public AISClassBExtPositionReportData()
        { _MessageID = 19; _TotalNumberOfBits = 312; }
    }
}
