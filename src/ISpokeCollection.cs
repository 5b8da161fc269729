using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This interface is used to represent a collection of Spokes for processing by a spoke processor.
    /// It used to be a concrete class but it was to hard to distribute to other AS instances, so we implemented
    /// an interface to it instead
    /// 
    /// Spoke processors in general will maintain their own cache copies for updating, so there is no issue with
    /// this copy of the data being overwritten during processing.
    /// </summary>
    public interface ISpokeCollection
    {
        /// <summary>
        /// This field returns the currently received number of spokes for this sweep
        /// </summary>
        int NumSpokes { get; }

        /// <summary>
        /// Retreives a Spoke (<see cref="ISpoke"/>) at the given index &lt; NumSpokes
        /// </summary>
        /// <param name="i">the index into ther spokes array up tO NumSpokes</param>
        /// <returns>ISpoke object which represents the received raw spoke data</returns>
        ISpoke Spoke(int i);

        /// <summary>
        /// The latest known vessel position for this sweep
        /// </summary>
        GlobePoint VesselPosition { get; set; }
    }
}
