/*
 * Tracks whether this object is registered with the event mediator, so Subscribe and UnSubscribe
 * act only when the state changes and repeat calls do nothing. Disposal unsubscribes before the
 * base class disposes.
 */
using Torrimex.Navsuite.EventMediator;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.SharedLocalModules
{
  public abstract class Subscriber : DisposableBase, ISubscriber
  {
    protected bool _Subscribed = false;

    protected Subscriber() { }

    public void Subscribe()
    {
      if (!this._Subscribed)
      {
        EventMediatorFacade.Subscribe(this, true);

        this._Subscribed = true;
      }
    }

    public void UnSubscribe()
    {
      if (this._Subscribed)
      {
        EventMediatorFacade.Unsubscribe(this);

        this._Subscribed = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      UnSubscribe();

      base.Dispose(disposing);
    }
  }
}
