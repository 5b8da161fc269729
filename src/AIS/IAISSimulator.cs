/*
 * Simulator contract: a target list to update, a millisecond update interval, start and stop
 * control, and an update event.
 */
namespace Torrimex.Navsuite.SharedLocalModules.AIS {
	internal interface IAISSimulator {
		IAISRemoteShipInfoList AISObjectListToUpdate { get; set; }
		int UpdateTimeIntervalInMSec { get; set; }
		void Start();
		void Stop();

		event AISUpdateDelegate AISUpdateEvent;

	}
}
