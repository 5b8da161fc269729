namespace NavSdk
{
    /// <summary>
    /// Structure defining the product and the number of messages expected and received for that
    /// product.
    /// </summary>
    public struct NavStatisticsPID
    {
        /// <summary>
        /// ID of the product.
        /// </summary>
        public NavPID pid;

        /// <summary>
        /// Number of messages expected. Value -1, means that the information is not available.
        /// </summary>
        public int expected;

        /// <summary>
        /// Number of messages sent.
        /// </summary>
        public int sent;
    }
}
