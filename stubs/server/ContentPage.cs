// Local stand-in for the content server: express30_sc.php, the content batch of the AutoUpdate run
// and the channel screens (c=NEWS_n_apf,WEA_w_wf,...; parameters &{PRODUCT}_p{k}_{i}=). Each item's
// section ends with </{CMD}>. News, UClick and astrology, weather and ski, stock indices and quotes,
// movies; sports go to Sports.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ContentServer
{
    class ContentPage
    {
        readonly Server srv;
        readonly Req req;
        Reply o;
        string product;
        int id;

        public ContentPage(Server server, Req request) { srv = server; req = request; }

        string P(int k) { return req.Get(product + "_p" + k + "_" + id); }

        public byte[] Run()
        {
            Reply all = new Reply("");
            string[] items = req.Get("c").Split(',');
            for (id = 0; id < items.Length; id++)
            {
                string cmd = items[id];
                product = cmd.Split('_')[0];
                o = new Reply(product == "WEA" || product == "STI" || product == "MON" || product == "SPO" ? "~" : product == "MOV" ? "|" : "!@~");
                if (!srv.Known(req)) o.T(Server.InvalidLogin(req));
                else Item(cmd);
                all.Bytes(o.ToArray()).Raw("</" + cmd + ">");
            }
            return all.ToArray();
        }

        void Item(string cmd)
        {
            switch (cmd)
            {
                case "NEWS_n_apf":
                case "UCL_n_ucl":
                    if (P(2) == "ASTROLOGY") Astrology();
                    else News();
                    break;
                case "WEA_w_wf": Weather(); break;
                case "WEA_w_ski": Ski(); break;
                case "STI_s_i": Quotes("indicies-", null); break;
                case "MON_s_bl": Quotes("symbols-", P(1).Split(',')); break;
                case "MOV_m_sl": new Movies(srv, o).Answer(P(1), P(2)); break;
                default:
                    if (product == "SPO") new Sports(srv, cmd.Substring(7).ToUpper()).Answer(o, P(1), P(2), P(3));
                    else o.T("error unknown command " + cmd + "|");
                    break;
            }
        }

        #region news

        /// <summary>p1 s|a, p2 categories, p3 count: per category ID, count, description, then the stories.</summary>
        void News()
        {
            List<string[]> rows = Db.Rows(srv.DataDir, "news.txt");
            int max = (int)Db.Num(P(3));
            o.T("start");
            foreach (string cat in P(2).Split(','))
            {
                string desc = cat;
                List<string[]> stories = new List<string[]>();
                foreach (string[] r in rows)
                {
                    if (r[0] == "cat" && r[1] == cat) desc = r[2];
                    if (r[0] == "story" && r[1] == cat && (max <= 0 || stories.Count < max)) stories.Add(r);
                }
                o.T(cat, stories.Count, desc);
                foreach (string[] s in stories)
                    o.T(cat, s[4], Db.Text(P(1) == "a" ? s[6] : s[5]), s[2], s[7] == "-" ? "N" : "Y", s[8] == "-" ? "N" : "Y", Stamp(s[3]));
            }
        }

        public static string Stamp(string hoursAgo) { return DateTime.Now.AddHours(-Db.Num(hoursAgo)).ToString("yyyy-MM-dd HH:mm:ss"); }

        /// <summary>
        /// Laid out as SupercallAstrology reads it: ASTROLOGY, 1, Astrology, 1, a date, the birthday
        /// header and list, the greeting, then twelve "Sign (dates): text" and stars.
        /// </summary>
        void Astrology()
        {
            List<string[]> rows = Db.Rows(srv.DataDir, "astrology.txt");
            List<string> born = new List<string>();
            foreach (string[] r in rows)
                if (r[0] == "birthday")
                {
                    DateTime d = DateTime.Parse(r[2], System.Globalization.CultureInfo.InvariantCulture);
                    int age = DateTime.Today.Year - d.Year - (DateTime.Today.DayOfYear < d.DayOfYear ? 1 : 0);
                    born.Add(Db.Inv("{0} ({1:MMM d}, {2})", r[1], d, age));
                }
            o.T("start", "ASTROLOGY", 1, "Astrology", 1, DateTime.Today.ToString("MM/dd/yyyy"), "Celebrity Birthdays", born.Count);
            foreach (string b in born) o.T(b);
            o.T("Happy Birthday", "If today is your birthday, this " + DateTime.Today.ToString("MMMM") + " brings a fresh start.");
            foreach (string[] r in rows)
                if (r[0] == "sign") o.T(r[1] + " (" + r[2] + "): " + r[4], r[3]);
        }

        #endregion

        #region weather

        /// <summary>
        /// p1 "City,ST,US", "City,XX" or "zip,CC"; p2 "metric" converts. Location, w_cf (current and
        /// seven days), w_df (eight day parts), watches and warnings, then the absent sections.
        /// </summary>
        void Weather()
        {
            List<string[]> places = Db.Kind(srv.DataDir, "weather.txt", "place");
            string[] q = P(1).Split(',');
            string[] w = null;
            foreach (string[] r in places)
            {
                bool byZip = q.Length == 2 && string.Equals(q[0].Trim(), r[2], StringComparison.OrdinalIgnoreCase);
                bool byCity = string.Equals(q[0].Trim(), r[0], StringComparison.OrdinalIgnoreCase) &&
                    (q.Length < 3 || string.Equals(q[1].Trim(), r[1], StringComparison.OrdinalIgnoreCase));
                if ((byZip || byCity) && string.Equals(q[q.Length - 1].Trim(), r[3], StringComparison.OrdinalIgnoreCase)) w = r;
            }
            o.T("start");
            if (w == null)
            {
                List<string[]> near = places.FindAll(delegate (string[] r)
                {
                    return q[0].Length > 0 && (r[0].StartsWith(q[0].Substring(0, 1), StringComparison.OrdinalIgnoreCase) || (q.Length > 2 && r[1] == q[1]));
                });
                o.T("mismatches-" + near.Count);
                for (int i = 0; i < near.Count; i++) o.T("result-" + (i + 1), near[i][0], near[i][1], near[i][2]);
                return;
            }
            bool me = P(2) == "metric";
            string[] days = w[13].Split(';');
            string[][] f = new string[days.Length][];
            for (int i = 0; i < days.Length; i++) f[i] = days[i].Split('/');
            o.T(w[0], w[1], w[2], w[3]);

            o.T("w_cf", w[0], w[1], "city", 1);
            o.T(0, w[0], w[5], T(w[4], me), w[6], T(Feel(w[4], w[7]), me), S(w[7], me), w[8], Pr(w[9], me), "steady", T(w[10], me), V(w[11], me), w[12]);
            for (int i = 0; i < 7; i++)
            {
                DateTime d = DateTime.Today.AddDays(i);
                string[] x = f[i % f.Length];
                o.T(i, d.ToString("MMddyy"), d.DayOfWeek.ToString(), x[2], T(x[0], me), T(x[1], me), w[6], T(x[0], me), S(w[7], me), w[8],
                    T(w[10], me), x[2].Contains("Sun") ? 7 : 3, x[2].Contains("Sun") ? "High" : "Moderate", Db.Num(x[3]) > 50 ? "0.25" : "0.00", "0.00", x[3], x[4]);
            }

            o.T("w_df", w[0], w[1], "city");
            string[] parts = { "Morning", "Afternoon", "Evening", "Night" };
            for (int i = 0; i < 8; i++)
            {
                string[] x = f[(i / 4) % f.Length];
                double hi = Db.Num(x[0]), lo = Db.Num(x[1]);
                double t = new double[] { lo + (hi - lo) * 0.6, hi, lo + (hi - lo) * 0.5, lo }[i % 4];
                o.T(i, parts[i % 4], DateTime.Today.AddDays(i / 4).DayOfWeek.ToString(), x[2], T(Reply.Str(Math.Round(t)), me), w[6],
                    T(Reply.Str(Math.Round(t)), me), S(w[7], me), w[8], T(w[10], me), V(w[11], me), Db.Num(x[3]) > 50 ? "0.10" : "0.00", "0.00", x[3], x[4]);
            }

            List<string[]> alerts = Db.Kind(srv.DataDir, "weather.txt", "alert").FindAll(delegate (string[] a) { return a[0] == w[2]; });
            if (alerts.Count == 0) o.T("no-w_ww");
            else
            {
                o.T("w_ww");
                foreach (string kind in new string[] { "watch", "warning" })
                {
                    List<string[]> k = alerts.FindAll(delegate (string[] a) { return a[1] == kind; });
                    o.T(kind, k.Count);
                    foreach (string[] a in k)
                        o.T(kind + "-" + a[0], a[2], a[3], DateTime.Now.ToString("(M/d/yyyy HH:mm)"), kind == "watch" ? "" : DateTime.Now.AddHours(Db.Num(a[4])).ToString("(M/d/yyyy HH:mm)"), a[5]);
                }
            }
            o.T("no-w_dm", "no-w_ria", "no-w_radar");
        }

        static string T(string f, bool metric) { return metric ? Reply.Str(Math.Round((Db.Num(f) - 32) * 5 / 9)) : f; }
        static string S(string mph, bool metric) { return metric ? Reply.Str(Math.Round(Db.Num(mph) * 1.609)) : mph; }
        static string V(string mi, bool metric) { return metric ? Reply.Str(Math.Round(Db.Num(mi) * 1.609, 1)) : mi; }
        static string Pr(string inHg, bool metric) { return metric ? Reply.Str(Math.Round(Db.Num(inHg) * 33.864)) : inHg; }

        /// <summary>Wind chill below 50F with wind, else the temperature.</summary>
        static string Feel(string f, string mph)
        {
            double t = Db.Num(f), v = Db.Num(mph);
            if (t > 50 || v < 3) return f;
            return Reply.Str(Math.Round(35.74 + 0.6215 * t - 35.75 * Math.Pow(v, 0.16) + 0.4275 * t * Math.Pow(v, 0.16)));
        }

        /// <summary>p2 "Resort[,ST]": the matching ski reports, 23 fields each (UnpackSkiReport).</summary>
        void Ski()
        {
            string[] q = P(2).Split(',');
            List<string[]> all = Db.Kind(srv.DataDir, "weather.txt", "ski");
            List<string[]> hits = all.FindAll(delegate (string[] r)
            {
                return (q[0].Length == 0 || r[1].IndexOf(q[0], StringComparison.OrdinalIgnoreCase) >= 0) && (q.Length < 2 || r[2] == q[1]);
            });
            o.T("start", "reports-" + hits.Count, "ski", "comment-" + DateTime.Today.ToString("MM/dd/yyyy"), "conditions");
            foreach (string[] r in hits) o.T((object[])r);
        }

        #endregion

        /// <summary>
        /// STI_s_i: the indices of stocks.txt; MON_s_bl: the symbols of p1 in request order (an unknown
        /// one gets a zero trade and no date). A record token, then 15 fields (StockItem.FromDataStream).
        /// </summary>
        void Quotes(string label, string[] symbols)
        {
            List<string[]> rows = Db.Rows(srv.DataDir, "stocks.txt");
            List<string[]> pick = new List<string[]>();
            if (symbols == null) pick = rows.FindAll(delegate (string[] r) { return r[12] == "Y"; });
            else
                foreach (string s in symbols)
                {
                    string sym = s.Substring(s.IndexOf(':') + 1).ToUpper();
                    string[] hit = rows.Find(delegate (string[] r) { return r[0] == sym; });
                    pick.Add(hit ?? new string[] { sym, "", "0", "0", "0", "0", "0", "0", "", "", "0", "0", "N", "" });
                }
            o.T("start", label + pick.Count);
            for (int i = 0; i < pick.Count; i++)
            {
                string[] r = pick[i];
                bool known = r[1].Length > 0;
                double last = Db.Num(r[6]), prev = Db.Num(r[2]);
                o.T("quote-" + (i + 1), r[0], known ? r[6] : "0", known ? DateTime.Today.ToString("MM/dd/yyyy") : "",
                    known ? DateTime.Now.ToString("HH:mm") : "", Math.Round(last - prev, 2), r[4], r[5], r[2], r[7], r[10], r[11],
                    known ? r[8] + " - " + r[9] : "", r[3], r[1], r[13]);
            }
        }
    }

    /// <summary>Travel tables of travel.txt: phone links by category, code/name pairs, currencies.</summary>
    static class Travel
    {
        /// <summary>start, catCount-N, per category "cat", name, links-M, per link "sid" and four fields.</summary>
        public static void Links(Server srv, Reply o)
        {
            string d = o.D;
            o.D = "!@~";
            List<string[]> links = Db.Kind(srv.DataDir, "travel.txt", "link");
            List<string> cats = new List<string>();
            foreach (string[] l in links) if (!cats.Contains(l[0])) cats.Add(l[0]);
            o.T("start", "catCount-" + cats.Count);
            foreach (string c in cats)
            {
                List<string[]> mine = links.FindAll(delegate (string[] l) { return l[0] == c; });
                o.T("cat", c, "links-" + mine.Count);
                foreach (string[] l in mine) o.T("sid", l[1], l[2], l[3], l[4]);
            }
            o.D = d;
        }

        /// <summary>start, count, then code and name per row of the kind (airline, city, country).</summary>
        public static void Pairs(Server srv, Reply o, string kind)
        {
            List<string[]> rows = Db.Kind(srv.DataDir, "travel.txt", kind);
            o.T("start", rows.Count);
            foreach (string[] r in rows) o.T(r[0], r[1]);
        }

        /// <summary>start, count, then key, symbol, name, rate and priority per currency.</summary>
        public static void Currencies(Server srv, Reply o)
        {
            List<string[]> rows = Db.Kind(srv.DataDir, "travel.txt", "currency");
            o.T("start", rows.Count);
            foreach (string[] r in rows) o.T(r[0], r[1], r[2], r[3], r[4]);
        }
    }
}
