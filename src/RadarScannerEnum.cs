/*
 * Scanner models 0 to 5 by order, then Simulator fixed at 7, leaving 6 unnamed; NoScanner is 9.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation( Feature = "renaming" )]
    public enum RadarScannerEnum : byte
    {
        JRC_2kW= 0,			
        JRC_4kW,			
        JRC_6kWOBS,		
        JRC_6kW,			
        JRC_10kW,			
        JRC_25kW,	
        Simulator	= 7,
        GWTest_Scanner,
        NoScanner
    }
}
