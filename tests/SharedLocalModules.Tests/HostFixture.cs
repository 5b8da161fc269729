using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SharedLocalModules.Tests
{
  /// <summary>The modules started once, as examples/Host starts them.</summary>
  public class HostFixture
  {
    public HostFixture()
    {
      Started = Host.Program.Start();
    }

    public bool Started { get; private set; }
  }

  [CollectionDefinition("Host")]
  public class HostCollection : ICollectionFixture<HostFixture> { }
}
