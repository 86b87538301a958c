// Local stand-in for the content server: MOV_m_sl, the movie listings ('|' after every token) from
// movies.txt (theaters, movies, show times) and the HOLLYWOOD stories of news.txt. p1 picks the
// request: tm (my theaters' show times), ti (theater search), ta (theaters with movies and show
// times), mi (one movie's details), news, box (box office).
using System;
using System.Collections.Generic;

namespace ContentServer
{
    class Movies
    {
        readonly Server srv;
        readonly Reply o;
        readonly List<string[]> theaters, movies, shows;

        public Movies(Server server, Reply reply)
        {
            srv = server;
            o = reply;
            theaters = Db.Kind(srv.DataDir, "movies.txt", "theater");
            movies = Db.Kind(srv.DataDir, "movies.txt", "movie");
            shows = Db.Kind(srv.DataDir, "movies.txt", "show");
        }

        public void Answer(string p1, string p2, string p3)
        {
            o.T("start");
            switch (p1)
            {
                case "tm": Theaters(Filter("t=" + (p2.StartsWith("t=") ? p2.Substring(2) : "")), null, false, false); break;
                case "ti": Theaters(Filter(p2), null, true, p2.StartsWith("lbs=")); break;
                case "ta": Theaters(Filter(p2), p3, true, p2.StartsWith("lbs=")); break;
                case "mi":
                    string[] m = movies.Find(delegate (string[] x) { return "id=" + x[0] == p2; });
                    o.T("movies-" + (m == null ? 0 : 1));
                    if (m != null)
                    {
                        o.T("movie", m[0]);
                        Detail(m);
                        o.T(m[19]);
                    }
                    break;
                case "news":
                    List<string[]> items = Db.Kind(srv.DataDir, "news.txt", "story").FindAll(delegate (string[] s) { return s[0] == "HOLLYWOOD"; });
                    o.T("items-" + items.Count);
                    foreach (string[] s in items)
                        o.T("item", s[1], s[3], s[0], ContentPage.Stamp(s[2]), s[4], s[6] == "-" ? "N" : "Y", s[7] == "-" ? "N" : "Y", "",
                            s[5].Replace("\\n", "</P>") + "</P>");
                    break;
                case "box":
                    List<string[]> ranked = movies.FindAll(delegate (string[] x) { return Db.Num(x[18]) > 0; });
                    ranked.Sort(delegate (string[] a, string[] b) { return Db.Num(b[18]).CompareTo(Db.Num(a[18])); });
                    o.T("ranks-" + ranked.Count);
                    for (int i = 0; i < ranked.Count; i++)
                        o.T("rank-" + (i + 1), ranked[i][0], ranked[i][1], i + 1, ranked[i][18], Playing(ranked[i][0]), "", "", "", "", "");
                    break;
                default: o.T("theaters-0"); break;
            }
        }

        /// <summary>
        /// p2 filters: "lbs=lat,lon" (all theaters, nearest first, each with its distance), or
        /// "t=id,id:n=name:c=city:s=ST:z=zip" with any of the parts.
        /// </summary>
        List<string[]> Filter(string p2)
        {
            List<string[]> hits = new List<string[]>(theaters);
            if (p2.StartsWith("lbs="))
            {
                string[] ll = p2.Substring(4).Split(',');
                double lat = Db.Num(ll[0]), lon = Db.Num(Db.At(ll, 1));
                hits.Sort(delegate (string[] a, string[] b) { return Far(a, lat, lon).CompareTo(Far(b, lat, lon)); });
                near = new double[] { lat, lon };
                return hits;
            }
            foreach (string part in p2.Split(':'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string k = part.Substring(0, eq), v = part.Substring(eq + 1);
                hits = hits.FindAll(delegate (string[] t)
                {
                    switch (k)
                    {
                        case "t": return Array.IndexOf(v.Split(','), t[0]) >= 0;
                        case "n": return t[1].IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0;
                        case "c": return string.Equals(t[3], v, StringComparison.OrdinalIgnoreCase);
                        case "s": return string.Equals(t[4], v, StringComparison.OrdinalIgnoreCase);
                        case "z": return t[5] == v;
                    }
                    return true;
                });
            }
            return hits;
        }

        double[] near = { 0, 0 };

        static double Far(string[] t, double lat, double lon) { return Db.Miles(lat, lon, Db.Num(t[19]), Db.Num(t[20])); }

        /// <summary>
        /// The theater records; "tm" and "ta" add each theater's movies with two days of show times
        /// ("ta" with the full movie details, filtered by the movie name in p3).
        /// </summary>
        void Theaters(List<string[]> list, string movie, bool search, bool distance)
        {
            o.T("theaters-" + list.Count);
            foreach (string[] t in list)
            {
                o.T("theater");
                for (int i = 0; i < 19; i++) o.T(t[i]);
                if (distance) o.T(Math.Round(Far(t, near[0], near[1]), 1));
                if (search && movie == null) continue;
                List<string[]> here = shows.FindAll(delegate (string[] s)
                {
                    string[] m = Movie(s[1]);
                    return s[0] == t[0] && m != null && (movie == null || movie.Length == 0 || movie == m[0] || m[1].IndexOf(movie, StringComparison.OrdinalIgnoreCase) >= 0);
                });
                o.T("movies-" + here.Count);
                foreach (string[] s in here)
                {
                    string[] m = Movie(s[1]);
                    o.T("movie", m[0]);
                    if (search) Detail(m);
                    else o.T(m[1], m[2], m[3], m[4], m[5]);
                    o.T("showtimes-2");
                    for (int d = 0; d < 2; d++)
                        o.T("show", DateTime.Today.AddDays(d).ToString("MM/dd/yyyy"), s[2].Replace(";", ", "), "Y", s[4], s[5], s[3]);
                }
            }
        }

        string[] Movie(string id) { return movies.Find(delegate (string[] m) { return m[0] == id; }); }

        int Playing(string id) { return shows.FindAll(delegate (string[] s) { return s[1] == id; }).Count; }

        /// <summary>Name through the RealMedia links: the fields SupercallShowbizMovieDetails reads after the ID.</summary>
        void Detail(string[] m)
        {
            o.T(m[1], m[2], m[3], m[4], m[5], m[6], m[7]);
            string[] actors = m[8].Split(';');
            for (int i = 0; i < 5; i++) o.T(Db.At(actors, i));
            o.T(m[9], m[10], m[11], m[12], m[13], m[14], m[15], m[16], m[17], "", "", "", "", "", "", "", "", "", "");
        }
    }
}
