namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This is a convenience interface that allow setting and getting the current PPI Range as well as registering to the events that
    /// the range has been changed
    /// </summary>
    public interface IRangeInfo
    {
        /// <summary>
        /// Setting this property will force the PPI to the new Range and raise the necessary events to update subscribers
        /// Getting this property will return the current Range the PPI is set for
        /// </summary>
        double Range { get; set; }
    }
}
