namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    using System.Reflection;

    /// <summary>
    /// Each raw AIS integer times its factor gives real units. A raw latitude of 515000000 at
    /// 0.0000001 is 51.5.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class AISCommon
    {
        public AISCommon()
        {
        }

        // The following variables are stored here as they are required on RVS to filter AIS Messages 
        // These MUST only be changed by the AISMangager singleton
        public static int MAX_NO_OF_SHIPS = 100;
        public static int MAX_SAFETY_MSGS = 10;
        public static int MAX_STATUS_MSGS = 10;

        // The following values are used to indicate specifc data is NOT AVAILABLE and not to be displayed

        // This value indicates that any numeric AIS data is not available
        public static int DATA_IS_NOT_AVAILABLE = 0xFFFF;
        public static double PrescaleLat = 0.0000001;
        public static double PrescaleLon = 0.0000001;
        public static double PrescaleTrueHeading = 0.0001;
        /// <summary>
        /// 0.03125 / 1000 works out to 0.00003125 per raw unit.
        /// </summary>
        public static double PrescaleRateOfTurn = 0.03125 /1000;	
        public static double PrescaleSOG = 0.01;
        public static double PrescaleCOG = 0.0001;
        public static double PrescaleLength = 0.1;
        public static double PrescaleBeam = 0.1;
        public static double PrescaleDraft = 0.01;
    
        // This is std value on UNI for the position is not available.
        public static int NotAvailableLat = 54600000;
        public static int NotAvailableLog = 108600000;
        public static int NotAvailableTrueHeading = 511;
        public static int NotAvailableSOG = 1023;
        public static int NotAvailableCOG = 3600;
        public static int NotAvailableIMO = 0;
        public static int NotAvailableShipType = 0;
        public static int NotAvailableAltitude = 4095;
        /// <summary>
        /// Twenty '@' characters, so a text field is unavailable only when the whole string
        /// matches.
        /// </summary>
        public static string NotAvailableName = "@@@@@@@@@@@@@@@@@@@@";
        public static int NotAvailableETA = 0;
        public static int NotAvailableShipDimensions = 0;
        public static int NotAvailableDTE = 1;
        public static int NotAvailableROT = -127;
        public static string NotAvailableDestination = "@@@@@@@@@@@@@@@@@@@@";
        public static string NotAvailableCallSign ="@@@@@@@@@@@@@@@@@@@@";
        public static string NotAvailableSafetyMessageText = string.Empty;
    }
}
