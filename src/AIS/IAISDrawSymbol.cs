using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    // Summary description for AISDrawSymbol.
    
    interface IAISDrawSymbol
    {
        void Draw(AISRemoteShipInfo source, IGlobeContext g, bool animate);
        // The animation can be disabled or enabled on all symbols in the list
        bool AnimationEnabled { get; set; }

        Canvas Canvas { get; set; }
        /// <summary>
        /// Declared directly rather than through IDisposable, so a using statement cannot take this
        /// interface.
        /// </summary>
        void Dispose();
        IAISDrawSymbol Next { get; set; }
    }
}
