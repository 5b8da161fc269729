using Torrimex.Navsuite.ServerStatusTracking;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Adds Initialize, Suspend, Resume and ShutDown to IMasterAvailabilityHandler; Initialize
    /// reports success as a bool.
    /// </summary>
    public interface ISharedModule : IMasterAvailabilityHandler
    {
        // Initialize method
        bool Initialize();
        // Suspend method
        void Suspend();
        // Resume method
        void Resume();

        // ShutDown method
        void ShutDown();
    }
}
