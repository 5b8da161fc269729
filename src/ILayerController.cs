/*
 * Declares the layer controller contract: an enable flag, saving and restoring state, name and
 * error queries, a subscription check, and layer setup.
 */
namespace Torrimex.Navsuite.SharedLocalModules
{
  public interface ILayerController
  {
    // Accessors
    bool Enable { get; set; }

    void SaveState();
    void RestoreState();

    string GetName();
    string GetLastError();

    // PublishableEvents
    bool IsSubscribed();

    // Public methods
    void CreateLayers();
    void InitLayers();
    
  }
}
