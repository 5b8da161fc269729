namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This is an interface class to tell us a Shape is on or off.
    /// Some shapes are always be displayed unless user explicitly deletes it, so displayed is on, deleted is off.
    /// Some shapes gets displayed when user input, so displayed is on.
    /// 
    /// For example, VrmEbl line is always displayed until user explicitly delete it;
    /// Target details is displayed when user select a target.
    /// </summary>
    public interface ISymbolOnOff
    {
        /// <summary>
        /// This is a read-write property which tells if a shape is on or off.
        /// True means on, false means off.
        /// </summary>
        bool On { get; set; }
    }
}
