/*
 * Runs a weather product feed on a background thread through DLL-backed NavCall functions and
 * passes accepted product headers to subscribers. Initialize loads a NavConfig from XML, and only
 * then will Start launch MainLoop. MainLoop sets up paths and enabled products, replays or deletes
 * recovered products, then reconnects and receives products until Abort clears the online flag.
 * Each product goes through ProcessProduct, which validates its files, re-reads its header from
 * the product XML and adds it to the shared NavWeather store, and only results of 0 raise
 * ReceivedDataEvent. XDocument builds a whole-file node tree with XmlTextReader and reads values
 * relative to a movable current node.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Common.TraceListenerUtilities;

namespace NavSdk
{
	//
	// Nav library entry point
	//

	public class NavMain
	{
	    public delegate void ErrorHandler(object sender, string error);
		/// <summary>
		/// Raised from MainLoop, so handlers run on the worker thread and not on the UI thread.
		/// </summary>
		public delegate void ReceivedDataHandler(object sender, WeatherDataEventArgs args);

		/// <summary>
		/// A Thread can be started only once, so Start replaces this one after it has run.
		/// </summary>
		private Thread _Thread;

		/// <summary>
		/// Static, so every NavMain instance shares one configuration and one product store, and
		/// all debug overloads log through this configuration.
		/// </summary>
		private static NavConfig _Config = new NavConfig();
		private static NavWeather _Weather = new NavWeather();
		/// <summary>
		/// Newest issue time seen so far, starting at yesterday. The recovered store's LateDate and
		/// every header passed to ProcessProduct can raise it, and MainLoop uses it to decide
		/// whether ageing is due.
		/// </summary>
		public static int _LateDate = NavUtils.NavDateTimeYesterday();

		/// <summary>
		/// The overloads only format the message; NavConfig.debug drops it unless DebugEnabled is
		/// set.
		/// </summary>
		public static void debug(string msg)
		{_Config.debug(msg);}
		public static void debug (string fmt, int arg)
		{string msg = String.Format(fmt, arg);_Config.debug(msg);}
		public static void debug (string fmt, string arg)
		{string msg = String.Format(fmt, arg);_Config.debug(msg);}
		public static void debug (string fmt, string arg1, string arg2)
		{_Config.debug(String.Format(fmt,arg1, arg2));}
		public static void debug (string fmt, string arg1, int arg2)
		{_Config.debug(String.Format(fmt,arg1, arg2));}
		public static void debug (string fmt, int arg1, string arg2)
		{_Config.debug(String.Format(fmt,arg1, arg2));}
		public static void debug (string fmt, int arg1, int arg2)
		{_Config.debug(String.Format(fmt,arg1, arg2));}
		public static void debug (string fmt, int arg1, int arg2, int arg3)
		{_Config.debug(String.Format(fmt,arg1, arg2, arg3));}
		public static void debug (string fmt, int arg1, string arg2, string arg3)
		{_Config.debug(String.Format(fmt,arg1, arg2, arg3));}


		public static NavWeather Weather
		{get {return _Weather;}}
        public static NavConfig Config
        { get { return _Config; } }

		/// <summary>
		/// Must succeed before Start. On failure _IsInitialised stays false and the store is not
		/// created.
		/// </summary>
		public void Initialize(string config_name)
		{
			// False when the file fails to load, has no NavConfig element, or has no IpAddr.
			bool ok = _Config.FromXml(config_name);
			// Logged before the result is checked, using whatever log file name FromXml has set so
			// far.
			_Config.debug("------demoXP start--------");
			if (!ok) 
			{	
				_IsInitialised = false;
				debug("Failed {0}", config_name);
				return;
			}
			// Initialize this library
			_IsInitialised = true;
			_Weather.Create();
		}

		private bool _IsInitialised = false;
		/// <summary>
		/// Loop condition for both MainLoop loops. Start sets it, and Abort and MainLoop's finally
		/// block clear it.
		/// </summary>
		private bool _OnLine;
		/// <summary>
		/// Read only by MainLoop's catch block, to label an exception as raised inside or outside a
		/// DLL call.
		/// </summary>
		private bool _InDll;
		/// <summary>
		/// Set true once WxProduct returns zero or more, and cleared on open failure, hard error
		/// and exit.
		/// </summary>
		private bool _IsReceivingData;

		/// <summary>
		/// Only builds the thread. Start runs it after Initialize has succeeded.
		/// </summary>
		public NavMain ()
		{
			_Thread = new Thread (new ThreadStart (this.MainLoop));
			_Thread.Priority = ThreadPriority.BelowNormal;
			_Thread.Name = "Weather";
		}

		public bool IsInitialised
		{ get {return _IsInitialised;}}

		public bool IsOnLine
		{get {return _OnLine;}}

		public bool IsReceivingData
		{get {return _IsReceivingData;}}

		/// <summary>
		/// Does nothing before initialisation or while online. The flags are set before the thread
		/// starts so MainLoop sees _OnLine as true.
		/// </summary>
		public void Start ()
		{
			if (!_IsInitialised)
			{
				debug("Weather is not initialised.");
				return;
			}
			if (_OnLine) return;
			if (_Thread != null && (_Thread.ThreadState & ThreadState.Unstarted) != 0)
			{
				_OnLine = true;
				_IsReceivingData = false;
				_Thread.Start ();
			}
			else
			{
				_Thread = new Thread (new ThreadStart (this.MainLoop));
				_Thread.Priority = ThreadPriority.BelowNormal;
				_Thread.Name = "Weather";
				_OnLine = true;
				_IsReceivingData = false;
				_Thread.Start ();
			}
		}

		/// <summary>
		/// Clears _OnLine first, then aborts the thread. The resulting ThreadAbortException is a
		/// SystemException, so MainLoop's catch and finally run and close the connection. The call
		/// waits at most 20 seconds for the thread to end.
		/// </summary>
		public void Abort ()
		{
			if (_Thread != null && _Thread.IsAlive)
			{
				_OnLine = false;
				_Thread.Abort ();
				_Thread.Join (new System.TimeSpan(0,0,20));
			}
		}

		/// <summary>
		/// Has three phases: directory, file and log setup; product enabling and recovery; then an
		/// outer reconnect loop around an inner receive loop.
		/// </summary>
		private void MainLoop ()
		{
            // This is a long running thread so add it manually to the ThreadMonitor.
            ThreadMonitor.LogThreadID(Thread.CurrentThread);
			try
			{
				_IsReceivingData = false;
				NavCall.WxRootDir (_Config.DataPath);
				NavCall.WxCreateFiles (_Config.FilesMask);
				if (_Config.WxLog.Length > 0)
					NavCall.WxLog (_Config.WxLog);
			}
			catch (DllNotFoundException e)
			{
				debug("SDK DLL not found: {0}",e.Message);
				// Blocks this worker thread until the box is dismissed. The return comes before
				// the second try, so its finally block does not run.
				MessageBox.Show(e.Message,"SDK DLL not found",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return;
			}
			try
			{
				_InDll = true;
				_IsReceivingData = false;
				EnableProducts();

				int count = 0;
				// Zones are set only when both values are non-empty, otherwise the count of 0 is
				// logged. When AwipArea is absent, awipZone stays null, and the short-circuit
				// skips it.
				if (_Config.awipArea.Length > 0 && _Config.awipZone.Length > 0)
				{
					count = NavCall.WxAwips(_Config.awipArea,_Config.awipZone);
				}
				debug("AWIPS zones = {0} ({1}, {2}",count,_Config.awipArea,_Config.awipZone);

				count = NavCall.WxRecoverProducts ();
				debug ("{0} products recovered",count);
				
				NavHdr hdr;
				if (count > 0)
				{
					int date = _Weather.LateDate;
					if (date > _LateDate) _LateDate = date;
					
					// List all recovered products

					int idx = 0;
					// The count is reused to count recovered products that ProcessProduct
					// accepted.
					count = 0;
					// Iterates recovered products by passing the previous index, starting from 0,
					// until 0 comes back.
					while ((idx = NavCall.WxNextProduct(idx)) != 0)
					{
						// With the default deleteR of 1, recovered products are deleted rather
						// than replayed to subscribers.
						if (_Config.deleteR != 0)
							NavCall.WxDeleteFiles (idx);
						else
						{
							_InDll = false;		// Must not access DLL globals
							hdr = new NavHdr (idx);
							if (ProcessProduct (hdr) == 0)
							{
								OnReceivedData (hdr);
								++count;
							}
							_InDll = true;
						}
					}
					if (_Config.deleteR != 0)
						debug("deleteR: all restored products deleted");
					else
						debug("{0} restored products processed", count);
				}

				// OnLine

				while (_OnLine)
				{
					debug("Opening {0}...",_Config.IpAddr);
					// A positive result is a connection index. Zero or below is an error, which
					// leads to a retry.
					int idx = NavCall.WxOpen (_Config.IpAddr, _Config.IpPort,
						NavMerge.NAV_MERGE_NOWRAD | NavMerge.NAV_MERGE_WINDS);
					_InDll = false;		// Not access DLL globals
					
					if (idx <= 0)
					{
						_IsReceivingData = false;
						debug("NavOpen error {0}",NavCall.WxError());

						// Ageing runs only when the cutoff of now minus ageTime is newer than
						// _LateDate. Example: with ageTime 60 at 12:00 the cutoff is 11:00, so a
						// newest issue at 11:30 prevents ageing and one at 10:30 allows it. An
						// ageTime of zero disables ageing.
						if (_Config.ageTime > 0)
						{
							int time = NavUtils.NavDateTimeAddMinutes (NavUtils.NavDateTimeNow(),-_Config.ageTime);
							if (time > _LateDate)
							{
								idx = _Weather.AgeAllProducts (time);
								if (idx > 0)
								{
									debug("Aged {0} products before {1} minutes", idx, _Config.ageTime);
								}
							}
						}

						// The idx value may now hold the aged count, which decides the delay. An
						// open result of -1 with no ageing waits 2 s, while 0 or any aged count
						// waits 1 s.
						count = idx<0? 2000: 1000;
						Thread.Sleep (count);
						continue;
					}

					debug("NavOpen to {0}",_Config.IpAddr);

					// Receive products
					while (_OnLine)
					{
						_InDll = true;
						idx = NavCall.WxProduct ();
						_InDll = false;
						// Negative is a hard error and breaks to the outer loop to reconnect. Zero
						// is a soft error and keeps reading.
						if (idx < 0)
						{
							debug("NavHardErr {0}", NavCall.WxError());
							_IsReceivingData = false;
							break;
						}
						_IsReceivingData = true;
						if (idx == 0)
						{
							debug("NavSoftErr {0}", NavCall.WxError());
							continue;
						}

						// Check products
						hdr = new NavHdr (idx);
						// Created is printed in hex because it is a bit mask of produced files.
						debug("NavProduct idx {0} ID {1} Created {2:X} ",idx,(int)hdr.Pid, (int)hdr.Created);
						if (hdr.Pid == NavPID.NAV_STORM_TRACKS_PRODUCT_ID)
						{
							debug("NavPID.NAV_STORM_TRACKS_PRODUCT_ID is comming....");
						}
						
						if (ProcessProduct (hdr) == 0)
							OnReceivedData (hdr);
					}
				}
			}
			catch (SystemException e)
			{
				if (_InDll)
					debug ("DLL Exception: {0}", e.Message);
				else
					debug ("DLL Thread: {0}", e.Message);
			}
			finally
			{
				// Runs after normal exit, exceptions and Abort, so IsOnLine and IsReceivingData
				// read false afterwards.
				_OnLine = false;
				_IsReceivingData = false;
				NavCall.WxClose ();
			}
		}

		private void OnError (string error)
		{
			if (ErrorEvent != null) ErrorEvent (this, error);
		}

		private void OnReceivedData (NavHdr hdr)
		{
			if (ReceivedDataEvent != null) ReceivedDataEvent (this, new WeatherDataEventArgs(hdr));
		}

		public event ReceivedDataHandler	ReceivedDataEvent;
		public event ErrorHandler			ErrorEvent;

		/// <summary>
		/// Returns 0 when the header was stored. 1–4 mean missing files or wrong plane counts, 5–8
		/// mean XML read failures, and 9 means the product is not in the accepted list. Files are
		/// deleted for 1 (only if any exist), 2, 3, 4 and 9 (only if any exist), but kept for 5–8.
		/// </summary>
		private int ProcessProduct(NavHdr hdr)
		{
			// Runs before any check, so even rejected products advance _LateDate.
			if (hdr.Issued > _LateDate)
				_LateDate = hdr.Issued;

			if ((hdr.Created & NavFiles.NAV_XML_FILE_MASK) == 0)
			{
				if (hdr.Created != 0)
					NavCall.WxDeleteFiles (hdr.Index);
				return 1;
			}
			
			if ((hdr.ProdType & NavType.NAV_TYPE_RASTER) != 0)
			{
				// Raster products must have a BMP file and exactly one plane, and other products
				// must have no planes.
				if ((hdr.Created & NavFiles.NAV_BMP_FILE_MASK) == 0)
				{
					debug("Bmp file not produced for {0}_{1}",hdr.Index,(int)hdr.Pid);
					NavCall.WxDeleteFiles (hdr.Index);
					return 2;
				}
				if (hdr.Planes != 1)
				{
					debug("Single plane({0}) expected for {1}_{2}",(int)hdr.Planes,hdr.Index,(int)hdr.Pid);
					NavCall.WxDeleteFiles (hdr.Index);
					return 3;
				}
			}
			else
			{
				if (hdr.Planes != 0)
				{
					debug("No planes({0}) expected for {1}_{2}",(int)hdr.Planes,hdr.Index,(int)hdr.Pid);
					NavCall.WxDeleteFiles (hdr.Index);
					return 4;
				}
			}
			int result;

			// Always add these products

			if (hdr.Pid	==	NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_CANADIAN_RADAR_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_ECHO_TOPS_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_WSI_NOWRAD_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_STATISTICS_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_LIGHTNING_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_STORM_TRACKS_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_SURFACE_0_HOURS_PRODUCT_ID ||
				hdr.Pid	==	NavPID.NAV_MARINE_OBSERVATIONS_PRODUCT_ID ||
                hdr.Pid == NavPID.NAV_CITY_FORECASTS_PRODUCT_ID)
			{
				// Refreshes the header from the product's own XML. The NavHdr element must sit
				// under a top-level NavProduct element.
				XDocument xd = new XDocument();
				if (!xd.XLoad(hdr.Filename))
				{
					debug("Failed to load XML file {0}",hdr.Filename);
					return 5;
				}

				XNode root = xd.RootNode("NavProduct");
				if (root == null)
				{
					debug("NavProduct not found in {0}",hdr.Filename);
					return 6;
				}
				if (!xd.SetChildNode(root,"NavHdr"))
				{
					debug("NavHdr not found in {0}",hdr.Filename);
					return 7;
				}
				if (!hdr.FromXml(xd))
				{
					debug("Failed to parse {0}",hdr.Filename);
					return 8;
				}

				// A negative result means a duplicate, and its files are deleted. A positive
				// result is passed to WxAgeFiles with the product ID and logged as the "before"
				// value. Both cases, like zero, return 0, so subscribers are still notified.
				result = _Weather.HdrAdd (hdr);
				if (result < 0)
				{
					NavCall.WxDeleteFiles (hdr.Index);
					debug("    deleted duplicates");
				}
				else if (result > 0)
				{
					int n = NavCall.WxAgeFiles (result,hdr.Pid);
					debug("    age {0} files before {1} for {2}",n,result, (int)hdr.Pid);
				}
				return 0;
			}

			// Other products are discarded

			result = 0;

			if (hdr.Created != (NavFiles)0)
			{
				NavCall.WxDeleteFiles (hdr.Index);
				debug("Deleted files for {0}_{1}",hdr.Index,(int)hdr.Pid);
			}
			return 9;
		}

		/// <summary>
		/// Splits ProductsMask on single spaces and skips the empty tokens that doubled spaces
		/// produce. Each token maps through GetPIDFlags, or through GetPID when that gives the null
		/// ID. The first token overlapping NAV_ALL_PRODUCTS is merged into the combined flags, and
		/// later overlapping tokens are each enabled at once. The combined flags are enabled in one
		/// final call when they are not the null ID.
		/// </summary>
		private void EnableProducts ()
		{
			// Enable all products - only necessary products will be PRODUCEd
			
			NavPID pflags;
			NavPID flags = NavPID.NAV_NULL_PRODUCT_ID;
			
			// parse space delimited product list
			string[] pl = _Config.ProductsMask.Split(' ');
			foreach (string p in pl)
			{
				if (p.Length == 0)
					continue;
				pflags = NavUtils.GetPIDFlags(p);
				if (pflags == NavPID.NAV_NULL_PRODUCT_ID)
					pflags = NavUtils.GetPID(p);
				if ((pflags & NavPID.NAV_ALL_PRODUCTS) != 0)
				{
					if ((flags & NavPID.NAV_ALL_PRODUCTS) != 0)
					{
						NavCall.WxProductEnable(pflags);
						debug("ProdEnable {0}",(int)pflags);
						continue;
					}
				}
				flags |= pflags;
			}
			if (flags != NavPID.NAV_NULL_PRODUCT_ID)
			{
				NavCall.WxProductEnable (flags);
				debug("ProdEnable {0:X} - {1}",(int)flags,_Config.ProductsMask);
			}
		}

	}

	//
	// Configuration file
	//

	public class NavConfig
	{
		public string BmPath;
		public string DataPath;

		public string IpAddr;
		public string IpAudio;
		public string IpAddr2;
		public int IpPort;
		public int AudioPort;
		public NavFiles FilesMask;
		public string ProductsMask;

		/// <summary>
		/// Fixed room for eight entries, and numMaps counts how many FromXml filled.
		/// </summary>
		public MapConfig[] mapTable = new MapConfig[8];
		public int numMaps;
		public string debugLog;
		public string borderStyle;

		public Animate[] animateTable = new Animate[8];
		public int numAnimate;

		public string awipArea;
		public string awipZone;

		public string WxLog;
		public string AuLog;
		public string DiagLog;

		/// <summary>
		/// Nonzero deletes recovered products at startup instead of processing them.
		/// </summary>
		public int deleteR;
		/// <summary>
		/// Age limit in minutes used by MainLoop while it cannot connect.
		/// </summary>
		public int ageTime;

		// Debugging
		public System.Collections.ArrayList debugList;
		public bool DebugEnabled;

		/// <summary>
		/// Defaults that FromXml may overwrite. Keys read with ToString or ToInt become "" or 0
		/// when absent, so BmPath, debugLog, WxLog and similar fields do not keep these values if
		/// missing.
		/// </summary>
		public NavConfig ()
		{
			BmPath = @".\";
			deleteR = 1;		// The saved structures and files are cleaned up
			ageTime = 60;		// products older than this are deleted (Zero disables)
			DataPath = DataDirectoryHelper.WeatherDataPath;

			IpAddr = "203.0.113.51";
			IpPort = 9000;
			FilesMask = NavFiles.NAV_ALL_FILES_MASK;
			ProductsMask = "RAD SSTP WHE0 WIN0 STA FOR ETP";
			numMaps = 0;
			debugLog = "demoXP.log";
			borderStyle = "None";
			numAnimate = 0;
			debugList = new System.Collections.ArrayList(1000);
			DebugEnabled = AppSettingsHelper.WeatherDebugEnabled;
		}

		public bool FromXml (string filename)
		{
			XDocument xd = new XDocument ();
			
			// Also requires the root element to be NavConfig, which becomes the current node for
			// the reads below.
			if (xd.XLoad(filename,"NavConfig"))
				return FromXml(xd);
			return false;
		}

		public bool FromXml (XDocument xd)
		{
			xd.ToString("BmPath",out BmPath);

			// deleteR and ageTime are read only inside DataPath. A DataPath without ageTime sets
			// it to 0, which disables ageing.
			if (xd.PushNode("DataPath"))
			{
				xd.ToInt("deleteR",out deleteR);
				xd.ToInt("ageTime",out ageTime);
				xd.PopNode();
			}

			xd.ToString("LogFile",out debugLog);

			int flags;
			// Zero or missing keeps the default mask. Non-numeric text makes XmlConvert throw.
			xd.ToInt ("FilesMask",out flags);
			if (flags != 0)
				FilesMask = (NavFiles)flags;

			string products;
			xd.ToString("ProductsMask",out products);
			if (products != "")
				ProductsMask = products;

			xd.ToString("BorderStyle",out products);
			if (products != "")
				borderStyle = products;

			// IpAddr is the only required key. Fields read before it stay changed when this
			// returns false.
			if (!xd.ToString("IpAddr",out IpAddr))
				return false;
			if (!xd.ToString("IpAudio",out IpAudio))
				IpAudio = IpAddr;
			if (!xd.ToString("IpAddr2",out IpAddr2))
				IpAddr2 = "";
			if (!xd.ToInt("IpPort",out IpPort))
				IpPort = 9000;
			if (!xd.ToInt("AudioPort",out AudioPort))
				AudioPort = 9020;

			// Reads consecutive MapConfig siblings, up to eight. Example: three siblings give
			// numMaps 0, 1 and 2, and then NextNode fails and numMaps becomes 3. A ninth sibling
			// is not read.
			if (xd.PushNode("MapConfig"))
			{
				for (numMaps = 0; numMaps < mapTable.Length; numMaps++)
				{
					mapTable[numMaps] = new MapConfig ();
					if (!mapTable[numMaps].FromXml(xd))
						break;
					if (!xd.NextNode())
					{numMaps++; break;}
				}
				xd.PopNode();
			}

			// Invalid entries leave numAnimate unchanged, so the next sibling reuses that slot.
			if (xd.PushNode("Animate"))
			{
				numAnimate = 0;
				while (numAnimate < animateTable.Length)
				{
					animateTable[numAnimate] = new Animate ();
					if (animateTable[numAnimate].FromXml(xd))
						numAnimate++;
					if (!xd.NextNode())
						break;
				}
				xd.PopNode();
			}

			if (xd.ToString("AwipArea",out awipArea))
			{
				xd.ToString("AwipZone",out awipZone);
			}

			xd.ToString("WxLog",	out WxLog);
			xd.ToString("AuLog",	out AuLog);
			xd.ToString("DiagLog",	out DiagLog);

			return true;
		}

		public Animate GetAnimate (NavPID pid)
		{
			for (int i = 0; i < numAnimate; i++)
			{
				Animate a = animateTable[i];
				if (a.pid == pid)
					return a;
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the line was appended to the file. The file is opened and closed
		/// per message, and write errors are swallowed with a false result.
		/// </summary>
		public bool debug(string msg)
		{
			if (!DebugEnabled)
				return false;
			// Removing first keeps Count at or below Capacity, so the list never grows.
			if (!(debugList.Count < debugList.Capacity))
				debugList.RemoveAt(0);
			debugList.Add(msg);						// in-memory only

			if (debugLog.Length > 0)		// append to file also
			{
				try
				{
					System.IO.StreamWriter log = System.IO.File.AppendText(debugLog);
					log.WriteLine(msg);
					log.Close();
					return true;
				}
				catch (SystemException) {return false;}
			}
			return false;
		}
	}

	//
	// MapDescription
	//

	public class MapConfig
	{
		public string BmName;
		public System.Drawing.RectangleF BmCoord;
		public int BmMercator;

		public MapConfig()
		{
			BmName = "map.bmp";
			// Follows ToCoord's layout: X is the left edge and Y the top edge, with width
			// right−left and height bottom−top. Example: right is -81.5 and bottom is 17.4.
			BmCoord = new System.Drawing.RectangleF (-127.0f, 59.5f, 45.5f, -42.1f);
			BmMercator = 1;
		}

		/// <summary>
		/// Always returns true. BmName becomes "" and BmCoord becomes Empty when their elements are
		/// absent, while Mercator changes only when present.
		/// </summary>
		public bool FromXml (XDocument xd)
		{
			xd.ToString("BmName",out BmName);
			xd.ToCoord("BmCoord",out BmCoord);
			int merc=0;
			if (xd.ToInt("Mercator",out merc))
			{
				BmMercator = merc;
			}
			return true;
		}
	}

	//
	// Animate
	//

	public class Animate
	{
 		public NavPID pid;
		public int steps;
		public int tmo;
		
		public Animate()
		{
			pid = NavPID.NAV_NULL_PRODUCT_ID;
			steps = 1;
			tmo = 1;
		}

		/// <summary>
		/// Rejects a missing or unknown prod and any steps value outside 2–31, including a missing
		/// steps, which reads as 0. tmo is clamped to 1–10, so a missing tmo becomes 1.
		/// </summary>
		public bool FromXml (XDocument xd)
		{
			string s;
			if (!xd.ToString("prod",out s))
				return false;
			pid = NavUtils.GetPID(s);
			if (pid == NavPID.NAV_NULL_PRODUCT_ID)
				return false;
			xd.ToInt("steps",out steps);
			if (steps <= 1 || steps >= 32)
				return false;
			xd.ToInt("tmo",out tmo);
			if (tmo < 1) tmo = 1;
			else if (tmo > 10) tmo = 10;
			return true;
		}
	}

	//
	// XDocument: XmlTextReader interface
	//

	public class XNode
	{
		public string Name;
		public string Value;
		public XNode next;
		public XNode child;

		public XNode () {}
	}

	/// <summary>
	/// Reads the whole file into a node tree, then navigates it with a current node and a push
	/// stack eight deep.
	/// </summary>
	public class XDocument
	{
		private System.Xml.XmlTextReader xml;

		private XNode root;
		private XNode current;
		private XNode[] stack;
		private int push;

		public XDocument() 
		{
			stack = new XNode[8];
			push = 0;
		}

		public bool XLoad (string filename, string rootname)
		{
			if (XLoad(filename))
				return SetRootNode(rootname);
			return false;
		}

		/// <summary>
		/// One load per instance, and a second call returns false. The result is the outcome of the
		/// last top-level element read, so a file with no elements gives false. External resources
		/// are not resolved. IO and XML errors are logged and give false.
		/// </summary>
		public bool XLoad (string filename)
		{
			XNode n = root;
			if (n != null) return false;

			bool ok = false;
			try
			{
				xml = new System.Xml.XmlTextReader(filename);
				xml.XmlResolver = null;
				xml.WhitespaceHandling=System.Xml.WhitespaceHandling.None;

				while(xml.Read()) 
				{
					if (xml.NodeType == System.Xml.XmlNodeType.Element) 
					{
						if (n == null)
						{
							n = new XNode ();
							root = n;
						}
						else
						{
							n.next = new XNode ();
							n = n.next;
						}
						ok = false;
						ok = ReadNode (n);
						if (!ok)
							break;
					}
				}
			}
			catch (System.IO.IOException e)	
			{
				NavMain.debug("XLoad {0} IoError {1}",filename,e.Message);
				ok = false;
			}
			catch (System.Xml.XmlException e)	
			{
				NavMain.debug("XLoad {0} XmlError {1}",filename,e.Message);
				ok = false;
			}
			finally
			{
				if (xml != null)
					xml.Close();
			}
			return ok;
		}

		/// <summary>
		/// Reads recursively until the element's end tag. It fails if the node already has children
		/// or if the input ends first. When text is split by child elements, the last text piece
		/// wins. Node types other than element, text and end tag are ignored.
		/// </summary>
		private bool ReadNode(XNode x)
		{
			XNode n = x.child;
			if (n != null)
				return false;

			x.Name = xml.Name;

			if (xml.HasAttributes)
			{
				for (int i=0; i < xml.AttributeCount; i++) 
				{
					xml.MoveToAttribute(i);
					if (n == null)
					{
						n = new XNode ();
						x.child = n;
					}
					else
					{
						n.next = new XNode ();
						n = n.next;
					}
					n.Name = xml.Name;
					n.Value = xml.Value; 
				}
				xml.MoveToElement();
			}
			// An empty element has no end tag to wait for.
			if (xml.IsEmptyElement)
				return true;

			while(xml.Read()) 
			{
				switch (xml.NodeType) 
				{
					case System.Xml.XmlNodeType.Element: 
						if (n == null)
						{
							n = new XNode ();
							x.child = n;
						}
						else
						{
							n.next = new XNode ();
							n = n.next;
						}
						if (!ReadNode (n))
							return false;
						break;
					case System.Xml.XmlNodeType.Text: 
						x.Value = xml.Value;
						break;
					case System.Xml.XmlNodeType.EndElement: 
						return true;
					case System.Xml.XmlNodeType.Attribute: 
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// Searches only the top-level sibling chain.
		/// </summary>
		public XNode RootNode (string name)
		{
			return this.FindNode(this.root ,name);
		}

		/// <summary>
		/// Resets the push stack, so earlier PushNode calls cannot be popped.
		/// </summary>
		public bool SetRootNode (string name)
		{
			XNode node = this.RootNode(name);
			if (node != null)
			{
				current = node;
				push = 0;
				return true;
			}
			return false;
		}

		public XNode ChildNode (XNode parent, string name)
		{
			if (parent == null)
				return null;
			return this.FindNode(parent.child,name);
		}

		public XNode ChildNode (string name)
		{
			if (current == null)
				return null;
			return this.FindNode(current.child,name);
		}

		public bool SetChildNode (XNode parent, string name)
		{
			XNode node = this.ChildNode(parent,name);
			if (node != null)
			{
				current = node;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Searches under the root node, not under the current node.
		/// </summary>
		public bool SetChildNode (string name)
		{return this.SetChildNode(this.root,name);}

		/// <summary>
		/// Moves to the next sibling with the same name and skips siblings with other names.
		/// </summary>
		public bool NextNode ()
		{
			if (current != null)
			{
				XNode node = this.FindNode(current.next,current.Name);
				if (node != null)
				{
					current = node;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Looks for the child under the current node. It fails when eight levels are already
		/// pushed.
		/// </summary>
		public bool PushNode (string name)
		{
			if (push >= 8)
				return false;
			
			XNode node = this.ChildNode(current,name);
			if (node != null)
			{
				stack[push++] = current;
				current = node;
				return true;
			}
			return false;
		}

		public bool PopNode ()
		{
			if (push <= 0)
				return false;
			current = stack[--push];
			return true;
		}

		/// <summary>
		/// When no same-named sibling remains, returns to the parent and reports false.
		/// </summary>
		public bool NextNodeOrPop ()
		{
			if (this.NextNode())
				return true;
			if (push > 0)
				current = stack[--push];
			return false;
		}

		private XNode FindNode (XNode node, string name)
		{
			for (; node != null; node = node.next)
			{
				if (node.Name == name)
					return node;
			}
			return null;
		}

		/// <summary>
		/// Reads the date child of the named element. Values below 1010000 are rejected, and
		/// non-integer text throws.
		/// </summary>
		public bool ToDateTime (string name, out int dt)
		{
			dt = 0;
			XNode parent = this.ChildNode(name);
			if (parent == null)
				return false;
			XNode node = this.ChildNode(parent,"date");
			if (node == null)
				return false;
			int date = System.Xml.XmlConvert.ToInt32(node.Value);
			if (date < (1000000 + 10000))
				return false;		// bad date
			dt = date;
			return true;
		}

		/// <summary>
		/// Example: left -127, top 59.5, right -81.5 and bottom 17.4 give X -127, Y 59.5, width
		/// 45.5 and height -42.1.
		/// </summary>
		public bool ToCoord (string name, out System.Drawing.RectangleF rect)
		{
			rect = System.Drawing.RectangleF.Empty;
			XNode parent = this.ChildNode(name);
			if (parent == null)
				return false;
			XNode top = this.ChildNode(parent,"top");
			if (top == null)
				return false;
			XNode bottom = this.ChildNode(parent,"bottom");
			if (bottom == null)
				return false;
			XNode left = this.ChildNode(parent,"left");
			if (left == null)
				return false;
			XNode right = this.ChildNode(parent,"right");
			if (right == null)
				return false;

			rect.X = System.Xml.XmlConvert.ToSingle(left.Value);
			rect.Y = System.Xml.XmlConvert.ToSingle(top.Value);
			rect.Width = System.Xml.XmlConvert.ToSingle(right.Value) - rect.X;
			rect.Height = System.Xml.XmlConvert.ToSingle(bottom.Value) - rect.Y;
			return true;
		}

		/// <summary>
		/// A time child is required. The text comes from the element's own text when it is
		/// non-empty, and otherwise from a text child.
		/// </summary>
		public bool ToNavPhrase (string name, out NavCityForecastPhrase p)
		{
			p.time = "";
			p.text = "";

			XNode parent = this.ChildNode(name);
			if (parent == null)
				return false;
			XNode time = this.ChildNode(parent,"time");
			if (time == null)
				return false;
			if (!string.IsNullOrEmpty(parent.Value))
			{
				p.text = parent.Value;
			}
			else
			{
				XNode text = this.ChildNode(parent,"text");
				if (text == null)
					return false;
				p.text = text.Value;
			}
			p.time = time.Value;
			return true;
		}

		public bool ToPointF (out System.Drawing.PointF pnt)
		{
			pnt = System.Drawing.PointF.Empty;
			float lat = 0;
			float lon = 0;
			// Latitude goes to Y and longitude to X. When lat is found but lon is not, the result
			// is false.
			if (this.ToFloat("lat",out lat) && this.ToFloat("lon",out lon))
			{
				pnt.Y = lat;
				pnt.X = lon;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The result can be true with a null value when the element has no text.
		/// </summary>
		public bool ToString(string name, out string dest)
		{
			XNode node = this.ChildNode(name);
			if (node != null)
			{
				dest = node.Value;
				return true;
			}
			dest = "";
			return false;
		}

		public bool ToString(out string dest)
		{
			if (current != null && current.Value != null)
			{
				dest = current.Value;
				return true;
			}
			dest = "";
			return false;
		}

		public bool ToStringTrim(out string dest)
		{
			if (current != null && current.Value != null)
			{
				const string trim = " \n\r\t";
				dest = current.Value.Trim(trim.ToCharArray());
				return true;
			}
			dest = "";
			return false;
		}

		/// <summary>
		/// Throws when the text is not an integer.
		/// </summary>
		public bool ToInt(string name, out int dest)
		{
			XNode node = this.ChildNode(name);
			if (node != null)
			{
				dest = System.Xml.XmlConvert.ToInt32(node.Value);
				return true;
			}
			dest = 0;
			return false;
		}

		public bool ToByte (string name, out byte dest)
		{
			XNode node = this.ChildNode(name);
			if (node != null)
			{
				dest = System.Xml.XmlConvert.ToByte(node.Value);
				return true;
			}
			dest = 0;
			return false;
		}

		public bool ToFloat(string name, out float dest)
		{
			XNode node = this.ChildNode(name);
			if (node != null)
			{
				dest = System.Xml.XmlConvert.ToSingle(node.Value);
				return true;
			}
			dest = 0;
			return false;
		}

		/// <summary>
		/// Parses "lat,lon". Example: "27.5,-82.25" gives X -82.25 and Y 27.5, while any other part
		/// count gives Empty.
		/// </summary>
		public static System.Drawing.PointF FromXmlPointF (string latlon)
		{
			System.Drawing.PointF pointF = System.Drawing.PointF.Empty;
			if (latlon != "") 
			{
				string[] s;
				s = latlon.Split(',');
				if (s.Length == 2) 
				{
					pointF.Y = System.Xml.XmlConvert.ToSingle(s[0]);
					pointF.X = System.Xml.XmlConvert.ToSingle(s[1]);
				}
			}
			return pointF;
		}

		/// <summary>
		/// The point count comes from the points child of the current node, and the pairs come from
		/// the current node's own text, split on spaces and newlines. Example: with points 2 and
		/// text "1,2 3,4 5,6" it returns the first two pairs. Fewer pairs than the count, or a
		/// parse error, give null.
		/// </summary>
		public System.Drawing.PointF[] FromXmlPoints ()
		{
			int num;
			if (ToInt("points",out num))
			{
				if (num > 0)
				{
					try 
					{
						System.Drawing.PointF[] points = new System.Drawing.PointF[num];
						string[] s;
						s = current.Value.Split(' ', '\n');

						int i = 0;
						foreach (string ss in s) 
						{
							if (ss != "") 
							{
								points[i] = FromXmlPointF(ss);
								if (++i >= num)
									return points;
							}
						}
					}
					catch (SystemException e) 
					{
						NavMain.debug("LatLonErr {0}",e.Message);
						return null;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Carries the header of a product that ProcessProduct accepted, and handlers may replace it.
	/// </summary>
	public class WeatherDataEventArgs : EventArgs
	{
		private NavHdr _Header;

		public  WeatherDataEventArgs (NavHdr header)
		{
			_Header = header;
		}

		public NavHdr Header
		{
			get {return _Header;}
			set {_Header = value;}
		}
	}
}
