/*
 * Replays a recorded NMEA 0183 text file as a live position source. A System.Timers.Timer fires
 * every Interval milliseconds. Each tick reads lines until an RMC or GGA sentence yields one
 * position report through the position handler. Heading (HDx) and VTG sentences read along the way
 * only update the stored heading, course, speed and magnetic variation. Start opens the file and
 * starts the timer, and reaching the end of the file calls Stop; once an RMC sentence is seen, VTG
 * sentences are skipped until the next Start.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.LanguageTranslation;
using System.Timers;

namespace Torrimex.Navsuite.SharedLocalModules.PositionGen
{
	public class PositionGenerator
	{
		protected Timer _Timer;
		protected string _File;

		protected StreamReader _Reader;
		protected SimPositionChangedHandler _PosHandler;
		protected SimHeadingChangedHandler _HdgHandler;

		/// <summary>
		/// The degree groups are lazy and minutes need two digits before the point, so "5230.50"
		/// splits into 52 degrees and 30.50 minutes.
		/// </summary>
		protected static Regex _GPRMC = new Regex(@"\$GPRMC,(?<Utc>\d{6})(?<Frac>\.\d+)?,(?<Warning>[AV]),(?<LatDeg>\d+?)(?<LatMin>\d\d\.\d*),(?<LatNS>[NS]),(?<LonDeg>\d+?)(?<LonMin>\d\d\.\d*),(?<LonEW>[EW]),(?<SOG>\d+\.?\d*),(?<COG>\d+\.?\d*)?,(?<Date>\d{6}),(?<MagVar>\d+\.?\d*)?,(?<MagEW>[EW])?\*(?<Checksum>..)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace );

		protected static Regex _GPVTG = new Regex(@"\$GPVTG,(?<CogT>[^,]+),T,(?<CogM>[^,]+),M,(?<SogKn>[^,]+),N", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace );

		/// <summary>
		/// Heading captures at most one decimal digit, so "123.45" is read as 123.4.
		/// </summary>
		protected static Regex _GPHDx = new Regex(@"\$GPHD(?<MT>[MT]),(?<Heading>\d+\.?\d?)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace );

		/// <summary>
		/// Unlike RMC, GGA needs exactly two latitude and three longitude degree digits; fix
		/// quality 0 is not reported.
		/// </summary>
		protected static Regex _GPGGA = new Regex(@"\$GPGGA,\d{6},(?<LatDeg>\d\d)(?<LatMin>\d\d\.\d*),(?<LatNS>[NS]),(?<LonDeg>\d\d\d)(?<LonMin>\d\d\.\d*),(?<LonEW>[EW]),(?<FixQuality>[012])", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

		private Speed _Sog;
		private Angle _Cog;
		private bool _UseVTG;
		private double _MagVar;
		private Angle _Heading = Angle.Deg(_Uninitialized);
		private bool _SendHeading = false;
		/// <summary>
		/// Sentinel meaning no heading sentence has been read yet; until then reports use the
		/// course vector as the heading.
		/// </summary>
		private const double _Uninitialized = 1111.1111;

		public PositionGenerator(string fileName,
			SimPositionChangedHandler posHandler,
			SimHeadingChangedHandler hdgHandler)
		{
			_File = fileName;
			_PosHandler = posHandler;
			_HdgHandler = hdgHandler;

			_Timer = new Timer();
			_Timer.Interval = 1000;

			_Timer.Elapsed += new ElapsedEventHandler(Tick1);
		}

		public void Start()
		{
			try
			{
				_Reader = File.OpenText(_File);
				_UseVTG = true;
				_Timer.Start();
			}
			catch (Exception e)
			{
                // If the file cannot be opened, the error is only logged and the timer never
                // starts.
                Logging.TraceLogFilter.Default.WriteLine(System.Diagnostics.TraceLevel.Error, e.Message);
			}
		}

		public void Stop()
		{
			_Timer.Stop();
			try
			{
				if (_Reader != null)
				{
					_Reader.Close();
					_Reader = null;
				}
			}
			catch { }
		}

		public int Interval
		{
			get { return (int)_Timer.Interval; }
			set { _Timer.Interval = value; }
		}

		public string MagneticVariation
		{
			get
			{
				// The sign is kept along with the letter, so -3.2 formats as "-3.2°W", using the
				// decimal separator from LT.NumberFmt.
				return _MagVar.ToString("0.0°", LT.NumberFmt) + (_MagVar < 0 ? 'W' : 'E');
			}
		}


		protected void ProcessRMC(Match m)
		{
			GroupCollection g = m.Groups;
			GlobePoint p = GetPosition( m );

			double sog = double.Parse( g["SOG"].Value, CultureInfo.InvariantCulture );
			double cog = g["COG"].Success ? double.Parse( g["COG"].Value, CultureInfo.InvariantCulture ) : 0;
			Vector courseSpeed = new Vector( Angle.Deg( cog ), Speed.Knots( sog ) );
			// Heading is the last HDx heading combined with the RMC speed, or the course vector
			// while no heading has been read.
			Vector headingSpeed = _Heading.InDeg == _Uninitialized ? courseSpeed : new Vector( _Heading, courseSpeed.Speed );
			if( g["MagVar"].Success )
			{
				double magVar = double.Parse( g["MagVar"].Value, CultureInfo.InvariantCulture );
				// West variation is stored as negative, so adding it to a magnetic heading gives
				// true heading.
				if( g["MagEW"].Value == "W" ) magVar = -magVar;
				_MagVar = magVar;
			}
			bool valid = g["Warning"].Value == "A";

			if( valid )
				_PosHandler( p, courseSpeed, headingSpeed );
		}

		protected void ProcessHDx( Match m )
		{
			GroupCollection g = m.Groups;

			bool mag = g["MT"].Value == "M";
			double hdg = double.Parse( g["Heading"].Value, CultureInfo.InvariantCulture );
			// Magnetic heading becomes true heading with the latest variation from RMC or VTG; for
			// example, 100 M with 3 E gives 103.
			if( mag ) hdg += _MagVar;
			_Heading = Angle.Deg( hdg );

			if( _SendHeading )
				_HdgHandler( _Heading );
		}

		protected void ProcessVTG( Match m )
		{
			GroupCollection g = m.Groups;

			double sogKn = double.Parse( g["SogKn"].Value, CultureInfo.InvariantCulture );
			double cogT = double.Parse( g["CogT"].Value, CultureInfo.InvariantCulture );
			double cogM = double.Parse( g["CogM"].Value, CultureInfo.InvariantCulture );
			// Variation is taken as true course minus magnetic course: 100 T and 97 M give +3,
			// east positive, as in RMC.
			_MagVar = cogT - cogM;
			_Sog = Speed.Knots( sogKn );
			_Cog = Angle.Deg( cogT );
		}

		protected void ProcessGGA( Match m )
		{
			GroupCollection g = m.Groups;
			GlobePoint p = GetPosition( m );

			// GGA carries no course or speed, so the values stored from the last VTG sentence are
			// reused.
			Vector courseSpeed = new Vector( _Cog, _Sog );
			Vector headingSpeed = _Heading.InDeg == _Uninitialized ? courseSpeed : new Vector( _Heading, _Sog );
			bool valid = g["FixQuality"].Value != "0";

			if( valid )
				_PosHandler( p, courseSpeed, headingSpeed );
		}

		private GlobePoint GetPosition( Match m )
		{
			GroupCollection g = m.Groups;
			int latDeg = int.Parse( g["LatDeg"].Value );
			double lat = latDeg + double.Parse( g["LatMin"].Value, CultureInfo.InvariantCulture ) / 60;
			if( g["LatNS"].Value == "S" ) lat = -lat;
			int lonDeg = int.Parse( g["LonDeg"].Value );
			double lon = lonDeg + double.Parse( g["LonMin"].Value, CultureInfo.InvariantCulture ) / 60;
			if( g["LonEW"].Value == "W" ) lon = -lon;

			return new GlobePoint( Angle.Deg( lat ), Angle.Deg( lon ) );
		}

		/// <summary>
		/// Returns after the first RMC or GGA sentence, so each tick emits at most one position and
		/// the reader resumes at the next line on the following tick.
		/// </summary>
		private void Tick( object sender, EventArgs e )
		{
			string line;

			while( (line = _Reader.ReadLine()) != null )
			{
				Match m;
				if( line.StartsWith( "$GPRMC" ) ) {
					_UseVTG = false;
					m = _GPRMC.Match(line);
					ProcessRMC(m);
					return;
				}
				else if (line.StartsWith("$GPHD"))
				{
					m = _GPHDx.Match(line);
					ProcessHDx(m);
				}
				else if (_UseVTG && line.StartsWith("$GPVTG"))
				{
				    m = _GPVTG.Match(line);
					ProcessVTG(m);
				}
				else if( line.StartsWith( "$GPGGA" ) )
				{
					m = _GPGGA.Match(line);
					ProcessGGA(m);
					return;
				}
			}
			Stop();
		}

		/// <summary>
		/// Adapts the timer's Elapsed signature to Tick, which runs on a thread-pool thread because
		/// no SynchronizingObject is set.
		/// </summary>
		private void Tick1(object sender, ElapsedEventArgs e)
		{
			Tick(sender, e);
		}
	}
}
