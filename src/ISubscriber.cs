// Subscriber interface.
namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This interface is required to subscribe/unsubscribe all the events from a selected class.
    /// </summary>
    public interface ISubscriber
    {
        /// <summary>
        /// This function subscribes all events from a class.
        /// </summary>
        void Subscribe();
        
        /// <summary>
        /// This function unsubscribes all events from a class.
        /// </summary>
        void UnSubscribe();
    }
}
