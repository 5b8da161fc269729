using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    // used in ProductSharedProduct/RadarPane
    [Obfuscation(Feature = "renaming")]
    public enum WeatherColorEnum
    {
        /// <summary>
        /// Values are implicit from 0 in declaration order; the trailing colour names are notes
        /// only, and the enum carries no colour itself.
        /// </summary>
        PositionMarkerFill,							//White	//White,
        PositionMarkerCross,						//Green	//DarkGreen,
        PositionMarkerCircle,						//Red	//Firebrick,
        PanZoneFill,								//White,
        FrameBorder,								//Red,
        FrameLengthLabel,							//DarkGreen,
        FrameFactorLabel,							//Firebrick,
        FrameContext,								//MidnightBlue,
        FrameCrossHair,								//Red,
        FramePos,									//PaleGreen,
        FrameNeg,									//MistyRose,
        Transparent,								//Transparent,
        PredictorLine,								//Lime,
        Predictor5MinMark,							//Orange,
        CenterCircle,								//White
        WeatherSymbolForeground,					//Black
        WeatherSymbolBackground,					//White
        WeatherSymbolBackgroundSolid,				//Black
        WeatherWarmFront,							//OrangeRed
        WeatherColdFront,							//CadetBlue
        WeatherStationaryFront,						//Purple
        WeatherOccludedFront,						//Navy
        WeatherTroughFront,							//SeaGreen
        WeatherWindDirectionFill,					//SeaGreen
        WeatherWindDirectionFrame,					//DarkRed
        WeatherIsoBarPressure,						//Blue
        WeatherIsoBarPressureText,					//MediumBlue
        WeatherLowPressureCentre,					//DarkGreen
        WeatherHighPressureCentre,					//Firebrick
        WeatherDebug,								//Red
        WeatherDebugFill,							//DimGray
        WeatherLightning,							//Yellow
        /// <summary>
        /// Type0 to Type5 are consecutive, 32 to 37, so Type0 plus n gives the nth storm attribute
        /// colour.
        /// </summary>
        WeatherStormAttributeType0,					//Gold
        WeatherStormAttributeType1,					//Olive
        WeatherStormAttributeType2,					//GreenYellow
        WeatherStormAttributeType3,					//Red
        WeatherStormAttributeType4,					//Blue
        WeatherStormAttributeType5,					//DarkKhaki
        /// <summary>
        /// These two are 38 and 39; the trailing numbers in their comments are not their enum
        /// values.
        /// </summary>
        WeatherMarineObservations, // MAGENTA - 146
        WeatherCityForecasts, // LIGHTBLUE - 147

    }
}
