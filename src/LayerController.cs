/*
 * Drives a layer controller's state from the radar status. Operate restores the saved state, and
 * every other status saves it, with hooks called before and after. InitLayers applies the current
 * radar status through the same path.
 */
using System;

using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Base abstract class for a layer controller.
  /// </summary>
  public abstract class LayerController : AbstractLayerController
  {
    [EventHandler(typeof(LocalStatusEventArgs))]
    public void StatusChanged(RadarStatusEnum status)
    {
      // After disposal, status events are ignored and no hook or state call runs.
      if (_Disposed) return;

      BeforeStatusChanged(status);

      switch (status)
      {
        case RadarStatusEnum.Operate:
          {
            RestoreState();

            break;
          }
        // Every status other than Operate leads to SaveState.
        default:
          {
            SaveState();

            break;
          }
      }

      AfterStatusChanged(status);
    }

    [EventHandler(typeof(RadarCanvasLayerRefreshEventArgs))]
    protected virtual void RefreshLayers(bool masterAvailable)
    {
      if (_Disposed) { return; }
    }

    /// <summary>
    /// Initialise the layers.
    /// </summary>
    public override void InitLayers()
    {
      // The radar handler's current status is pushed through StatusChanged, so the layers start in
      // the state that status requires.
      this.StatusChanged(SharedModuleManager.RadarHandler.Status);
    }

    protected virtual void BeforeStatusChanged(RadarStatusEnum status) { }

    protected virtual void AfterStatusChanged(RadarStatusEnum status) { }
  }
}
