using System;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.DataCaching;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RadarNetwork;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SerializationUtility;

using Torrimex.Toolkit.DisposableBase;
using System.Net;

namespace Torrimex.Navsuite.SharedLocalModules.Sounder.SounderNetwork
{
	/// <summary>
	/// Wraps one UDPClient for sounder spokes and re-raises its data and error events as its own.
	/// It rebuilds that client whenever the SounderNetworkSettings dataset is refreshed.
	/// </summary>
	public class SounderSpokeReceiver : DisposableBase, IReceiver
	{
		#region Constructor / Destructor /*++*/

		public SounderSpokeReceiver()
		{
			// Sounder Settings with defaults
			_BufferSize = RX_BUFFER_SIZE;
			// _BufferSize must already be set, because Initialize passes it to the new UDPClient.
			// Initialize runs before Subscribe, so a missing-settings exception leaves no mediator
			// subscription behind.
			Initialize ();

			EventMediatorFacade.Subscribe(this);
		}

		#endregion

		#region Events /*++*/
		//All events from the lower layers are passed up to consumers
		//of this object (sitting in a higher layer)
		public delegate void ReceivedDataHandler(object sender, byte[] e);
		public event ReceivedDataHandler ReceivedDataEvent;

		public delegate void ErrorDataHandler(object sender, string e);
		public event ErrorDataHandler ErrorDataEvent;

		#region Respond to Events /*++*/

		//when data is received from the layers below, trigger
		//the data received event (for all event subscribers)
		protected virtual void OnReceivedDataEvent(object sender, byte[] data)
		{
			// Fire event to any subscribers
			if (null != ReceivedDataEvent)
				ReceivedDataEvent(this, data);
		}

		//when an error is reported from the layers below, trigger
		//the error event (for all event subscribers)
		protected virtual void OnErrorDataEvent(object sender, string e)
		{
			// Fire event to any subscribers
			if (null != ErrorDataEvent)
				ErrorDataEvent(this, e);
		}

		#endregion

		#endregion

		#region Public interface /*++*/

		public virtual void Stop()
		{
			_Receiver.Stop();
			_IsListening = false;
		}

		public virtual void Listen()
		{
			_Receiver.Listen();
			_IsListening = true;
		}

		/// <summary>
		/// Close this object and it's underlying objects
		/// </summary>
		public override void Close()
		{
			_Receiver.Close();
			_IsListening = false;
        }

		#region Method to be used only by the initializer to initialize the CCNNetworkLayer /*++*/
		public void Initialize()
		{
			SounderNetworkSettings settings = DataCache.Instance.GetDataSet(typeof (SounderNetworkSettings)) as SounderNetworkSettings;
			if (null != settings)
			{
				SimulateModeEnum simulateMode = GlobalProperties.Instance.SimulateMode;
				// Native mode reads <type>Address and <type>Port; any other mode reads the
				// Simulator-prefixed names, e.g. SimulatorSounderSpokeReceiverAddress.
				String Receiver_IP = (simulateMode == SimulateModeEnum.Native) ?
					settings.Setting.FindBySettingName(_TypeName + "Address").SettingDefaultValue :
					settings.Setting.FindBySettingName("Simulator" + _TypeName + "Address").SettingDefaultValue;
				// Convert.ToInt32 throws on non-numeric port text, and IPAddress.Parse below
				// throws on a malformed address.
				int Receiver_Port = (simulateMode == SimulateModeEnum.Native) ?
					Convert.ToInt32(settings.Setting.FindBySettingName(_TypeName + "Port").SettingDefaultValue) :
					Convert.ToInt32(settings.Setting.FindBySettingName("Simulator" + _TypeName + "Port").SettingDefaultValue);

				// Dispose old UDP Receiver and create new one
				if (null != _Receiver)
				{
					// The old client is closed and disposed before replacement, so at most one
					// client is held.
					_Receiver.Close();
					_Receiver.Dispose();
					_Receiver = null;
				}
                _Receiver = new UDPClient(_TypeName, IPAddress.Parse(Receiver_IP), Receiver_Port, _BufferSize);

			}
			else
				throw new ApplicationException(_TypeName + "  does not find settings");
			// Handlers attach to the client just built, and each call builds a fresh one, so
			// events are not doubled across refreshes.
			_Receiver.ReceivedDataEvent += new UDPClient.ReceivedDataHandler(OnReceivedDataEvent);
			_Receiver.ErrorDataEvent += new UDPClient.ErrorDataHandler (OnErrorDataEvent);
		}

		[EventHandler(typeof(CachedDataSetRefreshedEventArgs))]
		private void Instance_CachedDataSetRefreshed(string dataSetName)
		{
			if (dataSetName == typeof(SounderNetworkSettings).FullName)
			{
				Initialize();
				// Initialize never calls Listen. The new client is started only if this receiver
				// was listening before the refresh.
				if (_IsListening)
				   _Receiver.Listen();
			}

		}


		#endregion

		#endregion

		#region Protected interface /*++*/
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribes only on explicit disposal, matching the Subscribe in the
				// constructor.
				EventMediatorFacade.Unsubscribe(this);
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Member Variables /*++*/
		/// <summary>
		/// The receiver for UDP packets
		/// </summary>
		[Disposable]
		protected UDPClient _Receiver;
		private int _BufferSize;

		private string _TypeName = "SounderSpokeReceiver";

		/// <summary>
		/// Set by Listen and cleared by Stop and Close, so a settings refresh can restore listening
		/// on the new client.
		/// </summary>
		private bool _IsListening = false;

		const int RX_BUFFER_SIZE = 20000;
		#endregion
	}
}
