/*
 * Holds one set of chart display options as plain get/set properties with no validation: palette,
 * scale, centre, orientation, overlays, layer toggles and target display flags. The static CopyTo
 * assigns every property of this class through IChartSettings, so it can copy between any two
 * implementations. The instance CopyTo and the copying constructor both go through it.
 * [Serializable] lets the fields be serialized as they are, while TextImportant is marked to be
 * left out of XML serialization.
 */
using System;

using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// Each property maps to one field below, though some names differ from their field:
	/// VesselOffset uses _Motion, TideInfo uses _Tides, ShowMarpaTargets uses _MarpaTargets and
	/// ShowTargetHistory uses _ShowMarpaTargetHistory.
	/// </summary>
	[Serializable]
	[System.Reflection.Obfuscation(Feature="renaming")]
	public class ChartSettings : IChartSettings
	{
		#region Members -----------------------------

		private bool _TwoShades;
		private bool _SafeSoundings;
		private bool _SafeContour;
		private bool _SafeContourOnly;
		private bool _Soundings;
		private ChartPalette _ChartPalette;
		private bool _LightsInfo;
		private bool _LightSectorsOn;
		private bool _LatLonGrid;
		private bool _ShowMapBoundaries;		
		/// <summary>
		/// Stored without range checks, and a new instance starts at 0.
		/// </summary>
		private double _MapScale;
		private GlobePoint _Center;
		private bool _ShowBoat;		
		private bool _GuardZone;
		private bool _PredictorLine;
		private VesselGraphics _VesselGraphics;
		private Orientation _Orientation;
		private VesselOffsetEnum _Motion;
		private ChartDetail _Detail;
		private bool _RadarOverlay;
		private bool _PhotoOverlay;
		private bool _Tides;
		private bool _MarpaTargets;
        private bool _ShowMarpaTargetData;
        private bool _ShowMarpaTargetHistory;
		private bool _ObjectInfo;
		/// <summary>
		/// No range is enforced, so whatever integer is set is stored and copied.
		/// </summary>
		private int _RadarOpacity;
		private bool _ShowCPA;
		private bool _TextImportant;
		private bool _ShowTrack;
		private bool _ChartText;
		private bool _Terrain;

		private bool _PortsMarinas;
		private bool _TidesCurrents;
		private bool _RoadsPOI;
		private bool _GMDSSAreas;
		private bool _SARStations;
		#endregion

        #region Persistance Methods
		/// <summary>
		/// Reads each value from s1 and assigns it to s2, one property at a time, and leaves s1
		/// unchanged. Neither argument may be null. It uses only interface members, so a property
		/// added to IChartSettings and ChartSettings also needs a line here, or every copy drops
		/// that value.
		/// </summary>
		public static void CopyTo(IChartSettings s1, IChartSettings s2)
		{
			s2.TwoShades = s1.TwoShades;
			s2.SafeSoundings = s1.SafeSoundings;
			s2.SafeContour = s1.SafeContour;
			s2.SafeContourOnly = s1.SafeContourOnly;
			s2.Soundings = s1.Soundings;
			s2.ChartPalette = s1.ChartPalette;
			s2.LightsInfo = s1.LightsInfo;
			s2.LightSectorsOn = s1.LightSectorsOn;
			s2.LatLonGrid = s1.LatLonGrid;
			s2.ShowMapBoundaries = s1.ShowMapBoundaries;			
			s2.MapScale = s1.MapScale;
			s2.Center = s1.Center;
			s2.ShowBoat = s1.ShowBoat;			
			s2.GuardZone = s1.GuardZone;
			s2.PredictorLine = s1.PredictorLine;
			s2.VesselGraphics = s1.VesselGraphics;
			s2.Orientation = s1.Orientation;
			s2.VesselOffset = s1.VesselOffset;
			s2.Detail = s1.Detail;
			s2.RadarOverlay = s1.RadarOverlay;
			s2.PhotoOverlay = s1.PhotoOverlay;			
			s2.TideInfo = s1.TideInfo;
			s2.ShowMarpaTargets = s1.ShowMarpaTargets;
			s2.ObjectInfo = s1.ObjectInfo;
			s2.RadarOpacity = s1.RadarOpacity;
			s2.ShowCPA = s1.ShowCPA;
            s2.TextImportant = s1.TextImportant;
			s2.ShowTrack = s1.ShowTrack;
			s2.ChartText = s1.ChartText;
			s2.Terrain = s1.Terrain;
			s2.PortsMarinas = s1.PortsMarinas;
			s2.TidesCurrents = s1.TidesCurrents;
			s2.RoadsPOI = s1.RoadsPOI;
			s2.GMDSSAreas = s1.GMDSSAreas;
			s2.SARStations = s1.SARStations;
            s2.ShowMarpaTargetData = s1.ShowMarpaTargetData;
            s2.ShowTargetHistory = s1.ShowTargetHistory;
		}

		/// <summary>
		/// Leaves every field at its type default: false, 0 or the enum's zero value.
		/// </summary>
		public ChartSettings()
		{
		}

		/// <summary>
		/// Calls CopyTo on init with this instance as the target, so when init is a ChartSettings
		/// the static CopyTo fills this instance from it. A null init throws
		/// NullReferenceException.
		/// </summary>
		public ChartSettings(IChartSettings init)
		{
			init.CopyTo(this);
		}

		#endregion

		#region Properties

		public bool ShowMarpaTargetData
		{
			get{ return _ShowMarpaTargetData; }
			set{ _ShowMarpaTargetData = value; }
		}

        public bool ShowTargetHistory
        {
            get { return _ShowMarpaTargetHistory; }
            set { _ShowMarpaTargetHistory = value; }
        }

		public bool ShowMarpaTargets
		{
            get { return _MarpaTargets; }
            set { _MarpaTargets = value; }
		}

		public bool ShowCPA
		{
			get{ return _ShowCPA; }
			set{ _ShowCPA = value; }
		}

		/// <summary>
		/// XmlSerializer skips this property, so it is not written to or read from XML. CopyTo
		/// still copies it.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool TextImportant
		{
			get{ return _TextImportant; }
			set{ _TextImportant = value; }
		}

		public bool ObjectInfo
		{
			get{ return _ObjectInfo; }
			set{ _ObjectInfo = value; }
		}

        public bool TwoShades
		{
			get{return _TwoShades;}
			set{_TwoShades=value;}
		}

		public bool SafeSoundings
		{
			get{return _SafeSoundings;}
			set{_SafeSoundings=value;}
		}

		public bool SafeContour
		{
			get{return _SafeContour;}
			set{_SafeContour=value;}
		}

		public bool SafeContourOnly
		{
			get{return _SafeContourOnly;}
			set{_SafeContourOnly=value;}
		}

		public bool Soundings
		{
			get{return _Soundings;}
			set{_Soundings=value;}
		}

		public ChartPalette ChartPalette
		{
			get{return _ChartPalette;}
			set{_ChartPalette=value;}
		}

		public bool LightsInfo
		{
			get{return _LightsInfo;}
			set{_LightsInfo=value;}
		}

		public bool LightSectorsOn
		{
			get{return _LightSectorsOn;}
			set{_LightSectorsOn=value;}
		}

		public bool LatLonGrid
		{
			get{return _LatLonGrid;}
			set{_LatLonGrid=value;}
		}

		public bool ShowMapBoundaries
		{
			get{return _ShowMapBoundaries;}
			set{_ShowMapBoundaries=value;}
		}
		public double MapScale
		{
			get{ return _MapScale; }
			set{ _MapScale=value; }
		}
		public GlobePoint Center
		{
			get{ return _Center;  }
			set{ _Center=value;  }
		}

		public bool ShowBoat
		{
			get{ return _ShowBoat; }
			set{ _ShowBoat=value; }
		}

		public bool GuardZone
		{
			get{return _GuardZone;}
			set{_GuardZone=value;}
		}

		public bool PredictorLine
		{
			get{return _PredictorLine;}
			set{_PredictorLine=value;}
		}

		public VesselGraphics VesselGraphics
		{
			get{return _VesselGraphics;}
			set{_VesselGraphics=value;}
		}

		public Orientation Orientation
		{
			get{return _Orientation;}
			set{_Orientation=value;}
		}

		/// <summary>
		/// Previously Named Motion
		/// </summary>
		public VesselOffsetEnum VesselOffset
		{
			// Backed by _Motion, and CopyTo copies it under the VesselOffset name.
			get{return _Motion;}
			set{_Motion=value;}
		}

		public ChartDetail Detail
		{
			get{return _Detail;}
			set{_Detail=value;}
		}

		public bool RadarOverlay
		{
			get{return _RadarOverlay;}
			set{_RadarOverlay=value;}
		}

		public bool TideInfo
		{
			get { return _Tides; }
			set { _Tides = value; }
		}

		public int RadarOpacity
		{
			get{return _RadarOpacity;}
			set{_RadarOpacity=value;}
		}

		public bool ShowTrack
		{
			get{ return _ShowTrack; }
			set{ _ShowTrack = value; }
		}

		public bool ChartText
		{
			get{ return _ChartText; }
			set{ _ChartText = value; }
		}


		public bool PhotoOverlay
		{
			get{return _PhotoOverlay;}
			set{_PhotoOverlay=value;}
		}

		public bool Terrain
		{
			get { return _Terrain; }
			set { _Terrain = value; }
		}

		public bool PortsMarinas
		{
			get { return _PortsMarinas; }
			set { _PortsMarinas = value; }
		}

		public bool TidesCurrents 
		{
			get { return _TidesCurrents; }
			set { _TidesCurrents = value; } 
		}

		public bool RoadsPOI
		{
			get { return _RoadsPOI; }
			set { _RoadsPOI = value; }
		}

		public bool GMDSSAreas
		{
			get { return _GMDSSAreas; }
			set { _GMDSSAreas = value; }
		}

		public bool SARStations
		{
			get { return _SARStations; }
			set { _SARStations = value; }
		}
        #endregion

        #region Methods

        /// <summary>
        /// Fills the given settings from this instance and returns that same object, so the call
        /// can be chained.
        /// </summary>
        public IChartSettings CopyTo(IChartSettings settings)
        {
            CopyTo(this, settings);
            return settings;
        }
        #endregion
    }
}
