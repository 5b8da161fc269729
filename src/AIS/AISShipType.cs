using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISShipType : byte
    {
        /// <summary>
        /// Only the first code of each range in the table below is a member, so a raw code such as
        /// 65 cast to this type matches no name and equality with Passenger (60) is false. Res and
        /// WIG stand for the reserved and WIG ranges.
        /// </summary>
        Other = 0,
        Res = 10,
        WIG = 20,
        Fishing = 30,
        Towing = 31,
        Towing_200_25 = 32,
        Dredging = 33,
        Diving = 34,
        Military = 35,
        Sailing = 36,
        Pleasure = 37,
        Reserved_38 = 38,
        Reserved_39 = 39,
        Hi_Speed = 40,
        Pilot = 50,
        SAR = 51,
        Tug = 52,
        Port_Tender = 53,
        Antipollution = 54,
        Law_Enforcement = 55,
        Local_56 = 56,
        Local_57 = 57,
        Medical_Transport = 58,
        Resolution_No_18 = 59,
        Passenger = 60,
        Cargo = 70,
        Tanker = 80,
        Other_Types = 90
    };

    /*  ShipType:
        Value:  ShipType:
        0       Other
        1-10    Reserved
        11-19   WIG
        20-29   WIG
        30      Fishing
        31      Towing
        32      Towing: large or exceeding dimensions
        33      Dredging or underwater ops
        34      Diving ops
        35      Military ops
        36      Sailing
        37      Pleasure craft
        38      Reserved
        39      Reserved
        40-49   High speed craft
        50      Pilot vessel
        51      Search and rescue
        52      Tug
        53      Port tender
        54      Anti-pollution equipment
        55      Law enforcement
        56      Local
        57      Local
        58      Medical transport
        59      Resolution No 18
        60-69   Passenger
        70-79   Cargo
        80-89   Tanker
        90-99   Other types */
}
