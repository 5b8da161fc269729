using System;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
    /// <summary>
    /// Class to decode and encode data for NAV message PGN129540
    /// This PGN can transmit positions of up to 12 satellites
    /// </summary>
    public class PgnFn129540 : PgnFn
    {
        /// <summary>
        /// Fast packet rather than single frame because one satellite record plus the 3-byte header
        /// is already 15 bytes, more than one 8-byte frame holds.
        /// </summary>
        public PgnFn129540()
        {
            _Pgn = 129540;
            _Override = false;
            _UpdatePeriod = 1000;
            _IsFastPacket = true;
            _IsSingleFrame = false;
        }

        /// <summary>
        /// This method decodes SV position data.
        /// </summary>
        /// <param name="nmeaMessage"></param>
        public override void PgnDecodeFn(NmeaMessage nmeaMessage)
        {
            if (nmeaMessage.PGN != _Pgn)
                return;

            // This variable is shared. Every rejection below clears Valid so the previously stored
            // Value is not shown as current.
            SimVarSatellites simVar = SimNetVariables.varSatellites;

            // create a struct to simplify reading the data
            Pgn129540Data data = new Pgn129540Data();

            // get the payload
            byte[] d = nmeaMessage.data;
            if (d == null || d.Length < 3)
            {
                simVar.Valid = false;
                return;
            }

            // SID
            data.SID = d[0];
            // A byte cannot exceed 255, so only the value 255 is rejected here.
            if (data.SID > 254)
            {
                simVar.Valid = false;
                return;
            }

            // Positional data mode
            data.Mode = (SatDataMode)((d[1] & 3));
            // Only the low two bits carry the mode, giving values 0 to 3.
            if (data.Mode == SatDataMode.Null || data.Mode == SatDataMode.Error)
            {
                simVar.Valid = false;
                return;
            }

            // Number of SVs in this message
            data.NumberOfSVs = d[2];
            if (data.NumberOfSVs > 252)
            {
                simVar.Valid = false;
                return;
            }

            // Each SV record takes 12 bytes after the 3-byte header
            if (d.Length < 3 + data.NumberOfSVs * 12)
            {
                simVar.Valid = false;
                return;
            }

            // The length check above guarantees each record's bytes up to index + 11 exist. For
            // example, 2 SVs need at least 27 bytes.
            data.SatInfos = new SatelliteInfo[data.NumberOfSVs];
            // Records start after the 3-byte header. Each holds the SV number at 0, elevation at
            // 1-2, azimuth at 3-4 and SNR at 5-6, all low byte first, and status in the low nibble
            // of byte 11. SNR raw 2550 becomes 2550 * 100 / 10000 = 25.
            int index = 3;
            for (int i = 0; i < data.NumberOfSVs; i++)
            {
                // SV Number
                data.SatInfos[i].SatNumber = d[index];

                // Elevation (1 bit = 0.0057°) (1 / 10000) = (0.0057 / 180) * 3.142
                data.SatInfos[i].Elevation = (int)((d[index + 1] | d[index + 2] << 8) * 0.0057);

                // Azimuth 
                data.SatInfos[i].Azimuth = (int)((d[index + 3] | d[index + 4] << 8) * 0.0057);

                // Signal to Noise Ratio (SNR) (1 bit = 0.01 dB)
                data.SatInfos[i].Signal = (((d[index + 5] | d[index + 6] << 8) * 100) / 10000);

                // Ensure signal is capped by 100*dB for representing dB range from 0-100.
                if (data.SatInfos[i].Signal > 100)
                    data.SatInfos[i].Signal = 100;

                // SV Status
                byte myStatus = (byte)(d[index + 11] & 0x0f);
                // Status 1 to 5 counts as in use. Status 0 is shown as spare but still marked
                // valid, and 6 or above is spare and invalid.
                data.SatInfos[i].Status = ((myStatus > 0) && (myStatus < 6)) ? LT.Get("_satelliteStatusInUse") : LT.Get("_satelliteStatusSpare");
                data.SatInfos[i].Valid = (myStatus < 6);

                // Bytes 7 to 10 of each record are skipped.
                index += 12;
            }

            // A message reporting zero SVs passes every check above but is still treated as
            // invalid.
            if (data.SatInfos.Length > 0)
            {
                simVar.Value = data.SatInfos;
                simVar.Valid = true;
                Touch(simVar);
            }
            else
            {
                simVar.Valid = false;
            }
        }

        /// <summary>
        /// No action 
        /// </summary>
        /// <param name="sid"></param>
        public override void PgnEncodeFn(byte sid)
        {
        }

        /// <summary>
        /// No action 
        /// </summary>
        /// <param name="message"></param>
        public override void PgnSetDataFn(NmeaMessage message)
        {
        }

        /// <summary>
        /// No action 
        /// </summary>
        /// <param name="sid"></param>
        public override void PgnAckFn(byte sid)
        {
        }
    } // end class Pgn129540



    /// <summary>
    /// A bunch of local variables grouped as fields.
    /// </summary>
    public class Pgn129540Data
    {
        /// <summary>   Identifier for the sequence. </summary>
        public byte SID;
        /// <summary>   The positions are: Null, Estimate, or Simulated. </summary>
        public SatDataMode Mode;
        /// <summary>   Information describing the number of signals. </summary>
        public byte NumberOfSVs;
        /// <summary>   Array of satellite informations. </summary>
        public SatelliteInfo[] SatInfos;
    } // end class Pgn129540Data

} // End namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
