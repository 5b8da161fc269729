using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Navsuite.AlarmManagement;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.Collections;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.ServerStatusTracking;
using Torrimex.Navsuite.SimNetInterface;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    /// <summary>
    /// handles NMEA2000 data
    /// All PGN related logics should be implemented here
    /// </summary>
    public class NMEA2000DataPacketHandler : DisposableBase, ISharedModule, IMasterAvailabilityHandler
    {
        [Disposable]
        private List<IPgnFn> _Pgns;
        [Disposable]
        private object _Sync;
        [Disposable]
        private Nmea2000NavigationData _OutputData = null;

        /// <summary>
        /// Subscription flag: 0 means not attached to the SimNet events, 1 means attached.
        /// StartListening and StopListening read and change it with Interlocked.
        /// </summary>
        private int _Registered=0;

        #region Initialize & Start & Stop & Shut down

        private void InitPgns()
        {
            var asm = Assembly.GetExecutingAssembly();
            var types = asm.GetTypes();
            foreach (Type type in types)
            {
                if (type.IsClass)
                {
                    // Each non-abstract class that implements IPgnFn is created through its public
                    // parameterless constructor. A decoder class without such a constructor makes
                    // this throw and stops Initialize.
                    if ((type.GetInterface("IPgnFn") != null) && !type.IsAbstract)
                        _Pgns.Add((IPgnFn)asm.CreateInstance(type.ToString(), true, BindingFlags.Instance | BindingFlags.Public, null, new object[0], null, null));
                }
            }
        }

		/// <summary>
		/// Subscribing simnet bus and running NMEA event handlers
		/// </summary>
        private void StartListening()
        {
			// Failures are published, not rethrown, so Initialize and Resume carry on even when
			// subscription fails.
			try {
				using (TimeLock.Try(_Sync)) {
					// Don't resubscribe
					if (Interlocked.CompareExchange(ref _Registered, 0, 0) == 0) {
						SimNetMulticastEvents.SingleFrameReceived += OnSingleFrameReceived;
						SimNetMulticastEvents.FastPacketReceived += OnFastPacketReceived;
						// Only flips 0 to 1. The check above and this set both run inside the lock
						// on _Sync, so the handlers are attached at most once and each frame is
						// decoded only once.
						Interlocked.CompareExchange(ref _Registered, 1, 0);
					}
				}
			} catch (Exception e) {
				ExceptionManager.Publish(e);
			}
        }

        private void OnFastPacketReceived(NmeaMessage msg)
        {
            DoActionPerItems<IPgnFn>.Execute(_Pgns, delegate(IPgnFn item)
            {
                // Every decoder whose PGN matches and that handles fast packets gets the message,
                // so two decoders for the same PGN both run.
                return item.IsFastPacket && item.Pgn == msg.PGN;
            }, delegate(IPgnFn item)
            {
				item.PgnDecodeFn(msg);
            });
        }

        private void OnSingleFrameReceived(NmeaMessage msg)
        {
            DoActionPerItems<IPgnFn>.Execute(_Pgns, delegate(IPgnFn item)
            {
                return item.IsSingleFrame && item.Pgn == msg.PGN;
            }, delegate(IPgnFn item)
            {
				item.PgnDecodeFn(msg);
            });
        }

        #endregion

        /// <summary>
        /// Not in use
        /// To be decided when to raise the alarm.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsAlarmEnabled(string name)
        {
            return false;
        }
        /// <summary>
        /// Not in use
        /// To be decided when to raise the alarm.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool RaiseAlarm(string name, string key)
        {
            // only master can generate alarm, otherwise there will be conflicts.
            if (!NodeConfigHelper.Instance.IsMaster)
                return false;

            if (IsAlarmEnabled(name))
            {
                return AlarmManager.Instance.RaiseDynamicAlarm(name, int.Parse(key), key);
            }
            return false;
        }

        /// <summary>
        /// Not in use
        /// To be decided when to raise the alarm.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="key"></param>
        public void ClearAlarm(string name, string key)
        {
            // only master can generate alarm, otherwise there will be conflicts.
            if (!NodeConfigHelper.Instance.IsMaster)
                return;

            AlarmManager.Instance.ClearDynamicAlarm(name, key);
        }

        private void StopListening()
        {
			try {
				using (TimeLock.Try(_Sync)) {
					// Unsubscribe only if their subscribed previously
					if (Interlocked.CompareExchange(ref _Registered, 1, 1) == 1) {
						SimNetMulticastEvents.SingleFrameReceived -= OnSingleFrameReceived;
						SimNetMulticastEvents.FastPacketReceived -= OnFastPacketReceived;
						// Only flips 1 back to 0, so a later StartListening can attach the
						// handlers again.
						Interlocked.CompareExchange(ref _Registered, 0, 1);
					}
				}
			} catch (Exception e) {
				ExceptionManager.Publish(e);
			}
        }

        public bool Initialize()
        {
            using (TimeLock.Try(this))
            {
                // _Sync must exist before StartListening and StopListening lock on it.
                _Sync = new object();
                _Pgns = new List<IPgnFn>();
                _OutputData = new Nmea2000NavigationData();

                // The decoders must be loaded before StartListening, so that frames arriving right
                // after subscription find a filled list.
                InitPgns();
                StartListening();
                _OutputData.SetupObservers();

                EventMediatorFacade.Subscribe(this);
            }
            return true;
        }

        public void Suspend()
        {
            using (TimeLock.Try(this))
            {
                StopListening();
            }
        }

        public void Resume()
        {
            using (TimeLock.Try(this))
            {
                // The flag makes this a no-op unless Suspend detached the handlers earlier.
                StartListening();
            }
        }

        #region IMasterAvailabilityHandler Members
        public void HandleMasterStartingLocally()
        {
        }

        public void HandleMasterAvailable()
        {
        }

        public void HandleMasterUnavailable()
        {
        }
        #endregion
        #region Alarm

        /// <summary>
        /// Raise the dynamic alarm, alarmkey is equivalent to alarmName
        /// </summary>
        /// <param name="name"></param>
        /// <param name="key"></param>
        public void RaiseDynamicAlarm(string name, string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return;

            // int.Parse throws on a null or non-numeric key. The same key is also passed as text.
            AlarmManager.Instance.RaiseDynamicAlarm(name, int.Parse(key), key);
        }

        /// <summary>
        /// Clear the dynamic alarm, not in use.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="key"></param>
        public void ClearDynamicAlarm(string name, string key)
        {
            if (!NodeConfigHelper.Instance.IsMaster)
                return;

            AlarmManager.Instance.ClearDynamicAlarm(name, key);
        }

		/// <summary>
		/// Clear the condition, not in use.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="key"></param>
		public void ClearConditionForTheAlarm(string name, string key)
		{
			if (!NodeConfigHelper.Instance.IsMaster)
				return;

			// The condition is named by joining name and key, for example "Depth" and "3" give
			// "Depth3".
			AlarmManager.Instance.ClearConditionForTheAlarm(name + key);
		}
        #endregion

        #region shut down
        public void ShutDown()
        {
            using (TimeLock.Try(this))
            {
                EventMediatorFacade.Unsubscribe(this);
                StopListening();
                // Observers are reset only after the bus handlers are detached, so no new frames
                // arrive during the reset.
                _OutputData.ResetObservers();

                GC.Collect();
            }
        }
        #endregion

        #region event handler
        // terminate the navigation output when the voyage ends
        [EventHandler(typeof(VoyageStateEventArgs), true)]
        private void OnVoyageStateEvent(VoyageState state, object[] args)
        {
            switch (state)
            {
                case VoyageState.Cancelled:
                case VoyageState.Completed:
                case VoyageState.Finalised:
                    // Any other voyage state leaves the navigation output running.
                    _OutputData.SetNavigationTerminated();
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
