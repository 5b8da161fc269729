// Stand-in for the host's Torrimex.Navsuite.SounderCommon: a fish echo of a sounder ping and
// the ping frequencies.
namespace Torrimex.Navsuite.SounderCommon
{
  public struct Fish
  {
    public int _Depth;
    public int _Size;
  }

  public enum SounderPingFrequencys
  {
    High,
    Low
  }
}
