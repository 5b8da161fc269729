using System;
using System.Collections.Generic;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// An item passes only if every link returns true, and the first false stops the chain.
    /// </summary>
    public class AbstractAISFilter : IFilter<AISRemoteShipInfo>
    {
        protected IFilter<AISRemoteShipInfo> _Next = null;

        #region IFilter Members

        /// <summary>
        /// Link to the next filter in the chain
        /// </summary>
        /// <param name="next"></param>
        public void NextFilter(IFilter<AISRemoteShipInfo> next)
        {
            this._Next = next;
        }

        /// <summary>
        /// The implemented filter business logic
        /// </summary>
        /// <param name="item">The item being filtered</param>
        /// 
        protected virtual bool DoFilter(AISRemoteShipInfo item)
        {
            return true;
        }


        /// <summary>
        /// Code to check the filer and then dochain to next filter in the chain
        /// </summary>
        /// <param name="item">The item that is being filtered</param>
        /// <returns></returns>
        public bool Filter(AISRemoteShipInfo item)
        {
            // The next filter runs only after this one accepts, so put cheap or strict filters
            // first.
            if (DoFilter(item))
            {
                if (this._Next != null)
                    return this._Next.Filter(item);
                return true;
            }
            return false;
        }

        #endregion


    }

    /// <summary>
    /// Specific filter class to remove ships whose mmsi is the same as our own
    /// </summary>
    public class AISFilterMMSI : AbstractAISFilter
    {
        protected override bool DoFilter(AISRemoteShipInfo item)
        {
            if (String.IsNullOrEmpty(item.ID) == false)
            {
                uint mmsi;
                if (uint.TryParse(item.ID, out mmsi))
                {
                    // The ID is compared numerically with own MMSI, so leading zeros still match.
                    // Empty or non-numeric IDs pass.
                    if (mmsi == Torrimex.Navsuite.SetupProperties.GlobalProperties.Instance.AISMMSI)
                    {
                        //Returning false here ensures the GUI ignores this target
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Specific filter class to remove ships by dangerous only
    /// </summary>
    public class AISFilterDangerousOnly : AbstractAISFilter
    {
        protected override bool DoFilter(AISRemoteShipInfo item)
        {
            if(SharedModuleManager.AISHandler.DangerousOnly)
                return item.CurrentState.IsDangerous;
            return true;
        }
    }

    /// <summary>
    /// Specific filter class to filter ships in the safety zone
    /// </summary>
    public class AISFilterInGZ : AbstractAISFilter
    {

        protected override bool DoFilter(AISRemoteShipInfo item)
        {
            // No setting gates this filter: anything outside the guard zone is always rejected.
            return item.CurrentState.IsInGZ;
        }
    }

    /// <summary>
    /// Specific filter class to remove ships by type
    /// </summary>
    public class AISFilterByType : AbstractAISFilter
    {

        protected override bool DoFilter(AISRemoteShipInfo item)
        {
            AISHandler handler = SharedModuleManager.AISHandler;
            // A true type setting keeps ships of that type. Types not listed are governed by
            // FilterOther.
            switch (item.ShipType)
            {
                case AISShipType.Cargo:
                    if (handler.FilterCargo) return true;
                    break;

                case AISShipType.Hi_Speed:
                    if (handler.FilterHiSpeed) return true;
                    break;

                case AISShipType.Passenger:
                    if (handler.FilterPassenger) return true;
                    break;
                case AISShipType.Tanker:
                    if (handler.FilterTanker) return true;
                    break;
                case AISShipType.Tug:
                    if (handler.FilterTug) return true;
                    break;

                default:
                    if (handler.FilterOther) return true;
                    break;
            }
            return false;
        }
    }

    /// <summary>
    /// Specific filter class to remove ships that are outside of a specific distance
    /// </summary>
    public class AISFilterByDistance : AbstractAISFilter
    {

        protected override bool DoFilter(AISRemoteShipInfo item)
        {
            if (item == null || !item.Position.HasValue) return false;
            
            Torrimex.Navsuite.Geo.IGlobeCalc globeCalc = Torrimex.Navsuite.Geo.GlobeCalc.Instance(Torrimex.Navsuite.Geo.Curve.Tangent);

            Torrimex.Navsuite.Geo.Distance dist = globeCalc.Length(item.Position.Value, SharedModuleManager.VoyageHandler.Position);
            double filterDistMax = SharedModuleManager.AISHandler.FilterDistanceMax;

            // A maximum of 0 means no limit. Otherwise the distance must be strictly less than the
            // maximum.
            return filterDistMax == 0 || dist.InMeters < filterDistMax;

        }
    }

    /// <summary>
    /// Specific filter class to remove ships that are moving below a specific speed
    /// </summary>
    public class AISFilterBySpeed : AbstractAISFilter
    {

        protected override bool DoFilter(AISRemoteShipInfo item)
        {
            // Without a ground vector the speed is unknown, so the ship is rejected.
            if (!item.GroundVector.HasValue) return false;

            return item.GroundVector.Value.Speed.InMetersPerSecond >= SharedModuleManager.AISHandler.FilterSpeedMin;
        }
    }

    /// <summary>
    /// The composite filter class that runs a bunch of filters in order. This is class for internal use and should not be exposed for 
    /// external use. 
    /// </summary>
    public class AISCompositeFilter : AbstractAISFilter
    {

        List<IFilter<AISRemoteShipInfo>> _List;

        /// <summary>
        /// Code to run the filter and call the first item in the list
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override bool DoFilter(AISRemoteShipInfo item)
        {
            // With no filters configured, everything is rejected, unlike the base default of true.
            if (_List == null || _List.Count == 0) return false;
            return _List[0].Filter(item);
        }

        /// <summary>
        /// initializes the filter to the array of filters being passed in
        /// </summary>
        /// <param name="list"></param>
        public void InitFilter(IFilter<AISRemoteShipInfo>[] list)
        {
            // A null or empty list leaves any earlier configuration in place.
            if (list == null || list.Length == 0) return;

            int count = list.Length; 
            _List = new List<IFilter<AISRemoteShipInfo>>(); 

            for (int i = 0; i < count; i++)
            { 
                _List.Add(list[i]); 
                // NextFilter is called on the caller's own filter objects, so reusing one instance
                // in another chain relinks it.
                _List[i].NextFilter((i + 1) < count ? list[i + 1] : null);
            }
        }
    }

    
}
