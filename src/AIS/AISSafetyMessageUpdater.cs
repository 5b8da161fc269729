/*
 * Copies decoded AIS safety-related message data into an AISSafetyMessage through a two-link chain
 * that AISSafetyMessageUpdaterManager builds: the addressed updater first, then the broadcast
 * updater. The manager points both links at the same target and starts the chain. In DoUpdate,
 * each link checks the runtime type of the data. It either fills the target and stamps its update
 * time, or hands the data on to Next. Data that matches neither type passes through both links and
 * leaves the target unchanged. Source is reassigned on every manager call, so the updaters hold
 * only the most recent target.
 */
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite.TrackableDataSerialization;
using Torrimex.Toolkit.LanguageTranslation;
using System;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    internal abstract class AISSafetyMessageUpdater : IAISSafetyMessageUpdater
    {
        /// <summary>
        /// Target that the DoUpdate overrides write into; through the manager, every link of the
        /// chain shares the same object.
        /// </summary>
        protected AISSafetyMessage _Source;
        private IAISSafetyMessageUpdater _Next;

        /// <summary>
        /// Null or empty text becomes the translated "Not available" placeholder, so these fields
        /// are not left blank; GetSourceID and GetDestinationID apply the same rule to identifiers.
        /// </summary>
        protected string GetSafetyMessage(string msg)
        {
            return string.IsNullOrEmpty(msg) ? LT.Get("Not available") : msg;
        }

        protected string GetSourceID(string data)
        {
            return string.IsNullOrEmpty(data) ? LT.Get("Not available") : data;
        }

        protected string GetDestinationID(string data)
        {
            return string.IsNullOrEmpty(data) ? LT.Get("Not available") : data;
        }

        public IAISSafetyMessageUpdater Next
        {
            get { return _Next; }
            set
            {
                _Next = value;
            }
        }

        public AISSafetyMessage Source
        {
            get { return _Source; }
            set
            {
                _Source = value;
            }
        }

        /// <summary>
        /// The base link handles nothing. Overrides return true once they have consumed the data,
        /// and that stops the chain.
        /// </summary>
        protected virtual bool DoUpdate(object data)
        {
            return false;
        }

        /// <summary>
        /// Without a Source, the call does nothing and does not forward the data either, so Source
        /// must be set on this link first.
        /// </summary>
        public void Update(object data)
        {
            if (_Source == null)
                return;

            bool result = DoUpdate(data);

            if (result)
                return;

            if(_Next != null)
                _Next.Update(data);
        }

        /// <summary>
        /// Stamps the target with the current UTC time after its fields have been copied.
        /// </summary>
        protected void UpdateTimeInterval()
        {
            DateTime previous = _Source.UpdateTime;
            _Source.UpdateTime = DateTime.UtcNow;
        }
    }

    internal class AISSafetyMessageBroadcastUpdater : AISSafetyMessageUpdater
    {
        private void Update(AISSafetyRelatedBroadcastMessageData data)
        {
            // Fields not set here, such as DestinationID and AISRetransmitFlag, keep whatever an
            // earlier addressed update wrote into the same target.
            _Source.ID = GetSourceID(data.SourceID.ToString());
            _Source.MessageID = data.MessageID.ToString();
            _Source.AISRepeatIndicator = data.AISRepeatIndicator;
            _Source.SafetyRelatedText = GetSafetyMessage(data.SafetyRelatedText);
            _Source.AISTransceiverInformation = data.AISTransceiverInformation;

            UpdateTimeInterval();
        }

        protected override bool DoUpdate(object data)
        {
            if (data is AISSafetyRelatedBroadcastMessageData)
            {
                Update((AISSafetyRelatedBroadcastMessageData)data);
                return true;
            }
            else
                return false;
        }
    }

    internal class AISSafetyMessageAddressedUpdater : AISSafetyMessageUpdater
    {
        private void Update(AISSafetyRelatedAddressedMessageData data)
        {
            _Source.ID = GetSourceID(data.SourceID.ToString());
            _Source.AISRepeatIndicator = data.AISRepeatIndicator;
            // The raw retransmit value is cast straight to the enum, so the enum's numbering must
            // match the data's.
            _Source.AISRetransmitFlag = (AISRetransmitFlag)(data.Retransmitted);
            _Source.DestinationID = GetDestinationID(data.DestinationID.ToString());
            _Source.SafetyRelatedText = GetSafetyMessage(data.SafetyRelatedText);
            _Source.AISTransceiverInformation = data.AISTransceiverInformation;

            UpdateTimeInterval();
        }

        protected override bool DoUpdate(object data)
        {
            if (data is AISSafetyRelatedAddressedMessageData)
            {
                Update((AISSafetyRelatedAddressedMessageData)data);
                return true;
            }
            else
                return false;
        }
    }

    public class AISSafetyMessageUpdaterManager : DisposableBase
    {
        [Disposable]
        private AISSafetyMessageAddressedUpdater _AISSafetyMessageAddressedUpdater;
        [Disposable]
        private AISSafetyMessageBroadcastUpdater _AISSafetyMessageBroadcastUpdater;

        public AISSafetyMessageUpdaterManager()
        {
            _AISSafetyMessageAddressedUpdater = new AISSafetyMessageAddressedUpdater();
            _AISSafetyMessageBroadcastUpdater = new AISSafetyMessageBroadcastUpdater();

            // Addressed data is checked first, and the broadcast link ends the chain.
            _AISSafetyMessageAddressedUpdater.Next = _AISSafetyMessageBroadcastUpdater;
            _AISSafetyMessageBroadcastUpdater.Next = null;
        }

        public void Update(AISSafetyMessage target, object data)
        {
            // Both links need the target, because each one writes only through its own Source.
            _AISSafetyMessageAddressedUpdater.Source = target;
            _AISSafetyMessageBroadcastUpdater.Source = target;
            _AISSafetyMessageAddressedUpdater.Update(data);
        }
    }
}
