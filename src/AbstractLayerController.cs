/*
 * Gives layer controllers shared defaults. Name and last error come from protected fields that
 * subclasses set, and the subscription state comes from Subscriber. The lifecycle hooks are empty
 * virtual methods for subclasses to override.
 */
namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Common base for layer controllers, holding name, last error and subscription state.
  /// </summary>
  public abstract class AbstractLayerController : Subscriber, ILayerController
  {
    protected string _Name = string.Empty;

    protected string _LastError = string.Empty;

    protected AbstractLayerController() { }

    public abstract bool Enable { get; set; }

    public string GetName()
    {
      return _Name;
    }

    public string GetLastError()
    {
      return _LastError;
    }

    public bool IsSubscribed()
    {
      return _Subscribed;
    }

    public virtual void CreateLayers() { }

    public virtual void InitLayers() { }

    public virtual void SaveState() { }

    public virtual void RestoreState() { }
  }
}
