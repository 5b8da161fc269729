using System;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.RadarNetwork;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.DataCaching;


namespace Torrimex.Navsuite.SharedLocalModules.Sounder.SounderNetwork
{
    #region SounderState

    /// <summary>
    /// NSSounder Server
    /// </summary>
    public class SounderState : DisposableBase, IReceiver
    {
        #region Public Event

        #region Delegate

        /// <summary>
        /// Sounder Server client Data eevent handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ReceivedDataHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Error event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ErrorDataHandler(object sender, string e);

        /// <summary>
        /// Sounder Server Mode changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ModeChangedHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Setup changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void SetupChangedHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Properties Changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void PropertiesChangedHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Diagnostics changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void DiagnosticsChangedHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Sensor Data Changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void SensorDataChangedHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Sensor Setup Changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void SensorSetupChangedHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Advanced Setup Changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void AdvancedSetupChangedHandler(object sender, byte[] e);

        /// <summary>
        /// Sounder Server Alarm Setup Changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void AlarmSetupChangedHandler(object sender, byte[] e);
        #endregion Delegates

        /// <summary>
        /// Semisynchronized event actived when Sounder Server
        /// sent back Data.
        /// </summary>
        public event ReceivedDataHandler ReceivedDataEvent;

        /// <summary>
        /// Semisynchronized event actived when error 
        /// happens in UDPclient.
        /// </summary>
        public event ErrorDataHandler ErrorDataEvent;

        /// <summary>
        /// Semisynchronized event actived when Sounder Server
        /// sent back mode Data.
        /// </summary>
        public event ModeChangedHandler ModeChangedEvent;

        /// <summary>
        /// Raised with the payload of a _STATESETUP message, identifier removed.
        /// </summary>
        public event SetupChangedHandler SetupChangedEvent;

        /// <summary>
        /// Raised with the payload of a _STATEPROP message, identifier removed.
        /// </summary>
        public event PropertiesChangedHandler PropertiesChangedEvent;

        /// <summary>
        /// Raised with the payload of a _STATEDIAG message, identifier removed.
        /// </summary>
        public event DiagnosticsChangedHandler DiagnosticsChangedEvent;

        /// <summary>
        /// Raised with the payload of a _STATESENSOR message, identifier removed.
        /// </summary>
        public event SensorDataChangedHandler SensorDataChangedEvent;

        /// <summary>
        /// Raised with the payload of a _STATESENSORSETUP message, identifier removed.
        /// </summary>
        public event SensorSetupChangedHandler SensorSetupChangedEvent;

        /// <summary>
        /// Raised with the payload of a _STATEADVANCEDSETUP message, identifier removed.
        /// </summary>
        public event AdvancedSetupChangedHandler AdvancedSetupChangedEvent;

        /// <summary>
        /// Raised with the payload of a _STATEALARM message, identifier removed.
        /// </summary>
        public event AlarmSetupChangedHandler AlarmSetupChangedEvent;
        #endregion Event

        #region Member
        /// <summary>
        /// Also forms the setting names, e.g. "SounderStateAddress" and
        /// "SimulatorSounderStatePort", so renaming it changes which settings are read.
        /// </summary>
        private string _TypeName = "SounderState";
        private int _BufferSize = -1;
        [Disposable]
        protected UDPClient _Receiver;
        /// <summary>
        /// Remembered so a settings refresh can restart listening on the replacement receiver.
        /// </summary>
        private bool _IsListening = false;
        #endregion Member

        #region ConstStringBytes
        /// <summary>
        /// Matched against the first two message bytes after masking to 0..65535. Every value here
        /// is above 32767, e.g. 50177 is 0xC401.
        /// </summary>
        private const int _STATEMODE = 50177;
        private const int _STATESETUP = 50178;
        private const int _STATEPROP = 50179;
        private const int _STATESENSOR = 50180;
        private const int _STATESENSORSETUP = 50181;
        private const int _STATEDIAG = 50182;
        private const int _STATEADVANCEDSETUP = 50184;
        private const int _STATEALARM = 50688;
        #endregion ConstStringBytes

        #region Event method

