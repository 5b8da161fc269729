// Stand-in for the host's Torrimex.Navsuite.ClientChannelHandling: gives access to the host's
// client channels (see ClientChannels).
using Torrimex.Navsuite.ClientChannels;

namespace Torrimex.Navsuite.ClientChannelHandling
{
  public class ClientChannelHandler
  {
    public static readonly ClientChannelHandler Instance = new ClientChannelHandler();

    private ClientChannelHandler()
    {
      ClientChannels = new ClientChannelStore();
    }

    // Null while the host offers no channels.
    public IClientChannels ClientChannels { get; set; }
  }
}
