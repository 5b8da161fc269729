using System;
using Torrimex.Navsuite.SimNetInterface;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules.Nmea2000
{
	/// <summary>
	/// PGN127508 Battery Status
	/// </summary>
	public class PgnFn127508 : PgnFn
	{
		#region Attributes

		private Pgn127508Data _Data;

		#endregion Attributes

		#region Public Methods

		/// <summary>
		/// Contructor
		/// </summary>
		public PgnFn127508()
		{
			_Pgn = 127508;
			_Override = false;
			_UpdatePeriod = 15;
			_IsFastPacket = false;
			_IsSingleFrame = true;
			
			_Data = new Pgn127508Data();
		}

		/// <summary>
		/// Decode data
		/// </summary>
		/// <param name="msg">Incoming message of data in SimNet format</param>
		public override void PgnDecodeFn(NmeaMessage msg)
		{
			if (msg.PGN != _Pgn) {
				return;
			}

			// Here the whole of byte 0 is the instance (0–255).
			_Data.Instance = msg.data[0];
			_Data.BatteryVoltage = (short)(msg.data[2] << 8 | msg.data[1]);
			_Data.BatteryCurrent = (short)(msg.data[4] << 8 | msg.data[3]);
			// This value is not cast to short, so it stays unsigned (0–65535). Bytes 0xFF, 0xFF
			// give 65535, which the check below flags as invalid.
			_Data.BatteryTemperature = msg.data[6] << 8 | msg.data[5];
			_Data.SID = msg.data[7];

			//update SimVariables and store value
			Update(_Data);

		}

		/// <summary>
		/// Encode data
		/// </summary>
		/// <param name="sid">Not used</param>
		public override void PgnEncodeFn(byte sid)
		{
		}

		/// <summary>
		/// Not used
		/// </summary>
		/// <param name="message"></param>
		public override void PgnSetDataFn(NmeaMessage message)
		{
		}

		/// <summary>
		/// Not used
		/// </summary>
		/// <param name="sid"></param>
		public override void PgnAckFn(byte sid)
		{
		}

		/// <summary>
		/// Update SimNetVariables and store decoded data
		/// </summary>
		/// <param name="data"></param>
		private void Update(Pgn127508Data data)
		{
			byte instance = data.Instance;

			SimVarNumMultyInstance simVarNum;
			string channelIDString;
			
			channelIDString = SimNetVariables.GetBatteryCurrentChannelID(instance, true); 
            simVarNum = (SimNetVariables.BatteryCurrentVarNums.ContainsKey(channelIDString)) ? SimNetVariables.BatteryCurrentVarNums[channelIDString] : null;
            if (simVarNum != null)
            {
                // The scaled value is written before the range check, so an out-of-range reading
                // still replaces the stored value. It is then only flagged invalid and not
                // touched. Raw readings of 32765–32767 count as out of range.
                simVarNum.SetScaledVal(data.BatteryCurrent);

                // Invalid data
                if ( Math.Abs(data.BatteryCurrent) > 32764 ) {
                    simVarNum.Valid = false;
                } else {
                    simVarNum.Valid = true;
                    Touch(simVarNum);
                }
            }

			channelIDString = SimNetVariables.GetBatteryVoltageChannelID(instance, true); 
            simVarNum = (SimNetVariables.BatteryVoltageVarNums.ContainsKey(channelIDString)) ? SimNetVariables.BatteryVoltageVarNums[channelIDString] : null;
            if (simVarNum != null)
            {
                simVarNum.SetScaledVal(data.BatteryVoltage);

                // Invalid data
                if ( Math.Abs(data.BatteryVoltage) > 32764 ) {
                    simVarNum.Valid = false;
                } else {
                    simVarNum.Valid = true;
                    Touch(simVarNum);
                }
           }


			channelIDString = SimNetVariables.GetBatteryTempChannelID(instance, true); 
            simVarNum = (SimNetVariables.BatteryTempVarNums.ContainsKey(channelIDString)) ? SimNetVariables.BatteryTempVarNums[channelIDString] : null;
			if (simVarNum != null) {
				// Raw divided by Scale is taken as Kelvin and stored as Celsius, bypassing
				// SetScaledVal. For example, with Scale 100, a raw 29315 gives 293.15 K, stored as
				// 20 °C.
				simVarNum.Value = Temperature.Kelvin((double) data.BatteryTemperature / simVarNum.Scale).InCelsius;

				// Invalid data
				if ( data.BatteryTemperature > 65532 ) {
					simVarNum.Valid = false;
				} else {
					simVarNum.Valid = true;
					Touch(simVarNum);
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Data structure for decoded PGN127508 Battery Status
	/// </summary>
	public struct Pgn127508Data : IInstance
	{
		private byte _BatteryInstance;
		public short BatteryVoltage;
		public short BatteryCurrent;
		public int BatteryTemperature;
		public byte SID;

		/// <summary>
		/// Shortcut to _BatteryInstance
		/// </summary>
		public byte Instance
		{
			get { return _BatteryInstance; }
			set { _BatteryInstance = value; }
		}
	}
}
