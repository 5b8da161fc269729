/*
 * Keeps a local cache of track headers and point lists mirrored from the data cache server and
 * forwards track operations to that server as commands. Server-side changes arrive as
 * TrackEventArgs and are applied to the cache in OnTrackEvent. LocalTrackEventArgs notifications
 * then tell listeners what to add, remove or refresh. Recorded track points are appended to the
 * current track, found through the voyage handler's current track ID. Monitor locks are
 * re-entrant, so CurrentTrack and Add can call Track while already holding SyncRoot.
 */
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Core;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.DataCacheServer;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RadarTargetUI;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Toolkit.SettingsPanel;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class TrackHandler: SharedModule
    {
        //the cache must always display fewer tracks than the master, otherwise it'll try to load more tracks than
        //the server has and add them to database causing double entries.
        public static int CacheOverflow = 25;

        /// <summary>
        /// Keyed by track ID. Entries are replaced when headers are re-read, removed on delete or
        /// clear, and emptied when the master becomes unavailable.
        /// </summary>
        private Dictionary<Guid, TrackLocal> _Tracks;      // CacheList of tracks in server
        private object SyncRoot = new object();

        private bool _ShowTrackPoints = true;              // Trackoption: show track point marks
        private int _MaxTrackPoints = AppSettingsHelper.MaxVisibleTrackPoints;     // AppSetting: maximun number of visible track points

        internal TrackHandler()
        {
        }

        /// <summary>
        /// Returns null for an ID that is not cached.
        /// </summary>
        public TrackLocal Track(Guid id)
        {
            TrackLocal track;
            lock (SyncRoot)
            {
                if (_Tracks.TryGetValue(id, out track)) return track;
                return null;
            }
        }

        /// <summary>
        /// Get the current track.
        /// Thread Safe.
        /// </summary>
        public TrackLocal CurrentTrack
        {
            get
            {
                Guid id = SharedModuleManager.VoyageHandler.CurrentTrackID;
                lock (SyncRoot)
                {
                    // Guid.Empty from the voyage handler means there is no current track.
                    return (id == Guid.Empty) ? null : Track(id);
                }
            }
        }

        /// <summary>
        /// General Add for a globe point (new current position, relative position etc.)
        /// Thread Safe.
        /// </summary>
        public void Add(GlobePoint pos)
        {
            TrackLocal current;
            lock (SyncRoot)
            {
                current = CurrentTrack;
                // Points arriving while there is no current track are dropped.
                if (current != null) current.Add(pos);
            }
        }

        /// <summary>
        /// Create a new track.
        /// Thread Safe.
        /// </summary>
        public void CreateTrack()
        {
            // The local cache is not touched here; a later Created track event is what makes
            // OnTrackEvent fetch the new header.
            ICommand trackCmd = new TrackCmd(TrackAction.Create);
            DataCacheServerFacade.ExecuteCommand(trackCmd);
        }

        /// <summary>
        /// Delete a track.
        /// Thread Safe.
        /// </summary>
        public void DeleteTrack(Guid id)
        {
            ICommand trackCmd = new TrackCmd(TrackAction.Delete, id);
            DataCacheServerFacade.ExecuteCommand(trackCmd);
        }

        /// <summary>
        /// Rename a track
        /// </summary>
        /// <param name="id">id of track to rename</param>
        /// <returns>result of renaming the track</returns>
        public RenamingResult RenameTrack(Guid id, string name)
        {
            //message track cache in order to rename a track . Wait till finished.
            ICommand trackCmd = new TrackCmd(TrackAction.Rename, id, name);
            // The outcome is mapped from the exception: none gives OK, DuplicateWRTNameException
            // gives DuplicateName, any other CannotRename. The cached name changes only when a
            // Renamed event arrives.
            Exception ex;
            DataCacheServerFacade.TryExecuteCommand(trackCmd, out ex); 

            if (ex == null) return RenamingResult.OK;
            if (ex is DuplicateWRTNameException) return RenamingResult.DuplicateName;
            return  RenamingResult.CannotRename;
       }

        public void RefreshCache()
        {
            // Replaces the whole cache with a fresh dictionary, reloads headers with the
            // CachePairCount query, then asks listeners to redraw track shapes.
            _Tracks = new Dictionary<Guid, TrackLocal>();
            RetrieveTracks(TrackQueryType.CachePairCount, true);
            EventMediatorFacade.Publish(new LocalRefreshTrackShapes());
        }

        [EventHandler(typeof(RecordedTrackPoint))]
        public void ReceiveTrackPoint(ITrackPoint trackPoint)
        {
            Add(trackPoint.Position);
        }


        /// <summary>
        /// Accepts either a single STrack or an array as the command result. Any error or other
        /// result type returns null and leaves the cache untouched. Each header overwrites its
        /// cache entry, so re-reading an ID does not add a second one.
        /// </summary>
        public STrack[] RetrieveTracks(TrackQueryType type, object args)
        {
            ICommand retrieveTrackCmd = new RetrieveTrackHeadersCmd(type, args);
            Exception ex;
            object res = DataCacheServerFacade.TryExecuteCommand(retrieveTrackCmd, out ex);

            if (ex == null)
            {
                if (res is STrack)
                    res = new STrack[] { (STrack)res };
                if (res is STrack[])
                {
                    lock (SyncRoot)
                    {
                        STrack[] headers = (STrack[])res;

                        foreach (STrack header in headers)
                        {
                            TrackLocal newTh = new TrackLocal(header.ID, header.Name, header.TimeCreated, header.TotalCount,
                                header.Display, header.ShowDirection, header.TotalDistance);     
                            
                            // Stored before RetrieveTrackPositions runs, because that method
                            // indexes _Tracks by this ID and needs the entry to exist.
                            _Tracks[header.ID] = newTh;   // cache/store track

                            // Only displayed tracks get their points loaded and an Add
                            // notification; hidden ones are cached as headers only.
                            if (newTh.Display)
                            {
                                RetrieveTrackPositions(newTh.ID);
                                EventMediatorFacade.Publish(new LocalTrackEventArgs(newTh.ID, LocalTrackEventTypeEnum.Add));
                            }
                        }
                        return headers;
                    }
                }
            }
            return null;
        }

        public void RetrieveTrackPositions(Guid id)
        {
            ICommand retrieveTrackCmd = new RetrieveTrackDataCmd(id, TrackPointAspects.Global);
            Exception ex;
            object res = DataCacheServerFacade.TryExecuteCommand(retrieveTrackCmd, out ex);

            // Only the first returned aspect's value is used as the point list. On error or an
            // unexpected result the cached track keeps its current positions.
            if (ex == null && res is KeyValuePair<TrackPointAspects, object>[])
            {
                KeyValuePair<TrackPointAspects, object>[] items = (KeyValuePair<TrackPointAspects, object>[])res;
                lock (SyncRoot)
                {
                    _Tracks[id].InitPositions((GlobePoint[])items[0].Value);
                }
            }
            return ;
        }

        [SettingAttribute("SharedLocal")]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public bool ShowTrackPoints
        {
            get { return _ShowTrackPoints; }
            set { _ShowTrackPoints = value; }
        }

        /// <summary>
        /// Export a track to CSV format
        /// Thread Safe.
        /// </summary>
        public void ExportTrack(Guid id)
        {
            ICommand trackCmd = new ExportTrackCmd(id);
            Exception ex;
            DataCacheServerFacade.TryExecuteCommand(trackCmd, out ex);
        }



        [SettingAttribute("SharedLocal")]
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public int MaxTrackPoints
        {
            get { return _MaxTrackPoints; }
            set { _MaxTrackPoints = value; }
        }

        public Guid[] GetCachedTrackIDs()
        {
            // Returns a copy of the keys, so callers can iterate while the cache changes.
            Guid[] res = new Guid[_Tracks.Keys.Count];
            _Tracks.Keys.CopyTo(res, 0);
            return res;
        }

        public void Display(Guid trackID, bool display)
        {
            ICommand trackCmd = new TrackCmd(TrackAction.Display, trackID, display);
            Exception ex;
            DataCacheServerFacade.TryExecuteCommand(trackCmd, out ex);
        }

        public void ShowDirection(Guid trackID, bool display)
        {
            ICommand trackCmd = new TrackCmd(TrackAction.ShowDirection, trackID, display);
            Exception ex;
            DataCacheServerFacade.TryExecuteCommand(trackCmd, out ex);
        }

        [EventHandler(typeof(TrackEventArgs))]
        public void OnTrackEvent(TrackEventType type, Guid trackID, string args)
        {
            TrackLocal track = null;

            // Created and Display re-read the header, which also reloads points for displayed
            // tracks. Deleted and Clear drop the track. The direction and rename cases patch the
            // cached object if present. Other event types return before the UpdateDialog
            // notification.
            switch (type)
            {
                case TrackEventType.Created:
                case TrackEventType.Display:
                    RetrieveTracks(TrackQueryType.Header, trackID);
                    break;
                case TrackEventType.Deleted:
                case TrackEventType.Clear:
                    RemoveTrack(trackID);
                    //fall down: update dialog components (tracklist, myshipui)
                    break;
                case TrackEventType.ShowDirection:
                    track = Track(trackID);
                    if (track != null) track.ShowDirection = true;
                    break;
                case TrackEventType.HideDirection:
                    track = Track(trackID);
                    if (track != null) track.ShowDirection = false;
                    break;
                case TrackEventType.Renamed:
                    track = Track(trackID);
                    if (track != null) track.Name = args;
                    break;
                default:
                    return;
            }
            EventMediatorFacade.Publish(new LocalTrackEventArgs(trackID, LocalTrackEventTypeEnum.UpdateDialog));
        }

        private void RemoveTrack(Guid trackID)
        {
            // The Remove notification is published before the entry leaves the cache.
            EventMediatorFacade.Publish(new LocalTrackEventArgs(trackID, LocalTrackEventTypeEnum.Remove));
            lock (SyncRoot)
            {
                _Tracks.Remove(trackID);
            }
        }


        [EventHandler(typeof(TracksMaxTrackPointsChangedEventArgs))]
        public void OnTracksMaxTrackPointsChangedEvent(int newMaxPoints)
        {
            _MaxTrackPoints = newMaxPoints;
        }

        public override bool Initialize() 
        {
            // Creates the cache dictionary, so no lookup may happen before Initialize; always
            // returns true.
            _Tracks = new Dictionary<Guid, TrackLocal>();
            EventMediatorFacade.Subscribe(this, true);
            SettingsManager.Instance.Register(this);
            return true;
        }

        public override void ShutDown()
        {
            SettingsManager.Instance.Unregister(this);
            EventMediatorFacade.Unsubscribe(this);
        }

        public override void HandleMasterUnavailable() 
        {
            // Only the local cache is emptied; nothing is published.
            lock (SyncRoot)
            {
                _Tracks.Clear();
            }
        }

        public IEnumerable<Guid> GetDisplayedTrackIDs()
        {
            // Runs lazily; the ID snapshot is taken when enumeration starts, and only IDs whose
            // cached track is displayed are yielded.
            foreach (Guid trackID in GetCachedTrackIDs())
            {
                TrackLocal t = Track(trackID);
                if (t.Display) yield return t.ID;
            }
        }

        public void CreateTrackPoint(TrackPointCause trackPointCause)
        { 
            // Sends the command only while a current track exists; any error from it is ignored.
            if (CurrentTrack != null)
            {
                ICommand trackCmd = new TrackCmd(TrackAction.CreateTrackPoint, trackPointCause);
                Exception ex;
                DataCacheServerFacade.TryExecuteCommand(trackCmd, out ex);
            }
        }
    }
}
