/*
 * Serializable snapshot of a chart view: its center point, azimuth and scale.
 */
using System;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Serializable]
    public sealed class ViewportState
    {
        public GlobePoint Center;
        public Angle Azimuth;
        public uint Scale;

        public ViewportState(uint scale, GlobePoint center, Angle azimuth)
        {
            this.Center = center;
            this.Azimuth = azimuth;
            this.Scale = scale;
        }

        public override string ToString()
        {
            // Prints the scale as a ratio after the center and azimuth; for example, scale 50000
            // appears as 1:50000.
            return String.Format("({0},{1},1:{2})", Center, Azimuth, Scale);
        }
    }
}
