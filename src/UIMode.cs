namespace Torrimex.Navsuite.SharedLocalModules
{
    //used in RadarUI
    public enum UIMode
    {
        /// <summary>
        /// Menu is 0, the default; Pane is 1 and Dvd 2.
        /// </summary>
        Menu,
        Pane,
        Dvd
    }
}
