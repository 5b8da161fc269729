/*
 * These tests drive the host's weather feed from end to end. Each test writes product XML into the
 * receiver's folder, plus an 8-bit BMP for rasters. It waits for the feed to hand the parsed
 * header to an attached presenter, then checks the queues, the overlays drawn on a host canvas,
 * the cursor hints, the statistics, the palettes and the settings. The constructor attaches one
 * presenter per test, and Dispose detaches it and deletes every file the test wrote. All tests
 * share the host's WeatherHandler, so each test places its products in its own lat/lon area.
 * Arrival is awaited by polling with a timeout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using NavSdk;
using Torrimex.Navsuite.DataCommon;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedLocalModules.Weather;
using Xunit;

namespace SharedLocalModules.Tests
{
  /// <summary>Weather: the product feed, the overlays, the queries and the settings. Each test makes its own
  /// products in the receiver's folder, each in its own area (a product of the same kind and coverage replaces the older one).</summary>
  [Collection("Host")]
  public class WeatherTests : IDisposable
  {
    // A weather info presenter as the host's UI attaches one: it records the products the feed hands on.
    public class Presenter : IWeatherObserver
    {
      /// <summary>
      /// Shared between the thread that calls Process and the test thread, so every read and write
      /// locks on the list itself.
      /// </summary>
      public readonly List<NavHdr> Received = new List<NavHdr>();
      public Guid Guid { get; } = Guid.NewGuid();

      /// <summary>
      /// Keeps only the header. It runs once per product the feed hands on, in each attached
      /// observer.
      /// </summary>
      public void Process(WeatherDataEventArgs data)
      {
        lock (Received) Received.Add(data.Header);
      }

      /// <summary>
      /// Polls Got until a matching header appears or ms elapse. It returns null on timeout, which
      /// the callers turn into a failure with Assert.NotNull.
      /// </summary>
      public NavHdr Wait(string name, int ms = 5000)
      {
        NavHdr hdr = null;
        // The assignment inside the lambda keeps the header that ended the wait.
        Until(() => (hdr = Got(name)) != null, ms);
        return hdr;
      }

      /// <summary>
      /// Matches on the file name without folder or extension, so "feed_sst" matches
      /// Root/feed_sst.xml. If the same name arrived twice, the first one received wins.
      /// </summary>
      public NavHdr Got(string name)
      {
        lock (Received) return Received.FirstOrDefault(h => Path.GetFileNameWithoutExtension(h.Filename) == name);
      }
    }

    /// <summary>
    /// One handler for the whole "Host" collection. xUnit runs the tests of a collection one at a
    /// time, so attaching and detaching observers never interleave.
    /// </summary>
    static WeatherHandler Weather => SharedModuleManager.WeatherHandler;
    static readonly string Root = DataDirectoryHelper.WeatherDataPath;

    readonly Presenter _Presenter = new Presenter();
    /// <summary>
    /// Every path this instance wrote, whether or not the feed has since deleted it. File.Delete on
    /// a missing file does nothing, so Dispose can delete them all.
    /// </summary>
    readonly List<string> _Files = new List<string>();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh presenter attached for
    /// exactly its own run.
    /// </summary>
    public WeatherTests(HostFixture host)
    {
      Assert.True(host.Started);
      Weather.AttachWIP(_Presenter);
    }

    /// <summary>
    /// Detaches the presenter and deletes every file the test registered, including ones the feed
    /// already removed.
    /// </summary>
    public void Dispose()
    {
      Weather.DeattachWIP(_Presenter);
      foreach (string f in _Files)
        File.Delete(f);
    }

    /// <summary>
    /// Returns whether done became true within ms. Tests assert on that result so a timeout fails
    /// the test.
    /// </summary>
    static bool Until(Func<bool> done, int ms = 5000) => Wait.Until(done, ms);

    // ---- products, as the receiver leaves them in its folder ----

    static string F(double v) => v.ToString(CultureInfo.InvariantCulture);

    /// <summary>Writes &lt;name&gt;.xml into the receiver's folder: the NavHdr and the items. The coverage's top and bottom
    /// are the latitudes of the BMP's decoded top and bottom rows, i.e. south and north: the receiver writes the north row
    /// first into the (bottom-up) BMP file and src turns the decoded image over.</summary>
    string Product(string name, NavPID pid, int issued, double west, double south, double east, double north, string items)
    {
      // The XML path doubles as the header's Filename, which the feed test compares against.
      string path = Path.Combine(Root, name + ".xml");
      // Issued and Valid both get the issue time. For Product(..., -60, 10, -58, 12) the
      // Coordinates read top 10, bottom 12, left -60, right -58, which the feed turns into
      // RectangleF(-60, 10, 2, 2).
      string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<NavProduct>\n<NavHdr>\n"
        + "<pid>" + (int)pid + "</pid>\n<Issued><date>" + issued + "</date></Issued>\n<Valid><date>" + issued + "</date></Valid>\n"
        + "<Coordinates><top>" + F(south) + "</top><bottom>" + F(north) + "</bottom><left>" + F(west) + "</left><right>" + F(east) + "</right></Coordinates>\n"
        + "<Desc>" + name + "</Desc>\n</NavHdr>\n" + items + "\n</NavProduct>\n";
      // Registered before writing, so Dispose removes it even if the write or rename throws.
      _Files.Add(path);
      // Writing to .part and then renaming means the feed, which looks for .xml files, never reads
      // a half-written product.
      File.WriteAllText(path + ".part", xml);
      File.Move(path + ".part", path);
      return path;
    }

    /// <summary>Writes &lt;name&gt;.bmp: an 8-bit BMP of palette indices, pixels[0, *] being the north row, and its colour table.</summary>
    string Bitmap8(string name, byte[,] pixels, Color[] palette)
    {
      // BMP rows are padded to a multiple of 4 bytes: width 20 gives stride 20, width 4 gives 4,
      // and width 21 would give 24.
      string path = Path.Combine(Root, name + ".bmp");
      int h = pixels.GetLength(0), w = pixels.GetLength(1), stride = (w + 3) & ~3;
      // Pixel data starts after the 14-byte file header, the 40-byte info header and 256 four-byte
      // palette entries, which is 1078 bytes.
      int offset = 14 + 40 + 256 * 4;
      // Registered before the file is created, so a failed write still leaves nothing behind.
      _Files.Add(path);
      using (BinaryWriter bw = new BinaryWriter(File.Create(path)))
      {
        // File header: the "BM" signature, the total file size, both reserved shorts written as
        // one zero int, then the pixel data offset.
        bw.Write((byte)'B'); bw.Write((byte)'M'); bw.Write(offset + stride * h); bw.Write(0); bw.Write(offset);
        // Info header: its own size, width, a positive height (which makes the BMP bottom-up), one
        // plane and 8 bits per pixel.
        bw.Write(40); bw.Write(w); bw.Write(h); bw.Write((short)1); bw.Write((short)8);
        // No compression, the pixel data size, 2835 pixels per metre (about 72 dpi) on both axes,
        // 256 colours used and 0, meaning all of them are important.
        bw.Write(0); bw.Write(stride * h); bw.Write(2835); bw.Write(2835); bw.Write(256); bw.Write(0);
        // The palette must have at least 256 entries, or indexing throws.
        for (int i = 0; i < 256; i++)
        {
          // BMP palette entries are stored blue, green, red, then a reserved zero byte.
          bw.Write(palette[i].B); bw.Write(palette[i].G); bw.Write(palette[i].R); bw.Write((byte)0);
        }
        // Rows are stored in array order, pixels[0, *] first. In a bottom-up BMP that stored row
        // decodes as the image's bottom row, which is why Product swaps top and bottom. Padding
        // bytes are zero.
        for (int y = 0; y < h; y++)
          for (int x = 0; x < stride; x++)
            bw.Write(x < w ? pixels[y, x] : (byte)0);
      }
      return path;
    }

    /// <summary>
    /// The BMP is written before the XML. The XML appears last through the rename, so the BMP is
    /// already in place when the feed sees the product, and a raster found without its BMP is
    /// dropped.
    /// </summary>
    string Raster(string name, NavPID pid, int issued, double west, double south, double east, double north, byte[,] px, Color[] pal)
    {
      string bmp = Bitmap8(name, px, pal);
      // The href is the BMP's full path, and the header's BmFile is checked against it.
      return Product(name, pid, issued, west, south, east, north, "<NavBmap><href>" + bmp + "</href><prec>1</prec><offset>0</offset></NavBmap>");
    }

    /// <summary>A square raster: its north half of one palette index, its south half of another.</summary>
    static byte[,] Halves(int size, byte north, byte south)
    {
      // With an odd size the south half gets the extra row. For size 20, rows 0 to 9 hold the
      // north index and rows 10 to 19 the south one.
      byte[,] px = new byte[size, size];
      for (int y = 0; y < size; y++)
        for (int x = 0; x < size; x++)
          px[y, x] = y < size / 2 ? north : south;
      return px;
    }

    // Distinct colours, none white: index i is (i, 5i, 255-i).
    static readonly Color[] Spectrum = Enumerable.Range(0, 256).Select(i => Color.FromArgb(i, i * 5 % 256, 255 - i)).ToArray();

    // The winds' palette: red = speed / 10 kn, green = direction / 15 degrees; index 0 white (no data).
    static readonly Color[] Winds = Enumerable.Range(0, 256).Select(i => i == 0 ? Color.White : Color.FromArgb(i % 10, i / 10 % 25, 100)).ToArray();

    /// <summary>
    /// Emits the point count and then "lat,lon " pairs. For example, Points(25, -89, 24, -88) gives
    /// "&lt;points&gt;2&lt;/points&gt;25,-89 24,-88 ". An odd number of values throws on the last
    /// pair.
    /// </summary>
    static string Points(params double[] latlon)
    {
      StringBuilder sb = new StringBuilder("<points>" + latlon.Length / 2 + "</points>");
      for (int i = 0; i < latlon.Length; i += 2)
        sb.Append(F(latlon[i]) + "," + F(latlon[i + 1]) + " ");
      return sb.ToString();
    }

    /// <summary>
    /// Echo tops, heading and speed are fixed. Only the id, position, type and date vary. The
    /// overlay test checks type 8 against pen 36 and type 1 against pen 33.
    /// </summary>
    static string StormAttr(string id, double lat, double lon, int type, int date)
    {
      return "<StormAttr><id>" + id + "</id><lat>" + F(lat) + "</lat><lon>" + F(lon) + "</lon><echotops>12000</echotops><heading>45</heading>"
        + "<knots>20</knots><type>" + type + "</type><date>" + date + "</date></StormAttr>";
    }

    /// <summary>
    /// Each lat/lon pair becomes a Forecast position, numbered from 1, all with the same date and
    /// track values. The storm id is fixed and only the name varies.
    /// </summary>
    static string Storm(string name, int date, params double[] latlon)
    {
      StringBuilder sb = new StringBuilder("<Storm><name>" + name + "</name><id>AL01</id><positions>" + latlon.Length / 2 + "</positions>");
      for (int i = 0; i < latlon.Length; i += 2)
        sb.Append("<Position><seq>" + (i / 2 + 1) + "</seq><pos>Forecast</pos><date>" + date + "</date><lat>" + F(latlon[i]) + "</lat><lon>" + F(latlon[i + 1])
          + "</lon><type>Hurricane</type><Track><dir>45</dir><speed>12</speed><maxwind>40</maxwind><gusts>55</gusts><pressure>980</pressure></Track><wrads>0</wrads></Position>");
      return sb.Append("</Storm>").ToString();
    }

    /// <summary>
    /// Phrase2 wraps its text in a text element while the other two phrases carry it inline. The
    /// hint test expects all three rendered the same way, as time, four spaces, text.
    /// </summary>
    static string City(string name, double lat, double lon)
    {
      return "<CityForecast><name>" + name + "</name><lat>" + F(lat) + "</lat><lon>" + F(lon) + "</lon><Phrase1><time>Today</time>Sunny</Phrase1>"
        + "<Phrase2><time>Tonight</time><text>Clear</text></Phrase2><Phrase3><time>Tomorrow</time>Showers</Phrase3></CityForecast>";
    }

    /// <summary>
    /// PIL and UGC are fixed and only the text varies. Tests use it as the item of marine zone
    /// products and as filler where the pid needs no other items.
    /// </summary>
    static string Bulletin(string text)
    {
      return "<Bulletin><PIL>CWFMFL</PIL><UGC><line>AMZ630</line><lat>25</lat><lon>-80</lon>AMZ630</UGC><Text>" + text + "</Text></Bulletin>";
    }

    /// <summary>
    /// At about 40 pixels a degree, the 800-pixel width spans about 20 degrees of longitude.
    /// Centred on -80 that is roughly -90 to -70, which holds every area the overlay test draws.
    /// </summary>
    static HostCanvas Chart(double lat, double lon)
    {
      HostCanvas canvas = new HostCanvas(800, 600);
      canvas.Center = new GlobePoint(Angle.Deg(lat), Angle.Deg(lon));
      canvas.Resolution = 0.0004; // about 40 pixels a degree of longitude
      return canvas;
    }

    static GlobePoint At(double lat, double lon) => new GlobePoint(Angle.Deg(lat), Angle.Deg(lon));

    // ---- the feed ----

    [Fact]
    public void FeedHandsEachProductToEveryObserver()
    {
      // Initialize read NavConfig.xml.
      Assert.Equal("127.0.0.1", Weather.NavConfig.IpAddr);
      Assert.Equal("ALL", Weather.NavConfig.ProductsMask);
      // Checked to three decimal places, as they are parsed from the configuration.
      Assert.Equal(59.5, Weather.MapTop.LatDeg, 3);
      Assert.Equal(-81.5, Weather.MapBottom.LonDeg, 3);

      // A second observer shows that the feed hands each product to every observer, not just the
      // first one attached.
      Presenter second = new Presenter();
      Weather.AttachWIP(second);
      // The finally detaches the extra observer even if an assert fails, so it doesn't stay
      // attached to the shared handler for later tests.
      try
      {
        int now = NavUtils.NavDateTimeNow();
        string xml = Raster("feed_sst", NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID, now, -60, 10, -58, 12, Halves(20, 100, 200), Spectrum);

        NavHdr hdr = _Presenter.Wait("feed_sst");
        Assert.NotNull(hdr);
        // Same, not Equal: both observers receive one and the same header object.
        Assert.Same(hdr, second.Wait("feed_sst"));
        Assert.Equal(NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID, hdr.Pid);
        Assert.Equal(now, hdr.Issued);
        Assert.Equal(xml, hdr.Filename);
        Assert.Equal(Path.ChangeExtension(xml, ".bmp"), hdr.BmFile);
        // x is west, y the top value (here the south latitude 10), width east minus west = 2, and
        // height 12 - 10 = 2.
        Assert.Equal(new RectangleF(-60, 10, 2, 2), hdr.Coord);
        // Besides being handed on, the header is queued under its pid.
        Assert.Contains(hdr, Weather.NavWeather.GetList(NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID).Cast<NavHdr>());
      }
      finally
      {
        Weather.DeattachWIP(second);
      }
    }

    [Fact]
    public void NewerProductOfTheSameCoverageAgesTheOlderOne()
    {
      int now = NavUtils.NavDateTimeNow();
      // Issued 30 minutes before now, with the same pid and coverage as the newer product written
      // next.
      string old = Raster("age_old", NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID, NavUtils.NavDateTimeAddMinutes(now, -30), -60, 14, -58, 16, Halves(20, 1, 2), Spectrum);
      // Waits until the older product is handed on, so it is queued before the newer one comes in
      // to replace it.
      Assert.NotNull(_Presenter.Wait("age_old"));
      string newer = Raster("age_new", NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID, now, -60, 14, -58, 16, Halves(20, 3, 4), Spectrum);
      Assert.NotNull(_Presenter.Wait("age_new"));

      // The receiver deleted the older product's files; the queue holds the newer one only.
      Assert.False(File.Exists(old));
      // The older product's BMP goes along with its XML.
      Assert.False(File.Exists(Path.ChangeExtension(old, ".bmp")));
      Assert.True(File.Exists(newer));
      // Desc carries the name passed to Product, which makes queue entries easy to identify.
      List<string> queued = Weather.NavWeather.GetList(NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID).Cast<NavHdr>().Select(h => h.Desc).ToList();
      Assert.Contains("age_new", queued);
      Assert.DoesNotContain("age_old", queued);

      // One that is not newer than the one queued is a duplicate: deleted, the queue unchanged.
      string dup = Raster("age_dup", NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID, NavUtils.NavDateTimeAddMinutes(now, -10), -60, 14, -58, 16, Halves(20, 5, 6), Spectrum);
      // A duplicate is never handed on, so the deletion of its XML is the only signal to wait for.
      Assert.True(Until(() => !File.Exists(dup)));
      queued = Weather.NavWeather.GetList(NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID).Cast<NavHdr>().Select(h => h.Desc).ToList();
      Assert.Contains("age_new", queued);
      Assert.DoesNotContain("age_dup", queued);
    }

    [Theory]
    [InlineData(2026, 12, 31, 23, 50)] // 90 minutes on is the next year
    [InlineData(2041, 12, 31, 0, 0)]   // the last year that fits
    public void NavDatesOfTodayAndLaterFitAndComeBack(int y, int mo, int d, int h, int m)
    {
      DateTime dt = new DateTime(y, mo, d, h, m, 0);
      int nav = NavUtils.ToNavDateTime(dt);
      Assert.True(nav > 1010000); // what NavHdr's XML reader takes as a good date
      Assert.Equal(dt, NavUtils.FromNavDateTime(nav));
      // Adding 90 minutes through the nav arithmetic must match DateTime arithmetic, including the
      // step into the next year in the first row.
      Assert.Equal(dt.AddMinutes(90), NavUtils.FromNavDateTime(NavUtils.NavDateTimeAddMinutes(nav, 90)));
      // A later time must give a larger nav value, so nav values compare in time order.
      Assert.True(NavUtils.ToNavDateTime(dt.AddMinutes(1)) > nav);
    }

    [Theory]
    [InlineData("nobmp", 5, false)]   // a raster without its BMP
    [InlineData("notkept", 0x13, true)] // marine warnings: not a product the feed keeps
    public void ProductsTheFeedCannotKeepAreDeletedAndNotHandedOn(string name, int pid, bool withBmp)
    {
      // Only the second row writes a BMP, which shows that a dropped product's BMP is deleted
      // along with its XML.
      if (withBmp)
        Bitmap8("drop_" + name, Halves(4, 1, 1), Spectrum);
      // Bulletin only fills in items. Coverage 18 to 20 is this test's own area.
      string xml = Product("drop_" + name, (NavPID)pid, NavUtils.NavDateTimeNow(), -60, 18, -58, 20, Bulletin("dropped"));
      // Deletion is the feed's only visible response, so the test polls for it.
      Assert.True(Until(() => !File.Exists(xml)));
      Assert.False(File.Exists(Path.ChangeExtension(xml, ".bmp")));
      // Got rather than Wait, because nothing should arrive. It runs after the deletion, once the
      // feed has dealt with the product.
      Assert.Null(_Presenter.Got("drop_" + name));
    }

    [Fact]
    public void ProductWithoutCoverageIsNotHandedOnAndTheFeedGoesOn()
    {
      int now = NavUtils.NavDateTimeNow();
      // Written directly, with no Coordinates and without the .part rename.
      string bad = Path.Combine(Root, "bad_nocoord.xml");
      // Registered for Dispose, since nothing here expects the feed to delete it.
      _Files.Add(bad);
      File.WriteAllText(bad, "<NavProduct><NavHdr><pid>18</pid><Issued><date>" + NavUtils.NavDateTimeAddMinutes(now, -5) + "</date></Issued><Valid><date>" + now
        + "</date></Valid><Desc>bad_nocoord</Desc></NavHdr>" + Bulletin("bad") + "</NavProduct>");
      // A valid product written after the bad one. Its arrival shows the feed went on.
      Product("bad_after", NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID, now, -60, 22, -58, 24, Bulletin("after"));

      Assert.NotNull(_Presenter.Wait("bad_after"));
      // Checked only after bad_after has arrived.
      Assert.Null(_Presenter.Got("bad_nocoord"));
      // The bad product leaves the feed online.
      Assert.True(Weather.IsOnline);
    }

    // ---- the overlays ----

    [Fact]
    public void OverlaysDrawTheirProductsAndLegends()
    {
      // The host attached one processor of each kind to its chart canvas.
      string[] kinds = Weather.Observers.OfType<IWeatherOverlayProcessor>().Select(p => p.GetType().Name).Distinct().ToArray();
      // The host has already attached one processor of each of 11 kinds to its own canvas.
      Assert.Equal(11, kinds.Length);

      // The chart is centred so all eleven product areas fall on it.
      HostCanvas canvas = Chart(27, -80);
      canvas.IsOverlayPaletteVisible = true;
      canvas.ShowStormDetails = true;
      List<IWeatherOverlayProcessor> processors = new List<IWeatherOverlayProcessor>();
      try
      {
        // Create returns false only for BaseChart. The processors it adds are found by diffing the
        // observer list before and after each call.
        foreach (WeatherCommon.WeatherOverlayEnum overlay in Enum.GetValues(typeof(WeatherCommon.WeatherOverlayEnum)))
        {
          List<IWeatherObserver> before = Weather.Observers.ToList();
          Assert.Equal(overlay != WeatherCommon.WeatherOverlayEnum.BaseChart, WeatherOverlaysFactory.Create(canvas, overlay));
          processors.AddRange(Weather.Observers.Except(before).OfType<IWeatherOverlayProcessor>());
        }
        // Exactly one new processor for each overlay other than BaseChart.
        Assert.Equal(11, processors.Count);
        foreach (IWeatherOverlayProcessor p in processors)
          p.Enable = true;

        int now = NavUtils.NavDateTimeNow();
        // Rasters sit in 3 by 3 degree cells on a grid, each with a different pair of palette
        // indices, so every overlay's pixels can be told apart.
        Raster("ov_nowrad", NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID, now, -89, 31, -86, 34, Halves(20, 10, 30), Spectrum);
        Raster("ov_canrad", NavPID.NAV_CANADIAN_RADAR_PRODUCT_ID, now, -85, 31, -82, 34, Halves(20, 2, 6), Spectrum);
        Raster("ov_sst", NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID, now, -81, 31, -78, 34, Halves(20, 100, 200), Spectrum);
        Raster("ov_wave", NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID, now, -77, 31, -74, 34, Halves(20, 50, 150), Spectrum);
        Raster("ov_echo", NavPID.NAV_ECHO_TOPS_PRODUCT_ID, now, -89, 27, -86, 30, Halves(20, 5, 12), Spectrum);
        // Winds: 30 kn to the east in the north half, calm (no arrows) in the south half.
        Raster("ov_wind", NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID, now, -85, 27, -82, 30, Halves(40, 63, 30), Winds);
        // Surface items span -81 to -71 and 25 to 30. Their points are the ones checked later with
        // the drawn lambda.
        Product("ov_surface", NavPID.NAV_SURFACE_0_HOURS_PRODUCT_ID, now, -81, 25, -71, 30,
          "<Front><type>Cold</type>" + Points(29, -80, 28, -78, 26.5, -77) + "</Front>"
          + "<Front><type>Warm</type>" + Points(29, -76, 29.5, -74, 29, -72) + "</Front>"
          + "<Isobar><pressure>1012</pressure>" + Points(27, -80, 26, -76, 27, -72) + "</Isobar>"
          + "<PressureCentre><type>High</type><pressure>1030</pressure><lat>28</lat><lon>-75</lon></PressureCentre>"
          + "<PressureCentre><type>Low</type><pressure>998</pressure><lat>26</lat><lon>-79</lon></PressureCentre>");
        // Its middle point, 24,-88, is the one checked against pen 31.
        Product("ov_lightning", NavPID.NAV_LIGHTNING_PRODUCT_ID, now, -90, 22, -86, 26, "<Lightning>" + Points(25, -89, 24, -88, 23, -87) + "</Lightning>");
        Product("ov_city", NavPID.NAV_CITY_FORECASTS_PRODUCT_ID, now, -85, 22, -81, 26, City("Key West", 24.5, -81.8));
        // Two storms of different types, at 23,-79 and 22,-78, checked against different pens.
        Product("ov_stormattr", NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID, now, -81, 21, -77, 24, StormAttr("T1", 23, -79, 8, now) + StormAttr("H2", 22, -78, 1, now));
        Product("ov_stormtrack", NavPID.NAV_STORM_TRACKS_PRODUCT_ID, now, -77, 21, -71, 25, Storm("ALPHA", now, 21.5, -76, 22.5, -74.5, 24, -73));
        // Every product must be handed on before rendering, or an overlay could draw without its
        // data.
        foreach (string name in new[] { "ov_nowrad", "ov_canrad", "ov_sst", "ov_wave", "ov_echo", "ov_wind", "ov_surface", "ov_lightning", "ov_city", "ov_stormattr", "ov_stormtrack" })
          Assert.NotNull(_Presenter.Wait(name));

        // The host draws each overlay on its chart, and the legends below it.
        Bitmap chart = canvas.Render();
        // The overlays draw into the canvas's own Graphics, and the chart bitmap is what is
        // sampled afterwards.
        Graphics g = canvas.GetContext().Graphics;
        Color background = chart.GetPixel(0, 0);
        using (Bitmap legends = new Bitmap(canvas.Width, 320))
        using (Graphics gl = Graphics.FromImage(legends))
        {
          gl.Clear(Color.Black);
          // Legends stack upward from the bottom of the 320-pixel strip. Each DrawPalette must
          // move legend.Y up, which is asserted below.
          Point legend = new Point(10, legends.Height - 5);
          foreach (IWeatherOverlayProcessor p in processors)
          {
            p.Draw(g);
            int y = legend.Y;
            p.DrawPalette(gl, ref legend);
            Assert.True(legend.Y < y, p.GetType().Name + " drew no legend");
          }
          using (Bitmap both = new Bitmap(canvas.Width, canvas.Height + legends.Height))
          using (Graphics gb = Graphics.FromImage(both))
          {
            gb.DrawImage(chart, 0, 0);
            gb.DrawImage(legends, 0, canvas.Height);
            // Saves chart and legends together next to the test binaries for a person to look at.
            // Nothing in the tests reads the file back.
            both.Save(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "weather_overlays.png"), System.Drawing.Imaging.ImageFormat.Png);
          }
          // The raster legends show the products' palette.
          Assert.Contains(Spectrum[1].ToArgb(), Enumerable.Range(0, legends.Width).SelectMany(x => Enumerable.Range(0, legends.Height).Select(y => legends.GetPixel(x, y).ToArgb())));
        }

        IGlobeContext ctx = canvas.GetContext();
        // Maps a lat/lon through the canvas context to a device pixel and reads that pixel from
        // the chart.
        Func<double, double, Color> pixel = (lat, lon) => { Point p = ctx.ToDev(At(lat, lon)); return chart.GetPixel(p.X, p.Y); };
        // Allows 3 per channel, so opacity or rounding don't fail exact colour matches.
        Func<Color, Color, bool> near = (a, b) => Math.Abs(a.R - b.R) <= 3 && Math.Abs(a.G - b.G) <= 3 && Math.Abs(a.B - b.B) <= 3;

        // Rasters in the product's palette, north up.
        Assert.True(near(Spectrum[10], pixel(33.2, -87.5)) && near(Spectrum[30], pixel(31.8, -87.5)), "NOWRAD");
        // Each cell spans 31 to 34, so 33.2 lies in the north half and 31.8 in the south half. The
        // longitude is the cell's middle.
        Assert.True(near(Spectrum[2], pixel(33.2, -83.5)) && near(Spectrum[6], pixel(31.8, -83.5)), "Canadian radar");
        Assert.True(near(Spectrum[100], pixel(33.2, -79.5)) && near(Spectrum[200], pixel(31.8, -79.5)), "sea temperature");
        Assert.True(near(Spectrum[50], pixel(33.2, -75.5)) && near(Spectrum[150], pixel(31.8, -75.5)), "wave height");
        // Echo tops are checked only for differing halves and a south half that is not background,
        // not for exact colours.
        Assert.NotEqual(pixel(29.2, -87.5), pixel(27.8, -87.5));
        Assert.NotEqual(background, pixel(27.8, -87.5));
        // Winds shaded by speed (3: 255 - 3 * 25).
        Assert.True(near(Color.FromArgb(180, 180, 255), pixel(29.2, -83.5)), "winds");
        // Arrows where the wind blows: in the north half only.
        Color arrow = canvas.PenSet[23].Color;
        // ov_wind's north half uses index 63, which gives red 63 % 10 = 3 (30 kn) and green 63 /
        // 10 % 25 = 6. The south half uses index 30, which gives red 0, so speed 0 and no arrows.
        // The boxes run from 30 down to 28.5 and from 28.5 down to 27.
        Point nw = ctx.ToDev(At(30, -85)), mid = ctx.ToDev(At(28.5, -82)), se = ctx.ToDev(At(27, -82));
        // Counts pixels that exactly match the arrow pen's colour inside the box from the left
        // edge nw.X to mid.X, between the given rows.
        Func<int, int, int> arrows = (top, bottom) => Enumerable.Range(nw.X, mid.X - nw.X).Sum(x => Enumerable.Range(top, bottom - top).Count(y => chart.GetPixel(x, y).ToArgb() == arrow.ToArgb()));
        Assert.True(arrows(nw.Y, mid.Y) > 0, "no arrows in the north half");
        Assert.Equal(0, arrows(mid.Y, se.Y));

        // Fronts, isobars, pressure centres, lightning, city forecasts, storm symbols and tracks in their pens.
        Func<double, double, int, int, bool> drawn = (lat, lon, pen, r) =>
        {
          // Searches the (2r+1)-pixel square around the point for the pen's exact colour. With r =
          // 3 that is a 7 by 7 box.
          Point c = ctx.ToDev(At(lat, lon));
          int argb = canvas.PenSet[pen].Color.ToArgb();
          for (int x = c.X - r; x <= c.X + r; x++)
            for (int y = c.Y - r; y <= c.Y + r; y++)
              if (chart.GetPixel(x, y).ToArgb() == argb)
                return true;
          return false;
        };
        Assert.True(drawn(29, -80, (int)WeatherImageProcessor.WeatherItemColor.COLD_FRONT, 3), "cold front");
        Assert.True(drawn(29.5, -74, (int)WeatherImageProcessor.WeatherItemColor.WARM_FRONT, 3), "warm front");
        Assert.True(drawn(26, -76, (int)WeatherImageProcessor.WeatherItemColor.ISOBAR_LABEL, 3), "isobar");
        Assert.True(drawn(28, -75, (int)WeatherImageProcessor.WeatherItemColor.HA_LABEL, 3), "high");
        Assert.True(drawn(26, -79, (int)WeatherImageProcessor.WeatherItemColor.LA_LABEL, 3), "low");
        // These pens are given as plain numbers, while the ones above come from WeatherItemColor.
        Assert.True(drawn(24, -88, 31, 6), "lightning");
        Assert.True(drawn(24.5, -81.8, 39, 6), "city forecast");
        Assert.True(drawn(23, -79, 36, 10), "tornadic storm");
        Assert.True(drawn(22, -78, 33, 10), "probable hail");
        Assert.True(drawn(22.5, -74.5, 37, 2), "storm track");
      }
      finally
      {
        // Destroyed in finally so the test's processors don't stay attached to the shared handler.
        foreach (IWeatherOverlayProcessor p in processors)
          WeatherOverlaysFactory.Destroy(p);
      }
    }

    // ---- queries and settings ----

    [Fact]
    public void CursorInfoFiltersTellWhatIsAtAPoint()
    {
      int now = NavUtils.NavDateTimeNow();
      // Products sit in 3 by 3 degree cells around 28,-45: rasters in the 31 to 34 row, point
      // products in the 26 to 29 row and the zone in the 21 to 24 row.
      Raster("q_sst", NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID, now, -51, 31, -48, 34, Halves(20, 100, 200), Spectrum);
      Raster("q_wave", NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID, now, -47, 31, -44, 34, Halves(20, 50, 150), Spectrum);
      Raster("q_wind", NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID, now, -43, 31, -40, 34, Halves(20, 63, 30), Winds);
      Product("q_city", NavPID.NAV_CITY_FORECASTS_PRODUCT_ID, now, -51, 26, -48, 29, City("Bermuda", 27.5, -49.5));
      Product("q_storm", NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID, now, -47, 26, -44, 29, StormAttr("Q7", 27.5, -45.5, 2, now));
      Product("q_track", NavPID.NAV_STORM_TRACKS_PRODUCT_ID, now, -43, 26, -40, 29, Storm("BRAVO", now, 26.5, -42, 27.5, -41));
      Product("q_zone", NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID, now, -51, 21, -48, 24, Bulletin("NE winds 15 kt. Seas 4 ft."));
      foreach (string product in new[] { "q_sst", "q_wave", "q_wind", "q_city", "q_storm", "q_track", "q_zone" })
        Assert.NotNull(_Presenter.Wait(product));

      HostCanvas canvas = Chart(28, -45);
      LocalWeatherSettings settings = new LocalWeatherSettings();
      // Defaults first, then only the overlays the filters must answer for are switched on.
      settings.SetToDefault();
      settings.WaterTempOverlayEnable = settings.WaveHeightsOverlayEnable = settings.WindsForcastOverlayEnable = true;
      settings.CityForecastsOverlayEnable = settings.StormOverlayEnable = true;

      // The chain as the host builds it for the cursor's hint.
      IWeatherInfoFilter[] chain = { new WeatherStormInfoFilter(), new WeatherTropicalStormTrackingInfoFilter(), new WeatherCityForecastsInfoFilter(),
        new WindForecastsInfoFilter(), new WeatherWaveForecastsInfoFilter(), new WaterTempForecastsInfoFilter(), new WeatherMarineForecastInfoFilter() };
      // Links each filter to the next, so a query that starts at chain[0] passes down until a
      // filter answers.
      for (int i = 0; i + 1 < chain.Length; i++)
        chain[i].NextFilter(chain[i + 1]);
      string name = null;
      // name is captured, so each call leaves the answering filter's name in it for the asserts
      // that follow.
      Func<double, double, string> hint = (lat, lon) => chain[0].Filter(At(lat, lon), settings, canvas.GetContext(), out name);

      Assert.Equal("Water Temperature:    68 \u00b0C", hint(33.2, -49.5)); // index 100: 40 + 293 * 100 / 253 = 155 F
      Assert.Equal("Water Temperature", name);
      Assert.Equal("Wave Heights:    23 m", hint(31.8, -45.5)); // south half, index 150: 127 * 150 / 254 = 75 ft
      // Index 63 has red 3, which is 30 kn.
      Assert.Equal("Wind Speed:  030.0 kn", hint(33.2, -41.5));
      Assert.Equal("Wind Speed", name);
      Assert.Equal("Today    Sunny" + Environment.NewLine + "Tonight    Clear" + Environment.NewLine + "Tomorrow    Showers" + Environment.NewLine, hint(27.5, -49.5));
      Assert.Equal("CityForecasts", name);
      Assert.StartsWith("ID:  Q7", hint(27.5, -45.5));
      Assert.Equal("StormAttributes", name);
      Assert.StartsWith("BRAVO Hurricane", hint(27.5, -41));
      Assert.Equal("Tropical Storm Tracking", name);
      Assert.Equal("NE winds 15 kt. Seas 4 ft.", hint(22.5, -49.5));
      Assert.Equal("Weather Forecast", name);
      // 22.5,-41 lies outside every product written here, so no filter answers and the hint is
      // empty.
      Assert.Equal(string.Empty, hint(22.5, -41));

      // An overlay switched off gives no hint there.
      settings.WaterTempOverlayEnable = false;
      // The same point as the first hint now gives nothing: no other filter answers once water
      // temperature is off.
      Assert.Equal(string.Empty, hint(33.2, -49.5));
    }

    [Fact]
    public void StatisticsAndPalettesComeFromTheLatestProducts()
    {
      int now = NavUtils.NavDateTimeNow();
      // Reversed, so the palette read back cannot be mistaken for Spectrum.
      Color[] reversed = Spectrum.Reverse().ToArray();
      Raster("st_sst", NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID, now, -60, 26, -58, 28, Halves(4, 1, 2), reversed);
      // Two Stats entries, ids 5 and 130, with their expected and sent counts.
      Product("st_stats", NavPID.NAV_STATISTICS_PRODUCT_ID, now, -60, 26, -58, 28, "<Stats><year>2026</year><pids>2</pids>"
        + "<Product><id>5</id><expected>10</expected><sent>8</sent></Product><Product><id>130</id><expected>4</expected><sent>0</sent></Product></Stats>");
      Assert.NotNull(_Presenter.Wait("st_sst"));
      Assert.NotNull(_Presenter.Wait("st_stats"));

      Assert.Equal(2026, Weather.GetStatistics().year);
      List<IWeatherOverlay> overlays = new WeatherStatistics(new[] { NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID, NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID, NavPID.NAV_ECHO_TOPS_PRODUCT_ID }).GetStatistics();
      // Only sea temperature was received. Availability follows received products, not the
      // statistics.
      Assert.Equal(new[] { true, false, false }, overlays.Select(o => o.IsAvailable));
      Assert.Equal(8, overlays[0].Stat.sent);
      Assert.Equal(10, overlays[0].Stat.expected);
      // The second overlay takes its expected count of 4 from the Stats entry with id 130.
      Assert.Equal(4, overlays[1].Stat.expected);

      // The palette of the product's BMP; none for a product not received.
      Color[] palette = Weather.GetProductPalette(NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID);
      // Compared as ARGB ints, since Color equality also compares names.
      Assert.Equal(reversed.Select(c => c.ToArgb()), palette.Select(c => c.ToArgb()));
      // Empty, not null, for a product that was never received.
      Assert.Empty(Weather.GetProductPalette(NavPID.NAV_WAVE_DIRECTION_0_HOUR_PRODUCT_ID));
    }

    [Fact]
    public void ReceiverGoneStopsReceivingAndItsReturnResumes()
    {
      Assert.True(Weather.IsOnline);
      // Starts from a receiving state, so the loss below is observable.
      Assert.True(Until(() => Weather.IsReceivingData));
      string away = Root + ".away";
      // Moving the folder away makes the receiver look gone.
      Directory.Move(Root, away);
      try
      {
        Assert.True(Until(() => !Weather.IsReceivingData));
        // Online and receiving are separate states: losing the folder stops receiving but leaves
        // the handler online.
        Assert.True(Weather.IsOnline);
      }
      finally
      {
        // Restored in finally so later tests keep their folder even if an assert fails.
        Directory.Move(away, Root);
      }
      // A longer timeout than the default 5000 ms for receiving to resume.
      Assert.True(Until(() => Weather.IsReceivingData, 8000));
      // A product arriving after the return shows the feed watches the folder again.
      Product("on_back", NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID, NavUtils.NavDateTimeNow(), -60, 30, -58, 32, Bulletin("back"));
      Assert.NotNull(_Presenter.Wait("on_back"));
    }

    [Fact]
    public void SettingsAndQuickCombosAreSavedAndLoaded()
    {
      string path = Path.Combine(DataDirectoryHelper.CurrentSchemaCurrentPath(DataType.UserSettings), "WeatherSettings.xml");
      // The user's existing file is kept so the finally can put it back.
      byte[] kept = File.Exists(path) ? File.ReadAllBytes(path) : null;
      try
      {
        // Deleted so the load starts with no saved settings.
        File.Delete(path);
        WeatherSettingsManager manager = Weather.SettingsManager;

        // None saved yet: the defaults, saved.
        LocalWeatherSettings settings = new LocalWeatherSettings();
        // With no file, LoadSettings returns true, fills in the defaults and writes them to disk.
        Assert.True(manager.LoadSettings(ref settings));
        Assert.True(File.Exists(path));
        Assert.Equal(255, settings.Opacity);
        Assert.True(settings.ShowIsoBar);
        Assert.False(settings.NoradOverlayEnable);
        Assert.Equal(5, settings.WeatherQuickCombos.Count);
        // None of the five combos is enabled by default, so the combo value is empty.
        Assert.Equal(string.Empty, settings.GetQuickComboValue());

        settings.NoradOverlayEnable = true;
        settings.BarometricalOverlayEnable = true;
        settings.ShowIsoBar = false;
        settings.Opacity = 128;
        settings.WeatherQuickCombos[1].Value = "SeaTemperature Wind";
        settings.WeatherQuickCombos[3].Value = "NowRAD Lightning";
        settings.WeatherQuickCombos[3].Enabled = true;
        settings.WeatherQuickCombos[4].Value = "WaveHeight";
        settings.WeatherQuickCombos[4].Enabled = true;
        // Changes four settings and three combos, two of them enabled, before saving.
        manager.SaveSettings(settings);

        LocalWeatherSettings loaded = new LocalWeatherSettings();
        Assert.True(manager.LoadSettings(ref loaded));
        Assert.True(loaded.NoradOverlayEnable);
        Assert.True(loaded.BarometricalOverlayEnable);
        Assert.False(loaded.ShowIsoBar);
        Assert.Equal(128, loaded.Opacity);
        // Combos left unset load as empty strings.
        Assert.Equal(new[] { "", "SeaTemperature Wind", "", "NowRAD Lightning", "WaveHeight" }, loaded.WeatherQuickCombos.Select(c => c.Value));
        Assert.Equal("NowRAD Lightning", loaded.GetQuickComboValue()); // the first one enabled

        // The host hands them to its chart canvas.
        HostCanvas canvas = new HostCanvas(10, 10);
        // CopyTo passes the loaded settings on to the host canvas.
        loaded.CopyTo(canvas);
        Assert.True(canvas.NoradOverlayEnable);
        Assert.Equal(128, canvas.Opacity);

        // A damaged file does not load.
        File.WriteAllText(path, "<LocalWeatherSettings><Opacity>dim</Opacity>");
        // A non-numeric Opacity in an unclosed document makes LoadSettings return false.
        Assert.False(manager.LoadSettings(ref loaded));
      }
      finally
      {
        // Removes the test's file, then restores the kept one, if any.
        File.Delete(path);
        if (kept != null)
          File.WriteAllBytes(path, kept);
      }
    }
  }
}
