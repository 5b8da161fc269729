/*
 * Checks, through the shared "Host" collection fixture, that the host reports it has started.
 */
using Xunit;

namespace SharedLocalModules.Tests
{
  [Collection("Host")]
  public class StartTests
  {
    readonly HostFixture _Host;

    public StartTests(HostFixture host)
    {
      _Host = host;
    }

    [Fact]
    public void EveryHandlerInitializes()
    {
      Assert.True(_Host.Started);
    }
  }
}
