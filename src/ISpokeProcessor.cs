namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This interface class describes what methods and properties a SpokeProcessor should implement to be used by the SharedModule spoke handling system
    /// Note that although this interface indicates what must be implemented you may implement more functionality in your class if needed. The Shared Module
    /// Code will simply use the Interfaces contained within this file to process the spokes as well as configure the processors.
    /// </summary>
    public interface ISpokeProcessor : System.IDisposable
    {
        /// <summary>
        /// The Process function is called by a SpokeHandler for each received complete Sweep of Spokes ar ate specified by the NumSpokes variable in the SpokeCollection.
        /// It should be assumed that this method call will run in a different Thread hence do not use any methods which are of GUI context and blocking operations.
        /// You may return from this method even though your spoke processing code may be incomplete, just set the RedrawEnabled field to optimize GUI rendering.
        /// </summary>
        /// <param name="spokes">An object of type SpokeCollection which contains the complete spoke data for processing, DO NOT MODIFY this collection</param>
        void Process(ISpokeCollection spokes);

        /// <summary>
        /// This method is called by the SharedModules code to tell this spoke processor to clear out all its buffers, used in cases where radar stopped
        /// allowing spokes to be transmitted, or terminating radar run as part of a change in radar range or some other state change
        /// </summary>
        void ClearBuffers();

        /// <summary>
        /// This property is used to set the overscan factor setting that SharedModules will provide. This factor is typically 8 above the nominal 496 sample spoke and
        /// This property also returns the overscan  factor.
        /// </summary>
        double OverscanFactor { get;  set;}

        /// <summary>
        /// This property must past a signed int via a negative number for redraw or positive for No redraw. This allows the shared local modules
        /// and the radarui to communicate together.
        /// </summary>
        int RedrawParam {  set; }

        /// <summary>
        /// This property will get whether redraw is enabled.
        /// This property will also allow to enable or disable canMASTERx redraw  
        /// </summary>
        bool RedrawEnabled { get; set; }

        /// <summary>
        /// Get-only, so being an overlay is fixed by the implementation, unlike OverscanFactor and
        /// RedrawEnabled, which callers may set. RedrawParam above is write-only and its sign
        /// carries the meaning; a zero value falls under neither case.
        /// </summary>
        bool IsOverlay { get; }
    }
}
