namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Settings common to radar and arpa target ui components.
    /// </summary>
    public interface ISharedTargetUISettings
    {
        /// <summary>
        /// Determines whether or not to bother to render the details of the targets.
        /// True (on) by default. If off, targets will not have data displayed in a separate
        /// window. 
        /// </summary>
        bool ShowMarpaTargetData
        {
            get;
            set;
        }

        /// <summary>
        /// Determines whether or not to bother to render the MARPA targets. Settings this to
        /// false by default makes it much faster to render legacy arpa targets.
        /// </summary>
        bool ShowMarpaTargets
        {
            get;
            set;
        }

        /// <summary>
        /// ShowCPA and ShowTargetHistory are plain on/off display switches in the same style as the
        /// two above.
        /// </summary>
        bool ShowCPA
        {
            get;
            set;
        }

        bool ShowTargetHistory
        {
            get;
            set;
        }
    }
}
