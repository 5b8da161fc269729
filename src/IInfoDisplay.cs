using System.Drawing;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// The three flags are separate booleans, so any combination of border, fill and rounded
    /// corners can be set.
    /// </summary>
    public interface IInfoDisplay
    {
        #region Properties

        /// <summary>
        /// Border on or off
        /// </summary>
        bool Border { get; set; }

        /// <summary>
        /// FillOn on or off
        /// </summary>
        bool FillOn { get; set; }

        /// <summary>
        /// Rounded corners on or off
        /// </summary>
        bool RoundCorner { get; set; }

        /// <summary>
        /// Font has to be from System.Drawing since we need to use the
        /// MeasureString() method to get the text extents and MeasureString
        /// belongs to System.Drawing.
        /// </summary>
        Font Font { get; set; }

        #endregion
    }
}
