namespace NavSdk
{
    /// <summary>
    /// Structure containing the name of the phrase and its text.
    /// </summary>
    public struct NavCityForecastPhrase
    {
        /// <summary>
        /// Name of the phrase in HH:MM format.
        /// </summary>
        public string time;

        /// <summary>
        /// Text of the phrase.
        /// </summary>
        public string text;
    }
}
