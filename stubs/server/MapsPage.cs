// Local stand-in for the content server: express30_maps.php (c=map_gm, '~' after every token).
// Addresses come from the place table of geo.txt, routes are the quickest path over its roads
// (legs, turns, distances and times computed from the coordinates), and every answer ends with a
// map picture of the requested size (ims) drawn with System.Drawing. Positions go x first: X is
// the longitude, Y the latitude (the client pans north by raising Y). Leg and total lengths are
// plain miles or km and times plain minutes, as the client sums and formats them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace ContentServer
{
    class MapsPage
    {
        readonly Server srv;
        readonly Req req;
        readonly Reply o = new Reply("~");
        readonly List<string[]> places, roads;
        readonly Dictionary<string, string> p2 = new Dictionary<string, string>();
        readonly Size size;
        /// <summary>
        /// Set when nothing can be mapped or routed: the reply is then only this error, which the
        /// client shows and stays on its entry (a reply without data would show its last result).
        /// </summary>
        string error;

        public MapsPage(Server server, Req request)
        {
            srv = server;
            req = request;
            places = Db.Kind(srv.DataDir, "geo.txt", "place");
            roads = Db.Kind(srv.DataDir, "geo.txt", "road");
            foreach (string part in req.Get("p2").Split(':'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0) p2[part.Substring(0, eq)] = part.Substring(eq + 1);
            }
            size = Pic.ParseSize(req.Get("ims"), 240, 320);
        }

        string P(string k) { string v; return p2.TryGetValue(k, out v) ? v : ""; }

        static double Lat(string[] p) { return Db.Num(p[5]); }
        static double Lon(string[] p) { return Db.Num(p[6]); }
        static double Radius(int zoom) { return 0.002 * Math.Pow(2, zoom); }

        public byte[] Run()
        {
            if (!srv.Known(req)) return o.T(Server.InvalidLogin(req)).ToArray();
            o.T("start");
            int zoom = P("zoom").Length > 0 ? Math.Max(0, Math.Min(10, (int)Db.Num(P("zoom")))) : 2;
            switch (req.Get("p1"))
            {
                case "latlong":
                    double lat = Db.Num(P("Y")), lon = Db.Num(P("X"));
                    o.T("data", "map", lon, lat, zoom, Radius(zoom));
                    Map(lat, lon, zoom, new double[] { Db.Num(P("y1")), Db.Num(P("x1")) }, null);
                    break;
                case "route": Route(); break;
                default:
                    List<string[]> hits = Find(P("freeform"), req.Get("map_country"));
                    if (hits.Count == 0) error = "No address matches \"" + P("freeform") + "\".";
                    else if (hits.Count > 1) Multiples("addr", "addr1", hits);
                    else
                    {
                        string[] h = hits[0];
                        o.T("data", "addr", h[1], h[2], h[3], h[4], Lon(h), Lat(h), zoom, Radius(zoom));
                        Map(Lat(h), Lon(h), zoom, new double[] { Lat(h), Lon(h) }, null);
                    }
                    break;
            }
            return error == null ? o.ToArray() : new Reply("~").T("error: " + error).ToArray();
        }

        /// <summary>
        /// Places in the country (US when none is sent) whose street, city, state and ZIP hold every
        /// word of the free-form text.
        /// </summary>
        List<string[]> Find(string text, string country)
        {
            if (country.Length == 0) country = "US";
            string[] words = text.ToLower().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return places.FindAll(delegate (string[] p)
            {
                string all = (" " + p[1] + " " + p[2] + " " + p[3] + " " + p[4] + " ").ToLower().Replace(",", " ");
                if (words.Length == 0 || Db.At(p, 7) != country) return false;
                foreach (string w in words) if (all.IndexOf(" " + w + " ") < 0) return false;
                return true;
            });
        }

        /// <summary>reason names the entry the choices are for: addr1 (location), frLine1 or toLine1.</summary>
        void Multiples(string kind, string reason, List<string[]> hits)
        {
            o.T("data", kind, "multiples-" + hits.Count, reason);
            for (int i = 0; i < hits.Count; i++) o.T("choice-" + (i + 1), hits[i][1], ", " + hits[i][2] + ", " + hits[i][3] + " " + hits[i][4]);
        }

        /// <summary>
        /// fr_freeform and to_freeform: both ends, totals, "RouteSegments-N" and per leg its time,
        /// length and instruction, then zoom and radius fitted to the route, and the map.
        /// </summary>
        void Route()
        {
            List<string[]> from = Find(P("fr_freeform"), req.Get("fr_map_country")), to = Find(P("to_freeform"), req.Get("to_map_country"));
            if (from.Count != 1 || to.Count != 1)
            {
                bool start = from.Count != 1;
                List<string[]> hits = start ? from : to;
                string which = start ? "starting" : "destination";
                if (hits.Count == 0) error = "No " + which + " address matches \"" + P(start ? "fr_freeform" : "to_freeform") + "\".";
                else Multiples("route", start ? "frLine1" : "toLine1", hits);
                return;
            }
            string[] a = from[0], b = to[0];
            List<string[]> path = Path(a[0], b[0]);
            if (path == null)
            {
                error = "No route connects these addresses.";
                return;
            }
            bool metric = req.Get("p3") == "metric";
            List<object[]> legs = new List<object[]>();
            double miles = 0, minutes = 0, heading = 0;
            for (int i = 0; i < path.Count; i++)
            {
                string[] e = path[i];
                string[] p = Place(e[0]), q = Place(e[1]);
                double d = Db.Miles(Lat(p), Lon(p), Lat(q), Lon(q)), t = d / Db.Num(e[3]) * 60, h = Bearing(p, q);
                miles += d;
                minutes += t;
                if (i > 0 && path[i - 1][2] == e[2])
                {
                    object[] last = legs[legs.Count - 1];
                    last[0] = (double)last[0] + t;
                    last[1] = (double)last[1] + d;
                }
                else legs.Add(new object[] { t, d, i == 0 ? "Head " + Compass(h) + " on " + e[2] : Turn(h - heading) + e[2] });
                heading = h;
            }
            legs.Add(new object[] { 0.0, 0.0, "Arrive at " + b[1] + ", " + b[2] });
            o.T("data", "route", a[1], a[2], a[3], a[4], Lon(a), Lat(a), b[1], b[2], b[3], b[4], Lon(b), Lat(b),
                Length(miles, metric), Duration(minutes), "", "RouteSegments-" + legs.Count);
            foreach (object[] l in legs) o.T(Duration((double)l[0]), Length((double)l[1], metric), l[2]);
            double lat0 = Math.Min(Lat(a), Lat(b)), lat1 = Math.Max(Lat(a), Lat(b)), lon0 = Math.Min(Lon(a), Lon(b)), lon1 = Math.Max(Lon(a), Lon(b));
            foreach (string[] e in path)
                foreach (string id in new string[] { e[0], e[1] })
                {
                    string[] p = Place(id);
                    lat0 = Math.Min(lat0, Lat(p)); lat1 = Math.Max(lat1, Lat(p)); lon0 = Math.Min(lon0, Lon(p)); lon1 = Math.Max(lon1, Lon(p));
                }
            double clat = (lat0 + lat1) / 2, clon = (lon0 + lon1) / 2;
            int zoom = 0;
            while (zoom < 10 && (lon1 - lon0 > 3.6 * Radius(zoom) || (lat1 - lat0) / Math.Cos(clat * Math.PI / 180) * size.Width > 3.6 * Radius(zoom) * size.Height)) zoom++;
            o.T(zoom, Radius(zoom));
            Map(clat, clon, zoom, null, path);
        }

        string[] Place(string id) { return places.Find(delegate (string[] p) { return p[0] == id; }); }

        /// <summary>Quickest path (Dijkstra over driving minutes) as a list of directed road rows.</summary>
        List<string[]> Path(string from, string to)
        {
            Dictionary<string, double> best = new Dictionary<string, double>();
            Dictionary<string, string[]> via = new Dictionary<string, string[]>();
            List<string> open = new List<string>();
            best[from] = 0;
            open.Add(from);
            while (open.Count > 0)
            {
                open.Sort(delegate (string x, string y) { return best[x].CompareTo(best[y]); });
                string u = open[0];
                open.RemoveAt(0);
                if (u == to) break;
                foreach (string[] r in roads)
                {
                    string v = r[0] == u ? r[1] : r[1] == u ? r[0] : null;
                    if (v == null || Place(v) == null) continue;
                    double cost = best[u] + Db.Miles(Lat(Place(u)), Lon(Place(u)), Lat(Place(v)), Lon(Place(v))) / Db.Num(r[3]) * 60;
                    if (best.ContainsKey(v) && best[v] <= cost) continue;
                    best[v] = cost;
                    via[v] = new string[] { u, v, r[2], r[3] };
                    if (!open.Contains(v)) open.Add(v);
                }
            }
            if (!via.ContainsKey(to) && from != to) return null;
            List<string[]> path = new List<string[]>();
            for (string n = to; n != from; n = via[n][0]) path.Insert(0, via[n]);
            return path;
        }

        static double Bearing(string[] p, string[] q)
        {
            double b = Math.Atan2((Lon(q) - Lon(p)) * Math.Cos(Lat(p) * Math.PI / 180), Lat(q) - Lat(p)) * 180 / Math.PI;
            return (b + 360) % 360;
        }

        static string Compass(double h) { return new string[] { "north", "east", "south", "west" }[(int)Math.Round(h / 90) % 4]; }

        static string Turn(double delta)
        {
            delta = (delta + 540) % 360 - 180;
            if (Math.Abs(delta) < 30) return "Continue straight onto ";
            if (Math.Abs(delta) > 150) return "Make a U-turn onto ";
            return delta > 0 ? "Turn right onto " : "Turn left onto ";
        }

        static string Length(double miles, bool metric)
        {
            return metric ? Db.Inv("{0:0.0}", miles * 1.609344) : Db.Inv("{0:0.0}", miles);
        }

        static string Duration(double minutes)
        {
            return Db.Inv("{0}", (int)Math.Ceiling(minutes));
        }

        /// <summary>
        /// The width, height and format tokens, then a PNG: roads, places with their streets, the
        /// route in blue and the marked point in red. The picture spans four radii of longitude.
        /// </summary>
        void Map(double clat, double clon, int zoom, double[] mark, List<string[]> route)
        {
            o.T(size.Width, size.Height, "png");
            double k = size.Width / (4 * Radius(zoom)), c = Math.Cos(clat * Math.PI / 180);
            Func<double, double, PointF> xy = delegate (double lat, double lon)
            {
                return new PointF((float)(size.Width / 2 + (lon - clon) * k), (float)(size.Height / 2 - (lat - clat) * k / c));
            };
            using (Bitmap bmp = new Bitmap(size.Width, size.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                using (Pen road = new Pen(Color.FromArgb(190, 190, 190), 3))
                using (Pen blue = new Pen(Color.FromArgb(40, 90, 220), 4))
                {
                    g.Clear(Color.FromArgb(238, 234, 220));
                    foreach (string[] r in roads)
                    {
                        string[] p = Place(r[0]), q = Place(r[1]);
                        if (p != null && q != null) g.DrawLine(road, xy(Lat(p), Lon(p)), xy(Lat(q), Lon(q)));
                    }
                    if (route != null)
                        foreach (string[] e in route) g.DrawLine(blue, xy(Lat(Place(e[0])), Lon(Place(e[0]))), xy(Lat(Place(e[1])), Lon(Place(e[1]))));
                    foreach (string[] p in places)
                    {
                        PointF pt = xy(Lat(p), Lon(p));
                        g.FillEllipse(Brushes.DimGray, pt.X - 2, pt.Y - 2, 5, 5);
                        Pic.Text(g, p[1], new RectangleF(pt.X + 4, pt.Y - 6, 90, 14), Brushes.Black, 9);
                    }
                    if (mark != null)
                    {
                        PointF pt = xy(mark[0], mark[1]);
                        g.FillEllipse(Brushes.Red, pt.X - 5, pt.Y - 5, 11, 11);
                    }
                }
                o.Bytes(Pic.Encode(bmp, ImageFormat.Png));
            }
        }
    }
}
