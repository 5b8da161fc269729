/*
 * Chart layer that draws all AIS content, one frame at a time under a lock. Each frame flips an
 * animation flag and saves the graphics settings. It then draws range rings, guard zone and
 * simulation with no ship, and runs each filtered ship through the Gone, Lost, Dangerous, Active
 * chain and separately through the details drawer. Finally it restores the settings. The
 * constructor builds and links the drawers, and OnRemove disposes them.
 */
namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    using System;
    using Torrimex.Navsuite.Geo;
    using Torrimex.Navsuite.SharedUI;
    using Torrimex.Navsuite.UICanvas;
    using System.Collections.Generic;
    using Torrimex.Toolkit.Collections;

    public class AISShape : IShape
    {
        private Torrimex.Navsuite.UICanvas.Canvas _Canvas;
       
        /// <summary>
        /// The lock serialises frames, so one frame's flag flip and its save and restore pair do
        /// not interleave with another frame's.
        /// </summary>
        private void SelfDraw(IGlobeContext g)
        {
            IGraphicsSettings gfsState;
            lock (_Sync)
            {
                _AnimateFlag = !_AnimateFlag;
                gfsState = g.Save();
                _RangeRings.Draw(null, g, _AnimateFlag);
                _GZ.Draw(null, g, _AnimateFlag);
                _Simulate.Draw(null, g, _AnimateFlag);

                List<AISRemoteShipInfo> list = SharedModuleManager.AISHandler.GetFilteredDataList();
                // The filter always returns true, so every ship in the filtered list is drawn.
                DoActionPerItems<AISRemoteShipInfo>.Execute(list, (item)=>{ return true;},
                    (item) =>
                    {
                        // Only the head of the chain is called here; the lost, dangerous and
                        // active drawers are reached through Next.
                        _GoneShip.Draw(item, g, _AnimateFlag);
                        _Details.Draw(item, g, _AnimateFlag);
                    });
                g.Restore(gfsState);
            }
 
        }

        private AISDrawActiveSymbol _ActiveShip = null;
        private AISDrawDangerousSymbol _DangerousShip = null;
        private AISDrawDetailsSymbol _Details = null;
        private AISDrawGoneSymbol _GoneShip = null;
        private AISDrawLostSymbol _LostShip = null;
        private AISDrawRangeRingsSymbol _RangeRings = null;

        private AISDrawSimulateSymbol _Simulate = null;

        private AISDrawGZSymbol _GZ = null;

        public AISShape(Torrimex.Navsuite.UICanvas.Canvas canvas)
        {
            _Sync = new Object();

            _Canvas = canvas;
            _ActiveShip = new AISDrawActiveSymbol(_Canvas);
            _DangerousShip = new AISDrawDangerousSymbol(_Canvas);
            _LostShip = new AISDrawLostSymbol(_Canvas);
            _GoneShip = new AISDrawGoneSymbol(_Canvas);
            _RangeRings = new AISDrawRangeRingsSymbol(_Canvas);
            _Details = new AISDrawDetailsSymbol(_Canvas);
            _Simulate = new AISDrawSimulateSymbol(_Canvas);
            _GZ = new AISDrawGZSymbol(_Canvas);

            // Range rings, guard zone, simulation and details drawers have no successor and draw
            // only their own content.
            _RangeRings.Next = null;
            _GZ.Next = null;
            _Simulate.Next = null;
            _GoneShip.Next = _LostShip;
            _LostShip.Next = _DangerousShip;
            _DangerousShip.Next = _ActiveShip;
            _ActiveShip.Next = null;
            _Details.Next = null;
        }

        /// <summary>
        /// Draws nothing while AIS is disabled. Exceptions from drawing are dropped here.
        /// </summary>
        public void Draw(IGlobeContext g)
        {
            try
            {
                AISHandler ahandler = SharedModuleManager.AISHandler;
                if (ahandler.Enabled==false) return;
                SelfDraw(g);
            }
            catch
            {
                
            }
        }

        private bool _AnimateFlag;
        private object _Sync;

        /// <summary>
        /// Hit test delegated to the handler; true when the handler finds a ship at pos.
        /// </summary>
        public bool Contains(IGlobeContext g, GlobePoint pos)
        {
            AISHandler ahandler = SharedModuleManager.AISHandler;

            AISRemoteShipInfo item = null;
            item = ahandler.Find(g,pos);
            return item==null? false:true;
        }

        /// <summary>
        /// The layer has no label, and assignments are ignored.
        /// </summary>
        public string Label{get {return string.Empty;} set{} }

        public void Move(GlobePoint pos)
        {
            
        }

        private void DisposeSymbol(IAISDrawSymbol source)
        {
            if (source != null)
            {
                source.Dispose();
                source = null;
            }
        }
        /// <summary>
        /// Disposes every drawer, then drops the canvas and the lock object. Errors during disposal
        /// are swallowed.
        /// </summary>
        public void OnRemove()
        {
            try
            {
                DisposeSymbol(_ActiveShip);
                DisposeSymbol(_DangerousShip);
                DisposeSymbol(_Details);
                DisposeSymbol(_GoneShip);
                DisposeSymbol(_LostShip);
                DisposeSymbol(_RangeRings);
                DisposeSymbol(_GZ);
                DisposeSymbol(_Simulate);
                _Canvas = null;
               
                _Sync = null;
            }
            catch
            {
                
            }
        }
    }
}
