/*
 * Receives radar spoke packets from the network and passes each one to every attached spoke
 * processor (PPI). Initialize must run first, because it creates the packet buffer and the
 * processor list and subscribes to network-availability events. A RadarSpokeReceiver exists only
 * while both the network and a master are available, and it listens only while ProcessSpokes is
 * on. Its packets reach Enqueue, which either queues them in SpokePacketBuffer, to be dequeued
 * into Process_Marshalled, or processes them at once. ProcessSpokePacket detects the bearing mode,
 * optionally overwrites spoke headings and runs all processors under _SyncRoot, the lock that also
 * guards the processor list and the receiver's lifecycle.
 */
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using System.Diagnostics;
using System.Security;
using Torrimex.Navsuite.Quantities;
using Torrimex.Navsuite.RadarNetwork;
using Torrimex.Navsuite.RadarNetwork.Radar;

using Torrimex.Navsuite.Logging;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using System.Runtime.InteropServices;
using System.Reflection;
using Torrimex.Toolkit.Collections;
using Torrimex.Toolkit.SettingsPanel;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.ThreadHelpers;
using Torrimex.Navsuite.ServerStatusTracking;

 namespace Torrimex.Navsuite.SharedLocalModules
{
	public class RadarSpokeHandler : SharedModule, IRadarSpokeHandler
	{
		#region Fields

		/// <summary>
		/// Monitor locks are reentrant, so DoAll and Detach can be called while this lock is
		/// already held, as Attach and ShutDown do.
		/// </summary>
		private readonly object _SyncRoot = new object();
		private RadarSpokeReceiver _Receiver;
		private List<ISpokeProcessor> _PPIs;
		private SpokePacketBuffer _Buffer;
		private bool _UseSpokePacketBuffer = AppSettingsHelper.UseSpokePacketBuffer;
		private Guid _IdentityID = Guid.NewGuid();
		private bool _Enabled;
		private bool _IsListening = false;
		private bool _LoggingEnabled;
		private BearingMode _HeadingMode = BearingMode.Unknown;
		private bool _SimulateSpokeHeading;
		private double _OverscanFactor;
	    private NetworkAvailabilityHandler _NetworkAvailabilityHandler;
	    private bool _NetworkAvailable;
	    private bool _MasterAvailable;

        #endregion

		#region ..ctor

		public RadarSpokeHandler()
		{
		}

		#endregion

		[EventHandler(typeof(ChartingRadarOverscanChangedEventArgs))]
		public void OnRadarOverscan(int pct)
		{
			// The percentage becomes a factor (120 gives 1.2), which is pushed to every processor
			// attached at this moment.
			_OverscanFactor = pct / 100.0;

			DoAll(delegate(ISpokeProcessor proc)
			{
				proc.OverscanFactor = _OverscanFactor;
			});
		}

		public double OverscanFactor
		{
			get { return _OverscanFactor; }
		}

		public void Attach(ISpokeProcessor processor)
		{
			lock (_SyncRoot)
			{
				// Attaching the same processor twice is logged and ignored, so each processor
				// receives each packet once.
				if (_PPIs.Contains(processor))
					SharedModuleManager.TraceLogFilter.WriteLine(TraceLevel.Error, "Attempt to re-attach PPI", processor.IsOverlay ? " overlay" : string.Empty);
				else
				{
					_PPIs.Add(processor);
					UpdateRedrawParameter();
				}
			}
		}

		public void Detach(ISpokeProcessor processor)
		{
			lock (_SyncRoot)
			{
				if (_PPIs != null && processor != null)
				{
					if (_PPIs.Contains(processor))
					{
						_PPIs.Remove(processor);
						processor.ClearBuffers();
						// Removing the last processor resets the voyage heading source to Unknown;
						// otherwise the remaining processors get a redraw parameter for the new
						// count.
						if (_PPIs.Count == 0)
							SharedModuleManager.VoyageHandler.SetHeading(HeadingSource.Unknown, Angle.Zero);
						else
							UpdateRedrawParameter();
					}
				}
			}
		}

