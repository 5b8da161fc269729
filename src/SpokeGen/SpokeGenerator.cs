/*
 * On each timer tick, builds a radar spoke packet and pushes it into the shared radar spoke
 * handler. Each packet is an 8-byte header followed by 536-byte spokes, filled with a stepping
 * nibble pattern, a band of random bytes and periodic nibbles set to 15. The spoke numbers and the
 * pattern counter carry over from one packet to the next. The instance registers with the settings
 * manager when constructed and unregisters on disposal.
 */
using System;
using System.Timers;
using Torrimex.Toolkit.SettingsPanel;

namespace Torrimex.Navsuite.SharedLocalModules.SpokeGen
{
	public class SpokeGenerator : IDisposable
	{
		private Timer _Timer;
		private const int CSK = 3590;

		public SpokeGenerator()
		{
			// A System.Timers.Timer starts disabled; Enabled and SpokeGenInterval read and write
			// it directly.
			_Timer = new Timer(30);
			_Timer.Elapsed += new ElapsedEventHandler(Elapsed);
      // Initial Range from the default range field: 17409 shifted left once is 34818, times 3590
      // is 124996620, and integer division by 1000 gives 124996.
      _Range = ((_RangeField << 1) * CSK / 1000);
      SettingsManager.Instance.Register(this);
		}

		[Setting]
		[System.Reflection.Obfuscation(Feature = "renaming")]
		public bool Enabled
		{
			get { return _Timer.Enabled; }
			set { _Timer.Enabled = value; }
		}
		[System.Reflection.Obfuscation(Feature = "renaming")]
		[Setting]
		public double SpokeGenInterval
		{
			get	{ return _Timer.Interval;	}
			set	{ _Timer.Interval = value; }
		}
    private int _SpokesPerPacket = 32;
    [System.Reflection.Obfuscation(Feature = "renaming")]
    [Setting]
    public int SpokesPerPacket
    {
      get { return _SpokesPerPacket; }
      set { _SpokesPerPacket = value; }
    }
    [System.Reflection.Obfuscation(Feature = "renaming")]
    [Setting]
    public int Range
    {
      get { return _Range; }
      set { 
        _Range = value;
        // Roughly inverts the constructor's formula with truncation: setting 124996 gives
        // 124996000 / 7180 = 17408.9, stored as 17408.
        _RangeField = (ushort)(value * 1000d / (CSK * 2));
      }
    }
		/// <summary>
		/// Counts packets from 0 to 10; the packet built at 10 gets the alternating 0xF0/0x84 fill,
		/// then the counter restarts, so every 11th packet differs.
		/// </summary>
		int _GenerateDifferent = 0;
    [Setting]
    [System.Reflection.Obfuscation(Feature = "renaming")]
		public bool HeadingInSpokes
		{
			get { return _HeadingInSpokes;  }
			set	{ _HeadingInSpokes = value; }
		}
    [System.Reflection.Obfuscation(Feature = "renaming")]
    [Setting]
    public bool MagneticHeading
    {
      get { return _Magnetic; }
      set { _Magnetic = value; }
    }
		[Setting]
    [System.Reflection.Obfuscation(Feature = "renaming")]
    public int Heading
    {
      get { return _Heading; }
      set { _Heading = (ushort)value; }
    }
		int _Range;
		int _Number = 0;
    bool _Disposed = false;
    int _Heading = 0;
    bool _Magnetic = false;
		ushort _RangeField = 17409;
    bool _HeadingInSpokes;
		private void Elapsed(object sender, ElapsedEventArgs e)
		{
			SharedModuleManager.RadarSpokeHandler.Enqueue(null,CreateTestPacket());
		}
    
		private byte[] CreateTestPacket()
		{
			byte[] packet = new byte[8 + _SpokesPerPacket * 536];
			packet[5] = (byte)this._SpokesPerPacket;
			int offset = 8;
			Random r = new Random();
			byte[] line = new byte[300];
      // Low bits carry _Heading; bit 14 is set when not magnetic and bit 15 when HeadingInSpokes
      // is false, so heading 90 with both flags false gives 0xC05A.
      ushort heading = (ushort)(_Heading | (_Magnetic ? 0 : 0x4000) | (_HeadingInSpokes ? 0 : 0x8000));
			for (int i=0 ; i<_SpokesPerPacket ; ++i) 
			{
				byte[] field ;
				field = BitConverter.GetBytes(536);
				Buffer.BlockCopy (field,0,packet,offset,field.Length);
				field = BitConverter.GetBytes((ushort)1024);
				Buffer.BlockCopy (field,0,packet,offset + 4,field.Length);
				field = BitConverter.GetBytes((ushort)_Number);
				Buffer.BlockCopy (field,0,packet,offset + 8,field.Length);
				// Numbers step by 2, jump from 200 to 240 and from 300 to 400, and wrap to 0 past
				// 4095; each spoke carries the value from before this step.
				_Number += 2;
        field = BitConverter.GetBytes(heading);
				Buffer.BlockCopy (field,0,packet,offset + 10,field.Length);
        if (_Number == 200) _Number = 240;
				if (_Number == 300) _Number = 400;
				if (_Number > 4095) _Number = 0;
				field = BitConverter.GetBytes((ushort)CSK);
				Buffer.BlockCopy (field,0,packet,offset + 6,field.Length);
				field = BitConverter.GetBytes(_RangeField);
				Buffer.BlockCopy (field,0,packet,offset + 12,field.Length);
				// The data area runs from byte 24 to the spoke's end, 512 bytes in all.
				int ls = offset + 24;
				int n;
				if (_GenerateDifferent == 10) 
				{
					n = ls;
					for (int x = 0 ; x < 50 ; x += 2) 
					{
						packet[n+x] = 0xF0;
						packet[n+x+1] = 0x84;
					}
				} 
				else 
				{
					for (int dn = 0 ; dn < 4 ; dn++) 
					{
						int z = dn * 8;
						for (int x = 0 ; x < 16 ; x++) 
						{
							// Two x values share one byte, so the odd x wins: each 8-byte group
							// reads 0x21, 0x43, 0x65, 0x87, 0xA9, 0xCB, 0xED, 0x0F.
							n = ls + z + (x >> 1);
							packet[n] = (byte)(x | ((x+1) << 4));
						}
					}
				}
				r.NextBytes(line);
				Buffer.BlockCopy(line,0,packet,ls + 50,line.Length);
				packet[ls + 512 - 1] = 15;
				// Walks 1024 positions at two per byte, setting the low nibble of every 25th byte,
				// the 21 bytes at offsets 0 to 500.
				for (int x = 0 ; x < 1024 ; x += 50) 
				{
					packet[ls + (x >> 1)] |= 15;
				}
				offset += 536; 
			}
			if (++_GenerateDifferent > 10) _GenerateDifferent = 0;
			return packet;
		}

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
      if (!_Disposed)
      {
        if (disposing)
        {
          _Timer.Stop();
          _Timer.Dispose();
          _Timer = null;
          SettingsManager.Instance.Unregister(this);
        }
      }
      _Disposed = true;
    }

    public override string ToString()
    {
      return "SpokeGen";
    }

    /// <summary>
    /// Disables the timer before disposing; after Dispose the timer reference is null, so the
    /// timer-backed properties can no longer be used.
    /// </summary>
    public void Shutdown()
    {
      Enabled = false;
      Dispose();
    }
	}
}
