namespace Torrimex.Navsuite.SharedLocalModules
{
    using Torrimex.Navsuite.Radar;

    /// <summary>
    /// Every member forwards to Target, so the handler behind it can be swapped while holders of
    /// the proxy keep one reference. Target must be set before any call, or each member throws
    /// NullReferenceException.
    /// </summary>
    public class RadarSpokeHandlerProxy : IRadarSpokeHandler
    {
        #region Member variables
        /// <summary>
        /// This attribute represents the IRadarSpokeHandler type target
        /// </summary>
        private IRadarSpokeHandler _Target;
        #endregion

        #region Properties
        /// <summary>
        /// This property can be used to get/set _Target
        /// </summary>
        public IRadarSpokeHandler Target
        {
            get { return _Target; }
            // Setting null is accepted and makes every later call fail until a handler is set
            // again.
            set { _Target = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Attaches the specified processor to target.
        /// </summary>
        /// <param name="processor">The processor.</param>
        public void Attach(ISpokeProcessor processor)
        {
            _Target.Attach(processor);
        }

        /// <summary>
        /// Detaches the specified processor to target.
        /// </summary>
        /// <param name="processor">The processor.</param>
        public void Detach(ISpokeProcessor processor)
        {
            _Target.Detach(processor);
        }

        /// <summary>
        /// Initializes this instance target.
        /// </summary>
        public bool Initialize()
        {
            // The target's result is discarded, so this always reports success.
            _Target.Initialize() ;
            return true;
        }

        /// <summary>
        /// Gets the overscan factor.
        /// </summary>
        /// <value>The overscan factor.</value>
        public double OverscanFactor
        {
            get { return _Target.OverscanFactor; }
        }

        /// <summary>
        /// Sets a value indicating whether [logging enabled].
        /// </summary>
        /// <value><c>true</c> if [logging enabled]; otherwise, <c>false</c>.</value>
        public bool LoggingEnabled
        {
            // Both the setter and the getter go straight to the target, so nothing is kept here
            // while Target is replaced.
            set { _Target.LoggingEnabled = value; }
            get { return _Target.LoggingEnabled; }
        }

        /// <summary>
        /// Sets a value indicating whether [process spokes].
        /// </summary>
        /// <value><c>true</c> if [process spokes]; otherwise, <c>false</c>.</value>
        public bool ProcessSpokes
        {
            set { _Target.ProcessSpokes = value; }
            get { return _Target.ProcessSpokes; }
        }

        /// <summary>
        /// Clears all PPI's target.
        /// </summary>
        public void ClearAllPPIs()
        {
            _Target.ClearAllPPIs();
        }

        /// <summary>
        /// Resumes this instance target.
        /// </summary>
        public void Resume()
        {
            _Target.Resume() ;
        }

        /// <summary>
        /// Shuts down target.
        /// </summary>
        public void ShutDown()
        {
            _Target.ShutDown();
        }

        /// <summary>
        /// Suspends this instance target.
        /// </summary>
        public void Suspend()
        {
            _Target.Suspend();
        }

        public bool UseSpokePacketBuffer
        {
            set
            {
                _Target.UseSpokePacketBuffer = value;
            }
            get
            {
                return _Target.UseSpokePacketBuffer;
            }
        }

        public void ProcessSpokePacket(SpokePacket packet)
        {
            _Target.ProcessSpokePacket(packet);
        }

        public void Enqueue(object sender, byte[] packetBuf)
        {
            // The buffer and sender are handed on unchanged.
            _Target.Enqueue(sender, packetBuf);
        }

        #endregion

    }
}