		private void UpdateRedrawParameter()
		{
			// The redraw parameter depends on how many processors share the stream; overlays get
			// it scaled by OverlayRedrawFactor and truncated, so 10 × 0.5 gives 5.
			int p = AppSettingsHelper.RadarRedrawParameter(_PPIs.Count);
			DoAll(delegate(ISpokeProcessor proc)
					  	{
                            int po = (int)(p * AppSettingsHelper.OverlayRedrawFactor);
							proc.RedrawParam = Convert.ToInt32(proc.IsOverlay ? po : p);
						});
		}

		public bool IsFirst(ISpokeProcessor ppi)
		{
			return _PPIs.Count > 0 && _PPIs[0] == ppi;
		}

		public int CountPPIs
		{
			get
			{
				lock (_SyncRoot)
				{
					if (_PPIs == null)
						return 0;
					else
						return _PPIs.Count;
				}
			}
		}

    public bool IsListening 
    {
      get { return _IsListening; }
      set 
      {
        if (value)
        {
          // The availability flags are refreshed first, because StartListening creates a receiver
          // only when both are true and listens only when ProcessSpokes is on.
          _NetworkAvailable = _NetworkAvailabilityHandler.IsNetworkAvailable;
                    _MasterAvailable = MasterAvailabilityHandler.Instance.Enabled;
          StartListening(); 
        }
        else
        {
          StopListening(); 
        }
      }
    }


		[Obfuscation(Feature = "renaming")]
		[Setting("SharedLocal")]
		public bool SimulateSpokeHdg
		{
			get { return _SimulateSpokeHeading; }
			set { _SimulateSpokeHeading = value; }
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("SharedLocal")]
		public BearingMode HeadingMode
		{
			get { return _HeadingMode; }
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("SharedLocal")]
		public bool ProcessSpokes
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled == value)
					return;

