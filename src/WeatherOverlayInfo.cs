/*
 * Describes one weather overlay. Its name and palette visibility are fixed at construction, while
 * its status and palette-drawing switch may change later.
 */
using NavSdkContract;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class WeatherOverlayInfo
    {
        private string      _OverlayName;
        private WeatherCommon.WeatherOverlayStatus _OverlayStatus;
        private bool        _IsPaletteVisible;
        private bool        _IsPaletteDrawingEnabled;

        public WeatherOverlayInfo(string name, WeatherCommon.WeatherOverlayStatus status, bool isPaletteVisible)
        {
            _OverlayName = name;
            _OverlayStatus = status;
            _IsPaletteVisible = isPaletteVisible;
            // Drawing starts enabled whatever isPaletteVisible is, and the two flags stay
            // independent.
            _IsPaletteDrawingEnabled = true;       
        }

        public bool IsPaletteDrawingEnabled
        {
            get
            {
                return _IsPaletteDrawingEnabled;
            }
            set
            {
                _IsPaletteDrawingEnabled = value;
            }
        }
        
        /// <summary>
        /// Read-only, so a different overlay name needs a new instance.
        /// </summary>
        public string OverlayName
        {
            get
            {
                return _OverlayName;
            }
        }

        public WeatherCommon.WeatherOverlayStatus OverlayStatus
        {
            get
            {
                return _OverlayStatus;
            }
            set
            {
                _OverlayStatus = value;
            }
        }

        /// <summary>
        /// Read-only, unlike IsPaletteDrawingEnabled, which callers may toggle.
        /// </summary>
        public bool IsPaletteVisible
        {
            get
            {
                return _IsPaletteVisible;
            }
        }
    }
}
