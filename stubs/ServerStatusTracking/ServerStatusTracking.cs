// Stand-in for the host's Torrimex.Navsuite.ServerStatusTracking: master node, node status and
// network availability. Plain state that the host (or a test) sets; changing network availability
// raises NetworkAvailable / NetworkUnavailable. This node is master and online unless told otherwise.
namespace Torrimex.Navsuite.ServerStatusTracking
{
  public interface IMasterAvailabilityHandler
  {
    void HandleMasterStartingLocally();

    void HandleMasterAvailable();

    void HandleMasterUnavailable();
  }

  public sealed class MasterAvailabilityHandler
  {
    public static readonly MasterAvailabilityHandler Instance = new MasterAvailabilityHandler();

    private MasterAvailabilityHandler()
    {
    }

    public bool Enabled { get; set; }
  }

  public sealed class NetworkAvailabilityHandler
  {
    public delegate void AvailabilityChangedHandler();

    public static readonly NetworkAvailabilityHandler Instance = new NetworkAvailabilityHandler();

    private volatile bool _Available = true;

    private NetworkAvailabilityHandler()
    {
    }

    public event AvailabilityChangedHandler NetworkAvailable;

    public event AvailabilityChangedHandler NetworkUnavailable;

    public bool IsNetworkAvailable
    {
      get { return _Available; }
      set
      {
        if (_Available == value)
        {
          return;
        }
        _Available = value;
        (value ? NetworkAvailable : NetworkUnavailable)?.Invoke();
      }
    }
  }

  public sealed class NodeConfigHelper
  {
    public static readonly NodeConfigHelper Instance = new NodeConfigHelper();

    private NodeConfigHelper()
    {
    }

    public bool IsMaster { get; set; } = true;
  }

  public sealed class NodeStatusRegister
  {
    public static readonly NodeStatusRegister Instance = new NodeStatusRegister();

    private NodeStatusRegister()
    {
    }

    public bool Online { get; set; } = true;
  }
}
