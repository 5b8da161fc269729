/*
 * Turns decoded AIS messages into fields of an AISRemoteShipInfo through a chain of updaters.
 * AISDataUpdaterManager uses reflection to create every non-abstract class in this assembly that
 * implements IAISDataUpdater, links them by Next in the order reflection returns them, and on each
 * call gives them all the same target as Source before passing the message to the first one. Each
 * updater's DoUpdate checks the message's runtime type, and for class B position reports also the
 * communication state selector flag. It returns true when it handled the message, which ends the
 * chain; otherwise the message goes on to Next. The shared base class converts raw scaled integers
 * with the AISCommon prescale factors and maps "not available" values to -1, null or a translated
 * text.
 */
using System;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    /// <summary>
    /// Base of every updater; _Source must be set (the manager does this) before Update, otherwise
    /// Update returns without doing anything.
    /// </summary>
    internal abstract class AISClassUpdater : IAISDataUpdater
    {
        // fields
        protected AISRemoteShipInfo _Source;
        private IAISDataUpdater _Next;

        /// <summary>
        /// Latitude above 900000000 or longitude above 1800000000 gives GlobePoint.Zero; any value
        /// at or below those limits, including negatives, is scaled into degrees.
        /// </summary>
        protected GlobePoint GetPosition(int latitude, int longitude)
        {
            return ((latitude <= 900000000) && (longitude <= 1800000000)) ?
                    new GlobePoint(Angle.Deg(latitude * AISCommon.PrescaleLat), Angle.Deg(longitude * AISCommon.PrescaleLon)) :
                    GlobePoint.Zero;
        }

        protected Vector GetGroundVector(ushort cog, ushort sog)
        {
            // Course becomes a radian angle and speed becomes meters per second, both through
            // prescale factors; no value is treated as not available here.
            return new Vector(Angle.Rad(cog * AISCommon.PrescaleCOG), Speed.MetersPerSecond(sog * AISCommon.PrescaleSOG));
        }

        protected Angle GetTrueHeading(ushort trueHeading)
        {
            return Angle.Rad(trueHeading * AISCommon.PrescaleTrueHeading);
        }

        protected DateTime GetETA(AISClassAStaticAndVoyageRelatedData item)
        {
            // ETA counts days from the Unix epoch in UTC, then adds EstimatedTimeOfArrival in
            // units of 0.0001 s; for example, 2 days and 36000000 units gives two days and one
            // hour after the epoch.
            DateTime utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            utc = utc.AddDays(item.EstimatedDateOfArrival).AddSeconds(item.EstimatedTimeOfArrival * 0.0001);

            return utc;
        }

        protected string GetName(string name)
        {
            // Only an exact, case-sensitive match with the not-available value is replaced by the
            // translated text; any other string is returned as it is.
            return String.Equals(AISCommon.NotAvailableName, name) ? LT.Get("Not available") : name;
        }

        protected string GetCallSign(string callSign)
        {
            return String.Equals(AISCommon.NotAvailableCallSign, callSign) ? LT.Get("Not available") : callSign;
        }

        protected string GetDestination(string dest)
        {
            return String.Equals(AISCommon.NotAvailableDestination, dest) ? LT.Get("Not available") : dest;
        }

        protected double GetLength(int length)
        {
            // -1 marks an unknown dimension; callers can't confuse it with a real value, because a
            // scaled real value is never negative unless the raw input is.
            return (length == AISCommon.NotAvailableShipDimensions) ? -1 : length * AISCommon.PrescaleLength;
        }

        protected double GetDraft(int draft)
        {
            return (draft == AISCommon.NotAvailableShipDimensions) ? -1 : draft * AISCommon.PrescaleDraft;
        }

        protected double GetBeam(int beam)
        {
            return (beam == AISCommon.NotAvailableShipDimensions) ? -1 : beam * AISCommon.PrescaleBeam;
        }

        protected int GetIMO(uint imo)
        {
            // The not-available IMO maps to -1; other values are cast from uint to int.
            return (AISCommon.NotAvailableIMO == imo) ? -1 : (int)imo;
        }

        protected AISShipType GetAISSourceType(byte shipType)
        {
            AISShipType ship = AISShipType.Other;
            int num = (int)shipType;
            // Codes 30-39 and 50-59 keep their exact value; every other code is cut down to its
            // tens, so 74 becomes 70 and 5 becomes 0.
            if (((num >= 30) && (num <= 39)) || ((num >= 50) && (num <= 59)))
            {
                ship = (AISShipType)shipType;
            }
            else
            {
                int temp = num / 10;
                byte myShipType = (byte)((temp) * 10);
                ship = (AISShipType)myShipType;
            }
            return ship;
        }

        protected double? GetRateOfTurn(int rate)
        {
            // A raw rate of +127 or -127 means no turn information and gives null; for example, 10
            // gives 10 times PrescaleRateOfTurn.
            return (Math.Abs(rate) == 127) ? null : (double?)rate * AISCommon.PrescaleRateOfTurn;
        }

        #region IAISDataUpdater Members

        public IAISDataUpdater Next
        {
            get
            {
                return _Next;
            }
            set
            {
                _Next = value;
            }
        }

        public AISRemoteShipInfo Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
            }
        }

        protected virtual bool DoUpdate(object data)
        {
            return false;
        }

        /// <summary>
        /// Chain step: handled messages stop here, and unhandled ones go to Next until an updater
        /// accepts them or the chain ends.
        /// </summary>
        public void Update(object data)
        {
            if (_Source == null)
                return;

            bool res = DoUpdate(data);

            if (res)
                return;

            if (_Next != null)
                _Next.Update(data);
        }
        #endregion

        /// <summary>
        /// The old UpdateTime must be read before it is overwritten; the interval is whole seconds
        /// between the two updates, with the fraction cut off. UTC keeps the difference free of
        /// local clock shifts.
        /// </summary>
        protected void UpdateTimeInterval()
        {
            DateTime oldTime = _Source.UpdateTime;
            // use UTC time to avoid daylight saving problem
            _Source.UpdateTime = DateTime.UtcNow;
            TimeSpan ts = _Source.UpdateTime - oldTime;
            _Source.UpdateInterval = (Int32)ts.TotalSeconds;
        }
    }

    /// <summary>
    /// Handles class A position reports and static and voyage data; only position reports refresh
    /// UpdateTime.
    /// </summary>
    internal class AISClassAUpdater : AISClassUpdater
    {
        private void Update(AISClassAStaticAndVoyageRelatedData data)
        {
            _Source.AISClass = AISClass.AIS_CLASS_A;
            _Source.Callsign = GetCallSign(data.CallSign);
            _Source.Destination = GetDestination(data.Destination);
            _Source.Draft = GetDraft(data.Draft);
            _Source.IMO = GetIMO(data.IMO);
            _Source.Name = GetName(data.Name);
            _Source.ShipBeam = GetBeam(data.ShipBeam);
            _Source.ShipType = GetAISSourceType(data.ShipCargoType);
            _Source.ShipLength = GetLength(data.ShipLength);
            _Source.ID = data.UserID.ToString();
            _Source.ETA = GetETA(data);
        }

        private void Update(AISClassAPositionReportData data)
        {
            _Source.AISClass = AISClass.AIS_CLASS_A;
            _Source.ID = data.UserID.ToString();
            _Source.Position = GetPosition(data.Latitude, data.Longitude);
            _Source.GroundVector = GetGroundVector(data.COG, data.SOG);
            _Source.TrueHeading = GetTrueHeading(data.TrueHeading);
            _Source.RateOfTurn = GetRateOfTurn(data.RateOfTurn);
            // True only for HIGH_ACCURACY; any other accuracy value gives false.
            _Source.PositionAccuracy = data.AISPositionAccuracy == AISPositionAccuracy.HIGH_ACCURACY ? true : false;
            _Source.NavigationStatus = data.AISNavigationStatus;
            UpdateTimeInterval();
        }

        protected override bool DoUpdate(object data)
        {
            if (data is AISClassAPositionReportData)
            {
                Update((AISClassAPositionReportData)data);
                return true;
            }
            else if (data is AISClassAStaticAndVoyageRelatedData)
            {
                Update((AISClassAStaticAndVoyageRelatedData)data);
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Takes class B position reports sent with SOTDMA, and extended position reports.
    /// </summary>
    internal class AISClassBUpdater : AISClassUpdater
    {
        private void Update(AISClassBPositionReportData data)
        {
            _Source.AISClass = AISClass.AIS_CLASS_B;
            _Source.ID = data.UserID.ToString();
            _Source.Position = GetPosition(data.Latitude, data.Longitude);
            _Source.GroundVector = GetGroundVector(data.COG, data.SOG);
            _Source.TrueHeading = GetTrueHeading(data.TrueHeading);
            _Source.PositionAccuracy = data.AISPositionAccuracy == AISPositionAccuracy.HIGH_ACCURACY ? true : false;
            UpdateTimeInterval();
        }

        /// <summary>
        /// AISClass is not set here, so the record keeps whatever class an earlier message gave it.
        /// </summary>
        private void Update(AISClassBExtPositionReportData data)
        {
            _Source.ID = data.UserID.ToString();
            _Source.Name = GetName(data.Name);
            _Source.ShipLength = GetLength(data.ShipLength);
            _Source.ShipBeam = GetBeam(data.ShipBeam);
            _Source.Position = GetPosition(data.Latitude, data.Longitude);
            _Source.GroundVector = GetGroundVector(data.COG, data.SOG);
            _Source.TrueHeading = GetTrueHeading(data.TrueHeading);
            _Source.ShipType = GetAISSourceType(data.ShipCargoType);
            _Source.PositionAccuracy = data.AISPositionAccuracy == AISPositionAccuracy.HIGH_ACCURACY ? true : false;
            UpdateTimeInterval();
        }

        protected override bool DoUpdate(object data)
        {
            if (data is AISClassBPositionReportData)
            {
                // Reports with any other selector flag are not handled here and go on down the
                // chain; AISClassBBSUpdater is the updater that accepts the ITDMA case.
                if ((data as AISClassBPositionReportData).AISCommunicationStateSelectorFlag == AISCommunicationStateSelectorFlag.SOTDMA)
                {
                    Update((AISClassBPositionReportData)data);
                    return true;
                }
            }
            if (data is AISClassBExtPositionReportData)
            {
                Update((AISClassBExtPositionReportData)data);
                return true;
            }
            else
                return false;
        }
    }


    /// <summary>
    /// Takes class B position reports sent with ITDMA, and both parts A and B of the static data
    /// message, marking the target as AIS_CLASS_B_CS.
    /// </summary>
    internal class AISClassBBSUpdater : AISClassUpdater
    {
        private void Update(AISClassBPositionReportData data)
        {
            _Source.AISClass = AISClass.AIS_CLASS_B_CS;
            _Source.ID = data.UserID.ToString();
            _Source.Position = GetPosition(data.Latitude, data.Longitude);
            _Source.GroundVector = GetGroundVector(data.COG, data.SOG);
            _Source.TrueHeading = GetTrueHeading(data.TrueHeading);
            _Source.PositionAccuracy = data.AISPositionAccuracy == AISPositionAccuracy.HIGH_ACCURACY ? true : false;

            UpdateTimeInterval();
        }

        private void Update(AISClassBCSStaticAndVoyageRelatedData24A data)
        {
            _Source.AISClass = AISClass.AIS_CLASS_B_CS;
            _Source.ID = data.UserID.ToString();
            // The name is stored as received, with no check for the not-available value.
            Source.Name = data.Name;

            UpdateTimeInterval();
        }

        private void Update(AISClassBCSStaticAndVoyageRelatedData24B data)
        {
            _Source.AISClass = AISClass.AIS_CLASS_B_CS;
            _Source.ID = data.UserID.ToString();
            _Source.Callsign = GetCallSign(data.CallSign);
            // Length and beam are copied as plain numbers, with no prescale and no -1 for unknown.
            _Source.ShipLength = (double)data.ShipLength;
            _Source.ShipBeam = (double)data.ShipBeam;
            _Source.ShipType = GetAISSourceType(data.ShipCargoType);
            _Source.IMO = data.MMSIOfMotherShip;
            UpdateTimeInterval();
        }

        protected override bool DoUpdate(object data)
        {
            if (data is AISClassBPositionReportData)
            {
                if ((data as AISClassBPositionReportData).AISCommunicationStateSelectorFlag == AISCommunicationStateSelectorFlag.ITDMA)
                {
                    Update((AISClassBPositionReportData)data);
                    return true;
                }
            }
            if (data is AISClassBCSStaticAndVoyageRelatedData24A)
            {
                Update((AISClassBCSStaticAndVoyageRelatedData24A)data);
                return true;
            }
            else if (data is AISClassBCSStaticAndVoyageRelatedData24B)
            {
                Update((AISClassBCSStaticAndVoyageRelatedData24B)data);
                return true;
            }
            else
                return false;
        }
    }


    /// <summary>
    /// Search and rescue reports carry no heading, and ShipType is always set to Other.
    /// </summary>
    internal class AISClassSARUpdater : AISClassUpdater
    {
        private void Update(AISSARPositionReportData data)
        {
            _Source.AISClass = AISClass.AIS_SEARCH_RESCUE;
            _Source.ID = data.UserID.ToString();
            _Source.Position = GetPosition(data.Latitude, data.Longitude);
            _Source.GroundVector = GetGroundVector(data.COG, data.SOG);
            _Source.PositionAccuracy = data.AISPositionAccuracy == AISPositionAccuracy.HIGH_ACCURACY ? true : false;
            _Source.ShipType = AISShipType.Other;
            UpdateTimeInterval();
        }

        protected override bool DoUpdate(object data)
        {
            if (data is AISSARPositionReportData)
            {
                Update((AISSARPositionReportData)data);
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Never handles a message, so each message it receives goes straight on to Next.
    /// </summary>
    internal class AISClassOtherUpdater : AISClassUpdater
    {
        protected override bool DoUpdate(object data)
        {
            return false;
        }
    }


    /// <summary>
    /// Builds and owns the updater chain; the list is released on dispose.
    /// </summary>
    internal class AISDataUpdaterManager : DisposableBase
    {
        [Disposable]
        private System.Collections.Generic.List<IAISDataUpdater> _List = null;

        public AISDataUpdaterManager()
        {
            _List = new System.Collections.Generic.List<IAISDataUpdater>();
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            Type[] aType = asm.GetTypes();
            foreach (Type t in aType)
            {
                if (t.IsClass && t.GetInterface("IAISDataUpdater") != null &&
                    !t.IsAbstract)
                {
                    // Each updater is created through its public parameterless constructor, with
                    // type names matched ignoring case; the updater classes in this file make sure
                    // the list is never empty.
                    _List.Add((IAISDataUpdater)asm.CreateInstance(t.ToString(), true, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new object[0], null, null));
                }
            }

            int count = _List.Count;
            for (int i = 0; i < count; i++)
            {
                // The last updater gets a null Next, which ends the chain.
                _List[i].Next = i == count - 1 ? null : _List[i + 1];
            }
        }

        public void Update(AISRemoteShipInfo target, object data)
        {
            int count = _List.Count;
            for (int i = 0; i < count; i++)
            {
                // Every updater gets the new target before the chain runs, so none of them writes
                // into the previous target.
                _List[i].Source = target;
            }
            _List[0].Update(data);
        }
    }
}