				_Enabled = value;
				// Without a receiver only the flag changes; StartListening honours the flag when
				// it later creates the receiver.
				if (_Receiver == null)
					return;
				if (_Enabled)
				{
					_Receiver.Listen();
					_IsListening = true;
				}
				else
				{
					_Receiver.Stop();
    			_IsListening = false;
				}
			}
		}

		[Setting("SharedLocal")]
		[Obfuscation(Feature = "renaming")]
		public bool LoggingEnabled
		{
			get { return _LoggingEnabled; }
			set
			{
				if (_LoggingEnabled == value)
					return;

				_LoggingEnabled = value;
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting("SharedLocal")]
		public bool UseSpokePacketBuffer
		{
			get { return _UseSpokePacketBuffer; }
			set
			{
				if (_UseSpokePacketBuffer == value)
					return;

				//In both cases
				// + clear _Buffer
				// + Set new value
				_Buffer.Clear();
				// Clearing drops packets queued under the previous mode, so they are not processed
				// after the switch.
				_UseSpokePacketBuffer = value;
			}
		}

		public void Enqueue(object sender, byte[] packetBuf)
		{
			// Packets are dropped while processing is off or no processor is attached.
			if (!_Enabled || _PPIs.Count == 0)
				return;

			var packet = new SpokePacket(packetBuf);
			// The vessel position is stamped when the packet arrives, before any delay in the
			// queue.
			packet.VesselPosition = SharedModuleManager.VoyageHandler.Position;

			//Use buffer for incoming spoke packets
			if (_UseSpokePacketBuffer)
			{
				// Buffered packets reach Process_Marshalled through the handler given to the
				// buffer in Initialize; unbuffered ones are processed on the thread that raised
				// ReceivedDataEvent.
				_Buffer.Enqueue(sender, packet);
			}
			else //Don't use buffer
			{
				Process_Marshalled(sender, new ItemDequeuedEventArgs(packet));
			}
		}

		private void Process(object sender, ItemDequeuedEventArgs e)
		{
			SingletonApplicationContext.Invoke(new TsQueue.ItemDequeuedEventHandler(Process_Marshalled), true, sender, e);
		}

		//Invoke this method in context of GUI thread. Heavy process
		private void Process_Marshalled(object sender, ItemDequeuedEventArgs e)
		{
			var packet = (SpokePacket) e.Item;
			ProcessSpokePacket(packet);
		}

		private delegate void ProcessSpokePacketDelegate(SpokePacket packet);

		public unsafe void ProcessSpokePacket(SpokePacket packet)
		{
			var mode = _HeadingMode;
			bool changed = false;

			lock (_SyncRoot)
			{
				if (!_Enabled)
					return;

				// The packet array is pinned so the raw pointer given to SetPointer stays valid;
				// processors must finish with the spokes before this block ends.
				fixed (byte* buf = packet.GetArray())
				{
					packet.SetPointer(buf);

					//Get new heading mode
					int hdgDummy;
					bool isTrueHdg;
					// The bearing mode comes from the first spoke only: True or Relative if it
					// carries a heading, otherwise Unknown.
					if (packet.Spoke(0).GetHeading(out isTrueHdg, out hdgDummy))
						mode = isTrueHdg ? BearingMode.True : BearingMode.Relative;
					else
						mode = BearingMode.Unknown;

					changed = mode!=_HeadingMode;
					_HeadingMode = mode;

					//Simulate true heading
					if( _SimulateSpokeHeading )
					{
						// Each spoke's true heading is overwritten with the current vessel heading
						// in C4096 units.
						int trueHeading = SharedModuleManager.VoyageHandler.Heading.InC4096;
						for( int index = 0; index < packet.NumSpokes; index++ )
						{
							packet.Spoke( index ).SetTrueHeading( trueHeading );
						}
					}

					foreach (ISpokeProcessor ppi in _PPIs)
					{
						// Exceptions are caught per processor, so a failure in one still lets the
						// rest receive the packet.
						try
						{
							ppi.Process(packet);
						}
						catch
						{
							// Just swallow the exception.
						}
					}
				}

				// The mode event is published only on a change, after all processors have run and
				// while the lock is still held.
				if (changed)
				{
					EventMediatorFacade.Publish(new RadarBearingModeEventArgs(_HeadingMode == BearingMode.Relative));
				}
			}
		}

    public void ClearAllPPIs()
    {
      this.DoAll(proc => { proc.ClearBuffers(); });      
    }


    public void DoAll(Action<ISpokeProcessor> action)
		{
			lock (_SyncRoot)
			{
				// Does nothing when the list is null (before Initialize or after ShutDown) or
				// empty.
				if (_PPIs != null && _PPIs.Count > 0)
				{
					_PPIs.ForEach(action);
				}
			}
		}

	    public override bool Initialize()
	    {
	        // The buffer and list are created before the subscription and settings registration,
	        // because those may call members that use them.
	        _Buffer = new SpokePacketBuffer(1024, new TsQueue.ItemDequeuedEventHandler(Process_Marshalled));
	        _Buffer.Enabled = true;
	        _PPIs = new List<ISpokeProcessor>();
            _OverscanFactor = (double)SetupProperties.GlobalProperties.Instance.ChartingRadarOverscan / 100.0;
            EventMediatorFacade.Subscribe(this);
            SettingsManager.Instance.Register(this);

            _NetworkAvailabilityHandler = NetworkAvailabilityHandler.Instance;
            _NetworkAvailabilityHandler.NetworkAvailable += OnNetworkAvailable;
            _NetworkAvailabilityHandler.NetworkUnavailable += OnNetworkUnavailable;

	        // If the network is already up, the handler is run directly so _NetworkAvailable
	        // starts true; listening still waits until a master is reported.
	        if (_NetworkAvailabilityHandler.IsNetworkAvailable)
	        {
	            OnNetworkAvailable();
	        }

			return true;
	    }

        private void OnNetworkAvailable()
        {
            lock (_SyncRoot)
            {
                _NetworkAvailable = true;
                StartListening();
            }
        }

        private void OnNetworkUnavailable()
        {
            lock (_SyncRoot)
            {
                _NetworkAvailable = false;
                StopListening();
            }
        }

        public override void HandleMasterStartingLocally()
        {
            lock (_SyncRoot)
            {
                _MasterAvailable = true;
                StartListening();
            }
        }

        public override void HandleMasterAvailable()
        {
            lock (_SyncRoot)
            {
                _MasterAvailable = true;
                StartListening();
            }
        }

        public override void HandleMasterUnavailable()
        {
            lock (_SyncRoot)
            {
                _MasterAvailable = false;
                StopListening();
            }
        }

        private void StartListening()
        {
            // Both conditions are needed. The receiver is created once and wired to Enqueue, and
            // listening starts only when ProcessSpokes is on.
            if (_MasterAvailable && _NetworkAvailable)
            {
                if (_Receiver == null)
                {
                    _Receiver = new RadarSpokeReceiver();
                    _Receiver.ReceivedDataEvent += Enqueue;
                }
                if (_Enabled)
                {
                    _Receiver.Listen();
                    _IsListening = true;
                }
            }
        }

        private void StopListening()
        {
            // The receiver is fully closed and dropped, so the next StartListening builds and
            // subscribes a fresh one.
            if (_Receiver != null)
            {
                _Receiver.Stop();
                _Receiver.ReceivedDataEvent -= Enqueue;
                _Receiver.Close();
                _Receiver = null;
                _IsListening = false;
            }
        }

        public override void Suspend()
	    {
			EventMediatorFacade.Unsubscribe(this);

			// Suspend only stops the receiver and keeps it for Resume; queued packets are
			// discarded.
			if (_Receiver != null)
				_Receiver.Stop();

			_Buffer.Enabled = false;
			_Buffer.Clear();

			GC.Collect();
	    }

	    public override void Resume()
	    {
            _Buffer.Enabled = true;

			// Listening resumes only if processing is on and the receiver still exists, meaning
			// StopListening has not run in the meantime.
			if (_Enabled && _Receiver != null)
			{
				_Receiver.Listen();
				_IsListening = true;
			}
			EventMediatorFacade.Subscribe(this);
		}

		public override void ShutDown()
		{
			lock (_SyncRoot)
			{
				EventMediatorFacade.Unsubscribe(this);
				SettingsManager.Instance.Unregister(this);
				NetworkAvailabilityHandler.Instance.NetworkAvailable -= OnNetworkAvailable;
				NetworkAvailabilityHandler.Instance.NetworkUnavailable -= OnNetworkUnavailable;

				_Enabled = false;

				if (_Receiver != null)
				{
					_Receiver.ReceivedDataEvent -= Enqueue;
					_Receiver.Stop();
					_Receiver.Close();
					_IsListening = false;
				}

				if (_Buffer != null)
					_Buffer.Close();

				if (_PPIs != null)
				{
					// The loop walks backwards because Detach removes entries from _PPIs, and its
					// nested lock is reentrant; the last Detach also resets the heading source.
					int i = _PPIs.Count;
					while (i-- > 0)
					{
						ISpokeProcessor ppi = _PPIs[i];
						if (ppi != null)
						{
							Detach(ppi);
							ppi.Dispose();
						}
					}
					_PPIs = null;
				}
			}
			GC.Collect();
		}

		#region IRadarSpokeHandler Members

		public IRadarSpokeHandler Target
		{
			get { return this; }
			// Only getting is supported; the handler is its own target.
			set { throw new Exception("The method or operation is not implemented."); }
		}

		#endregion
	}
}
