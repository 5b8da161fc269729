using System;
using System.Collections;
using System.Threading;
using System.Drawing;

namespace NavSdk
{
	/// <summary>
	/// NavHdr item class implementation.
	/// </summary>
	/// <remarks>
    /// Support persistence via its XML data representation.
	/// </remarks>
	public class NavHdr
	{
		private int index;			// product index in index table
		private NavPID pid;			// product identifier
		private int issued;			// issue date WIM
		private int valid;			// valid to date WIM
		private string filename;	// nav file name
		private NavFiles created;	// nav data file types in the Wx set, see NavFiles
		private byte planes;		// raster planes
		private NavType prodType;	// product type class
		public  string Desc;		// only bmap products have a description field
		private RectangleF coord;	// individual product coverage rectangle

		/// <summary>
		/// Wx set Index Table index value
		/// </summary>
		public int Index
		{get{return index;}}

		/// <summary>
		/// Wx set PID
		/// </summary>
		public NavPID Pid
		{
			get{return pid;}
			set{pid = value;}
		}

		/// <summary>
		/// Wx set Issue date
		/// </summary>
		public int Issued
		{get{return issued;}}
		/// <summary>
		/// Wx set Valid date
		/// </summary>
		public int Valid
		{get{return valid;}}
		/// <summary>
		/// Wx set .nav file name
		/// </summary>
		public string Filename
		{get{return filename;}}
		/// <summary>
		/// Wx set .nav files created bit pattern
		/// </summary>
		public NavFiles Created
		{get{return created;}}
		/// <summary>
		/// Wx set .nav file number of raster planes
		/// </summary>
		public byte Planes
		{get{return planes;}}
		/// <summary>
		/// Wx set coverage box
		/// </summary>
		public System.Drawing.RectangleF Coord
		{get{return coord;}}
		/// <summary>
		/// Wx set BMAP pathname for the active raster, else empty
		/// </summary>
		public string BmFile
		{
			get
			{
				// Returns empty, not null, when the product is not raster or has no items.
				NavRaster bmap = RasterItem;
				if (bmap != null)
					return bmap.bmFile;
				else
					return "";
			}
		}
		/// <summary>
		/// Wx set (overall) industry product tag type
		/// </summary>
		public NavType ProdType
		{get{return prodType;}}

		/// <summary>
		/// ArrayList items index
		/// </summary>
		private int current = -1;
		/// <summary>
		/// ArrayList of product items of this product's tag type
		/// </summary>
		private ArrayList items;

