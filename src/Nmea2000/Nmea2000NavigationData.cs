/*
 * Sends route, waypoint and sounder values from client channels out as SimNet variables at a fixed
 * interval. The constructor reads the output switch and interval from application settings.
 * SetupObservers enables the output sources and, when output is switched on, starts a timer whose
 * Elapsed handler calls UpdateInfo whenever Enabled holds. UpdateInfo reads each channel through
 * GetChannelCurrentValue, converts the value to a scaled integer and sets it with SetTxBitVar, or
 * clears the variable's SOURCE_Valid status bit when the channel has no value. ResetObservers
 * stops the timer and detaches the handler. SetNavigationTerminated signals the end of navigation.
 */
using System;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.ClientChannels;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.Common;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite.ClientChannelHandling;
using System.Timers;
using System.Text;
using Torrimex.Navsuite.ServerStatusTracking;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    public class Nmea2000NavigationData : DisposableBase
    {
        #region channel names
        /// <summary>
        /// These are the keys looked up in ClientChannelHandler's channel collection. OutputBearing
        /// builds bearing keys at run time by appending "+Mag" or "+True" to a base name, and the
        /// results equal the _True and _Mag constants declared here.
        /// </summary>
        private const string ChannelArrivalCircleEntered = "Nav.Dest.Arrived";
        private const string ChannelPerpendicularCrossed = "Nav.Dest.Passed";
        private const string Channel_ETA = "Nav.Dest.ETA";
        private const string Channel_SV_UW_BWW = "Nav.Dest.Bearing";
        private const string Channel_SV_UW_BWW_True = "Nav.Dest.Bearing+True";
        private const string Channel_SV_UW_BWW_Mag = "Nav.Dest.Bearing+Mag";
        private const string Channel_SV_UW_BTW = "Nav.Dest.WP.Bearing";
        private const string Channel_SV_UW_BTW_True = "Nav.Dest.WP.Bearing+True";
        private const string Channel_SV_UW_BTWk_Mag = "Nav.Dest.WP.Bearing+Mag";
        private const string ChannelWaypointXte = "Nav.Waypoint.Next.XTE";
        private const string ChannelWaypointNextDistance = "Nav.Waypoint.Next.Distance";
        private const string ChannelWaypointNameNext = "Nav.Waypoint.Next.Name";
        private const string ChannelWaypointNamePrevious = "Nav.Waypoint.Prev.Name";
        private const string ChannelWaypointLatitude = "Nav.Waypoint.Lat";
        private const string ChannelWaypointLongitude = "Nav.Waypoint.Lon";
        private const string ChannelWaypointEta = "Nav.Waypoint.Next.ETA";
        private const string ChannelWaypointTtg = "Nav.Waypoint.Next.TTG";
        private const string ChannelWaypointVmg = "Nav.Waypoint.Next.VMG.Calc";
        #endregion

        #region channels for sounder
        /// <summary>
        /// Sounder channels are converted at the end of UpdateInfo into the depth, sea temperature
        /// and speed-through-water variables.
        /// </summary>
        private const string ChannelSounderDepth = "Depth+Transducer-Sounder";
        private const string ChannelSounderWaterTemperature = "Temperature.Water-Sounder";
        private const string ChannelSounderSpeedOverWater = "Vessel.Speed.Water-Sounder";
        #endregion

        /// <summary>
        /// The timer is created lazily in SetupObservers only when output is enabled. It stays null
        /// otherwise, which is why ResetObservers checks for null.
        /// </summary>
        [Disposable]
        private Timer _SendTimer = null;
        [Disposable]
        private object Sync = new object();
		
		/// <summary>
		/// Both values are read once in the constructor, so a later change to the application
		/// settings has no effect on an existing instance.
		/// </summary>
		private bool _EnableNmea2000Output = false;
		private int _TimeIntervalOfNmea2000OutputInMS = 1000;

        public Nmea2000NavigationData()
        {
            _EnableNmea2000Output = AppSettingsHelper.EnableNmea2000Output;
            _TimeIntervalOfNmea2000OutputInMS = AppSettingsHelper.TimeIntervalOfNmea2000OutputInMS;
        }


        /// <summary>
        /// true if output is enabled in the settings and this node is the master
        /// </summary>
        public bool Enabled
        {
            get
            {   
                // This is evaluated on every timer tick. If the node stops being master, sending
                // stops while the timer keeps running, and sending resumes if the node becomes
                // master again.
                return _EnableNmea2000Output && NodeConfigHelper.Instance.IsMaster;
            }
        }



        public void SetupObservers()
        {
            // EnableSource runs before the output check but does nothing unless Enabled holds, so
            // a non-master node enables no sources here.
            EnableSource();

            if (_EnableNmea2000Output)
            {
                // An existing timer is reused, but each call adds another Elapsed subscription.
                // Pair every call with ResetObservers, or UpdateInfo will run once per extra
                // subscription on each tick.
                if (_SendTimer == null)
                {
                    _SendTimer = new Timer();
                    // The interval is in milliseconds; the default of 1000 gives one update per
                    // second.
                    _SendTimer.Interval = _TimeIntervalOfNmea2000OutputInMS;
                }

                _SendTimer.Elapsed += new ElapsedEventHandler(_SendTimer_Elapsed);
                _SendTimer.Start();
            }
        }

        public void ResetObservers()
        {
            // The timer is null when output was disabled at setup. It is stopped but not disposed
            // or cleared here, so a later SetupObservers call can restart the same instance.
            if (_SendTimer != null)
            {
                _SendTimer.Stop();
                // Unsubscribing with a new delegate instance works because delegate removal
                // matches on target and method, not on object identity.
                _SendTimer.Elapsed -= new ElapsedEventHandler(_SendTimer_Elapsed);
            }
        }

        public void SetNavigationTerminated()
        {
            // Both conditions must hold: SimNet must be in use and this node must be an enabled
            // master. Otherwise the voyage end is not forwarded.
            if (AppSettingsHelper.UseSimNet)
            {
                if (Enabled) SimNetDllImport.SetNavigationTerminated();
            }
        }

        #region helpers
        private object GetChannelCurrentValue(string key)
        {
            IClientChannels channels = ClientChannelHandler.Instance.ClientChannels;

            // A missing channel collection and a channel with no value both produce null. Every
            // caller treats null as "no data" and clears that variable's valid bit.
            if (channels == null)
                return null;

            IClientChannel channel = channels[key];

            if (channel.IsAvailable)
                return channel.CurrentValue;
            else
                return null;
        }

        /// <summary>
        /// Returns the number that follows the first character of the name, up to ": " if present.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private int GetWptNumber(string name)
        {
            // Example: "W12: Harbour" has ": " at index 3, so Substring(1, 2) gives "12" and the
            // result is 12. "W7" has no separator, so "7" is parsed. A single character gives an
            // empty string, and a text that does not parse gives 0 because TryParse writes 0 on
            // failure. Null or empty names also return 0.
            int wptNumber = 0;
            if (!string.IsNullOrEmpty(name))
            {
                int pos = name.IndexOf(": ");
                if (pos == -1)
                    int.TryParse(name.Substring(1, name.Length - 1), out wptNumber);
                else
                    int.TryParse(name.Substring(1, pos - 1), out wptNumber);
            }

            return wptNumber;
        }
        #endregion

        /// <summary>
        /// Runs on the timer thread once per tick. Each block reads one channel and either sets the
        /// converted integer or clears SOURCE_Valid so the variable is marked not valid. The blocks
        /// are independent, so they can be reordered or removed one at a time.
        /// </summary>
        private void UpdateInfo()
        {
            object channelObject;
            int data;
            bool simnetBearingMag;

            #region get bearing mode
            bool navModeMag;
            // The general bearing mode is used only as the fallback for autopilot modes that the
            // switch below does not list.
            if (GlobalProperties.Instance.PositionBearingMode == Common.BearingMode.Magnetic)
            {
                simnetBearingMag = true;
            }
            else
            {
                simnetBearingMag = false;
            }
            // navModeMag decides both which bearing channel suffix OutputBearing reads and whether
            // it sets or clears the SOURCE_Magnetic bit on the sent bearing.
            switch (GlobalProperties.Instance.PositionAutopilotMode)
            {
                case Common.BearingMode.True:
                    navModeMag = false;
                    break;
                case Common.BearingMode.Magnetic:
                    navModeMag = true;
                    break;
                case Common.BearingMode.Perpendicular:
                    {
                        // In perpendicular mode the choice follows the autopilot status variable:
                        // if its SOURCE_Magnetic bit is set, magnetic bearings are used.
                        byte autopilotStatus = SimNetDllImport.ubGetForegStatusVar(SimNetVariables.varManAutopilotStatus.Number);  // i.e. AutopilotActive
                        navModeMag = (autopilotStatus & (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Magnetic) != 0;  // and MagneticFlagged
                        break;
                    }
                default:
                    navModeMag = simnetBearingMag;
                    break;
            }
            #endregion

            channelObject = GetChannelCurrentValue(ChannelWaypointNameNext);
            if (channelObject != null)
            {
                string str = (string)channelObject;

                // An empty name is handled like a missing channel: both the waypoint number and
                // the waypoint name variables are marked not valid.
                if (!string.IsNullOrEmpty(str))
                {
                    data = GetWptNumber((string)channelObject);
                    SimNetDllImport.SetTxBitVar(SimNetVariables.varDestWptIdNumber.Number, data);

                    string name = str;
                    if (name.IndexOf(": ") >= 0)
                    {
                        // Example: "W12: Harbour Entrance" keeps the text after the colon, "
                        // Harbour Entrance", trims it to "Harbour Entrance", and then cuts it
                        // below to the 8 characters "Harbour ".
                        name = name.Substring(name.IndexOf(": ") + 1, name.Length - (name.IndexOf(": ") + 1));
                        name = name.Trim();
                    }
                    if (name.Length > 8)
                    {
                        name = name.Substring(0, 8);
                    }
                    // ASCII encoding replaces any non-ASCII character with '?', so the byte count
                    // always equals the name length, which is at most 8.
                    SimNetDllImport.SetForegByteVar(SimNetVariables.varDestWptIdName.Number, System.Text.Encoding.ASCII.GetBytes(name));
                }
                else
                {
                    SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestWptIdNumber.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
                    SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestWptIdName.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);

                }
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestWptIdNumber.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestWptIdName.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);

            }

            #region DTW & BTW
            channelObject = GetChannelCurrentValue(ChannelWaypointNamePrevious);
            if (channelObject != null)
            {
                // Unlike the next waypoint name, an empty previous name is not cleared.
                // GetWptNumber returns 0 for it, so 0 is sent as the origin number.
                data = GetWptNumber((string)channelObject);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDestWptIdOrigin.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestWptIdOrigin.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            // Both bearings use the same navModeMag, so the channel suffix and the magnetic flag
            // agree for the origin bearing and the destination bearing.
            OutputBearing(Channel_SV_UW_BTW, SimNetVariables.varDestWptBearingOrigin.Number, navModeMag);  // 13
            OutputBearing(Channel_SV_UW_BWW, SimNetVariables.varDestWptBearing.Number, navModeMag);  // 12
            #endregion

            channelObject = GetChannelCurrentValue(ChannelWaypointXte);
            if (channelObject != null)
            {
                // The distance is converted from metres to nautical miles, multiplied by the
                // variable's Scale and rounded to the nearest integer before sending.
                data = (int)Math.Round(Distance.Meters((double)channelObject).InNM * SimNetVariables.varXte.Scale);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varXte.Number, data);
                // The mode variable is set only alongside a valid XTE. The else branch clears only
                // the XTE value itself.
                SimNetDllImport.SetTxBitVar(SimNetVariables.varXteMode.Number, 2);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varXte.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            channelObject = GetChannelCurrentValue(ChannelWaypointNextDistance);
            if (channelObject != null)
            {
                data = (int)Math.Round(Distance.Meters((double)channelObject).InNM * SimNetVariables.varDtw.Scale);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDtw.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDtw.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            channelObject = GetChannelCurrentValue(ChannelWaypointLatitude);
            if (channelObject != null)
            {
                // A cast truncates toward zero instead of rounding, unlike the distance blocks.
                // For example, 12.5 degrees becomes 125000000.
                data = (int)((double)channelObject * 1e7);  // Scale = 1e7
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDestWptLat.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestWptLat.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            channelObject = GetChannelCurrentValue(ChannelWaypointLongitude);
            if (channelObject != null)
            {
                data = (int)((double)channelObject * 1e7);  // Scale = 1e7
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDestWptLon.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestWptLon.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            channelObject = GetChannelCurrentValue(ChannelWaypointVmg);
            if (channelObject != null)
            {
                // VMG arrives in metres per second and is converted to knots before the Scale is
                // applied, the same way the sounder speed is handled below.
                data = (int)Math.Round(Speed.MetersPerSecond((double)channelObject).InKnots * SimNetVariables.varWcv.Scale);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varWcv.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varWcv.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            #region for ETAHM & ETAD
            channelObject = GetChannelCurrentValue(ChannelWaypointEta);
            if (channelObject != null)
            {
                DateTime eta = (DateTime)channelObject;
                // Example: an ETA of 1970-01-03 01:02:03 gives etahm 3600 + 120 + 3 = 3723 seconds
                // into the day. Its TotalDays of about 2.04 is cast down to 2 for the date.
                // DateTime.Kind is ignored in both values.
                int etahm = eta.Hour * 3600 + eta.Minute * 60 + eta.Second;
                TimeSpan ts = eta - new DateTime(1970, 1, 1);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDestEtaHms.Number, etahm);
                // The date is first written to the foreground variable and then read back from it,
                // and that stored value is what gets copied into the transmit variable.
                SimNetDllImport.SetForegBitVar(SimNetVariables.varDestEtaDate.Number, (int)ts.TotalDays);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDestEtaDate.Number, SimNetDllImport.lGetForegBitVar(SimNetVariables.varDestEtaDate.Number));
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestEtaHms.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestEtaDate.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }
            #endregion

            channelObject = GetChannelCurrentValue(ChannelWaypointTtg);
            if (channelObject != null)
            {
                double ttg = (double)channelObject;
                // Time to go is only rounded to an integer, with no unit conversion and no Scale
                // factor.
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDestTtg.Number, (int)Math.Round(ttg));
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDestTtg.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }


            channelObject = GetChannelCurrentValue(ChannelSounderDepth);
            if (channelObject != null)
            {
                // Depth and sea temperature are multiplied by their Scale without any unit
                // conversion, unlike the speed values.
                data = (int)Math.Round((double)channelObject * SimNetVariables.varDepth.Scale);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varDepth.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varDepth.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            channelObject = GetChannelCurrentValue(ChannelSounderWaterTemperature);
            if (channelObject != null)
            {
                data = (int)Math.Round((double)channelObject * SimNetVariables.varSeaTemp.Scale);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varSeaTemp.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varSeaTemp.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }

            channelObject = GetChannelCurrentValue(ChannelSounderSpeedOverWater);
            if (channelObject != null)
            {
                data = (int)Math.Round(Speed.MetersPerSecond((double)channelObject).InKnots * SimNetVariables.varSpeedWat.Scale);
                SimNetDllImport.SetTxBitVar(SimNetVariables.varSpeedWat.Number, data);
            }
            else
            {
                SimNetDllImport.ResetTxStatusVar(SimNetVariables.varSpeedWat.Number, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }
        }

        private void EnableSource()
        {
            if (Enabled)
            {
                // Four fixed source numbers are each enabled with the SOURCE_Valid flag, and only
                // while Enabled holds.
                SimNetDllImport.EnableSource((ushort)16, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
                SimNetDllImport.EnableSource((ushort)1, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
                SimNetDllImport.EnableSource((ushort)4, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
                SimNetDllImport.EnableSource((ushort)5, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }
        }

        private void OutputBearing(string channel, ushort simnetVariable, bool simnetMagnetic)
        {
            // Example: the base "Nav.Dest.Bearing" with magnetic mode gives the key
            // "Nav.Dest.Bearing+Mag".
            var channelKey = channel + (simnetMagnetic ? "+Mag" : "+True");
            object channelObject = GetChannelCurrentValue(channelKey);

            if (channelObject != null)
            {
                // The value is multiplied by 182.042 and truncated by the cast; for example, 90.0
                // gives 16383.78, which becomes 16383.
                var bearing = (int)((double)channelObject * 182.042);
                SimNetDllImport.SetTxBitVar(simnetVariable, bearing);

                if (simnetMagnetic)
                    SimNetDllImport.SetTxStatusVar(simnetVariable, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Magnetic);
                else
                    SimNetDllImport.ResetTxStatusVar(simnetVariable, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Magnetic);
            }
            else
            {
                // A missing bearing clears only SOURCE_Valid, so the SOURCE_Magnetic bit keeps
                // whatever state the last valid bearing left.
                SimNetDllImport.ResetTxStatusVar(simnetVariable, (byte)SimNetDllImportWrapper.SimnetVar.SOURCE_Valid);
            }
        }

        private void _SendTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (Enabled)
            {
                try
                {
                    // Stopping the timer during the update prevents ticks from overlapping. The
                    // finally block restarts it even if UpdateInfo throws, so the next tick comes
                    // a full interval after the update ends.
                    _SendTimer.Stop();
                    UpdateInfo();
                }
                finally
                {
                    _SendTimer.Start();
                }
               
            }
        }
    }
}
