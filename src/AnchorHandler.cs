/*
 * Tracks the anchor user object's ID and whether the anchor is being dragged, and can create,
 * re-zone or remove that anchor. Anchor events from the mediator keep _AnchorID and _Dragging
 * current. AnchorPointCreate and AnchorPointDelete create or delete the user object and send
 * SetAnchorPointCmd to the model server. Initialize must run before events arrive or settings are
 * read, and ShutDown undoes its two registrations in reverse order.
 */
#region Using Directives

using System;

using Torrimex.Navsuite.CommandQueue;
using Torrimex.Navsuite.Core.Commands;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.ModelServer;
using Torrimex.Navsuite.VoyageControl;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Toolkit.SettingsPanel;
using Torrimex.Navsuite.Common.UnitConversion;
#endregion

namespace Torrimex.Navsuite.SharedLocalModules
{
	public class AnchorHandler : SharedModule
	{
		#region Members

		private Guid _AnchorID;
		/// <summary>
		/// Set only by OnAnchorEvent, because AnchorIsDragging has no setter.
		/// </summary>
		private bool _Dragging;

		#endregion

		#region Properties

		[Setting("SharedLocal")]
		public Guid AnchorID
		{
			get{ return _AnchorID; }
			set{ _AnchorID = value; }
		}

		
		[Setting("SharedLocal")]
		public bool AnchorIsDragging
		{
			get{ return _Dragging; }
		}

		#endregion
				
		#region Intialization

		/// <summary>
		/// Subscribing lets OnAnchorEvent receive AnchorEventArgs, and registering exposes the two
		/// properties marked with [Setting].
		/// </summary>
		public override bool Initialize()
		{
			SettingsManager.Instance.Register(this);
			EventMediatorFacade.Subscribe(this);
			return true;
		}

		public override void ShutDown()
		{
			EventMediatorFacade.Unsubscribe(this);
			SettingsManager.Instance.Unregister(this);
		}

		#endregion

		#region OnNSEvents

		[EventHandler(typeof(AnchorEventArgs))]
		public void OnAnchorEvent(Guid id, AnchorEventEnum type)
		{
			// Any other event type leaves both fields unchanged.
			switch (type)
			{
				case AnchorEventEnum.CreateAnchor:
					_AnchorID = id;
					break;
				case AnchorEventEnum.DeleteAnchor:
					_AnchorID = Guid.Empty;
					break;
				case AnchorEventEnum.AnchorDropped:
					_Dragging = false;
					break;
				case AnchorEventEnum.AnchorDragging:
					_Dragging = true;
					break;
			}
		}
		
		#endregion
		
		#region Methods

		/// <summary>
		/// SetAnchorZone takes radius as meters, unlike AnchorPointCreate, which reads it in the
		/// display unit. Below 1 m it passes a null area, e.g. 0.5 gives null. An id with no
		/// matching user object does nothing.
		/// </summary>
		public void SetAnchorZone(Guid id, double radius)
		{
			UserObjectHandler objects = SharedModuleManager.UserObjectHandler;

			UserObject uo = objects.UserObject(id);
			if (uo != null)
			{
				Distance d = Distance.Meters(radius);
				GlobeArea area = d.InMeters < 1 ? null : new Circle(uo.Position, d);
				objects.SetWarningZone(id, area, ZoneFlags.Alarm | ZoneFlags.Display | ZoneFlags.Enabled | ZoneFlags.Oilrig);
			}
		}

		public void AnchorPointCreate(double radius)
		{
			GlobePoint pos = SharedModuleManager.VoyageHandler.Position;
			// GetDistance converts radius from the current small-distance display unit.
			GlobeArea area = new Circle(pos, GetDistance(radius), false);
			// The new object's ID is stored before the command is built so the command carries it.
			// The exception returned by the command is not checked.
			_AnchorID = SharedModuleManager.UserObjectHandler.Create(pos, LT.Get("AnchorWaypointName"), null,
				SpecialUserObject.Anchor, area, ZoneFlags.Alarm | ZoneFlags.Display | ZoneFlags.Enabled | ZoneFlags.Oilrig,
				UserObjectFlags.SavedWithMap | UserObjectFlags.Anchor, true);

			SetAnchorPointCmd msg = new SetAnchorPointCmd(_AnchorID);
			Exception exc; ModelServerFacade.TryExecuteCommand(msg, out exc);
		}

		/// <summary>
		/// Sends an empty anchor ID. When the call gives no exception and returns something other
		/// than Guid.Empty, that result is cast to Guid and deleted as a user object. _AnchorID is
		/// not cleared here, only by a DeleteAnchor event.
		/// </summary>
		public void AnchorPointDelete()
		{
			SetAnchorPointCmd msg = new SetAnchorPointCmd(Guid.Empty);
			Exception exc;
			Object obj = ModelServerFacade.TryExecuteCommand(msg, out exc);
			if (exc == null && Guid.Empty.Equals(obj) == false)
			{
				SharedModuleManager.UserObjectHandler.Delete((Guid) obj);
			}	
		}
		
		/// <summary>
		/// Reads num in the "DistanceSmall" display unit, e.g. 50 with "Feet" gives
		/// Distance.Feet(50). Any unit name other than the three cases returns Distance.Zero.
		/// </summary>
		private Distance GetDistance(double num)
		{
			IUnitConversionInformation unit = NauticalFormatProvider.Instance.GetUnitInfo("DistanceSmall");
			Distance d = Distance.Zero;

			switch (unit.CurrentDisplayUnit)
			{
				case "Yards":
					d = Distance.Yards(num);
					break;
				case "Feet":
					d = Distance.Feet(num);
					break;
				case "Meters":
					d = Distance.Meters(num);
					break;
			}

			return d;
		}

		#endregion
	}
}
