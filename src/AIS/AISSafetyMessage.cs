/*
 * Holds one AIS safety-related message: source, destination and message IDs, repeat and retransmit
 * flags, transceiver information and the message text. The constructor presets each of these to an
 * empty or not-available value. Filling the message from raw input is handed to a per-instance
 * updater manager, which receives both the message and the data object. Each instance gets a fresh
 * Guid that is its default sort key, and static properties hand out comparers that order by Guid,
 * message ID, source ID, destination ID or update time.
 */
using System;
using System.Collections.Generic;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
	[Serializable()]
	public class AISSafetyMessage : DisposableBase, IAISSafetyMessage, IAISData, IComparable<AISSafetyMessage>
	{
		/// <summary>
		/// Assigned once in the constructor and exposed read-only, so it stays the same for the
		/// object's whole life and can tell instances apart in collections.
		/// </summary>
		private Guid _Guid;
		public Guid Guid
		{
			get { return _Guid; }
		}

		/// <summary>
		/// Starts as DateTime.UtcNow at construction; UpdateTimeSorter orders on it through
		/// DateTime.Compare, which compares ticks only and ignores the Kind.
		/// </summary>
		private DateTime _UpdateTime;
		public DateTime UpdateTime
		{
			get { return _UpdateTime; }
			set { _UpdateTime = value; }
		}

		private string _MessageID;
		public string MessageID
		{
			get { return _MessageID; }
			set { _MessageID = value; }   
		}

		private string _ID;
		public string ID
		{
			get	{ return _ID;	}
			set	{ _ID	= value; }
		}

		private string _DestinationID;
		public string DestinationID
		{
			get { return _DestinationID; }
			set { _DestinationID = value; }
		}

		private AISRepeatIndicator _AISRepeatIndicator;
		public AISRepeatIndicator AISRepeatIndicator
		{
			get { return _AISRepeatIndicator; }
			set { _AISRepeatIndicator = value; }
		}

		private AISRetransmitFlag _AISRetransmitFlag;
		public AISRetransmitFlag AISRetransmitFlag
		{
			get { return _AISRetransmitFlag; }
			set { _AISRetransmitFlag = value; }
		}

		private string _SafetyRelatedText;
		public string SafetyRelatedText
		{
			get { return _SafetyRelatedText; }
			set { _SafetyRelatedText = value; }
		}

		private AISTransceiverInformation _AISTransceiverInformation;
		public AISTransceiverInformation AISTransceiverInformation
		{
			get { return _AISTransceiverInformation; }
			set { _AISTransceiverInformation = value; }
		}

		/// <summary>
		/// Created once per message in the constructor and reused by every Update call.
		/// </summary>
		[Disposable()]
		private AISSafetyMessageUpdaterManager _AISUpdaterManager;

		public AISSafetyMessage()
		{
			_Guid = Guid.NewGuid();
			_UpdateTime = DateTime.UtcNow;       
			_ID = String.Empty;
			_MessageID = String.Empty;
			_DestinationID = String.Empty;
			_AISRepeatIndicator = AISRepeatIndicator.DEFAULT;
			_AISTransceiverInformation = AISTransceiverInformation.NOT_AVAILABLE;      
			_AISRetransmitFlag = AISRetransmitFlag.NOT_AVAILABLE;
			_SafetyRelatedText = AISCommon.NotAvailableSafetyMessageText;      
			_AISUpdaterManager = new AISSafetyMessageUpdaterManager();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so every field already holds its default
		/// before Update applies the supplied data; any field the data leaves untouched keeps that
		/// default.
		/// </summary>
		public AISSafetyMessage(object info) : this()
		{
			Update(info);
		}		
		
		public void Update(object data)
		{
			_AISUpdaterManager.Update(this,data);
		}

		/// <summary>
		/// Orders by Guid only, so the result is stable for a given pair but unrelated to content
		/// or time; a null other sorts before this instance.
		/// </summary>
		public int CompareTo(AISSafetyMessage other)
		{
			if ((this == null) & (other == null)) return 0;
			if (this == null) return -1;
			if (other == null) return 1;

			return Guid.CompareTo(other.Guid);
		}
		
		/// <summary>
		/// Each sorter property builds a new comparer on every read, so callers that sort often can
		/// keep the returned instance.
		/// </summary>
		public static IComparer<AISSafetyMessage> GuidSorter
		{
			get { return new GuidComparer();}
		}
		public static IComparer<AISSafetyMessage> MessageIDSorter
		{
			get { return new MessageIDComparer();}
		}
		public static IComparer<AISSafetyMessage> SourceSorter
		{
			get { return new SourceIDComparer();}
		}
		public static IComparer<AISSafetyMessage> DestinationSorter
		{
			get { return new DestinationIDComparer();}
		}
		public static IComparer<AISSafetyMessage> UpdateTimeSorter
		{
			get { return new UpdateTimeComparer(); }
		}

		class GuidComparer : IComparer<AISSafetyMessage>
		{
			public int Compare(AISSafetyMessage x, AISSafetyMessage y)
			{
				if ((x == null) & (y == null)) return 0;
				if (x == null) return -1;
				if (y == null) return 1;
			
  				return x.Guid.CompareTo(y.Guid);
			}
		}
		/// <summary>
		/// Like the other comparers, this places a null message before any message; the IDs go
		/// through String.Compare, which is culture-sensitive and orders a null string before any
		/// non-null one.
		/// </summary>
		class SourceIDComparer : IComparer<AISSafetyMessage>
		{
			public int Compare(AISSafetyMessage x, AISSafetyMessage y)
			{
				if ((x == null) & (y == null)) return 0;
				if (x == null) return -1;
				if (y == null) return 1;
			
				return String.Compare(x.ID,y.ID);
			}
		}
		class DestinationIDComparer : IComparer<AISSafetyMessage>
		{
			public int Compare(AISSafetyMessage x, AISSafetyMessage y)
			{
				if ((x == null) & (y == null)) return 0;
				if (x == null) return -1;
				if (y == null) return 1;
			
				return String.Compare(x.DestinationID,y.DestinationID);
			}
		}
		class MessageIDComparer : IComparer<AISSafetyMessage>
		{
			public int Compare(AISSafetyMessage x, AISSafetyMessage y)
			{
				if ((x == null) & (y == null)) return 0;
				if (x == null) return -1;
				if (y == null) return 1;
			
				return String.Compare(x.MessageID,y.MessageID);
			}
		}
		class UpdateTimeComparer : IComparer<AISSafetyMessage>
		{
			public int Compare(AISSafetyMessage x, AISSafetyMessage y)
			{
				if ((x == null) & (y == null)) return 0;
				if (x == null) return -1;
				if (y == null) return 1;

				return DateTime.Compare(x.UpdateTime,y.UpdateTime);
			}
		}	
	}
}
