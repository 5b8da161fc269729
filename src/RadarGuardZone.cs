/*
 * Plain data record for one radar guard zone: number, inner and outer limits, bearing, width, on
 * flag, a north-relative value and an alarm type, all settable after construction.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
	[Serializable()]
	public class RadarGuardZone
	{
    private int _Number;
		private double _Inner;
		private double _Outer;
		private double _Bearing;
		private double _Width;
    private int _NorthRelative;
		private bool _On;
		private int _AlarmType;
		
		public int Number
		{
			get { return _Number; }
			set	{ _Number = value; }
		}

		public double Inner
		{
			get { return _Inner; }
			set	{ _Inner	= value; }
		}

		public double Outer
		{
			get { return _Outer;	}
			set	{ _Outer	= value; }
		}

		public double Bearing
		{
			get { return _Bearing; }
			set	{ _Bearing = value; }
		}
		
		public double Width
		{
			get	{ return _Width;	}
			set	{ _Width = value;	}
		}
		
		public bool On
		{
			get	{ return _On;	}
			set	{ _On = value; }
		}

		public int NorthRelative
		{
			get { return _NorthRelative; }
			set { _NorthRelative = value; }
		}

		public int AlarmType 
		{
			get { return _AlarmType; }
			set { _AlarmType = value; }
		}

    public RadarGuardZone(
      int number, 
      double inner, 
      double outer, 
      double bearing,
      double width,
      bool on,
      int northrelative,
			int alarmtype)
    {
      _Number = number;
      _Bearing = bearing;
			_Inner = inner;
			_Outer = outer;
			_Width = width;
      // Goes through the On property rather than the field; that setter only stores the value, so
      // the result is the same.
      On = on;
      _NorthRelative = northrelative;
			_AlarmType = alarmtype;
    }

    /// <summary>
    /// Shorter form for callers with no alarm type; it chains to the full constructor with alarm
    /// type 0.
    /// </summary>
    public RadarGuardZone(
      int number,
      double inner,
      double outer,
      double bearing,
      double width,
      bool on,
      int northrelative)
		:this(number, inner, outer, bearing, width, on, northrelative, 0)
    {
    }
	}
}
