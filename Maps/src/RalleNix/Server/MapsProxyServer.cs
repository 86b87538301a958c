/*
 * Client for the map service command: it builds a request URL for one of three search kinds,
 * parses the tokenized reply into addresses, coordinates, route legs and an image, and saves or
 * restores that state through a binary cache file. SearchType drives both ends: ConstructURL picks
 * the p1, p2 and country parameters from it, and ProcessResponse dispatches to the matching
 * loader, so it must not change between sending and parsing. The loaders read tokens strictly in
 * sequence from the inherited dataStream, and a reply listing several candidate places fills
 * Multiples instead of the address fields. Serialize and Deserialize share one field order, with
 * the cache version deciding whether freeform text is present in each address.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Text;
using RalleNix.util;
using RalleNix.util.logging;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using System.Threading;
using Maps.Data;
using System.Collections.Generic;

namespace RalleNix.Server
{
    #region class MapsProxyServer
    /// <summary>
    /// Map request state. The three MapAddressItem fields back the Map*, Orig* and Dest*
    /// properties, while Latitude and Longitude hold the current map centre that lat/long requests
    /// send.
    /// </summary>
    public class MapsProxyServer : ProxyServerBase, ISerializable
    {
        public const string Command = "map_gm";
        public enum SearchTypes
        {
            Address,
            LatLong,
            Route
        }

        /// <summary>
        /// Candidate place descriptions from an ambiguous reply; cleared each time a URL is built,
        /// so it reflects only the latest request.
        /// </summary>
        public List<string> Multiples = new List<string>();
        public SearchTypes SearchType;
        /// <summary>
        /// Zoom and Radius start at 2 and .008, go back to those values in ResetParameters, and are
        /// overwritten by each parsed reply.
        /// </summary>
        public int Zoom = 2;
        public double Radius = .008;
        public string MapFreeform { get { return _mapAddress.Freeform; } set { _mapAddress.Freeform = value; } }
        public string MapCountry { get { return _mapAddress.Country; } set { _mapAddress.Country = value; } }
        public double MapLongitude { get { return _mapAddress.Longitude; } set { _mapAddress.Longitude = value; } }
        public double MapLatitude { get { return _mapAddress.Latitude; } set { _mapAddress.Latitude = value; } }
        public string OrigFreeform { get { return _rteOrigAddr.Freeform; } set { _rteOrigAddr.Freeform = value; } }
        public string OrigCountry { get { return _rteOrigAddr.Country; } set { _rteOrigAddr.Country = value; } }
        public double OrigLongitude { get { return _rteOrigAddr.Longitude; } set { _rteOrigAddr.Longitude = value; } }
        public double OrigLatitude { get { return _rteOrigAddr.Latitude; } set { _rteOrigAddr.Latitude = value; } }
        public string DestFreeform { get { return _rteDestAddr.Freeform; } set { _rteDestAddr.Freeform = value; } }
        public string DestCountry { get { return _rteDestAddr.Country; } set { _rteDestAddr.Country = value; } }
        public double DestLongitude { get { return _rteDestAddr.Longitude; } set { _rteDestAddr.Longitude = value; } }
        public double DestLatitude { get { return _rteDestAddr.Latitude; } set { _rteDestAddr.Latitude = value; } }
        public string MapAppID = string.Empty;
        public string MultiplesReason = string.Empty;
        public Image RouteImage;
        public Image MapImage;
        public MapsRouteResult RouteResult = new MapsRouteResult();
        public double Latitude;
        public double Longitude;

        /// <summary>
        /// CachedLoaded records a successful cache load so LoadFromCache reads the file only once;
        /// SendZoom makes address requests include Zoom and is set after an address reply is
        /// parsed.
        /// </summary>
        private bool CachedLoaded;
        private bool SendZoom;
        private MapAddressItem _mapAddress = new MapAddressItem();
        private MapAddressItem _rteOrigAddr = new MapAddressItem();
        private MapAddressItem _rteDestAddr = new MapAddressItem();
        /// <summary>
        /// lastMessage keeps the same server message from being shown twice in a row; lastRequest
        /// tracks the freeform text so that a new address search clears lastMessage.
        /// </summary>
        private string lastMessage = string.Empty,
               lastRequest = string.Empty;

        public MapsProxyServer()
            : base()
        {
            BasePage = "express30_maps.php?";
        }

        /// <summary>
        /// Restores the defaults; clearing SendZoom makes the next address request omit the zoom.
        /// </summary>
        public void ResetParameters()
        {
            ResetRadius();
            ResetZoom();
            SendZoom = false;
        }

        protected void ResetRadius()
        {
            Radius = .008;
        }

        protected void ResetZoom()
        {
            Zoom = 2;
        }

        /// <summary>
        /// Loads only while no earlier load has succeeded, so a failed load leaves CachedLoaded
        /// false and the next call tries again. The return value is true whatever the load outcome.
        /// </summary>
        public bool LoadFromCache()
        {
            bool status = true;
            if (CachedLoaded == false)
            {
                Logger.@global.info("MapsProxyServer.LoadFromCache()");
                CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName("maps"));
                CachedLoaded = cft.Load(this);
            }
            return status;
        }

        /// <summary>
        /// Writes the cache on a new thread and returns true at once, before the save has finished
        /// or its result is known.
        /// </summary>
        public bool SaveToCache()
        {
            Thread thread = new Thread(new ThreadStart(SaveToCacheProc));
            if (thread != null)
            {
                thread.Start();
                return true;
            }
            else
            {
                Logger.@global.info("MapsProxyServer.SaveToCache()");
                CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName("maps"));
                return cft.Save(this);
            }
        }

        /// <summary>
        /// Thread body; the save result is discarded.
        /// </summary>
        void SaveToCacheProc()
        {
            Logger.@global.info("MapsProxyServer.SaveToCacheProc()");
            CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName("maps"));
            cft.Save(this);
        }

        /// <summary>
        /// Builds the full query: common parameters, screen size as ims=WIDTHxHEIGHT, the p1 search
        /// kind, the encoded p2 details, p3=metric when the default units are "ME", then the
        /// country parameters. Example: a 240x320 screen doing an address search adds
        /// "&amp;ims=240x320&amp;p1=addr&amp;p2=...".
        /// </summary>
        protected override string ConstructURL()
        {
            StringBuilder sb = new StringBuilder(base.ConstructURL() + base.ConstructCommonURLComponents(Command));

            // Cleared here so that candidates from an earlier reply are not mixed with those
            // parsed for this request.
            Multiples.Clear();

            sb.Append("&ims=");
            sb.Append(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width);
            sb.Append("x");
            sb.Append(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
            sb.Append("&p1=");
            sb.Append(ConstructP1());
            sb.Append("&p2=");
            sb.Append(ConstructP2());

            if (ExpressSettings.DefaultUnits == "ME")
                sb.Append("&p3=metric");

            sb.Append(ConstructCountryCode());
            return sb.ToString();
        }

        /// <summary>
        /// Address searches send map_country, routes send the destination country then the origin
        /// country, and lat/long searches send nothing.
        /// </summary>
        public string ConstructCountryCode()
        {
            switch (SearchType)
            {
                case SearchTypes.Address: return string.Concat("&map_country=", _mapAddress.Country);
                case SearchTypes.Route: return string.Concat("&to_map_country=", _rteDestAddr.Country, "&fr_map_country=", _rteOrigAddr.Country);
                case SearchTypes.LatLong: break;
            }
            return string.Empty;
        }

        /// <summary>
        /// "addr" is the fallback, covering SearchTypes.Address and any other value.
        /// </summary>
        public string ConstructP1()
        {
            switch (SearchType)
            {
                case SearchTypes.LatLong: return "latlong";
                case SearchTypes.Route: return "route";
            }
            return "addr";
        }

        /// <summary>
        /// Builds colon-separated key=value pairs for p2 and URL-encodes the finished string once.
        /// </summary>
        public string ConstructP2()
        {
            StringBuilder sb = new StringBuilder();
            switch (SearchType)
            {
                case SearchTypes.Address:
                    sb.Append("freeform=");
                    sb.Append(_mapAddress.Freeform);
                    sb.Append(":flag=1");

                    // Zoom is sent only after an address reply has set SendZoom, so the first
                    // lookup omits it.
                    if (SendZoom)
                    {
                        sb.Append(":zoom=");
                        sb.Append(Zoom);
                    }

                    // A changed freeform address resets lastMessage, so a server message already
                    // shown for an earlier address can appear again.
                    if (lastRequest != _mapAddress.Freeform)
                    {
                        lastRequest = _mapAddress.Freeform;
                        lastMessage = string.Empty;
                    }

                    break;

                case SearchTypes.LatLong:
                    // P2=X=#:Y=#:X1=#:Y1=#:zoom=2:flag=1:icons=id=appid
                    sb.Append("X=");
                    // X carries the current centre latitude and Y its longitude, while x1 and y1
                    // carry the stored map address coordinates.
                    sb.Append(Latitude);
                    sb.Append(":Y=");
                    sb.Append(Longitude);
                    sb.Append(":x1=");
                    sb.Append(_mapAddress.Latitude);
                    sb.Append(":y1=");
                    sb.Append(_mapAddress.Longitude);
                    sb.Append(":zoom=");
                    sb.Append(Zoom);
                    sb.Append(":flag=1");
                    // The icons parameter is added only when an app ID is set.
                    if (MapAppID != string.Empty)
                    {
                        sb.Append(":icons=id=");
                        sb.Append(MapAppID);
                    }
                    break;

                case SearchTypes.Route:
                    // P1=route
                    sb.Append("fr_freeform=");
                    sb.Append(_rteOrigAddr.Freeform);
                    sb.Append(":to_freeform=");
                    sb.Append(_rteDestAddr.Freeform);
                    break;
            }

            // NOTE: Encode the url here since we don't know where the individual fields originate

            return Utility.EncodeURL(sb);
        }

        /// <summary>
        /// Dispatches on SearchType. Loader exceptions are logged and yield false, as does a search
        /// type that matches no case.
        /// </summary>
        public override bool ProcessResponse()
        {
            logger.entering("MapsProxyServer", "ProcessResponse");
            // preprocess reply
            // here we handle how the xml reply is processed
            // After reading the reply completely we can replace the contents of the server

            try
            {
                switch (SearchType)
                {
                    case SearchTypes.Address: return LoadAddressResponse();
                    case SearchTypes.LatLong: return LoadLatLongResponse();
                    case SearchTypes.Route: return LoadRouteResponse();
                }
            }
            catch
            {
                logger.log(Level.SEVERE, "catch {} SearchType={0}", SearchType);
            }
            logger.exiting("MapsProxyServer", "ProcessResponse");
            return false;
        }

        /// <summary>
        /// Expected reply: an optional mapmessage with its text, then data, one skipped field,
        /// latitude, longitude, zoom, radius, three ignored fields, and image bytes filling the
        /// rest of the stream. A reply without data still returns true and leaves the previous
        /// image.
        /// </summary>
        protected bool LoadLatLongResponse()
        {
            string token = string.Empty;
            // go to start
            if (SkipToStart(dataStream))
                token = ParseToken(dataStream);
            else
                return false;

            if (token.Equals("mapmessage"))
            {
                string msg = ParseToken(dataStream);
                // The message box is shown only when the text differs from the last one shown, so
                // repeated replies do not show it again.
                if (lastMessage != msg)
                {
                    System.Windows.Forms.MessageBox.Show(msg);
                    lastMessage = msg;
                }
                token = ParseToken(dataStream);
            }

            if (token.Equals("data"))
            {
                // Cleared first, so if the parsing below throws, no earlier image remains.
                MapImage = null;
                token = ParseToken(dataStream); // skip a field
                Latitude = Utility.ParseDouble(ParseToken(dataStream));
                Longitude = Utility.ParseDouble(ParseToken(dataStream));
                Zoom = Utility.ParseInteger(ParseToken(dataStream));
                Radius = Utility.ParseDouble(ParseToken(dataStream));
                ParseToken(dataStream);
                ParseToken(dataStream);
                ParseToken(dataStream);

                // All bytes from the current position to the end of the stream are passed as the
                // image length.
                MapImage = ParseImage(dataStream, (int)(dataStream.Length - dataStream.Position));
            }
            return true;
        }

        /// <summary>
        /// After data comes addr, then either a multiples-N marker followed by a reason and N
        /// candidates, or one address: street, city, state, zip, latitude, longitude, zoom, radius,
        /// three ignored fields and the image bytes.
        /// </summary>
        protected bool LoadAddressResponse()
        {
            string token = string.Empty;
            // go to start
            if (SkipToStart(dataStream))
                token = ParseToken(dataStream);
            else
                return false;

            if (token.Equals("mapmessage"))
            {
                string msg = ParseToken(dataStream);
                if (lastMessage != msg)
                {
                    System.Windows.Forms.MessageBox.Show(msg);
                    lastMessage = msg;
                }
                token = ParseToken(dataStream);
            }

            if (token.Equals("data"))
            {
                MapImage = null;
                token = ParseToken(dataStream);

                if (token.Equals("addr"))
                {
                    token = ParseToken(dataStream);
                    // Example: the token "multiples-3" gives count 3; each candidate takes three
                    // tokens, the first discarded and the other two joined.
                    if (token.IndexOf("multiples-") == 0)
                    {
                        token = token.Substring("multiples-".Length);
                        int count = Utility.ParseInteger(token);

                        MultiplesReason = ParseToken(dataStream);
                        for (int j = 0; j < count; j++)
                        {
                            string multiple = string.Empty;
                            token = ParseToken(dataStream);

                            multiple = ParseToken(dataStream);
                            token = ParseToken(dataStream);
                            // A space joins the two parts unless the second is empty or starts
                            // with a comma. Example: "Springfield" and ", IL" give "Springfield,
                            // IL", while "Main St" and "Springfield" give "Main St Springfield".
                            if (token.Length > 0 && token.IndexOf(',') != 0)
                                multiple = multiple + " ";
                            multiple = multiple + token;

                            Multiples.Add(multiple);
                        }
                    }
                    else
                    {
                        _mapAddress.Street = token;
                        _mapAddress.City = ParseToken(dataStream);
                        _mapAddress.State = ParseToken(dataStream);
                        _mapAddress.Zip = ParseToken(dataStream);
                        _mapAddress.Latitude = Utility.ParseDouble(ParseToken(dataStream));
                        _mapAddress.Longitude = Utility.ParseDouble(ParseToken(dataStream));
                        Zoom = Utility.ParseInteger(ParseToken(dataStream));
                        Radius = Utility.ParseDouble(ParseToken(dataStream));
                        ParseToken(dataStream);
                        ParseToken(dataStream);
                        ParseToken(dataStream);

                        // The centre moves to the found address, and SendZoom makes later address
                        // requests carry the zoom just received.
                        Latitude = _mapAddress.Latitude;
                        Longitude = _mapAddress.Longitude;
                        SendZoom = true;

                        MapImage = ParseImage(dataStream, (int)(dataStream.Length - dataStream.Position));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same preamble as the other loaders, then ParseLBSTranslation receives the current token
        /// by reference, and a false result aborts. Route replies carry either candidates or origin
        /// and destination addresses, totals, a RouteSegments-N leg list, zoom, radius and the
        /// route image.
        /// </summary>
        protected bool LoadRouteResponse()
        {
            string token = string.Empty;
            // go to start
            if (!SkipToStart(dataStream))
                return false;

            token = ParseToken(dataStream);

            if (token.Equals("mapmessage"))
            {
                string msg = ParseToken(dataStream);
                if (lastMessage != msg)
                {
                    System.Windows.Forms.MessageBox.Show(msg);
                    lastMessage = msg;
                }
                token = ParseToken(dataStream);
            }

            if (!ParseLBSTranslation(ref token))
                return false;

            if (token.Equals("data"))
            {
                token = ParseToken(dataStream);
                if (token.Equals("route"))
                {
                    token = ParseToken(dataStream);
                    // Ambiguous origin or destination: candidates are parsed as in
                    // LoadAddressResponse, and the previous route image and legs are kept.
                    if (token.IndexOf("multiples-") == 0)
                    {
                        token = token.Substring("multiples-".Length);
                        int count = Utility.ParseInteger(token);

                        MultiplesReason = ParseToken(dataStream);
                        for (int j = 0; j < count; j++)
                        {
                            string multiple = string.Empty;
                            token = ParseToken(dataStream);

                            multiple = ParseToken(dataStream);
                            token = ParseToken(dataStream);
                            if (token.Length > 0 && token.IndexOf(',') != 0)
                                multiple = multiple + " ";
                            multiple = multiple + token;

                            Multiples.Add(multiple);
                        }
                    }
                    else
                    {
                        // The previous route image and legs are dropped before parsing, so a reply
                        // that fails midway leaves an empty or partial route.
                        RouteImage = null;
                        RouteResult.Legs.Clear();

                        _rteOrigAddr.Street = token;
                        _rteOrigAddr.City = ParseToken(dataStream);
                        _rteOrigAddr.State = ParseToken(dataStream);
                        _rteOrigAddr.Zip = ParseToken(dataStream);
                        _rteOrigAddr.Latitude = Utility.ParseDouble(ParseToken(dataStream));
                        _rteOrigAddr.Longitude = Utility.ParseDouble(ParseToken(dataStream));

                        _rteDestAddr.Street = ParseToken(dataStream);
                        _rteDestAddr.City = ParseToken(dataStream);
                        _rteDestAddr.State = ParseToken(dataStream);
                        _rteDestAddr.Zip = ParseToken(dataStream);
                        _rteDestAddr.Latitude = Utility.ParseDouble(ParseToken(dataStream));
                        _rteDestAddr.Longitude = Utility.ParseDouble(ParseToken(dataStream));

                        RouteResult.TotalLength = ParseToken(dataStream);
                        RouteResult.TotalDuration = ParseToken(dataStream);
                        RouteResult.StreetSide = ParseToken(dataStream);
                        // Units come from the current settings, not from the reply, and later
                        // select the email format strings.
                        RouteResult.Units = ExpressSettings.DefaultUnits;

                        // Exceptions from the leg count onward are caught here, so a malformed
                        // tail still returns true with whatever legs were added.
                        try
                        {
                            token = ParseToken(dataStream);	// RouteSegments-#
                            // Example: "RouteSegments-4" splits into "4", giving four legs of
                            // duration, length and text tokens; a token without a dash throws on
                            // the index and is caught below.
                            int numRouteStreets = Utility.ParseInteger(token.Split('-')[1]); // The number of street names that follow

                            for (int i = 0; i < numRouteStreets; i++)
                            {
                                MapsRouteResultLeg leg = new MapsRouteResultLeg();
                                if (leg != null)
                                {
                                    leg.Duration = ParseToken(dataStream);
                                    leg.Length = ParseToken(dataStream);
                                    leg.Text = ParseToken(dataStream);

                                    RouteResult.Legs.Add(leg);
                                }
                            }

                            Zoom = Utility.ParseInteger(ParseToken(dataStream));
                            Radius = Utility.ParseDouble(ParseToken(dataStream));
                            ParseToken(dataStream);
                            ParseToken(dataStream);
                            ParseToken(dataStream);

                            RouteImage = ParseImage(dataStream, (int)(dataStream.Length - dataStream.Position));
                        }
                        catch
                        { }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Layout: map, origin and destination addresses, the route result, two presence flags for
        /// the map and route images, then each present image through SerializeBitmap. Writing stops
        /// after the first part that reports false.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            bool success = _mapAddress.Serialize(writer);
            if (success)
                success = _rteOrigAddr.Serialize(writer);
            if (success)
                success = _rteDestAddr.Serialize(writer);
            if (success)
                success = RouteResult.Serialize(writer);

            if (success)
            {
                bool haveMapImage = (null != MapImage);
                bool haveRouteImage = (null != RouteImage);

                writer.Write(haveMapImage);
                writer.Write(haveRouteImage);
                if (haveMapImage)
                {
                    Bitmap bm = MapImage as Bitmap;
                    if (bm != null)
                        Utility.SerializeBitmap(writer, bm);
                }
                if (haveRouteImage)
                {
                    Bitmap bm = RouteImage as Bitmap;
                    if (bm != null)
                        Utility.SerializeBitmap(writer, bm);
                }
            }

            return success;
        }

        /// <summary>
        /// Reads in Serialize's order and stops at the first part that fails. The map centre is
        /// reset to the cached map address, and images are read only when their flags are set.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            bool success = true;
            try
            {
                success = _mapAddress.Deserialize(reader, version);
                if (success)
                    success = _rteOrigAddr.Deserialize(reader, version);
                if (success)
                    success = _rteDestAddr.Deserialize(reader, version);
                if (success)
                    success = RouteResult.Deserialize(reader, version);
                if (success)
                {
                    bool haveMapImage = reader.ReadBoolean();
                    bool haveRouteImage = reader.ReadBoolean();

                    Longitude = _mapAddress.Longitude;
                    Latitude = _mapAddress.Latitude;
                    if (haveMapImage)
                        MapImage = Utility.DeserializeBitmap(reader);
                    if (haveRouteImage)
                        RouteImage = Utility.DeserializeBitmap(reader);
                }
            }
            catch
            {
                logger.warning("MapsProxyServer.Deserialize catch {}");
                success = false;
            }
            return success;
        }

    }
    #endregion

    #region class MapAddressItem
    /// <summary>
    /// Address parts with coordinates and the freeform query text.
    /// </summary>
    public class MapAddressItem : ISerializable
    {
        public string Freeform = string.Empty;
        public string Street = string.Empty;
        public string City = string.Empty;
        public string State = string.Empty;
        public string Zip = string.Empty;
        public string Country = string.Empty;
        public double Latitude;
        public double Longitude;

        #region ISerializable Members

        /// <summary>
        /// Order must match Deserialize: five strings, two doubles, then Freeform last.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(Street);
            writer.Write(City);
            writer.Write(State);
            writer.Write(Zip);
            writer.Write(Country);
            writer.Write(Latitude);
            writer.Write(Longitude);
            writer.Write(Freeform);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            // Freeform is read only when the cache version parses to 4.0 or higher; below that the
            // record ends after longitude and Freeform keeps its previous value. Example: "3.5"
            // skips it, "4.0" reads it.
            float cached_version = Utility.ParseFloat(version);
           Street = reader.ReadString();
            City = reader.ReadString();
            State = reader.ReadString();
            Zip = reader.ReadString();
            Country = reader.ReadString();
            Latitude = reader.ReadDouble();
            Longitude = reader.ReadDouble();

            if(cached_version >= 4.0)
                Freeform = reader.ReadString();
            return true;
        }
        #endregion
    }
    #endregion
}
