/*
 * Declares a map view contract and a handler for a list of canvases. The view exposes its scale,
 * centre and azimuth, and SetView sets all three together. It also takes depth contours, units and
 * radii, and gives access to chart settings, event registration and redraw. The handler attaches
 * and detaches canvases from its list.
 */
using System.Collections.Generic;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.SharedLocalModules
{

    public interface IMapCanvas
    {
        Angle Azimuth { get; }
        GlobePoint Center { get; }
        double MapScale { get; }

        void SetView(double scale, GlobePoint center, Angle azimuth);

        string ViewName { get; }

        /// <summary>
        /// Holds an untyped object for the view's implementation, which callers must cast.
        /// </summary>
        object Implementation { get; set; }

        void RegisterEvents();

        void UnregisterEvents();

        IChartSettings Settings { get; }

        string SettingsID { get; set; }

        void CleanUp();

        void Redraw();

        void SetDepthUnits(DepthUnits units);

        void SetShallowContour(Depth depth);

        void SetSafetyContour(Depth depth);

        void SetDeepContour(Depth depth);

        void SetAngleDelay(Angle angle);

        void SetCenterRadius(double pct);

        void SetLookAheadRadius(double pct);

        void ClearNavObjects();

        IViewHandler ViewHandler { get; }

        /// <summary>
        /// Gets Boolean to determine if to show active train trackpoints
        /// </summary>
        bool ShowTrackPoints { get; }
    }

    public interface ILayerCanvasHandler
    {
        List<Canvas> CanvasList { get; }
        void AttachCanvas(Canvas canvas);
        void DetachCanvas(Canvas canvas);
    }
}
