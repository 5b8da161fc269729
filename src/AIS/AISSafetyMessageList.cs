/*
 * Keeps a bounded, lock-guarded list of AIS safety messages in arrival order, built from raw data
 * by Update and read back as a copy or by Guid lookup. Update drops the oldest entry once the list
 * reaches the limit read from application settings. For a message flagged as retransmitted, it
 * then removes an earlier entry with the same ID and message ID, so the new message takes its
 * place at the end. Two nested predicate classes supply the Find conditions for these lookups.
 */
using System;
using System.Collections.Generic;

using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.Collections;

using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISSafetyMessageList : DisposableBase, IAISSafetyMessageList
    {
        /// <summary>
        /// Clear, Update and both GetMessage overloads lock on this list object itself, so the lock
        /// and the data are the same reference.
        /// </summary>
        [DisposableAttribute]
        private List<AISSafetyMessage> _List = new List<AISSafetyMessage>();

        /// <summary>
        /// Read once in the constructor, so a settings change made later does not affect an
        /// existing list.
        /// </summary>
        private int _MessageNumberLimit;

        public AISSafetyMessageList()
        {
            _MessageNumberLimit = AppSettingsHelper.AISCountMessagesLimit;
        }

        #region SharedAIS Members

        /// <summary>
        /// Returns a new list holding the same message references. Adding to or removing from the
        /// result leaves the stored list unchanged, but changes to the messages themselves are
        /// shared. The first delegate accepts every item and the second copies it.
        /// </summary>
        public List<AISSafetyMessage> GetList()
        {
            List<AISSafetyMessage> temp = new List<AISSafetyMessage>();

            DoActionPerItems<AISSafetyMessage>.Execute(
                _List
                ,
                delegate(AISSafetyMessage item)
                {
                    return true;
                }
                ,
                delegate(AISSafetyMessage item)
                {
                    temp.Add(item);
                }
                );

            return temp;
        }

        public void Clear()
        {
            lock (_List)
            {
                _List.Clear();
            }
        }

        public void Update(object data)
        {
            lock (_List)
            {
                // Trimming happens before the retransmit replacement below. With a limit of 3 and
                // a full list, the oldest entry is dropped first; if the retransmitted match is
                // another entry, it is removed too, and after the add the list holds 2 entries.
                if (_List.Count >= _MessageNumberLimit)
                    _List.RemoveAt(0);

                AISSafetyMessage msg = new AISSafetyMessage(data);
                if (msg.AISRetransmitFlag == AISRetransmitFlag.RETRANSMITTED)
                {
                    // Matches on the stored message's ID and MessageID. Only the first match is
                    // removed; when none is found, the new message is simply appended.
                    AISSafetyMessage existingMsg = _List.Find(new FindMessageByMMSIAndIDPredicate(msg.ID, msg.MessageID).Match);

                    if (existingMsg != null)
                        _List.Remove(existingMsg);
                }

                _List.Add(msg);
            }
        }

        public AISSafetyMessage GetMessage(Guid guid)
        {
            lock (_List)
            {
                return _List.Find(new FindMessageByGuidPredicate(guid).Match);
            }
        }

        public AISSafetyMessage GetMessage(string key)
        {
            lock (_List)
            {
                // The key is compared with Guid.ToString(), which gives the lowercase hyphenated
                // form, and the comparison is case-sensitive, so the key must be in exactly that
                // form.
                return _List.Find(new FindMessageByGuidPredicate(key).Match);
            }
        }

        internal class FindMessageByGuidPredicate
        {
            public FindMessageByGuidPredicate(Guid guid)
            {
                _Guid = guid;
            }

            public FindMessageByGuidPredicate(string key)
            {
                _Key = key;
            }

            public Predicate<AISSafetyMessage> Match
            {
                get
                {
                    return new Predicate<AISSafetyMessage>(IsMatch);
                }
            }

            private bool IsMatch(AISSafetyMessage data)
            {
                // Whichever constructor ran leaves the other field at its default, so an empty
                // Guid means lookup by string key. Passing Guid.Empty to the Guid constructor
                // therefore falls through to comparing against an empty key, which never matches.
                if (data == null)
                    return false;
                else if (_Guid.Equals(Guid.Empty))
                    return data.Guid.ToString().Equals(_Key);
                else
                    return data.Guid.Equals(_Guid);
            }

            private Guid _Guid = Guid.Empty;
            private string _Key = string.Empty;
        }

        internal class FindMessageByMMSIAndIDPredicate
        {
            public FindMessageByMMSIAndIDPredicate(string mmsi, string id)
            {
                _ID = id;
                _MMSI = mmsi;
            }

            public Predicate<AISSafetyMessage> Match
            {
                get
                {
                    return new Predicate<AISSafetyMessage>(IsMatch);
                }
            }

            private bool IsMatch(AISSafetyMessage data)
            {
                // Null entries never match. ID is compared with the first constructor argument and
                // MessageID with the second.
                if (data == null)
                    return false;
                else
                    return data.ID.Equals(_MMSI) && data.MessageID.Equals(_ID);
            }

            private string _ID = string.Empty;
            private string _MMSI = string.Empty;
        }

        #endregion
    }
}
