// Stand-in for the host's Torrimex.Navsuite.PackagedEvents.PlatformEvents: the sounder ping event
// that SharedLocalModules' SounderHandler raises for each ping received.
using System;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.SounderCommon;

namespace Torrimex.Navsuite.PackagedEvents.PlatformEvents
{
  [Serializable]
  public class SounderPingEventArgs : PublishableEventArgs
  {
    public SounderPingEventArgs(int pingID, int depth, int maxAmplitude, int noiseFloor, int reserved, int range,
      int numberOfSamples, SounderPingFrequencys frequency, bool depthShallow, byte[] data, Fish[] fish)
      : base(pingID, depth, maxAmplitude, noiseFloor, reserved, range, numberOfSamples, frequency, depthShallow, data, fish) { }
  }
}
