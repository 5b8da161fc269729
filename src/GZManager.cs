/*
 * Keeps two radar guard zones, indexed 0 and 1, and keeps their geometry in step with heading and
 * range updates that arrive through the event mediator. Heading changes rotate every zone by the
 * heading delta. Range changes reset any zone that no longer fits the new range. Callers can also
 * change a zone directly or switch it on or off. Every geometry change raises GZChangedEvent, and
 * on/off changes also raise GZStateChangedEvent.
 */
using System;
using System.Collections;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class GZManager : DisposableBase
    {
        /// <summary>
        /// Holds RadarGuardZone objects whose list position equals their Number, so the index
        /// checks below also check the zone number.
        /// </summary>
        [Disposable]
        private ArrayList _GZList;
        private Angle _Heading = Angle.Zero;
        /// <summary>
        /// Stays 0 until the first RangeChanged call, so GetDefault returns zones with zero inner
        /// and outer radii before then.
        /// </summary>
        private double _Range;

        public GZManager()
        {
            _Heading.InDeg = 0.0;
            _Heading.To360();
            _GZList = new ArrayList();

            //set up the defaults
            double range = 144000;
            // With range 144000, zone 0 spans 36000 to 64800 and is 60 wide, and zone 1 spans
            // 93600 to 122400 and is 45 wide.
            double inner = 0.25*range;
            double outer = 0.45*range;
            double bearing = _Heading.InDeg;
            double width = 60;
            _GZList.Add(new RadarGuardZone(0, inner, outer, bearing, width, true, 0));

            inner = 0.65*range;
            outer = 0.85*range;
            width = 45;
            _GZList.Add(new RadarGuardZone(1, inner, outer, bearing, width, true, 0));

            // Registering this object lets the mediator deliver heading and range events to the
            // attributed handlers, which is why Dispose must unsubscribe it.
            EventMediatorFacade.Subscribe(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventMediatorFacade.Unsubscribe(this);
            }
            base.Dispose(disposing);
        }

        private RadarGuardZone GetDefault(int number)
        {
            //set up the defaults
            double range = _Range;
            double bearing = _Heading.InDeg;

            // Any number other than 0 gets zone 1's geometry, and the zone is always returned
            // switched on.
            var inner = number == 0 ? 0.25*range : 0.65*range;
            var outer = number == 0 ? 0.45*range : 0.85*range;
            var width = number == 0 ? 60.0 : 45.0;
            return new RadarGuardZone(number, inner, outer, bearing, width, true, 0);
        }


        [EventHandler(typeof(HeadingChangedEventArgs))]
        private void HeadingChanged(Angle heading, BearingMode channel, bool calc)
        {
            // Moves each bearing by the new heading minus the old one; for example, going from 10
            // to 30 gives a delta of -20, so a bearing of 50 becomes 70.
            double delta = _Heading.InDeg - heading.InDeg;
            _Heading = heading;

            foreach (RadarGuardZone gz in _GZList)
            {
                gz.Bearing -= delta;
                OnGZChanged(new GZChangedEventArgs(gz.Number, gz.Inner, gz.Outer, gz.Bearing, gz.Width, gz.On));
            }
        }

        [EventHandler(typeof(LocalRangeEventArgs))]
        public void RangeChanged(double range)
        {
            _Range = range;

            //Rescale Guardzones if they are off the radarscreen
            foreach (RadarGuardZone gz in _GZList)
            {
                // A zone is reset when it reaches past the range or starts inside the inner tenth;
                // for example, with range 50000, zone 0's outer 64800 triggers a reset to 12500 to
                // 22500.
                if ((gz.Outer > range) ||
                    (gz.Inner < (0.1*range)))
                {
                    RadarGuardZone gZ = GetDefault(gz.Number);
                    // Changes only the zone's properties, not the list itself, so the enumeration
                    // stays valid. The default it applies also switches the zone on.
                    SetGuardZone(gZ.Number, gZ.Inner, gZ.Outer, gZ.Bearing, gZ.Width, gZ.On);
                }
            }
        }

        public delegate void GZChangedHandler(object sender, GZChangedEventArgs e);

        public delegate void GZStateChangedHandler(object sender, GZStateChangedEventArgs e);

        public GZChangedHandler GZChangedEvent;

        public GZStateChangedHandler GZStateChangedEvent;

        public RadarGuardZone GetGuardZone(int number)
        {
            // Only the upper bound is checked against the list count.
            if (_GZList.Count - 1 < number)
                throw new ArgumentException("GuardZone does not exists");

            return _GZList[number] as RadarGuardZone;
        }

        public void SetGuardZoneState(int number, bool on)
        {
            if (_GZList.Count - 1 < number)
                throw new ArgumentException("GuardZone does not exists");

            (_GZList[number] as RadarGuardZone).On = on;

            // reset guard zone to default position
            RadarGuardZone gZ = GetDefault(number);
            (_GZList[number] as RadarGuardZone).Inner = gZ.Inner;
            (_GZList[number] as RadarGuardZone).Outer = gZ.Outer;
            (_GZList[number] as RadarGuardZone).Bearing = gZ.Bearing;
            (_GZList[number] as RadarGuardZone).Width = gZ.Width;

            // reset guard zone on screen
            OnGZChanged(new GZChangedEventArgs(gZ.Number, gZ.Inner, gZ.Outer, gZ.Bearing, gZ.Width, on));

            // tell who ever is listening that the state has changed
            OnGZStateChanged(new GZStateChangedEventArgs(number, on));
        }

        public void SetGuardZone(int number, double inner, double outer, double bearing, double width, bool on)
        {
            if (_GZList.Count - 1 < number)
                throw new ArgumentException("GuardZone does not exists");

            // Nothing is changed or raised unless the slot holds a RadarGuardZone.
            if ((_GZList[number] as RadarGuardZone) != null)
            {
                (_GZList[number] as RadarGuardZone).Inner = inner;
                (_GZList[number] as RadarGuardZone).Outer = outer;
                (_GZList[number] as RadarGuardZone).Bearing = bearing;
                (_GZList[number] as RadarGuardZone).Width = width;
                (_GZList[number] as RadarGuardZone).On = on;
                OnGZChanged(new GZChangedEventArgs(number, inner, outer, bearing, width, on));
            }
        }

        protected void OnGZChanged(GZChangedEventArgs e)
        {
            // The delegate is a public field, so it may have no subscribers and is checked for
            // null before it is invoked.
            if (null != GZChangedEvent)
                GZChangedEvent(this, e);
        }

        protected void OnGZStateChanged(GZStateChangedEventArgs e)
        {
            if (null != GZStateChangedEvent)
                GZStateChangedEvent(this, e);
        }
    }
}