		/// <summary>
		/// ArrayList item of specific product tag type - for NAV_TYPE_RASTER only
		/// </summary>
		public NavRaster RasterItem
		{
			get
			{
				if ((prodType & NavType.NAV_TYPE_RASTER) != 0)
				{
					int i = current;
					
					// Before the first NextItem call current is -1. Clamping it to 0 lets a
					// single-item product be read without iterating.
					if (i < 0)
						i = 0;

					// Returns null when the list is empty or when NextItem has run past the end.
					if (i < items.Count)
					{
						return (NavRaster)items[i];
					}
				}

				return null;				
			}
		}
		/// <summary>
		/// ArrayList item of specific product tag type - for NAV_TYPE_SURFACE only
		/// </summary>
		public NavSurface SurfaceItem
		{
			get
			{
				if ((prodType & NavType.NAV_TYPE_SURFACE) != 0)
				{
					int i = current;
					
					if (i < 0)
						i = 0;

					if (i < items.Count)
					{
						return (NavSurface)items[i];
					}
				}

				return null;				
			}
		}
		/// <summary>
		/// ArrayList item of specific product tag type - for NAV_TYPE_STORMATTR only
		/// </summary>
		public NavStormAttr StormAttrItem
		{
			get
			{
				if ((prodType & NavType.NAV_TYPE_STORMATTR) != 0)
				{
					int i = current;
					
					if (i < 0)
						i = 0;

					if (i < items.Count)
					{
						return (NavStormAttr)items[i];
					}
				}

				return null;				
			}
		}
		/// <summary>
		/// ArrayList item of specific product tag type - for NAV_TYPE_BULLETIN only
		/// </summary>
		public NavBulletin BulletinItem
		{
			get
			{
				if ((prodType & NavType.NAV_TYPE_BULLETIN) != 0)
				{
					int i = current;
					
					if (i < 0)
						i = 0;

					if (i < items.Count)
					{
						return (NavBulletin)items[i];
					}
				}

				return null;				
			}
		}
		/// <summary>
		/// ArrayList item of specific product tag type - for NAV_TYPE_CITYFORECAST only
		/// </summary>
		public NavCityForecast CityForecastItem
		{
			get
			{
				if ((prodType & NavType.NAV_TYPE_CITYFORECAST) != 0)
				{
					int i = current;
					
					if (i < 0)
						i = 0;

					if (i < items.Count)
					{
						return (NavCityForecast)items[i];
					}
				}

				return null;				
			}
		}
		/// <summary>
		/// ArrayList item of specific product tag type - for NAV_TYPE_LIGHTNING only
		/// </summary>
		public NavLightning LightningItem
		{
			get
			{
				if ((prodType & NavType.NAV_TYPE_LIGHTNING) != 0)
				{
					int i = current;
					
					if (i < 0)
						i = 0;

					if (i < items.Count)
					{
						return (NavLightning)items[i];
					}
				}

				return null;				
			}
		}
		/// <summary>
		/// ArrayList item of specific product tag type - for NAV_TYPE_STATISTICS only
		/// </summary>
		public NavStatistics StatisticsItem
		{
			get
			{
				if ((prodType & NavType.NAV_TYPE_STATISTICS) != 0)
				{
					int i = current;
					
					if (i < 0)
						i = 0;

					if (i < items.Count)
					{
						return (NavStatistics)items[i];
					}
				}

				return null;				
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="idx">The index of this product from the NavCall INDEX directory</param>
		public NavHdr(int idx)
		{
			index = idx;

			pid = NavCall.WxPID(idx);
			issued = NavCall.WxDateIssued(idx);
			valid = NavCall.WxDateValid(idx);
			filename = NavCall.WxFilename(idx);
			created = NavCall.WxFilesCreated(idx);
			planes = NavCall.WxPlanes(idx);

			prodType = NavUtils.GetNavType(pid);

			// Planes is kept only for raster products, and every other type reports zero.
			if ((prodType & NavType.NAV_TYPE_RASTER) == 0)
				planes = 0;

			items = new ArrayList();
			current = -1;
		}

		/// <summary>
		/// Reset ArrayList items index.
		/// </summary>
		public int ResetItems()
		{
			// The count includes any null slots, which NextItem skips.
			current = -1;
			return items.Count;
		}
		/// <summary>
		/// Move to next item in ArrayList items set.
		/// </summary>
		/// <returns>False when at EOF.</returns>
		public bool NextItem()
		{			
			// Once the end is reached, current stays at Count and further calls return false until
			// ResetItems.
			if (current >= items.Count)
				return false;

			while ((current = current + 1) < items.Count)
			{
				if (items[current] != null)
					return true;
			}

			return false;	
		}
		/// <summary>
		/// Create object from its XML data representation (*.xml file).
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool FromXml(string filename)
		{
			XDocument xd = new XDocument();
			if (xd.XLoad(filename))
			{
				return FromXml(xd);
			}
			return false;
		}
        /// <summary>
        /// Create object from its XML data representation.
        /// </summary>
        /// <param name="xd"></param>
        public bool FromXml(XDocument xd)
        {
            // Only the cursor is reset. items keeps whatever earlier loads added, new items are
            // appended to it, and the count test below sees all of them.
            current = -1;

            XNode eRoot = xd.RootNode("NavProduct");
            if (eRoot == null)
                return false;

            if (!xd.SetChildNode(eRoot, "NavHdr"))
                return false;

            try
            {
                byte b;
                if (!xd.ToByte("pid", out b))
                    return false;

                // The stored pid byte must equal this header's pid. For the merged NOWRAD header,
                // a stored 1 is also accepted.
                if (b != (int)this.pid)
                {
                    if (pid != NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID)
                        return false;
                    if (b != 1)
                        return false;
                }

                if (!xd.ToDateTime("Issued", out this.issued))
                    return false;
                if (!xd.ToDateTime("Valid", out this.valid))
                    return false;

                if (!xd.ToCoord("Coordinates", out this.coord))
                    return false;

                // Desc is optional, and its result is not checked.
                xd.ToString("Desc", out this.Desc);

                // The first matching type bit decides the loader, with lightning tested before
                // raster. Success means the item list is non-empty afterwards.
                if ((prodType & NavType.NAV_TYPE_LIGHTNING) != 0)
                    return this.FromXmlLightning(xd) > 0;

                if ((prodType & NavType.NAV_TYPE_RASTER) != 0)
                    return this.FromXmlRaster(xd) > 0;

                if ((prodType & NavType.NAV_TYPE_SURFACE) != 0)
                    return this.FromXmlSurface(xd) > 0;

                if ((prodType & NavType.NAV_TYPE_STORMATTR) != 0)
                    return this.FromXmlStormAttr(xd) > 0;

                if ((prodType & NavType.NAV_TYPE_BULLETIN) != 0)
                    return this.FromXmlBulletin(xd) > 0;

                if ((prodType & NavType.NAV_TYPE_CITYFORECAST) != 0)
                    return this.FromXmlCityForecast(xd) > 0;                

                if ((prodType & NavType.NAV_TYPE_STATISTICS) != 0)
                    return this.FromXmlStatistics(xd) > 0;

            }
            catch (FormatException fex)
            {
                NavMain.debug("FromXml: {0}", fex.Message);
            }
            
            // Reached when no type bit matched or a FormatException was thrown. Other exceptions
            // propagate to the caller.
            return false;
        }

		/// <summary>
		/// Build RasterItem list from its XML representation.
		/// </summary>
		/// <returns></returns>
		private int FromXmlRaster(XDocument xd)
		{
			// Entries without href are skipped, while prec and offset are optional.
			bool rc = xd.SetChildNode("NavBmap");
			while (rc)
			{
				NavRaster bmap = new NavRaster();
				if (!xd.ToString("href", out bmap.bmFile))
				{
					rc = xd.NextNode();
					continue;
				}
				xd.ToByte("prec", out bmap.precision);
				xd.ToByte("offset", out bmap.offset);
				items.Add(bmap);

				rc = xd.NextNode();
			}

			return items.Count;
		}
		/// <summary>
		/// Build SurfaceItem list from its XML representation.
		/// </summary>
		/// <returns></returns>
		private int FromXmlSurface(XDocument xd)
		{
			// The four sections are read in this fixed order into one list: fronts, isobars,
			// pressure centres, storms. Any front whose points fail to parse is left out.
			bool rc = xd.SetChildNode("Front");
			while (rc)
			{
				NavSurface item = new NavSurface();
				item.@var = SurfaceVariation.SURFACE_FRONT;
				NavSurfaceFront front_var = new NavSurfaceFront();
			
				xd.ToString("type", out front_var.type);
				front_var.points = xd.FromXmlPoints();

				if (front_var.points != null)
				{
					item.variation = front_var;
					items.Add(item);
				}

				rc = xd.NextNode();
			}

			rc = xd.SetChildNode("Isobar");
			while (rc)
			{
				NavSurface item = new NavSurface();
				item.@var = SurfaceVariation.SURFACE_ISOBAR;
				NavSurfaceIsobar isobar_var = new NavSurfaceIsobar();

				// Isobars without a pressure are skipped.
				if (!xd.ToFloat("pressure", out isobar_var.pressure))
				{
					rc = xd.NextNode();
					continue;
				}

				isobar_var.points = xd.FromXmlPoints();
				if (isobar_var.points != null)
				{
					item.variation = isobar_var;
					items.Add(item);
				}

				rc = xd.NextNode();
			}

			rc = xd.SetChildNode("PressureCentre");
			while (rc)
			{
				NavSurface item = new NavSurface();
				item.@var = SurfaceVariation.SURFACE_PRESSURECENTRE;
				NavSurfacePressureCentre pc_var = new NavSurfacePressureCentre();

				xd.ToString("type", out pc_var.type);
				// A pressure centre needs both a pressure and a position, while type is optional.
				if (!xd.ToFloat("pressure", out pc_var.pressure))
				{
					rc = xd.NextNode();
					continue;
				}

				if (!xd.ToPointF(out pc_var.latlon))
				{
					rc = xd.NextNode();
					continue;
				}

				item.variation = pc_var;
				items.Add(item);

				rc = xd.NextNode();
			}

			rc = xd.SetChildNode("Storm");
			while (rc)
			{
				NavSurface item = new NavSurface();
				item.@var = SurfaceVariation.SURFACE_STORM;
				NavSurfaceStorm storm = new NavSurfaceStorm();

				xd.ToString("name", out storm.name);
				xd.ToString("id", out storm.id);

				int nPos;
				xd.ToInt("positions", out nPos);
				// A storm that declares no positions is skipped.
				if (nPos <= 0)
				{
					rc = xd.NextNode();
					continue;
				}
				
				storm.positions = new NavSurfaceStormPos[nPos];
				int ipos = 0;
				// A storm with no Position child ends the reading of all later Storm nodes.
				if (!xd.PushNode("Position"))
					break;
				do
				{
					NavSurfaceStormPos pos = new NavSurfaceStormPos();
					xd.ToInt("seq", out pos.seq);
					xd.ToString("pos", out pos.posType);
					xd.ToInt("date", out pos.date);
					xd.ToPointF(out pos.latlon);
					xd.ToString("type", out pos.type);

					// A position without a Track stops the position loop, and the shortfall then
					// drops the storm below.
					if (!xd.PushNode("Track"))
						break;
					xd.ToFloat("dir", out pos.dir);
					xd.ToFloat("speed", out pos.speed);
					xd.ToFloat("maxwind", out pos.maxwind);
					xd.ToFloat("gusts", out pos.gusts);
					xd.ToFloat("pressure", out pos.pressure);
					xd.PopNode();

					int nr;
					xd.ToInt("wrads", out nr);
					if (nr > 0)
					{
						// winds is sized to the declared count. Slots for Wind nodes that are
						// absent or lack points stay null.
						pos.winds = new NavSurfaceStormPosWind[nr];
						int irad = 0;
						if (!xd.PushNode("Wind"))
							break;
						do
						{
							NavSurfaceStormPosWind rw = new NavSurfaceStormPosWind();
							xd.ToFloat("speed", out rw.speed);
							rw.points = xd.FromXmlPoints();
							if (rw.points == null)
								break;
							pos.winds[irad] = rw;
							// Wind and Position nodes beyond the declared counts are ignored.
							if ((irad = irad + 1) >= nr)
								break;
						}
						while (xd.NextNode());
						xd.PopNode();
					}
				
					storm.positions[ipos] = pos;
					if ((ipos = ipos + 1) >= nPos)
						break;
				}
				while (xd.NextNode());
				xd.PopNode();

				// Reading fewer positions than declared drops this storm and stops reading any
				// further storms.
				if (ipos < nPos)
					break;

				item.variation = storm;
				items.Add(item);

				rc = xd.NextNode();
			}

			return items.Count;
		}
		/// <summary>
		/// Build StormAttrItem list from its XML representation.
		/// </summary>
		/// <returns></returns>
		private int FromXmlStormAttr(XDocument xd)
		{
			byte u = 16;

            bool rc = xd.SetChildNode("StormAttr");
            while (rc)
			{
				NavStormAttr saItem = new NavStormAttr();
				
				if (!xd.ToString("id", out saItem.id))
				{
					rc = xd.NextNode();
					continue;
				}
				
				if (!xd.ToPointF(out saItem.latlon))
				{
					rc = xd.NextNode();
					continue;
				}

				xd.ToInt("echotops", out saItem.echotops);
				xd.ToInt("heading", out saItem.heading);
				xd.ToInt("knots", out saItem.knots);
				xd.ToByte("type", out u);
				xd.ToInt("date", out saItem.date);

				// The byte is cast to the enum without a range check.
				saItem.type = (NavStormAttributeType)u;

				items.Add(saItem);

				rc = xd.NextNode();
			}

			return items.Count;
		}
		/// <summary>
		/// Build BulletinItem list from its XML representation.
		/// </summary>
		/// <returns></returns>
		private int FromXmlBulletin(XDocument xd)
		{
			bool rc = xd.SetChildNode("Bulletin");
			while (rc)
			{
				NavBulletin bull = new NavBulletin();

				if (!xd.ToString("PIL", out bull.pil))
				{
					rc = xd.NextNode();
					continue;
				}

				// The UGC block is optional, but a bulletin still needs PIL and Text.
				if (xd.PushNode("UGC"))
				{
					xd.ToString("line", out bull.ugc);
					xd.ToPointF(out bull.latlon);
					xd.ToStringTrim(out bull.zone);
					xd.PopNode();
				}

				if (!xd.ToString("Text", out bull.text))
				{
					rc = xd.NextNode();
					continue;
				}
				items.Add(bull);

				rc = xd.NextNode();
			}

			return items.Count;
		}
		/// <summary>
		/// Build CityForecastItem list from its XML representation.
		/// </summary>
		/// <returns></returns>
		private int FromXmlCityForecast(XDocument xd)
		{
			bool rc = xd.SetChildNode("CityForecast");
			while (rc)
			{
				NavCityForecast cfItem = new NavCityForecast();

				if (!xd.ToString("name", out cfItem.name))
				{
					rc = xd.NextNode();
					continue;
				}

				if (!xd.ToPointF(out cfItem.latlon))
				{
					rc = xd.NextNode();
					continue;
				}

				// All three phrases are required, and a city missing any of them is skipped.
				if (!xd.ToNavPhrase("Phrase1", out cfItem.phrase1))
				{
					rc = xd.NextNode();
					continue;
				}

				if (!xd.ToNavPhrase("Phrase2", out cfItem.phrase2))
				{
					rc = xd.NextNode();
					continue;
				}

				if (!xd.ToNavPhrase("Phrase3", out cfItem.phrase3))
				{
					rc = xd.NextNode();
					continue;
				}

				items.Add(cfItem);	

				rc = xd.NextNode();
			}

			return items.Count;
		}
		/// <summary>
		/// Build LightningItem list from its XML representation.
		/// </summary>
		/// <returns></returns>
		private int FromXmlLightning(XDocument xd)
		{
			bool rc = xd.SetChildNode("Lightning");
			while (rc)
			{
				NavLightning item = new NavLightning();
				// Lightning entries whose points fail to parse are left out.
				item.points = xd.FromXmlPoints();
				if (item.points != null)	
					items.Add(item);
				rc = xd.NextNode();
			}

			return items.Count;
		}
		/// <summary>
		/// Build StatisticsItem list (just one element) from its XML representation.
		/// </summary>
		/// <returns></returns>
		private int FromXmlStatistics(XDocument xd)
		{
			bool rc = xd.SetChildNode("Stats");
			while (rc)
			{
				NavStatistics item = new NavStatistics();
				int n;

				xd.ToInt("year", out item.year);
				xd.ToInt("pids", out n);
				if (n > 0)
				{
					if (xd.PushNode("Product"))
					{
						// stats is sized to the declared pids count. If fewer Product nodes
						// follow, the remaining slots stay null. A Stats node with no positive
						// count or no Product child adds no item.
						item.stats = new NavStatisticsPID[n];
						for (int ip = 0; ip < n; ip++)
						{
							item.stats[ip] = new NavStatisticsPID();
							byte b;
							xd.ToByte("id", out b);
							item.stats[ip].pid = (NavPID)b;
							xd.ToInt("expected", out item.stats[ip].expected);
							xd.ToInt("sent", out item.stats[ip].sent);
							if (!xd.NextNode())
								break;
						}

						xd.PopNode();
						items.Add(item);
					}
				}
				rc = xd.NextNode();
			}

			return items.Count;
		}

	} // class NavHdr

	/// <summary>
	/// Represents one set (for extra==0) or one record of n sets (time steps)
	/// for each NavPID in the animate queue. The queue is a list of ArrayList
	/// syncronised queues, 'ArrayList', with add synchinisation and a restration
	/// in size to the allocated queue length. There is a new allocation of one
	/// ArrayList element required for every product received, with the last
	/// item removed either as the add occurs or as the queue is read. The AgeProduct
	/// function will also remove nay extra elements prior to the 'before' date.
	///
	/// NavList index zero represents the oldest entry, index count is the last
	/// entry (|count-1|) index may be null and requires null checking prior to que.
	/// </summary>
	public class NavList: ArrayList
	{
		private NavPID pid;			// Nav product identifier
		private NavType prodType;	// Industry product definition type

		private int current = -1;	// Management current index state
		private int earlyDate;		// Indexed sets early issued time
		private int lateDate;		// Indexed sets late issued time

		public NavPID Pid
		{get{return pid;}}
		public NavType ProdType
		{get{return prodType;}}
		public int EarlyDate
		{get{return earlyDate;}}
		public int LateDate
		{get{return lateDate;}}

		/// <summary>
		/// Constructor to the provided maximum capacity.
		/// </summary>
		/// <param name="id">Product PID</param>
		/// <param name="nsets">Capacity array size</param>
		public NavList(NavPID id, int nsets) : base()
		{
			pid = id;
			prodType = NavUtils.GetNavType(pid);
			// Capacity only presizes the ArrayList, and Add still grows it past nsets.
			Capacity = nsets;
			current = -1;
			earlyDate = 0;
			lateDate = 0;
		}
		/// <summary>
		/// Constructor to a duplicate of the existing instance. The `current`
		/// member is not duplicated, it is initalised to the NavList.Reset function
		/// to that instance.
		/// </summary>
		/// <param name="from">Duplicate this object</param>
		public NavList(NavList from) : base()
		{
			pid = from.Pid;
			prodType = from.prodType;
			Capacity = from.Count;		// Capacity = Count, not nsets, i.e duplicated size

			current = -1;
			earlyDate = from.EarlyDate;
			lateDate = from.LateDate;

			// Copying moves the source's iteration cursor. Because MoveToNext skips null slots,
			// the copy is compacted and holds the same NavHdr references.
			from.Reset();
			while (from.MoveToNext())
			{
				Add(from.Current());
			}
		}
		/// <summary>
		/// Add the item to the NavList. The added product must be of the same PID
		/// as the NavList it is being added to. The insertion time is based on the
		/// products issue time.
		/// </summary>
		/// <param name="hdr">Nav item to add</param>
		/// <returns>
		/// -1                        invalid operation
		/// -2				    item not added
		/// zero                    item added
		/// positive                item added and an early date returned
		/// </returns>
		public int HdrAdd(NavHdr hdr)
		{
			// Returns a positive early date only when an early date was already set and the new
			// minimum is later. E.g. earlyDate 100 and dmin 120 return 120. An add into a list
			// whose earlyDate is still 0 returns 0.
			NavHdr hdrCmp;	// Safe item

			// The single NOWRAD product is filed under the merged NOWRAD pid, as NavQueue and
			// NavWeather also do.
			NavPID hid = hdr.Pid;	// product added
			if (hid == NavPID.NAV_WSI_NOWRAD_PRODUCT_ID)
				hid = NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID;
			if (pid != hid)	// NavList PID compare
				return -1;

			int iex;		// elements index
			// dmin and dmax start at the new header's issue date and widen over the other entries.
			// Entries match on coverage origin only, X and Y each within 0.1, and width and height
			// are ignored. E.g. X 10.00 and 10.05 match.
			int dmin = hdr.Issued;	// Previous early issue date
			int dmax = hdr.Issued;	// Previous late issue date

			//Overwrite oldest entry of same class (overlap)
			for(iex=0; iex<this.Count; iex++)
			{
				//Test for safe items
				if ((hdrCmp = (NavHdr)this[iex]) == null) continue;
				
				//Test for a common coverage areas, tolerance = 0.1 deg
				if (Math.Abs(hdr.Coord.X - hdrCmp.Coord.X) < 0.1 &&
					Math.Abs(hdr.Coord.Y - hdrCmp.Coord.Y) < 0.1)
				{
					//Current item is newer than existing product
					if (hdr.Issued > hdrCmp.Issued)
							break;	// overwrite this item

					//Current item is already in list
					return -2;
				}

				//New element not found, proceed to find the limits
				if (hdrCmp.Issued > dmax)
					dmax = hdrCmp.Issued;
				// Only entries before a match reach this point. Entries after an overwritten slot
				// are folded in by the loop under the lock. The overwritten header's own date is
				// never counted.
				if (hdrCmp.Issued < dmin)
					dmin = hdrCmp.Issued;
			}

			//Insert product
			lock (this.SyncRoot)
			{
				// iex equals Count here when no entry had a matching origin.
				if (iex >= this.Count)
				{
					//Add at the end
					iex = base.Add(hdr);
				}
				else
				{
					//Overwrite previous entry (overlap)
					this[iex] = hdr;
					//Find latest limits
					while ((iex = iex+1) < this.Count)
					{
						//Test for safe items
						if ((hdrCmp = (NavHdr)this[iex]) == null)
							continue;

						if (hdrCmp.Issued > dmax)
							dmax = hdrCmp.Issued;
						if (hdrCmp.Issued < dmin)
							dmin = hdrCmp.Issued;
					}
				}
			}

			//Update
			this.lateDate = dmax;

			//Return
			dmax = 0;

			//Test for new early item
			if (earlyDate != 0 && earlyDate < dmin)
				dmax = dmin;	//New early date

			//Update early date	
			this.earlyDate = dmin;

			//Return (+ve) if an early element instance was added and is no longer current (n/c)
			return dmax;
		}
		/// <summary>
		/// Test the age current products with date/time stamps older than the provided date.
		///
		/// CAUTION! There are operational production delays with the erly product data that will
		/// cause this function to dump all products.
		/// </summary>
		/// <param name="before">Tested for in this table</param>
		/// <returns></returns>
		public int AgeProduct(int before)
		{
			//!!CAUTION!! - There are operational production delays with the erly product data 
			//that will cause this function to dump all products.
			if (lateDate < before)
			{
				// This is all or nothing. The whole list is cleared only when its newest issue
				// date is before the given date, e.g. lateDate 500 and before 600. The count
				// returned includes null slots, and earlyDate and lateDate keep their old values.
				int n = Count;
				if (n == 0)
					return 0;

				//These items must be removed
				lock (this.SyncRoot)
				{
					this.Clear();
				}

				return n;
			}

			return 0;
		}
		/// <summary>
		/// Reset the NavList index pointer.
		/// </summary>
		public int Reset()
		{
			current = -1;
			return this.Count;
		}
		/// <summary>
		/// Move to the next item in the NavList iteration, returning false at EOF.
		/// </summary>
		public bool MoveToNext()
		{
			// Once current reaches Count, further calls keep returning false until Reset.
			if (current >= this.Count)
				return false;

			if (current < 0)
				current = -1;

			//May return null entries
			while ((current = current + 1) < this.Count)
			{
				if (this[current] != null)
					return true;
			}

			return false;
		}
		/// <summary>
		/// Return the current NavHdr or null if a null entry was returned.
		/// </summary>
		/// <returns>NavHdr</returns>
		public NavHdr Current()
		{
			if ((current < 0) || (current >= this.Count))
				return null;
			
			return (NavHdr)this[current];
		}
		/// <summary>
		/// Test the NavList for the nearest bulletin (by any means) to the specified point, 
		/// within the given distance (degrees).
		/// </summary>
		/// <param name="pos">SM position</param>
		/// <param name="maxd">Max screen click distance</param>
		/// <returns>NavBulletin</returns>
		public NavBulletin GetBulletin(PointF pos, double maxd)
		{
			if ((prodType & NavType.NAV_TYPE_BULLETIN) == 0)
				return null;

			// A radius below 0.001 degrees finds nothing.
			if (maxd < 0.001)
				return null;

			NavBulletin bb = null;	// return

			for (int ip=0; ip<this.Count; ip++)
			{
				NavHdr hdr = (NavHdr)this[ip];
				if (hdr == null)
					continue;

				// This moves each header's own item cursor, which every other reader of the same
				// header shares.
				hdr.ResetItems();
				while (hdr.NextItem())
				{
					NavBulletin b = hdr.BulletinItem;
					if (b == null)
						continue;

					//Find the nearest position
					double x = Math.Abs(pos.X - (double)b.latlon.X);
					// Per-axis rejects run before the square root. maxd then shrinks to the best
					// distance, so later bulletins must be strictly closer and ties keep the
					// earlier one. E.g. pos (0,0), a bulletin at (0.3,0.4) and maxd 1 give 0.5.
					if (x >= maxd)
						continue;
					double y = Math.Abs(pos.Y - (double)b.latlon.Y);
					if (y >= maxd)
						continue;
					//Euclidean
					x = Math.Sqrt((x*x) + (y*y));
					if (x >= maxd)
						continue;
					
					maxd = x;
					bb = b;
				}
			}
			return bb;
		}
		/// <summary>
		/// Returns the latest item in the list or null.
		/// </summary>
		/// <returns></returns>
		public NavStatistics GetStatistics()
		{
			if ((prodType & NavType.NAV_TYPE_STATISTICS) == 0)
				return null;

			if (Count <= 0)
				return null;

			// Only the last slot is read. If it is null the result is null, even when earlier
			// headers hold statistics.
			NavHdr hdr = (NavHdr)this[Count-1];
			if (hdr == null)
				return null;

			return hdr.StatisticsItem;
		}

	} // class NavList

	/// <summary>
	/// Application maintained list of NavPID inbox items. This list is managed by the
	/// application using the given PID and the product: issue date, valid date and atomic
	/// product coordinates. The list itself is a fixed size circular array of NavList,
	/// each element of which is allocated about a unique NavPID and dimensioned by the
	/// animate array count or defaulted to one element. A NavPID can only have allocations
	/// in the NavList for the duration of an animate array set, upon which time it is
	/// released for a later date/time FIFO order.
	/// </summary>
	public class NavQueue
	{
		private NavPID pid;			// Product identifier
		private int earlyDate;		// Earliest issue date
		private int lateDate;		// Latest issue date

		private int extra;		// Product animate records
		private int first;		// Queue earliest entry index
		private int last;		// Queue latest entry index
		private int count;		// Queue count
		private int current;	// Current entry index

		private NavList[] lists;	// Product queue

		private int tmo;		// Timeout period between animate products
		private bool isUpdated;	// Test for update last product

		public NavPID Pid
		{get{return pid;}}
		public int EarlyDate
		{get{return earlyDate;}}
		public int LateDate
		{get{return lateDate;}}
		public int Count
		{get{return count;}}
		/// <summary>
		/// Returns a raw pointer to the last allocated (for send) block regardless
		/// of its animate array status.
		/// </summary>
		public NavList LastNavList
		{
			get
			{
				//Last product or animete set, is now current
				isUpdated = false;
				// Reading this property clears isUpdated. GetList, GetBulletin and GetStatistics
				// go through it, so they clear the flag as well.
				return lists[last];
			}
		}
		public int AnimateTmo
		{get{return tmo;}}
		/// <summary>
		/// Test for an update in a product (source) that has been queued from a new product
		/// that is NOT YET the last product in this last -> first sequence.
		/// </summary>
		public bool IsUpdated
		{
			get
			{
				return isUpdated;
			}
		}

		/// <summary>
		/// Constructor 1 to a single feature queue item.
		/// </summary>
		/// <param name="id">Product identifier</param>
		public NavQueue(NavPID id)
		{
			pid = id;

			extra = 0;		//Optimised for a single record
			tmo = 1;		//Environment timeout

			//Determine NavPID timing
			Animate anim = NavMain.Config.GetAnimate(pid);
			if (anim != null)
			{
				// steps is clamped so the ring has 1 to 101 slots, e.g. steps 5 gives extra 4 and
				// five slots. tmo is clamped to 1..10.
				extra = anim.steps - 1;
				if (extra < 0)
					extra = 0;
				else if (extra > 100)
					extra = 100;

				tmo = anim.tmo;
				if (tmo < 1)
					tmo = 1;
				else if (tmo > 10)
					tmo = 10;
			}

			earlyDate = 0;
			lateDate = 0;

			lists = new NavList[extra+1];
			// Only slot 0 is allocated here. The other slots stay null until a newer product rolls
			// the ring over to them.
			lists[0] = new NavList(pid, 8);		// First (or only) element allocated

			first = 0;	// For one queue, i.e there and back to itself
			last = 0;
			count = 1;

			current = 0;
			// Animated queues start before the first entry, so the first MoveToNext lands on
			// first.
			if (extra != 0)
				current = -1;	//MoveToNext function
		}
		/// <summary>
		/// Add a product to the queue of products. If the extra member is zero the product is simply
		/// added to the current NavList. Alternatively, if extra is greater than zero, it represents 
		/// the maximum number of NavList elements that will be added, one for each instance of the 
		/// PID that is in this queue.
		/// 
		/// When a new HdrAdd starts a new NavList, potentially dumping the soonest, the NavHdr is added
		/// the the newly allocated NavList
		/// </summary>
		/// <param name="hdr">NavHdr to add</param>
		/// <returns>
		///		-1		invalid == pid;
		///		+ve		new NavList allocated
		///		 0		hdr added
		/// </returns>
		public int HdrAdd(NavHdr hdr)
		{
			NavPID hid = hdr.Pid;
			if (hid == NavPID.NAV_WSI_NOWRAD_PRODUCT_ID)
				hid = NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID;

			if (pid != hid)	// NavQueue PID compare
				return -1;

			int rc;

			//Raw item not a queue
			if (extra == 0)
			{
				rc = lists[0].HdrAdd(hdr);
				if (rc >= 0)
				{
					if (rc > 0)
					{
						//Start of a new queue product queue
						earlyDate = rc;
					}
					lateDate = lists[0].LateDate;
				}

				//Return
				return rc;
			}

			//New product queue product received
			if ((lateDate > 0) && (hdr.Issued > lateDate))
			{
				//Start new queue and copy on write
				int ix = last;
				// Rollover happens only when lateDate is already set and the header is strictly
				// newer. The ring index wraps past extra, e.g. extra 4 and last 4 gives slot 0,
				// which replaces the oldest list.
				if ((ix = ix + 1) > extra)		// Create new NavList
					ix = 0;
				// The new list starts as a copy of the previous newest list. Each animation step
				// therefore holds the earlier products plus the one added below, and the copy
				// shares the same NavHdr references.
				lists[ix] = new NavList(lists[last]);	// from current entry
				if (count <= extra)
					count ++;
				last = ix;// New or replace oldest NavList

				//Potentially dump old queue product
				do
				{
					if ((ix = ix + 1) > extra)
						ix = 0;
					if (lists[ix] != null)
						break;
				}
				while (ix != last);

				// Expired oldest NavList - exists or is first new queue NavList
				first = ix;
			}

			//Add hdr in to the NavList pointed at by last - the current NavList
			rc = lists[last].HdrAdd(hdr);

			//Update
			if (rc >= 0)
			{
				//Test for newest item := to lastDate
				if (hdr.Issued > lateDate)
					lateDate = hdr.Issued;

				//Test for item being the last entry in the last NavList = lastDate
				if (hdr.Issued == lateDate)
				{
					//Only item group (Issued==latedate) of last NavList match
					isUpdated = true;
				}

				//Test for oldest item has an earlier date
				rc = lists[first].EarlyDate;
				if (rc > earlyDate)
					earlyDate = rc;
				else
					rc = 0;		//Still earlier or queue item dropped
			}

			//Return
			return rc;
		}
		/// <summary>
		/// Age (decrese accounting of) products which were issued before the given date
		/// </summary>
		/// <param name="before">date</param>
		/// <returns>Nr of products aged</returns>
		public int AgeProduct(int before)
		{
			// Only a queue whose newest issue is older than before is aged, and each list then
			// applies the same test. Lists are emptied, not released, so count, first and last do
			// not change.
			if (lateDate < before)
			{
				int n=0;

				for (int i = 0; i < lists.Length; i++)
				{					
					if (lists[i] != null)
					{
						n += lists[i].AgeProduct(before);
					}
				}

				//Return
				return n;
			}

			return 0;
		}
		/// <summary>
		/// Reset the queue index to the begining
		/// </summary>
		/// <returns>The queue number of products available</returns>
		public int Reset()
		{
			if (extra != 0)
				current = -1;	//MoveToNext function

			// A single-record queue keeps current at 0.
			return count;
		}
		/// <summary>
		/// Move the index to the next item in the FIFO queue given the total number of
		/// products in the queue. The function and reset functions must be used for
		/// each queue FIFO.
		/// </summary>
		/// <returns>False at end of stack</returns>
		public bool MoveToNext()
		{
			// A single-record queue has no sequence. This always returns false and leaves current
			// at 0, so Current still returns lists[0], and NextList on such a queue always yields
			// null.
			if (extra == 0)
			{
				current = 0;
				return false;
			}

			//Start
			if (current < 0)
			{
				current = first;
				return true;
			}

			//End of FIFO sequence
			if (current == last)
				return false;

			//Seek to next
			do
			{
				// Steps forward round the ring, skipping unallocated slots, and stops at last.
				// E.g. extra 4, first 2 and last 1 give the order 2, 3, 4, 0, 1.
				if ((current = current + 1) > extra)
					current = 0;
				if (lists[current] != null)
					break;
			}
			while (current != last);

			return true;
		}
		/// <summary>
		/// Return the NavHdr or null if not allocated
		/// </summary>
		public NavList Current()
		{
			if ((current >= 0) && (current <= extra))
			{
				//Last product has been read
				if (current == last)
					isUpdated = false;
				return lists[current];
			}

			return null;

		}	

	} // class NavQueue

	/// <summary>
	/// Provides the management of the weather product queue. The weather queue is
	/// an array of queues where the queue index is:
	///		- NAV_WEATHER_UNKNOWN_PRODUCT
	///		- NAV_WSI_NOWRAD_MERGED_PRODUCT
	///		- NAV_MERGED_RADAR_VCR_PRODUCT
	///		- NAV_SEA_SURFACE_TEMPS_PRODUCT
	///		- NAV_LOWER_EDGE_HEIGHTS_PRODUCT
	///		- NAV_UPPER_EDGE_HEIGHTS_PRODUCT
	///		- NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT
	///		- NAV_WINDS_0_HOUR_PRODUCT
	///		- NAV_MARINE_ZONE_FORECASTS_PRODUCT
	///		- NAV_STATISTICS_PRODUCT
	///		- NAV_SURFACE_0_HOURS_PRODUCT
	///		- NAV_STORM_ATTRIBUTES_PRODUCT
	///
	/// Provides the queue index management by `pid`.
	/// </summary>
	public class NavWeather
	{
		private int size;
		private NavQueue[] queues;
		private int lateDate;

		public int Size
		{get{return size;}}

		public int LateDate
		{get{return lateDate;}}

		public NavWeather()
		{
			size = 0;
			lateDate = 0;
		}

		/// <summary>
		/// Create the queue.
		/// </summary>
		public void Create()
		{
			// The queue order is fixed here, but lookups search by pid, not by position. Until
			// Create runs, size is 0 and every lookup returns null.
			size = 13;

			queues = new NavQueue[size];

			queues[0] = new NavQueue(NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID);
			queues[1] = new NavQueue(NavPID.NAV_CANADIAN_RADAR_PRODUCT_ID);
			queues[2] = new NavQueue(NavPID.NAV_SEA_SURFACE_TEMPS_PRODUCT_ID);
			queues[3] = new NavQueue(NavPID.NAV_ECHO_TOPS_PRODUCT_ID);
			queues[4] = new NavQueue(NavPID.NAV_WAVE_HEIGHTS_0_HOUR_PRODUCT_ID);
			queues[5] = new NavQueue(NavPID.NAV_WINDS_0_HOUR_PRODUCT_ID);
			queues[6] = new NavQueue(NavPID.NAV_MARINE_ZONE_FORECASTS_PRODUCT_ID);
			queues[7] = new NavQueue(NavPID.NAV_STATISTICS_PRODUCT_ID);
			queues[8] = new NavQueue(NavPID.NAV_SURFACE_0_HOURS_PRODUCT_ID);
			queues[9] = new NavQueue(NavPID.NAV_STORM_ATTRIBUTES_PRODUCT_ID);
			queues[10] = new NavQueue(NavPID.NAV_LIGHTNING_PRODUCT_ID);
			queues[11] = new NavQueue(NavPID.NAV_CITY_FORECASTS_PRODUCT_ID);
			queues[12] = new NavQueue(NavPID.NAV_STORM_TRACKS_PRODUCT_ID);
		}

		/// <summary>
		/// Return a queue entry based on the pid key vale
		/// </summary>
		/// <param name="pid">product index</param>
		/// <returns>NavQueue</returns>
		private NavQueue GetQueue(NavPID pid)
		{
			// The single NOWRAD product shares the merged NOWRAD queue.
			if (pid == NavPID.NAV_WSI_NOWRAD_PRODUCT_ID)
				pid = NavPID.NAV_WSI_NOWRAD_MERGED_PRODUCT_ID;

			for (int iq=0; iq<size; iq++)
			{
				NavQueue q = queues[iq];
				if (pid == q.Pid)
				{
					//No action required for index by pid
					return q;
				}
			}

			//No pid service configured, or invalid pid mapping
			return null;
		}
		/// <summary>
		/// Return a pointer to the last product list sent in sequence.
		/// 
		/// CAUTION: This returns the last product in the sequence regardless of
		/// the last package sent.
		/// This may not be the product being acted upon.
		/// </summary>
		/// <param name="pid">for this product</param>
		public NavList GetList(NavPID pid)
		{
			// Resets the cursor so the next NextList starts at the oldest list. Going through
			// LastNavList also clears the queue's update flag.
			NavQueue q = GetQueue(pid);
			if (q != null)
			{
				//Reset the queue
				q.Reset();
				//Return the last in sequence
				return q.LastNavList;
			}
			
			return null;
		}
		/// <summary>
		/// Return a pointer to the next product list in sequence.
		/// 
		/// Correct return sequence animation or playback
		/// </summary>
		/// <param name="pid">for this product</param>
		public NavList NextList(NavPID pid)
		{
			// At the end of the sequence this returns null once and resets, so the following call
			// starts again at the oldest list.
			NavQueue q = GetQueue(pid);
			if (q != null)
			{
				//Step to nect list in sequence
				if (q.MoveToNext())
					return q.Current();

				//Reset the queue
				q.Reset();
			}
			
			return null;
		}
		/// <summary>
		/// Returns the number of items in the queue animation for the specified PID or zero
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		public int AnimateCount(NavPID pid)
		{
			NavQueue q = GetQueue(pid);
			if (q != null)
				return q.Count;

			return 0;
		}
		/// <summary>
		/// Return the animate timeout value or zero
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		public int AnimateTmo(NavPID pid)
		{
			NavQueue q = GetQueue(pid);
			if (q != null)
				return q.AnimateTmo;

			return 0;
		}
		/// <summary>
		/// Test for an update in a queue in the old product position. This is necessary by
		/// graphic generation commands to distinquish old product in-situ with the new
		/// product updates about to propogate in sequence.
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		public bool IsUpdated(NavPID pid)
		{
			NavQueue q = GetQueue(pid);
			if (q != null)
				return q.IsUpdated;

			return false;
		}
		/// <summary>
		/// Add product to queue
		/// </summary>
		/// <param name="hdr">Product</param>
		/// <returns>
		///		-1		invalid == `pid`;
		///		+ve		new NavList allocated
		///		 0		hdr added
		/// </returns>
		public int HdrAdd(NavHdr hdr)
		{
			//Get the destination queue
			NavQueue q = GetQueue(hdr.Pid);
			if (q != null)
			{
				//Call the add function
				int rc = q.HdrAdd(hdr);

				//Calculate the newest date in the overall queue
				int d = q.LateDate;
				// The overall late date only moves forward, and aging does not lower it.
				if (d > lateDate)
					lateDate = d;

				//Return
				return rc;
			}

			//Return
			return -1;
		}
		/// <summary>
		/// Age (decrese accounting of) products which were issued before the given date
		/// </summary>
		/// <param name="before">date</param>
		/// <returns>Nr of products aged</returns>
		public int AgeProduct(NavPID pid, int before)
		{
			NavQueue q = GetQueue(pid);
			if (q != null)
			{
				return q.AgeProduct(before);
			}

			return 0;
		}
		/// <summary>
		/// Age (decrese accounting of) all products issued before the given date
		/// </summary>
		/// <param name="before">date</param>
		/// <returns>Nr of products aged</returns>
		public int AgeAllProducts(int before)
		{
			int n = 0;

			// queues is only allocated by Create, which must have run before this.
			for (int i = 0; i < queues.Length; i++)
			{
				NavQueue q = queues[i];
				if (q != null)
				{
					n += q.AgeProduct(before);
				}
			}

			//Return
			return n;
		}	
		/// <summary>
		/// Find a bulletin for the given NavPID and position.
		/// </summary>
		/// <param name="pid">NavPID to test</param>
		/// <param name="pos">Latitude/Longitude</param>
		/// <param name="maxd">Maximum distance in degrees</param>
		/// <returns>NavBulletin</returns>
		public NavBulletin GetBulletin(NavPID pid, PointF pos, double maxd)
		{
			NavQueue q = GetQueue(pid);
			if (q != null)
			{
				// Bulletins and statistics are taken from the newest list only.
				NavList l = q.LastNavList;
				if (l != null)
				{
					return l.GetBulletin(pos, maxd);
				}
			}

			return null;
		}
		/// <summary>
		/// Find packet set NAV_STATISTICS_PRODUCT_ID
		/// </summary>
		/// <returns></returns>
		public NavStatistics GetStatistics()
		{
			NavQueue q = GetQueue(NavPID.NAV_STATISTICS_PRODUCT_ID);
			if (q != null)
			{
				NavList l = q.LastNavList;
				if (l != null)
				{
					return l.GetStatistics();
				}
			}

			return null;
		}

	} // class NavWeather

} // namespace NavSdk
