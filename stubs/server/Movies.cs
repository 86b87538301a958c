// Local stand-in for the content server: MOV_m_sl, the movie listings ('|' after every token) from
// movies.txt (theaters, movies, show times) and the HOLLYWOOD stories of news.txt. p1 picks the
// request: tm (my theaters' show times), news, box (box office).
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

        public void Answer(string p1, string p2)
        {
            o.T("start");
            switch (p1)
            {
                case "tm": Theaters(p2.StartsWith("t=") ? p2.Substring(2) : ""); break;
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
        /// p2 "t=id,id": the records of those theaters, each with its movies and two days of show times.
        /// </summary>
        void Theaters(string ids)
        {
            List<string[]> list = theaters.FindAll(delegate (string[] t) { return Array.IndexOf(ids.Split(','), t[0]) >= 0; });
            o.T("theaters-" + list.Count);
            foreach (string[] t in list)
            {
                o.T("theater");
                for (int i = 0; i < 19; i++) o.T(t[i]);
                List<string[]> here = shows.FindAll(delegate (string[] s) { return s[0] == t[0] && Movie(s[1]) != null; });
                o.T("movies-" + here.Count);
                foreach (string[] s in here)
                {
                    string[] m = Movie(s[1]);
                    o.T("movie", m[0]);
                    o.T(m[1], m[2], m[3], m[4], m[5]);
                    o.T("showtimes-2");
                    for (int d = 0; d < 2; d++)
                        o.T("show", DateTime.Today.AddDays(d).ToString("MM/dd/yyyy"), s[2].Replace(";", ", "), "Y", s[4], s[5], s[3]);
                }
            }
        }

        string[] Movie(string id) { return movies.Find(delegate (string[] m) { return m[0] == id; }); }

        int Playing(string id) { return shows.FindAll(delegate (string[] s) { return s[1] == id; }).Count; }
    }
}
