/*
 * Keeps a local cache of user objects keyed by Guid, filled from the model server through
 * LoadUserObjectCmd and updated by the mediator event handlers in this class. Edits such as
 * create, move, rename, icon, notes, zones, flags and delete are sent as UserObjectCmd chains to
 * ModelServerFacade; none of these senders writes to the cache itself. The cache changes when
 * Create, Update, Show or warning events arrive, when RetrieveUserObjects runs, or when entries
 * are removed locally. Local events published here tell shape listeners to add, remove, update or
 * begin and end editing. Initialize creates the table and must run before any cache access;
 * ShutDown sets it to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Common.Enumerations;
using Torrimex.Navsuite.Core;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.UserObjects;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Toolkit.SettingsPanel;

namespace Torrimex.Navsuite.SharedLocalModules
{
	public class UserObjectHandler : SharedModule
	{
		/// <summary>
		/// Dictionary with User Object ID's as key.
		/// </summary>
		private Hashtable _UserObjects;
		/// <summary>
		/// Holds the last value assigned through the WaypointsToGenerate setting.
		/// </summary>
		private int _WaypointsToGenerate;

		/// <summary>
		/// Reads only the cache and never contacts the server; returns null when the id is not
		/// cached.
		/// </summary>
		public UserObject UserObject(Guid id)
		{
			return (UserObject)_UserObjects[id];
		}

		/// <summary>
		/// Resolves a route point by its WaypointID when one is set. An unlinked point on a
		/// temporary route falls back to an exact position match. Any other case returns null.
		/// </summary>
		public UserObject UserObject(RoutePoint rp)
		{
			if (rp == null)
				return null;

			if (rp.WaypointID == Guid.Empty)
			{
				if (rp.Route.IsTemporary)
				{
					// On a temporary route, a route point shares its position
					// with the associated User Object
					GlobePoint pos = rp.Position;
					// Linear scan over the whole cache, returning the first match in Hashtable
					// enumeration order.
					foreach (UserObject uo in _UserObjects.Values)
					{
						if (uo.Position.ExactlyEquals(pos))
							return uo;
					}
				}
				return null;
			}

			return UserObject(rp.WaypointID);
		}

		#region Settings

		[Setting(@"Routes/Wpts")]
		[Obfuscation(Feature = "renaming")]
		public bool GetUserObjectsInArea
		{
			// The assigned value is ignored: any assignment triggers a retrieval around the
			// current selection.
			set
			{
				SelectionHandler selHand = SharedModuleManager.SelectionHandler;
				
				// show User Objects within the search area radius
				Circle geometry = new Circle(selHand.SelectedPosition, selHand.SearchAreaRadius);
				// forDisplay false means these objects are loaded into the cache without being
				// marked for display.
				RetrieveUserObjects(geometry, false);
			}
		}

		[Obfuscation(Feature = "renaming")]
		[Setting(@"Routes/Wpts")]
		public bool ShowAllCachedUserObjects
		{
			set { ShowCachedUserObjects(null); }
		}

		public void ShowCachedUserObjects(string chartSettingsID)
		{
			// Includes hidden objects as well as displayed ones; the ids are published together in
			// a single multi-object Add event.
			Guid[] ids = GetCachedUserObjectIDs();

			EventMediatorFacade.Publish(new LocalMultiUserObjectEventArgs(ids, LocalUserObjectEventTypeEnum.Add, chartSettingsID));
		}

		/// <summary>
		/// Returns IDs of cached user objects that are to be displayed.
		/// </summary>
		public IEnumerable<Guid> GetDisplayedUserObjectIDs()
		{
			// Because this is an iterator, the snapshot is taken on the first MoveNext, not when
			// the method is called.
			Guid[] ids = GetCachedUserObjectIDs();

			foreach (Guid id in ids)
			{
				UserObject uo = UserObject(id);
				// The id comes from the cache snapshot, so the lookup finds the object unless it
				// was removed between yields.
				if (uo.Display == false)
					continue;
				yield return uo.ID;
			}
		}
		#endregion


		[Setting(@"Routes/Wpts")]
		[Obfuscation(Feature = "renaming")]
		public int WaypointsToGenerate
		{
			get { return _WaypointsToGenerate; }
			set
			{
				// Stored before generation, so the getter reports the requested count even if the
				// command fails.
				_WaypointsToGenerate = value;
				GeneratePoints(value);
			}
		}

		public void RefreshCache()
		{
			// Create a new cache
			_UserObjects = new Hashtable();
			// Passes SharedWithAll as both mask and flags, and marks the loaded objects for
			// display.
			RetrieveUserObjects(UserObjectFlags.SharedWithAll, UserObjectFlags.SharedWithAll, true);

			// Published after the cache is refilled so shape listeners read the new contents.
			EventMediatorFacade.Publish(new LocalRefreshUserObjectShapes());
		}

		/// <summary>
		/// Handles the NavsuiteEvents.
		/// </summary>
		[EventHandler(typeof(UserObjectEventArgs), true)]
		public void OnUserObjectEvent(Guid id, NavObjectEventType e, params object[] details)
		{
			// Only the Show and Hide branches set this; other events publish null.
			string layerSettingsID = null;

			SelectionHandler selHand = SharedModuleManager.SelectionHandler;

			switch (e)
			{
				case (NavObjectEventType.Create):
					// Loads before publishing Add so listeners can read the object from the cache.
					RetrieveUserObjects(id, true);
					EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.Add, null));
					break;

				case (NavObjectEventType.Delete):
					// Deselects the object, publishes Delete and removes it from the cache before
					// the route points are unlinked.
					DeleteUserObjectLocally(id);
                    
                    // details are an array of (RouteID, RPID)
                    SWaypointRef[] wpRefs = (SWaypointRef[])details;
                    // Keys are route point IDs and the table is used as a set.
                    Hashtable shapesToUnlink = new Hashtable();
                    
                    object dummyObject = new object();
                    
                    // unlink route points to non existent user object
                    for (int i = 0; i < wpRefs.Length; ++i)
                    {
                        // Routes that RouteHandler cannot supply are skipped.
                        Route route =  SharedModuleManager.RouteHandler.Route(wpRefs[i].RouteID);
                        if (route == null)
                            continue;

                        Guid id2unlink = wpRefs[i].RoutePointID;
                        RoutePoint rp = route.Point(id2unlink);
                        
                        if (rp == null)
                            continue;
                        
                        // Clearing the link means UserObject(RoutePoint) no longer finds this
                        // object by id.
                        rp.WaypointID = Guid.Empty;

                        // don't use object as this would conflict if there
                        // was a route shape and route point with the same id
                        shapesToUnlink[id2unlink] = dummyObject;
                    }
                    // Published even when no route point was unlinked.
                    EventMediatorFacade.Publish(new UnlinkRoutePointShapeEventArgs(shapesToUnlink));
					break;

				case (NavObjectEventType.UserEvent):
					// details[0] is a bool: true begins an edit, false ends it.
					bool starting = (bool)details[0];
					if (starting)
					{
						// Edited is set before BeginEdit is published. On end, EndEdit is
						// published before Edited is cleared, so handlers still see the edited id.
						selHand.Edited = id;
						EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.BeginEdit, null));
					}
					else
					{
						EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.EndEdit, null));
						// Stop editing
						selHand.Edited = Guid.Empty;
						selHand.EditedBy = null;
					}
					break;

				case (NavObjectEventType.Update):
					// Only objects already in the cache are reloaded, with forDisplay false.
					// Updates for uncached ids publish nothing.
					bool changed = RefreshUserObject(id);
					if (changed)
					{
						EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.Update, null));
					}
					break;

				case (NavObjectEventType.Select):
					// The user object id goes in the third argument; the first two are empty.
					selHand.Select(Guid.Empty, Guid.Empty, id);
					break;

				case (NavObjectEventType.Show):
					// Loads for display only when missing; an already cached object is not
					// reloaded.
					if (!_UserObjects.ContainsKey(id))
						RetrieveUserObjects(id, true);
					// An optional layer settings id may come as the first detail.
					layerSettingsID = (details == null || details.Length <= 0) ? null : (string)details[0];
					EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.Add, layerSettingsID));
					break;

				case (NavObjectEventType.Hide):
					// Hiding an uncached object publishes nothing. A hidden object stays in the
					// cache.
					if (_UserObjects.ContainsKey(id))
					{
						layerSettingsID = (details.Length > 0) ? (string)details[0] : null;

						EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.Remove, layerSettingsID));
					}
					break;
			}
		}

		/// <summary>
		/// Always builds a new instance, replacing any entry with the same id. References held
		/// elsewhere keep the old instance.
		/// </summary>
		private void CacheUserObject(SUserObject sobj)
		{
			UserObject u = new UserObject(sobj.ID, sobj.Position);
			u.Name = sobj.Name;
            u.Notes = sobj.Notes;
			u.ImageID = sobj.ImageID;
			u.ColorID = sobj.ColorID;

			// Geometry is assigned only when a descriptor was sent.
			if (sobj.GeometryDescriptor != null)
				u.Geometry = new GeometryDescriptor(sobj.GeometryDescriptor).Create();

			if (sobj.WarningZonesDescriptor != null)
			{
				u.WarningZones = new GeometryDescriptor(sobj.WarningZonesDescriptor).CreateMulti();
				// Sets the starting warning state from the current vessel position. This can only
				// set Warn to true, never false.
				CheckWarn(u);
			}

			u.Depth = sobj.Depth;
			u.WaterTemperature = sobj.WaterTemperature;

			u.Flags = sobj.Flags;
			u.TimeCreated = sobj.TimeCreated;
			u.GRI = sobj.GRI;
			u.TDPair = sobj.TDPair;

			// Indexer assignment adds a new entry or overwrites an existing one.
			_UserObjects[u.ID] = u;
		}

		public void UncacheHiddenUserObjects()
		{
			Guid[] ids = GetCachedUserObjectIDs();
			SelectionHandler selHand = SharedModuleManager.SelectionHandler;
			// Iterates a snapshot of the keys because removing entries while enumerating the
			// Hashtable itself would throw.
			for (int i = 0; i < ids.Length; i++)
			{
				Guid id = ids[i];
				UserObject u = UserObject(id);
				if (u != null && u.Display == false)
				{
					_UserObjects.Remove(id);
					if (selHand.SelectedWaypoint == id)
					{
						// deselect
						selHand.SelectedWaypoint = Guid.Empty;
					}
				}
			}
		}

		private void CheckWarn(UserObject uo)
		{
			IGlobeCalc gc = GlobeCalc.Instance(0);
			// Distance is compared in nautical miles. Example: an object 0.4 NM from the vessel
			// with a 0.5 NM radius gets Warn true; at 0.6 NM Warn is left unchanged.
			double dist = gc.Length(uo.Position, SharedModuleManager.VoyageHandler.Position).InNM;
			if (dist < uo.WarningZonesRadius.InNM)
				uo.Warn = true;
		}

		[EventHandler(typeof(WarningZoneBorderCrossedEventArgs), true)]
		public void OnWarningZoneEvent(Guid guid, ZoneFlags flags)
		{
			// The as cast yields null when the guid is not cached.
			UserObject uo = _UserObjects[guid] as UserObject;

			// Either flag is enough, because HasFlags tests for any common bit.
			if (HasFlags(flags, ZoneFlags.ZoneCrossed | ZoneFlags.VesselWithinZone))
			{
				if (uo == null)
				{
					// An uncached object is loaded for display. Its Warn then comes from CheckWarn
					// during caching, not from the assignment below.
					RetrieveUserObjects(guid, true);
					uo = (UserObject)_UserObjects[guid];
					if (uo == null)
						return;
				}
				else
				{
					uo.Warn = true;
				}
				// Update is published both for a freshly loaded object and for an existing one.
				EventMediatorFacade.Publish(new LocalUserObjectEventArgs(uo.ID, LocalUserObjectEventTypeEnum.Update, null));
			}
			else if ((uo != null) && HasFlags(flags, ZoneFlags.WarningOff))
			{
				// WarningOff is only honoured when neither crossing flag is set, and it publishes
				// no event.
				uo.Warn = false;
			}
		}

		private bool HasFlags(ZoneFlags flags, ZoneFlags test)
		{
			// True when any bit of test is present. Example: flags = VesselWithinZone and test =
			// ZoneCrossed | VesselWithinZone gives a nonzero AND, so the result is true.
			return ((flags & test) != 0);
		}

		internal void DeleteUserObjectLocally(Guid id)
		{
			SelectionHandler selHand = SharedModuleManager.SelectionHandler;
			if (selHand.SelectedWaypoint == id)
				selHand.Deselect();

			// Clears the edit state so the selection handler does not keep pointing at a removed
			// object.
			if (selHand.Edited == id)
			{
				selHand.Edited = Guid.Empty;
				selHand.EditedBy = null;
			}

			// Delete is published before removal so listeners can still read the object from the
			// cache.
			EventMediatorFacade.Publish(new LocalUserObjectEventArgs(id, LocalUserObjectEventTypeEnum.Delete, null));
			_UserObjects.Remove(id);
		}

		/// <summary>
		/// Returns the new id, or Guid.Empty when the server reports a duplicate position or a
		/// non-null result.
		/// </summary>
		public Guid Create(GlobePoint pos, string name, string notes, SpecialUserObject objectType, GlobeArea warningZone, ZoneFlags zoneFlags, UserObjectFlags uoFlags, bool recordData)
		{
			 return InternalCreate(UserObjectAction.Create, pos, name, notes, objectType, null, warningZone, zoneFlags, uoFlags, recordData);
		}

		public Guid Import(GlobePoint pos, string name, string notes, string imageID, GlobeArea warningZone, ZoneFlags zoneFlags, UserObjectFlags uoFlags, bool recordData)
		{
			// Imports always use the Message type, so imageID becomes the icon.
			return InternalCreate(UserObjectAction.Import, pos, name, notes, SpecialUserObject.Message, imageID, warningZone, zoneFlags, uoFlags, recordData);
		}

		private Guid InternalCreate(UserObjectAction action, GlobePoint pos, string name, string notes, SpecialUserObject objectType, string imageID, GlobeArea warningZone, ZoneFlags zoneFlags, UserObjectFlags uoFlags, bool recordData)
		{
			try
			{
				// The id is generated locally and sent with the command, so the caller learns it
				// without a server reply.
				Guid id = Guid.NewGuid();

				// Execute a multi-command
				UserObjectCmd cmd = new UserObjectCmd(
					action,
					id,
					pos, uoFlags, recordData, name);

				// Each Next call chains another action onto the same command, and the chain is
				// executed as one command.
				cmd.Next(UserObjectAction.SetNotes, notes);

				// Waypoint defaults apply to any object type without a case below.
				string icon = GlobalProperties.Instance.ChartingDefaultWaypointIcon.IconID;
				byte colorID = GlobalProperties.Instance.ChartingDefaultWaypointIcon.ColorID;

				switch (objectType)
				{
				case SpecialUserObject.EventMark:
					icon = GlobalProperties.Instance.ChartingDefaultEventMarkIcon.IconID;
					colorID = GlobalProperties.Instance.ChartingDefaultEventMarkIcon.ColorID;
					break;
				case SpecialUserObject.MOB:
					// MOB and Anchor use fixed icon ids instead of configured ones.
					icon = "MOB";
					colorID = GlobalProperties.Instance.ChartingDefaultEventMarkIcon.ColorID;
					break;
				case SpecialUserObject.AnchorPosition:
					icon = "Anchor";
					// color ID is left at default value
					break;
				case SpecialUserObject.Message:
					icon = imageID;
					// color ID is left at default value
					break;
				}

				cmd.Next(UserObjectAction.SetIcon, icon);
				cmd.Next(UserObjectAction.SetColor, colorID);

				if (warningZone != null)
					cmd.Next(UserObjectAction.SetWarningZone, warningZone.Descriptor, zoneFlags);

				Exception exc;
				// Failures are reported through exc rather than thrown.
				object result = ModelServerFacade.TryExecuteCommand(cmd, out exc);

				// Rethrowing lets a duplicate-position failure reach the catch below; any other
				// exception propagates to the caller.
				if (exc != null)
					throw exc;

				// A non-null result counts as failure and yields Guid.Empty.
				return (result == null) ? id : Guid.Empty;
			}
			catch (DuplicateUserObjectPositionException)
			{
				return Guid.Empty;
			}
		}

		/// <summary>
		/// mask selects which bits change and flags gives their new values. Errors from the server
		/// are discarded.
		/// </summary>
		public void SaveFlags(Guid id, UserObjectFlags mask, UserObjectFlags flags)
		{
			UserObjectCmd cmd = new UserObjectCmd(
				UserObjectAction.SetFlags,
				id,
				mask, flags);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		/// <summary>
		/// Retrieves some user objects from model server.
		/// </summary>
		/// <param name="key">Can be a UserObjectFlags, Guid, UserObjectFlags[] , Guid[], GlobeArea</param>
		/// <param name="forDisplay">the user object's Display property is set to this value.</param>
		public void RetrieveUserObjects(object key, bool forDisplay)
		{
			// Only null, GlobeArea, Guid, Guid[] or UserObjectFlags[] keys are accepted; anything
			// else throws ArgumentException.
			if (key == null || key is GlobeArea || key is Guid || key is Guid[] || key is UserObjectFlags[])
			{
				ICommand cmd = new LoadUserObjectCmd(key, forDisplay);
				Exception exc;

				object result = ModelServerFacade.TryExecuteCommand(cmd, out exc);

				// A failed call leaves the cache untouched. Returned objects are merged in, and no
				// existing entries are removed.
				if (result != null && exc == null)
				{
					// Cache the user objects
					SUserObject[] uobjs = (SUserObject[])result;
					foreach (SUserObject sobj in uobjs)
					{
						CacheUserObject(sobj);
					}
				}
			}
			else
				throw new ArgumentException();
		}

		public void RetrieveUserObjects(UserObjectFlags mask, UserObjectFlags flags, bool forDisplay)
		{
			// Packs the pair as a two-element array, mask first, which the general overload
			// accepts.
			RetrieveUserObjects(new UserObjectFlags[] { mask, flags }, forDisplay);
		}

		/// <summary>
		/// Receives from service new values of key
		/// </summary>
		public bool RefreshUserObject(Guid key)
		{
			// Returns false without contacting the server when the key is not cached.
			if (_UserObjects.ContainsKey(key))
			{
				RetrieveUserObjects(key, false);
				return true;
			}
			return false;
		}

		public void Delete(Guid id)
		{
			// Only sends the command; the cache entry stays until DeleteUserObjectLocally runs.
			ICommand cmd = new UserObjectCmd(UserObjectAction.Delete, id);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void Show(Guid id, string settingsID)
		{
			// Configure with true shows the object for the given settings id; Hide sends false.
			ICommand cmd = new UserObjectCmd(UserObjectAction.Configure, id, true, settingsID);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void Hide(Guid id, string settingsID)
		{
			ICommand cmd = new UserObjectCmd(UserObjectAction.Configure, id, false, settingsID);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void Move(Guid id, GlobePoint pos)
		{
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.Move, id, pos);

			// Requires the object to be cached. Its geometry is moved along with the position so
			// both stay aligned on the server.
			UserObject uo = UserObject(id);
			IGeometry geo = uo.Geometry;
			if (geo != null)
			{
				// Mutates the cached geometry instance directly, before the command is executed.
				geo.Position = pos;
				cmd.Next(UserObjectAction.SetGeometry, geo.Descriptor);
			}

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void Move(Guid id, TDPair tds)
		{
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.Move, id, tds);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public RenamingResult Rename(Guid id, string name)
		{
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.Rename, id, name);
			// The edit methods that chain SetFlags with mask Unmodified and value None clear the
			// Unmodified flag.
			cmd.Next(UserObjectAction.SetFlags, UserObjectFlags.Unmodified, UserObjectFlags.None);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);

			if (exc == null)
				return RenamingResult.OK;

			// Only a duplicate name is reported separately; every other failure maps to
			// CannotRename.
			if (exc is DuplicateWRTNameException)
				return RenamingResult.DuplicateName;

			return RenamingResult.CannotRename;
		}

		public void SetNotes(Guid id, string notes)
		{
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.SetNotes, id, notes);
			cmd.Next(UserObjectAction.SetFlags, UserObjectFlags.Unmodified, UserObjectFlags.None);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void SetImage(Guid id, string imageID, int colorID)
		{
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.SetIcon, id, imageID);
			// The int color is narrowed to a byte, so for example 256 becomes 0.
			cmd.Next(UserObjectAction.SetColor, (byte)colorID);
			cmd.Next(UserObjectAction.SetFlags, UserObjectFlags.Unmodified, UserObjectFlags.None);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void SetGeometry(Guid id, IGeometry geo)
		{
			// A null geometry sends a null descriptor.
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.SetGeometry, id, geo == null ? null : geo.Descriptor);
			cmd.Next(UserObjectAction.SetFlags, UserObjectFlags.Unmodified, UserObjectFlags.None);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void SetWarningZone(Guid id, GlobeArea zone, ZoneFlags zoneFlags)
		{
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.SetWarningZone, id, zone == null ? null : zone.Descriptor, zoneFlags);
			cmd.Next(UserObjectAction.SetFlags, UserObjectFlags.Unmodified, UserObjectFlags.None);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void SetMeasurements(Guid id, Depth depth, Temperature water)
		{
			UserObjectCmd cmd = new UserObjectCmd(UserObjectAction.SetDepth, id, depth);
			cmd.Next(UserObjectAction.SetWaterTemp, water);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public void MOB(GlobePoint pos)
		{
			// Order: configuration check, deselect, track point, mode menu, abort any active
			// voyage, create the MOB object, then the temporary route.
			EventMediatorFacade.Publish(new ApplicationManagementEventArgs(AppManagementEvent.CheckIfMobConfigured));

			// deselect any selected waypoint
			SharedModuleManager.SelectionHandler.Deselect();
			
			RouteHandler routeHandler = SharedModuleManager.RouteHandler;
			VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;

			// Create a trackpoint to make sure that the current position (on MOB route)
			// is recorded for posterity!
			SharedModuleManager.TrackHandler.CreateTrackPoint(TrackPointCause.MOB);

			// Sets the mode menu so that the status bar reflects the switch to "MOB"
			SharedModuleManager.UIModeHandler.SetMenuModeAndNotify();

			// If already there's an associated route, abort it!
			if (voyageHandler.HasActiveRoute)
				voyageHandler.AbortVoyage();

			// The generated name is used as the MOB object's name.
			string name = routeHandler.GenerateName("_PrefixMOB");

			Guid id = Create(
				pos,
				name,
				/* no notes */ null,
				SpecialUserObject.MOB,
				/* no warning zone*/ null,
				ZoneFlags.None,
				// Flags:
				UserObjectFlags.SharedWithAll | UserObjectFlags.HideIfPossible | UserObjectFlags.Locked | UserObjectFlags.Temporary,
				/* recordData */ true
				);

			// The temporary route is created only when Create succeeded.
			if (id != Guid.Empty)
				routeHandler.CreateTempRoute(id, true);
		}

		public void SaveEventMark()
		{
			// Create a trackpoint to make sure that the current position
			// is recorded.
			SharedModuleManager.TrackHandler.CreateTrackPoint(TrackPointCause.EventMark);

			// The mark is placed at the current vessel position. The id returned by Create is
			// discarded.
			GlobePoint pos = SharedModuleManager.VoyageHandler.Position;
			string name = SharedModuleManager.RouteHandler.GenerateName("_PrefixEvent");

			Create(
				pos,
				name,
				/* no notes */ null,
				SpecialUserObject.EventMark,
				/* no warning zone*/ null,
				ZoneFlags.None,
				// Flags:
				UserObjectFlags.SharedWithAll,
				/* recordData */ true
				);
		}

		public void GeneratePoints(int count)
		{
			// Generates objects centred on the currently selected position.
			ICommand cmd = new GenerateUserObjectsCmd(SharedModuleManager.SelectionHandler.SelectedPosition, count);

			Exception exc;
			ModelServerFacade.TryExecuteCommand(cmd, out exc);
		}

		public Guid[] GetCachedUserObjectIDs()
		{
			// The table is null before Initialize and after ShutDown.
			if (_UserObjects == null)
				return null;

			int count = _UserObjects.Count;

			Guid[] ids = new Guid[count];

			int i = 0;

			// Keys are copied into an array so callers can modify the cache while walking the ids.
			foreach (Guid id in _UserObjects.Keys)
			{
				ids[i++] = id;
			}

			return ids;
		}


		#region ISharedLocalModule Members

		public override bool Initialize()
		{
			_UserObjects = new Hashtable();
			// Subscribes this instance's EventHandler-attributed methods to the mediator.
			EventMediatorFacade.Subscribe(this, true);

			// Registration lets SettingsManager call the Setting-attributed property setters.
			SettingsManager.Instance.Register(this);
			return true;
		}

		public override void ShutDown()
		{
			SettingsManager.Instance.Unregister(this);
			EventMediatorFacade.Unsubscribe(this);
			_UserObjects = null;
		}

		public override void HandleMasterStartingLocally()
		{
		}
		public override void HandleMasterAvailable()
		{
		}
		public override void HandleMasterUnavailable()
		{
			// Empties the table but keeps it, unlike ShutDown, so later calls still find a cache.
			_UserObjects.Clear();
		}

		#endregion

		public Guid FindExact(GlobePoint pos)
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
