namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This is an interface class to tell us if a shape is selected.
    /// True means selected, false means not selected.
    /// </summary>
    public interface ISymbolSelect
    {
        /// <summary>
        /// This is a read-write property which tells if a shape is selected.
        /// </summary>
        bool Selected { get; set; }
    }
}
