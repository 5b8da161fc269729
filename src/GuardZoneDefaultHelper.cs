#region Using Directives

#region System

#endregion

#region Windows

#endregion

#region Torrimex SDK

#endregion

#region Torrimex Common

#endregion

#region Torrimex Core

#endregion

#region Torrimex UI

#endregion

#region Xceed

#endregion

#region Torrimex Application

#endregion

#endregion

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Default settings for one of two guard zones. Every field can be changed afterwards.
  /// </summary>
  public class GuardZoneDefaultHelper
  {
    #region constructors
    /// <summary>
    /// Argument 1 selects the first zone and any other value, including 0, selects the second.
    /// Number is 0-based, so GuardZoneDefaultHelper(1).Number is 0.
    /// </summary>
    public GuardZoneDefaultHelper(int number)
    {
      if (number == 1)
      {
        _Bearing = 0.0; //centre
        _Width = 60.0;	//width
        // These are fractions, not percents: .25 to .45 here and .6 to .7 for the second zone, so
        // the bands do not overlap.
        _InnerInPercent = .25;
        _OuterInPercent = .45;
        _Number = 0;	//0 means first morph zone , 1 second
        _NorthRelative = 0;	//o means relative to Bearing, 1 means North refereced
        _On = false;	//Whether the zone should initially be ON or OFF
        _AlarmType = 0;	//o means visual aloarm , 1 means audible
        _Sensitivity = 128;	//NUmber between 0-255 - usually set 128 if no idea of value required
      }
      else
      {

        _Bearing = 0.0; //centre
        _Width = 60.0;	//width
        _InnerInPercent = .6;
        _OuterInPercent = .7;
        _Number = 1;	//0 means first morph zone , 1 second
        _NorthRelative = 0;	//o means relative to Bearing, 1 means North refereced
        _On = false;	//Whether the zone should initially be ON or OFF
        _AlarmType = 0;	//o means visual aloarm , 1 means audible
        _Sensitivity = 128;	//NUmber between 0-255 - usually set 128 if no idea of value required

      }
    }
    #endregion
    #region system methods
    #endregion
    #region internal methods
    #endregion
    #region properties

    public int Number { get { return _Number; } set { _Number = value; } }

    public double InnerInPercent { get { return _InnerInPercent; } set { _InnerInPercent = value; } }

    public double OuterInPercent { get { return _OuterInPercent; } set { _OuterInPercent = value; } }

    public double Bearing { get { return _Bearing; } set { _Bearing = value; } }

    public double Width { get { return _Width; } set { _Width = value; } }

    public bool On { get { return _On; } set { _On = value; } }

    /// <summary>
    /// Any byte value is accepted. 128 is the default for both zones.
    /// </summary>
    public byte Sensitivity { get { return _Sensitivity; } set { _Sensitivity = value; } }

    public int NorthRelative { get { return _NorthRelative; } set { _NorthRelative = value; } }

    public int AlarmType { get { return _AlarmType; } set { _AlarmType = value; } }

    #endregion


    #region event handlers

    #endregion
    #region private variables
    private int _AlarmType;
    private double _Bearing;
    private double _InnerInPercent;
    private int _NorthRelative;
    private int _Number;
    private bool _On;
    private double _OuterInPercent;
    private byte _Sensitivity;
    private double _Width;
    #endregion
  }
}
