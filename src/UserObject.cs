/*
 * Holds a chart object's data: an ID, text fields, measurements, a flag set, and a position shared
 * with an optional geometry and warning zones. Setting Position moves the geometry and each
 * warning zone to the same point, so they stay together as long as position changes go through
 * that setter. The flag properties and the OneOf, AllOf, Test, Set and Reset helpers all read or
 * modify the single _Flags field.
 */
using System;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class UserObject: IPosition
    {
        Guid _ID;
        string _Name;
        string _Notes;

        Depth _Depth;
        Temperature _WaterTemperature;
        bool _Warn;

        Torrimex.Navsuite.VoyageControl.UserObjectFlags _Flags;
        
        DateTime _TimeCreated;

        Torrimex.Navsuite.Geo.GlobePoint _Position;
        string _ImageID;
        byte _ColorID;
        IGeometry _Geometry;

        IGeometry[] _WarningZones;

        short _GRI;
        TDPair _TDPair;

        /// <summary>
        /// Starts with ColorID 1 because the setter rejects 0. Flags start at zero, so AutoDelete
        /// and Display are false, and TimeCreated keeps its default until set.
        /// </summary>
        internal UserObject(Guid id, GlobePoint pos)
        {
            _Position = pos;
            _ID = id;
            _ColorID = 1;
        }

        public Guid ID { get {return _ID;}}
        public string Name { get {return _Name;} set {_Name = value;}}
        public string Notes { get {return _Notes;} set {_Notes = value;}}

        public byte ColorID
        {
            get 
            {
                return _ColorID;
            }
            set 
            { 
                // Zero is rejected with ArgumentException; any value from 1 to 255 is accepted.
                if (value == 0) 
                    throw new ArgumentException();
                _ColorID = value; 
            }
        }

        public bool AutoDelete
        {
            get
            {
                return ((_Flags & Torrimex.Navsuite.VoyageControl.UserObjectFlags.AutoDelete) != 0);
            }
            set
            {
                // Only the AutoDelete bit changes; other flags are left as they are.
                if (value)
                    _Flags |= Torrimex.Navsuite.VoyageControl.UserObjectFlags.AutoDelete;
                else
                    _Flags &= ~Torrimex.Navsuite.VoyageControl.UserObjectFlags.AutoDelete;
            }
        }

        public bool Display
        {
            get
            {
                return ((_Flags & Torrimex.Navsuite.VoyageControl.UserObjectFlags.Display) != 0);
            }
            set
            {
                if (value)
                    _Flags |= Torrimex.Navsuite.VoyageControl.UserObjectFlags.Display;
                else
                    _Flags &= ~Torrimex.Navsuite.VoyageControl.UserObjectFlags.Display;
            }
        }

        public Depth Depth { get { return _Depth; } set { _Depth = value; } }
        public Temperature WaterTemperature { get { return _WaterTemperature; } set { _WaterTemperature = value; } }
        public bool Warn { get { return _Warn; } set { _Warn = value; } }

        public DateTime TimeCreated { get { return _TimeCreated; } set { _TimeCreated = value; } }
        public Torrimex.Navsuite.VoyageControl.UserObjectFlags Flags { get { return _Flags; } set { _Flags = value; } }

        public short GRI { get { return _GRI; } set { _GRI = value; } }
        public TDPair TDPair { get { return _TDPair; } set { _TDPair = value; } }

        /// <summary>
        /// True when any bit of mask is set; an empty mask always gives false.
        /// </summary>
        public bool OneOf(Torrimex.Navsuite.VoyageControl.UserObjectFlags mask)
        {
            return ((_Flags & mask) != 0);
        }

        /// <summary>
        /// True only when every bit of mask is set; an empty mask gives true.
        /// </summary>
        public bool AllOf(Torrimex.Navsuite.VoyageControl.UserObjectFlags mask)
        {
            return ((_Flags & mask) == mask);
        }

        /// <summary>
        /// Compares only the bits in mask with test. With mask = AutoDelete | Display and test =
        /// Display, it returns true only when Display is set and AutoDelete is clear.
        /// </summary>
        public bool Test(Torrimex.Navsuite.VoyageControl.UserObjectFlags mask, Torrimex.Navsuite.VoyageControl.UserObjectFlags test)
        {
            return ((_Flags & mask) == test);
        }

        public void Set(Torrimex.Navsuite.VoyageControl.UserObjectFlags flags)
        {
            _Flags |= flags;
        }

        public void Reset(Torrimex.Navsuite.VoyageControl.UserObjectFlags flags)
        {
            _Flags &= ~flags;
        }

        #region IPosition Members

        public IGeometry Geometry { get { return _Geometry; } set { _Geometry = value; } }

        public string ImageID
        {
            get
            {
                return _ImageID;
            }
            set
            {
                _ImageID = value;
            }
        }



        /// <summary>
        /// Returns and stores the array itself, so changes to its elements affect this object.
        /// Zones assigned here are not moved to Position until Position is next set.
        /// </summary>
        public Geo.IGeometry[] WarningZones
        {
            get
            {
                return _WarningZones;
            }
            set
            {
                _WarningZones = value;
            }
        }

        /// <summary>
        /// Reports the first zone's radius only when that zone is a Circle; a null or empty array,
        /// or a first zone that is not a circle, gives Distance.Zero.
        /// </summary>
        public Distance WarningZonesRadius
        {
            get
            {
                if ((_WarningZones != null) && (_WarningZones.Length > 0))
                {
                    Circle circ = _WarningZones[0] as Circle;
                    if (circ != null)
                        return circ.Radius;
                }

                return Distance.Zero;
            }
        }

        /// <summary>
        /// Builds the geometry from a descriptor string; this method does not assign Position to
        /// the new geometry.
        /// </summary>
        public void SetGeometry(string geometry)
        {
            _Geometry = new GeometryDescriptor(geometry).Create();
        }

        public void SetGeometry(IGeometry geometry)
        {
            _Geometry = geometry;
        }

        /// <summary>
        /// With no geometry, no point counts as inside.
        /// </summary>
        public bool Contains(GlobePoint pos)
        {
            if (_Geometry == null)
                return false;
            return _Geometry.Contains(pos);
        }

        #endregion

        #region IGeometry Members


        public GlobePoint Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value;
                // Geometry and warning zones are optional, hence the null checks before moving
                // them.
                if (_Geometry != null)
                    _Geometry.Position = value;
                if (_WarningZones != null)
                {
                    foreach (IGeometry g in _WarningZones)
                        g.Position = value;
                }
            }
        }

        #endregion
    }
}
