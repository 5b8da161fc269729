/*
 * Supplies a fixed, read-only set of chart display settings through the IChartSettings interface.
 * Each getter returns a hard-coded literal, enum member or static GlobePoint member, and each
 * setter calls ThrowException, so any assignment raises an ApplicationException and nothing is
 * stored. CopyTo passes this instance together with a caller-supplied target to
 * ChartSettings.CopyTo and returns that same target. A caller can therefore start from these
 * defaults by copying them into a writable settings object, then change the values there.
 */
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class DefaultSettings : IChartSettings
    {
        /// <summary>
        /// The class keeps no fields, so construction has nothing to set up; every value comes
        /// straight from a getter.
        /// </summary>
        public DefaultSettings()
        {
        }

        /// <summary>
        /// Returns the object it was given rather than a new one, so calls can be chained: new
        /// DefaultSettings().CopyTo(target) evaluates to target itself.
        /// </summary>
        public IChartSettings CopyTo(IChartSettings settings)
        {
            // This instance is the first argument and the target is the second; the copying itself
            // happens inside ChartSettings.CopyTo.
            ChartSettings.CopyTo(this, settings);
            return settings;
        }

        #region IChartSettings Members

        /// <summary>
        /// Each property in this region follows the same pattern: a constant getter and a setter
        /// that always throws. To change a default, edit the literal in the getter; making a
        /// property writable would need a backing field, because none exists.
        /// </summary>
        public bool SafeSoundings
        {
            get
            {
                return true;
            }
            set
            {
                // ThrowException never returns normally, so the value passed to the setter is
                // discarded and the property keeps reading true.
                ThrowException();
            }
        }

        public bool TwoShades
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShallowPattern
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool SafeContour
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        /// <summary>
        /// SafeContour reads true while SafeContourOnly reads false, so the defaults ask for the
        /// safety contour to be drawn alongside the other depth features rather than on its own.
        /// </summary>
        public bool SafeContourOnly
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }
	
        public bool LightsInfo
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool LightSectorsOn
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool LatLonGrid
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool Soundings
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShowMapBoundaries
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        /// <summary>
        /// The default scale is the double 20000. It is the same on every read because no field can
        /// hold a changed value.
        /// </summary>
        public double MapScale
        {
            get
            {
                return 20000;
            }
            set
            {
                ThrowException();
            }
        }

        /// <summary>
        /// The centre is read from the static GlobePoint.WaitemataHarbour member at each call, so
        /// it returns whatever that member yields at that moment.
        /// </summary>
        public GlobePoint Center
        {
            get
            {
                return GlobePoint.WaitemataHarbour;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShowBoat
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool GuardZone
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool PredictorLine
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        /// <summary>
        /// Enum-typed defaults such as VesselGraphics.Boat, Orientation.HeadUp,
        /// VesselOffsetEnum.Center and ChartDetail.Full are named members, so renaming or removing
        /// those members breaks this class at compile time.
        /// </summary>
        public VesselGraphics VesselGraphics
        {
            get
            {
                return VesselGraphics.Boat;
            }
            set
            {
                ThrowException();
            }
        }

        public Orientation Orientation
        {
            get
            {
                return Orientation.HeadUp;
            }
            set
            {
                ThrowException();
            }
        }

        public VesselOffsetEnum VesselOffset
        {
            get
            {
                return VesselOffsetEnum.Center;
            }
            set
            {
                ThrowException();
            }
        }

        public ChartDetail Detail
        {
            get
            {
                return ChartDetail.Full;
            }
            set
            {
                ThrowException();
            }
        }

        public bool RadarOverlay
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool PhotoOverlay
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool TideInfo
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShowMarpaTargets
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShowMarpaTargetData
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ObjectInfo
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        /// <summary>
        /// The radar opacity default is the integer 8. No range check exists here, because the
        /// setter rejects every value before any check could run.
        /// </summary>
        public int RadarOpacity
        {
            get
            {
                return 8;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShowCPA
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool TextImportant
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShowTrack
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool PortsMarinas
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ChartText
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool Terrain
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool TidesCurrents
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool RoadsPOI
        {
            get
            {
                return true;
            }
            set
            {
                ThrowException();
            }
        }

        public bool GMDSSAreas
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool SARStations
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        public bool ShowTargetHistory
        {
            get
            {
                return false;
            }
            set
            {
                ThrowException();
            }
        }

        /// <summary>
        /// ChartPalette.Normal is the last default in the region. Like the others, trying to set it
        /// throws.
        /// </summary>
        public ChartPalette ChartPalette
        {
            get
            {
                return ChartPalette.Normal;
            }
            set
            {
                ThrowException();
            }
        }

        #endregion

        /// <summary>
        /// All setters share this helper, so every rejected write fails with the same exception
        /// type and message. Callers can catch ApplicationException once to detect an attempt to
        /// modify these defaults.
        /// </summary>
        private void ThrowException()
        {
            throw new ApplicationException("Cannot change DefaultSettings");
        }

    }
}
