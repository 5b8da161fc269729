/*
 * Forwards chart-setting writes to a stored settings object picked by an ID. Each property setter
 * does one of three things: it publishes a change event and then updates and saves the stored
 * settings, it updates and saves with no event, or (for Center) it hands the value to a timed
 * sampler. The static Update method maps a property name string to the matching setter on any
 * IChartSettings, so the names the setters pass must match its case labels. Reading any property
 * throws, so the class only accepts writes, and Enabled can switch all forwarding off.
 */
using System;
using Torrimex.Navsuite.Fusion;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class ChartSettingsDispatcher: IChartSettings
    {
        /// <summary>
        /// Matches Save's parameter list; the array given to _SaveSampler.RequestExecute follows
        /// the same order, value first and property name second.
        /// </summary>
        private delegate void SaveCenter(Object val, string id);
        /// <summary>
        /// When false, Publish and Save return without doing anything, so setters have no effect;
        /// Center values still reach the sampler, but the Save it wraps checks this flag too.
        /// </summary>
        public bool Enabled = true;
        /// <summary>
        /// Key for the settings object held by SharedModuleManager.ChartHandler; the value
        /// "Ch.Unshared" also selects the local change event instead of the shared one.
        /// </summary>
        string _ID;

        /// <summary>
        /// Wraps Save with a 15-second interval; only the Center setter uses it.
        /// </summary>
        ActionSampler _SaveSampler;

        /// <summary>
        /// Applies one named value by unboxing val to the property's type. Unboxing needs the exact
        /// boxed type, so a boxed long for RadarOpacity throws InvalidCastException, and a null val
        /// for a bool property throws NullReferenceException.
        /// </summary>
        public static void Update(IChartSettings settings, string propertyName, object val)
        {
            switch (propertyName)
            {
                case "TidesCurrents":
                    settings.TidesCurrents = (bool)val;
                    break;
                case "Center":
                    settings.Center = (GlobePoint)val;
                    break;
                case "PhotoOverlay":
                    settings.PhotoOverlay = (bool)val;
                    break;
                // The key is MarpaTargets, not ShowMarpaTargets; the ShowMarpaTargets setter
                // publishes this same key.
                case "MarpaTargets":
                    settings.ShowMarpaTargets = (bool)val;
                    break;
                case "RadarOpacity":
                    settings.RadarOpacity = (Int32)val;
                    break;
                case "ShowCPA":
                    settings.ShowCPA = (bool)val;
                    break;
                case "TextImportant":
                    settings.TextImportant = (bool)val;
                    break;
                case "SafeSoundings":
                    settings.SafeSoundings = (bool)val;
                    break;
                case "MapScale":
                    settings.MapScale = (double)val;
                    break;
                case "Orientation":
                    settings.Orientation = (Orientation)val;
                    break;
                case "ShowBoat":
                    settings.ShowBoat = (bool)val;
                    break;
                case "VesselOffset":
                    settings.VesselOffset = (VesselOffsetEnum)val;
                    break;
                case "GuardZone":
                    settings.GuardZone = (bool)val;
                    break;
                case "PredictorLine":
                    settings.PredictorLine = (bool)val;
                    break;
                case "ShowTrack":
                    settings.ShowTrack = (bool)val;
                    break;
                case "VesselGraphics":
                    settings.VesselGraphics = (VesselGraphics)val;
                    break;
                case "Detail":
                    settings.Detail = (ChartDetail)val;
                    break;
                case "TideInfo":
                    settings.TideInfo = (bool)val;
                    break;
                case "TwoShades":
                    settings.TwoShades = (bool)val;
                    break;
                case "SafeContour":
                    settings.SafeContour = (bool)val;
                    break;
                case "SafeContourOnly":
                    settings.SafeContourOnly = (bool)val;
                    break;
                case "Soundings":
                    settings.Soundings = (bool)val;
                    break;
                case "ShowTargetHistory":
                    settings.ShowTargetHistory = (bool)val;
                    break;
                case "LightSectorsOn":
                    settings.LightSectorsOn = (bool)val;
                    break;
                case "LightsInfo":
                    settings.LightsInfo = (bool)val;
                    break;
                case "ChartText":
                    settings.ChartText = (bool)val;
                    break;
                case "ShowMapBoundaries":
                    settings.ShowMapBoundaries = (bool)val;
                    break;
                case "LatLonGrid":
                    settings.LatLonGrid = (bool)val;
                    break;
                case "RadarOverlay":
                    settings.RadarOverlay = (bool)val;
                    break;
                case "ObjectInfo":
                    settings.ObjectInfo = (bool)val;
                    break;
                case "Terrain":
                    settings.Terrain = (bool)val;
                    break;
                case "PortsMarinas":
                    settings.PortsMarinas = (bool)val;
                    break;
                case "SARStations":
                    settings.SARStations = (bool)val;
                    break;
                case "RoadsPOI":
                    settings.RoadsPOI = (bool)val;
                    break;
                case "GMDSSAreas":
                    settings.GMDSSAreas = (bool)val;
                    break;
                case "ShowMarpaTargetData":
                    settings.ShowMarpaTargetData = (bool)val;
                    break;
                case "ChartPalette":
                    settings.ChartPalette = (ChartPalette)val;
                    break;
                // Any name without a case lands here, so a new IChartSettings property needs both
                // a setter and a case with the same string.
                default:
                    throw new Exception("No handler for property + " + propertyName);
            }
        }

        /// <summary>
        /// Ties this dispatcher to one settings ID; each instance builds its own sampler.
        /// </summary>
        public ChartSettingsDispatcher(string chartSettingsID)
        {
            _ID = chartSettingsID;
            _SaveSampler = new ActionSampler(new SaveCenter(Save), TimeSpan.FromSeconds(15));
        }

        /// <summary>
        /// Calling this always throws ApplicationException; the dispatcher copies no settings.
        /// </summary>
        public IChartSettings CopyTo
         (IChartSettings settings)
        {
          throw new ApplicationException();
        }

        /// <summary>
        /// Publishes the change, then writes it into the stored settings for _ID and saves them.
        /// Its parameter order is value then name, the reverse of Update's.
        /// </summary>
        private void Publish(object val, string propertyName)
        {
            if (Enabled)
            {
                // Unshared charts send an event without an ID; every other ID is sent along with
                // the change.
                if (_ID == "Ch.Unshared")
                {
                    EventMediatorFacade.Publish(new LocalChartSettingChangedEventArgs(propertyName, val));
                }
                else
                {
                    EventMediatorFacade.Publish(new ChartSettingChangedEventArgs(_ID, propertyName, val));
                }
                // Update settings
                IChartSettings settings = SharedModuleManager.ChartHandler.Settings(_ID);
                Update(settings, propertyName, val);

                // A save follows each single change, so a burst of setter calls triggers one save
                // per call.
                SharedModuleManager.ChartHandler.SaveSettings(_ID);
            }
        }

        /// <summary>
        /// Does the same update and save as Publish but sends no event; MapScale, ShowBoat and,
        /// through the sampler, Center use it.
        /// </summary>
        private void Save(Object val, string propertyName)
        {
            if (Enabled)
            {
                // Update settings
                IChartSettings settings = SharedModuleManager.ChartHandler.Settings(_ID);
                Update(settings, propertyName, val);

                SharedModuleManager.ChartHandler.SaveSettings(_ID);
            }
        }


        /// <summary>
        /// Getters throw because the dispatcher holds no values; each setter boxes the value and
        /// passes the key that Update switches on.
        /// </summary>
        public bool TwoShades { get { throw  new ApplicationException();} set { Publish(value, "TwoShades"); } }
        public bool SafeSoundings { get { throw  new ApplicationException(); } set { Publish(value, "SafeSoundings"); } }
        public bool SafeContour { get { throw  new ApplicationException(); } set { Publish(value, "SafeContour"); } }
        public bool SafeContourOnly { get { throw new ApplicationException(); } set { Publish(value, "SafeContourOnly"); } }



        public bool LightsInfo { get { throw new ApplicationException(); } set { Publish(value, "LightsInfo"); } }
        public bool LightSectorsOn { get { throw new ApplicationException(); } set { Publish(value, "LightSectorsOn"); } }




        public bool LatLonGrid { get { throw new ApplicationException(); } set { Publish(value, "LatLonGrid"); } }

        public bool Soundings { get { throw new ApplicationException(); } set { Publish(value, "Soundings"); } }

        public bool ShowMapBoundaries { get { throw new ApplicationException(); } set { Publish(value, "ShowMapBoundaries"); } }

        /// <summary>
        /// MapScale is stored and saved without publishing a change event.
        /// </summary>
        public double MapScale { get { throw new ApplicationException(); } set { Save((object)value, "MapScale"); }}

        public Torrimex.Navsuite.Geo.GlobePoint Center
        {
            get { throw new ApplicationException(); }
            set
            {
                // Center writes go through the sampler instead of calling Save here; the array
                // order (value, name) must match Save's parameters.
                _SaveSampler.RequestExecute(new object[] {
                    value,"Center" });
                }
        }

        /// <summary>
        /// ShowBoat, like MapScale, skips the event.
        /// </summary>
        public bool ShowBoat { get { throw new ApplicationException(); } set { Save ((object)value, "ShowBoat"); } }

        public bool GuardZone { get { throw new ApplicationException(); } set { Publish(value, "GuardZone"); } }

        public bool PredictorLine { get { throw new ApplicationException(); } set { Publish(value, "PredictorLine"); } }



        public VesselGraphics VesselGraphics { get { throw new ApplicationException(); } set { Publish(value, "VesselGraphics"); } }

        public Orientation Orientation { get { throw new ApplicationException(); } set { Publish(value, "Orientation"); } }

        public VesselOffsetEnum VesselOffset { get { throw new ApplicationException(); } set { Publish(value, "VesselOffset"); } }


        public ChartDetail Detail { get { throw new ApplicationException(); } set { Publish(value, "Detail"); } }



        public bool RadarOverlay { get { throw new ApplicationException(); } set { Publish(value, "RadarOverlay"); } }

        public bool PhotoOverlay { get { throw new ApplicationException(); } set { Publish(value, "PhotoOverlay"); } }


        public bool TideInfo { get { throw new ApplicationException(); } set { Publish(value, "TideInfo"); } }




        /// <summary>
        /// Publishes under the key MarpaTargets, which Update maps back to ShowMarpaTargets.
        /// </summary>
        public bool ShowMarpaTargets { get { throw new ApplicationException(); } set { Publish(value, "MarpaTargets"); } }

        public bool ObjectInfo { get { throw new ApplicationException(); } set { Publish(value, "ObjectInfo"); } }

        /// <summary>
        /// Boxed as int, which is the exact type that Update's (Int32) cast expects.
        /// </summary>
        public int RadarOpacity { get { throw new ApplicationException(); } set { Publish(value, "RadarOpacity"); } }

        public bool ShowCPA { get { throw new ApplicationException(); } set { Publish(value, "ShowCPA"); } }

        public bool ShowTargetHistory { get { throw new ApplicationException(); } set { Publish(value, "ShowTargetHistory"); } }

        public bool TextImportant { get { throw new ApplicationException(); } set { Publish(value, "TextImportant"); } }

        public bool ShowTrack { get { throw new ApplicationException(); } set { Publish(value, "ShowTrack"); } }


        public bool ChartText { get { throw new ApplicationException(); } set { Publish(value, "ChartText"); } }

        public bool Terrain { get { throw new ApplicationException(); } set { Publish(value, "Terrain"); } }

        public bool TidesCurrents { get { throw new ApplicationException(); } set { Publish(value, "TidesCurrents"); } }

        public bool RoadsPOI { get { throw new ApplicationException(); } set { Publish(value, "RoadsPOI"); } }

        public bool PortsMarinas { get { throw new ApplicationException(); } set { Publish(value, "PortsMarinas"); } }

        public bool SARStations { get { throw new ApplicationException(); } set { Publish(value, "SARStations"); } }

        public bool GMDSSAreas { get { throw new ApplicationException(); } set { Publish(value, "GMDSSAreas"); } }

        public bool ShowMarpaTargetData { get { throw new ApplicationException(); } set { Publish(value, "ShowMarpaTargetData"); } }

        public ChartPalette ChartPalette { get { throw new ApplicationException(); } set { Publish(value, "ChartPalette"); } }
    }
}