        /// <summary>
        /// Action called on receiving the cached data set refreshed event
        /// </summary>
        /// <param name="dataSetName"></param>
        [EventHandler(typeof(CachedDataSetRefreshedEventArgs))]
        private void Instance_CachedDataSetRefreshed(string dataSetName)
        {
            // Only a refresh of the sounder network settings rebuilds the receiver.
            if (dataSetName == typeof(SounderNetworkSettings).FullName)
            {
                // Initialize replaces the receiver with a new, not yet listening one. Listening is
                // resumed only if it was active before.
                Initialize();
                if (_IsListening)
                    _Receiver.Listen();
            }
        }

        /// <summary>
        /// Initialize SounderState to Sounder server.
        /// </summary>
        public void Initialize()
        {
            // If this data set is missing, an ApplicationException is thrown and no receiver is
            // created.
            SounderNetworkSettings setting =
                   DataCache.Instance.GetDataSet(typeof(SounderNetworkSettings)) as SounderNetworkSettings;
            string ip;
            int MyPort;
            if (setting != null)
            {
                // Get application mode: Normal/Simulator 
                SimulateModeEnum mode = GlobalProperties.Instance.SimulateMode;

                // In simulator mode the same settings are read with a "Simulator" prefix.
                ip = (mode == SimulateModeEnum.Normal)
                    ? setting.Setting.FindBySettingName(_TypeName + "Address").SettingDefaultValue
                    : setting.Setting.FindBySettingName("Simulator" + _TypeName + "Address").SettingDefaultValue;

                // A port value that is not numeric throws here, before the old receiver is
                // disposed.
                MyPort = (mode == SimulateModeEnum.Normal)
                    ? Convert.ToInt32(setting.Setting.FindBySettingName(_TypeName + "Port").SettingDefaultValue)
                    : Convert.ToInt32(setting.Setting.FindBySettingName("Simulator" + _TypeName + "Port").SettingDefaultValue);
                // The previous receiver is disposed before being replaced, so only one receiver is
                // ever held.
                if (_Receiver != null)
                {
                    IDisposable dispose = _Receiver;
                    if (dispose != null)
                        dispose.Dispose();
                }
                // IPAddress.Parse throws on a malformed address. The old receiver has already been
                // disposed by then.
                _Receiver = new UDPClient(
                    _TypeName,
                    System.Net.IPAddress.Parse(ip),
                    MyPort,
                    _BufferSize);
            }
            else
                throw new ApplicationException(_TypeName + "  does not find settings");

            // Handlers are attached to the new receiver on each call, so each receiver is
            // subscribed once.
            _Receiver.ReceivedDataEvent +=
                new UDPClient.ReceivedDataHandler(this.OnReceivedDataEvent);
            _Receiver.ErrorDataEvent +=
                new UDPClient.ErrorDataHandler(this.OnErrorDataEvent);
        }

        /// <summary>
        /// Method stop UDP receiver.
        /// </summary>
        public virtual void Stop()
        {
            // The constructor throws unless Initialize succeeded, so a constructed instance always
            // has a receiver here.
            _Receiver.Stop();
            // Set after the call, so the flag stays unchanged if Stop throws.
            _IsListening = false;
        }

        /// <summary>
        /// Method listen UDP receiver.
        /// </summary>
        public virtual void Listen()
        {
            _Receiver.Listen();
            // Set after the call, so the flag stays unchanged if Listen throws.
            _IsListening = true;
        }


        /// <summary>
        /// This method gets Mode Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetModeData(byte[] data)
        {
            if (ModeChangedEvent != null)
                ModeChangedEvent(this, data);
        }

        /// <summary>
        /// This method gets Setup Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetSensorSetupData(byte[] data)
        {
            if (SensorSetupChangedEvent != null)
                SensorSetupChangedEvent(this, data);
        }

        /// <summary>
        /// This method gets Setup Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetSetupData(byte[] data)
        {
            if (SetupChangedEvent != null)
                SetupChangedEvent(this, data);
        }

        /// <summary>
        /// This method gets Properties Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetPropertiesData(byte[] data)
        {
            if (PropertiesChangedEvent != null)
                PropertiesChangedEvent(this, data);
        }

