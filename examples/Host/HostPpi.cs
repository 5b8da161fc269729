// The host's radar PPI, as far as SharedLocalModules sees it: it takes the sweeps of spokes.
using System.Threading;
using Torrimex.Navsuite.SharedLocalModules;

namespace Host
{
  public class HostPpi : ISpokeProcessor
  {
    int _SpokesProcessed;

    public int SpokesProcessed { get { return _SpokesProcessed; } }

    public void Process(ISpokeCollection spokes)
    {
      Interlocked.Add(ref _SpokesProcessed, spokes.NumSpokes);
    }

    public void ClearBuffers() { }
    public double OverscanFactor { get; set; } = 1.0;
    public int RedrawParam { set { } }
    public bool RedrawEnabled { get; set; } = true;
    public bool IsOverlay { get { return false; } }
    public void Dispose() { }
  }
}
