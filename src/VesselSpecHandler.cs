using System;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Toolkit.SettingsPanel;
using Torrimex.Toolkit.TraceListenerUtilities;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.SetupProperties;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// Shared information on the target vessel of the
    /// system. E.g. length or picture to be shown.
    /// </summary>
    public class VesselSpecHandler : SharedModule
    {
        /// <summary>
        /// 10 m applies only until Initialize replaces it with the global vessel length.
        /// </summary>
        private Distance _Length = Distance.Meters(10);
        /// <summary>
        /// Length of vessel in meters.
        /// </summary>
        [Setting]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public double Length
        {
            // Stored as a Distance but exposed in meters, so the setting reads and writes a plain
            // double.
            get { return _Length.InMeters; }
            set { _Length = Distance.Meters(value); }
        }

        /// <summary>
        /// Percentage of Length, not validated. For example, 30 with a 10 m vessel gives a 3 m
        /// picture.
        /// </summary>
        private int _PictureSize = 30; // In % of length!
        /// <summary>
        /// Size of image as percentage of Length.
        /// </summary>
        [Setting]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public int PictureSize
        {
            get { return _PictureSize; }
            set { _PictureSize = value; }
        }

        /// <summary>
        /// Length-change events carry whole meters, which widen to the double property.
        /// </summary>
        [EventHandler(typeof(VesselStatisticsLengthChangedEventArgs))]
        public void OnLength(int meters)
        {
            Length = meters;
        }

        /// <summary>
        /// Registers as a settings source and event subscriber, then overwrites Length with the
        /// global value. Always reports success.
        /// </summary>
        public override bool Initialize()
        {
            SettingsManager.Instance.Register(this);
            EventMediatorFacade.Subscribe(this);
            Length = GlobalProperties.Instance.VesselStatisticsLength;
            return true;
        }

        /// <summary>
        /// Undoes both registrations made in Initialize.
        /// </summary>
        public override void ShutDown()
        {
            SettingsManager.Instance.Unregister(this);
            EventMediatorFacade.Unsubscribe(this);
        }

        public override string ToString()
        {
            return "VesselSpec";
        }
    }

}
