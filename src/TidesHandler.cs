/*
 * Loads tide station positions from a binary cache file and answers which station lies near a
 * given point; if the file is missing or empty, an external tool generates it. Loading runs on a
 * background thread that Initialize starts. The list is sorted by latitude and swapped in under
 * _Sync, which Find also takes. Find relies on that order: a binary search locates the first
 * station inside a 3 nm latitude band below the point, then a linear scan walks up the band until
 * a station reports IsNear. Suspend drops the list, and Resume reloads it unless it is present or
 * still loading.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Diagnostics;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.SettingsPanel;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.Rendering;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class TidesHandler : SharedModule
    {
        private object _Sync = new object();
        private List<TidePosition> _List;

        /// <summary>
        /// Set before the loader thread starts and cleared when it ends, so Available reads true
        /// while loading is in progress.
        /// </summary>
        private bool _Initializing = false;

        public TidePosition Find(IGlobeContext ctx, GlobePoint pos)
        {
            lock (_Sync)
            {
                // This check also protects FindFirstLatitude, which indexes the first and last
                // entries.
                if (_List == null || _List.Count == 0)
                    return null;

                int i = FindIndex(ctx, pos);
                if (i == -1)
                    return null;

                return _List[i];
            }
        }

        private int FindIndex(IGlobeContext ctx, GlobePoint pos)
        {
            // One nautical mile is one arcminute, and a radian has 60*180/pi (about 3437.7)
            // arcminutes, so 3 nm is about 0.00087 rad; latitudes here are therefore in radians.
            double leewayToleranceRad = 3 / (60.0 * 180 / Math.PI); // 3 nm
            double lat1 = pos.Lat - leewayToleranceRad;
            double lat2 = pos.Lat + leewayToleranceRad;
            int first = FindFirstLatitude(lat1);

            if (first == -1)
                return -1;

            while (first < _List.Count)
            {
                TidePosition tp = _List[first];
                // Past the upper edge of the band, no later station can be close enough in
                // latitude, so the scan stops.
                if (tp.Position.Lat > lat2)
                    return -1;
                else if (tp.IsNear(ctx, pos))
                    return first;
                first++;
            }
            return -1;
        }

        private int FindFirstLatitude(double lat)
        {
            int first = 0;
            int last = _List.Count - 1;
            // Returns 0 when every station lies north of the target and -1 when every station lies
            // south of it.
            if (lat < _List[first].Position.Lat)
                return 0;
            else if (lat > _List[last].Position.Lat)
                return -1;

            // The search keeps list[first].lat <= lat <= list[last].lat and stops when first and
            // last are adjacent.
            while (true)
            {
                int i = (first + last) >> 1;
                if (_List[i].Position.Lat <= lat)
                    first = i;
                else
                    last = i;

                if ((last - first) == 1)
                {
                    // we know that tide[first].lat <= lat
                    double lat1 = _List[first].Position.Lat;
                    // With equal latitudes, the search may stop inside a run of duplicates. For
                    // example, with latitudes 1,2,2,2,5 and target 2, it stops at first=3, backs
                    // up to index 0 and returns 1, the first entry with that latitude.
                    if (lat1 == lat)
                    {
                        // we must back up until we find a different latitude
                        int i1 = first - 1;
                        while (i1 >= 0 && _List[i1].Position.Lat == lat1) i1--;
                        return i1 + 1;
                    }
                    // Otherwise, the answer is the first entry above the target latitude.
                    return first + 1;
                }
            }
        }

        private string TidesCachePath
        {
            get
            {
                return Path.Combine
                    (DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.Tides),
                     "Tides.bin");
            }
        }
        
        private List<TidePosition> FillTideList()
        {
            List<TidePosition> tidePositions = new List<TidePosition>();

            string outPath = TidesCachePath;
            // An empty file is treated like a missing one and regenerated.
            if (!File.Exists(outPath) || new FileInfo(outPath).Length == 0)
            {
                // Generation needs charts; without them, an empty list is returned and no file is
                // written here.
                if (!SharedModuleManager.ChartHandler.Available)
                    return tidePositions;

                long t = DateTime.Now.Ticks;
                Process p = new Process();
                p.StartInfo = new ProcessStartInfo("CreateTidesFile.exe", outPath);
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.EnableRaisingEvents = true;
                p.Start();

                // On timeout, an empty list is returned; the log level is error if the tool had
                // exited and warning if it is still running.
                if (!p.WaitForExit(AppSettingsHelper.TidesGenTimeOut))
                {
                    String exitCode = p.HasExited ? p.ExitCode.ToString() : "(busy)";
                    SharedModuleManager.TraceLogFilter.WriteLine(p.HasExited
                        ? System.Diagnostics.TraceLevel.Error
                        : System.Diagnostics.TraceLevel.Warning,
                        "Timeout {0}ms while generating {1}; exit code {2}", AppSettingsHelper.TidesGenTimeOut, outPath, exitCode);
                    return tidePositions;
                }

                SharedModuleManager.TraceLogFilter.WriteLine(System.Diagnostics.TraceLevel.Info,
                    "Tide gen {0}", (DateTime.Now.Ticks - t) / System.TimeSpan.TicksPerMillisecond);
            }
            byte[] guidBuf = new byte[16];
            byte[] buf = new byte[20];
            FileStream fs = null;
            try
            {
                fs = File.OpenRead(outPath);
                // Each record is 36 bytes: a 16-byte GUID, latitude and longitude as 8-byte
                // doubles, and a 4-byte float time zone. Reading stops when fewer than 16 bytes
                // remain.
                while (16 == fs.Read(guidBuf, 0, 16))
                {
                    Guid guid = new Guid(guidBuf);
                    fs.Read(buf, 0, 20);
                    double lat = BitConverter.ToDouble(buf, 0);
                    double lon = BitConverter.ToDouble(buf, 8);
                    float timeZone = BitConverter.ToSingle(buf, 16);
                    GlobePoint pos = new GlobePoint(lat, lon);
                    tidePositions.Add(new TidePosition(guid, pos, timeZone));
                }
            }
            catch (Exception ex)
            {
                // A read error is only logged; the stations read before it are still returned.
                SharedModuleManager.TraceLogFilter.WriteLine(TraceLevel.Warning,
                    "Tides file not generated: {0}", ex.Message);
            }
            finally
            {
                if (fs != null) fs.Close();
            }
            tidePositions.TrimExcess();
            return tidePositions;
        }

        private bool Available
        {
            get {
                return _Initializing ||
                    (_List != null && _List.Count > 0);
            }
        }

        public void DeleteTidesFile()
        {
            // The -DTF feature keeps the cache file; delete errors are ignored.
            if (AppSettingsHelper.Feature("-DTF"))
                return;
            try {
                File.Delete(TidesCachePath);
            } catch {
            }
        }

        public override bool Initialize()
        {
       		_Initializing = true;
            // Returns at once, while the file is read or generated on a low-priority background
            // thread.
            Thread t = new Thread(AsyncInitialize);
            t.Priority = ThreadPriority.BelowNormal;
            t.Name = "InitializesTideInfo";
            t.IsBackground = true;
            t.Start();

            return true;
        }

        private void AsyncInitialize()
        {
            ThreadMonitor.LogThreadID(Thread.CurrentThread);
            try
            {
                List<TidePosition> list = FillTideList();

                // FindFirstLatitude's binary search needs the list in ascending latitude order.
                list.Sort(delegate(TidePosition tp1, TidePosition tp2)
                {
                    return Math.Sign(tp1.Position.Lat - tp2.Position.Lat);
                });
                
                // Only the finished, sorted list is published, so Find never sees a partial one.
                lock (_Sync) _List = list;
            }
            catch (System.Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                _Initializing = false;
            }
        }

        public override void Suspend()
        {
            lock (this)
            {
                ShutDown();
            }
        }

        public override void Resume()
        {
            lock (this)
            {
                // Skips reloading when a list is present or a load is still running.
                if (Available == false)
                    Initialize();
            }
        }

        public override void ShutDown()
        {
            // With no list, Find returns null, and Available reads false until Initialize runs
            // again.
            _List = null;
        }

    }

}