        /// <summary>
        /// This method gets Diagnostics Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetDiagnosticsData(byte[] data)
        {
            if (DiagnosticsChangedEvent != null)
                DiagnosticsChangedEvent(this, data);
        }

        /// <summary>
        /// This method gets Sensor Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetSensorData(byte[] data)
        {
            if (SensorDataChangedEvent != null)
                SensorDataChangedEvent(this, data);
        }

        /// <summary>
        /// This method gets Advanced Setup Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetAdvancedSetupData(byte[] data) {
            if (AdvancedSetupChangedEvent != null)
                AdvancedSetupChangedEvent(this, data);
        }

        /// <summary>
        /// This method gets Radar Alarm Setup Data.
        /// </summary>
        /// <param name="data"></param>
        private void GetRadarAlarmSetupData(byte[] data) {
            if (AlarmSetupChangedEvent != null)
                AlarmSetupChangedEvent(this, data);
        }

        /// <summary>
        /// Invoke ReceivedDataEvent and ModeChangedEvent.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnReceivedDataEvent(object sender, byte[] e)
        {
            // At least 3 bytes are required: one- and two-byte messages throw, the latter through
            // the null check below.
            if (e.Length > 1)
            {
                // Copy data into a new array whose size is original length - 2.
                // The first 2-byte represents message identity.
                byte[] data = e.Length > 2 ? new byte[e.Length - 2] : null;
                if (data == null)
                    throw new ArgumentException("Data from Sounder Server is not valid");
                // Strips the 2-byte identifier. Every handler and ReceivedDataEvent receive only
                // the payload.
                Buffer.BlockCopy(e, 2, data, 0, e.Length - 2);

                // ToInt16 yields a signed value. The mask maps it to 0..65535 so identifiers above
                // 32767 can match. With host byte order little-endian, bytes 0x01 0xC4 give
                // -15359, masked to 50177.
                switch (BitConverter.ToInt16(e, 0) & 0xffff)
                {
                    case _STATEMODE:
                        GetModeData(data);
                        break;
                    case _STATESETUP:
                        GetSetupData(data);
                        break;
                    case _STATEPROP:
                        GetPropertiesData(data);
                        break;
                    case _STATESENSOR:
                        GetSensorData(data);
                        break;
                    case _STATEDIAG:
                        GetDiagnosticsData(data);
                        break;
                    case _STATESENSORSETUP:
                        GetSensorSetupData(data);
                        break;
                    case _STATEADVANCEDSETUP:
                        GetAdvancedSetupData(data);
                        break;
                    case _STATEALARM:
                        GetRadarAlarmSetupData(data);
                        break;
                    // This identifier and any unlisted one raise no specific event, but
                    // ReceivedDataEvent below still fires for every message.
                    case 50183:
                        break;
                }

                // Broadcast data
                if (ReceivedDataEvent != null)
                    ReceivedDataEvent(this, data);
            }
            else
                throw new ArgumentException("No Data from Sounder Server.");

        }

        /// <summary>
        /// Invoke ErrorDataEvent.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnErrorDataEvent(object sender, string e)
        {
            // Forwards receiver errors with this instance as sender.
            if (null != ErrorDataEvent)
                ErrorDataEvent(this, e);
        }

        /// <summary>
        /// This member overrides DisposableBase
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (disposing)
                {
                    // Balances the Subscribe in the constructor, so settings refreshes stop
                    // reaching this instance.
                    EventMediatorFacade.Unsubscribe(this);
                }
            }
            base.Dispose(disposing);
        }
        #endregion Event method

        /// <summary>
        /// Constructor build SounderState.
        /// </summary>
        public SounderState()
        {
            // Runs before Subscribe, so a refresh cannot arrive before a receiver exists. If it
            // throws, the instance is never subscribed.
            Initialize();
            // Subscribe to event mediator events handled by this class
            EventMediatorFacade.Subscribe(this);
        }// End constructor

        #region Override

        public override void Close()
        {
            _Receiver.Close();
            // Cleared so a later settings refresh does not restart listening.
            _IsListening = false;
        }// End Close
        #endregion Override

    } // End class SounderState
    #endregion SounderState
} // End namespace Torrimex.Navsuite.SharedLocalModules.Sounder.SounderNetwork
