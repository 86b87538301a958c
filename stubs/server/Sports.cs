// Local stand-in for the content server: the SPO_bs_* items ('~' after every token). Teams and
// games of sports.txt (game days are offsets from today), drivers, races and results of race.txt.
// Standings, records, polls, week summaries and driver rankings are computed from the game scores
// and race results.
using System;
using System.Collections.Generic;

namespace ContentServer
{
    class Sports
    {
        readonly Server srv;
        readonly string sport;
        readonly List<string[]> teams;
        readonly List<Game> games = new List<Game>();

        class Game
        {
            public DateTime Day;
            public string Time, Away, Home;
            public int AwayScore = -1, HomeScore = -1;
            public bool Played { get { return AwayScore >= 0; } }
            public string Winner { get { return !Played || AwayScore == HomeScore ? "" : AwayScore > HomeScore ? Away : Home; } }
            public string Score { get { return Played ? AwayScore + "-" + HomeScore : ""; } }
            public string When { get { return Day.ToString("MM/dd/yyyy") + " " + Time; } }
        }

        /// <summary>Won/lost counts of one team, as its standings rows and polls show them.</summary>
        class Rec
        {
            public string[] Team;
            public int W, L, T, HW, HL, RW, RL, CW, CL, OW, OL, DW, DL, PF, PA, CPF, CPA, Streak;
            public readonly List<int> Results = new List<int>();
            public double Pct { get { return W + L == 0 ? 0 : (W + T / 2.0) / (W + L + T); } }
            public string PctText { get { return Pct.ToString(".000", System.Globalization.CultureInfo.InvariantCulture); } }
            public string ConfPct { get { return CW + CL == 0 ? ".000" : ((double)CW / (CW + CL)).ToString(".000", System.Globalization.CultureInfo.InvariantCulture); } }
            public string StreakText { get { return Streak == 0 ? "" : (Streak > 0 ? "W" : "L") + Math.Abs(Streak); } }
        }

        public Sports(Server server, string sportKey)
        {
            srv = server;
            sport = sportKey;
            teams = Db.Kind(srv.DataDir, "sports.txt", "team").FindAll(delegate (string[] t) { return t[0] == sport; });
            foreach (string[] g in Db.Kind(srv.DataDir, "sports.txt", "game"))
                if (g[0] == sport)
                {
                    Game x = new Game();
                    x.Day = Db.Day(g[1]);
                    x.Time = g[2];
                    x.Away = g[3];
                    x.Home = g[4];
                    if (g[5] != "-")
                    {
                        x.AwayScore = (int)Db.Num(g[5]);
                        x.HomeScore = (int)Db.Num(g[6]);
                    }
                    games.Add(x);
                }
            games.Sort(delegate (Game a, Game b) { return (a.Day + TimeSpan.Parse(a.Time)).CompareTo(b.Day + TimeSpan.Parse(b.Time)); });
        }

        bool College { get { return sport.StartsWith("NCAA"); } }

        public void Answer(Reply o, string p1, string p2, string p3)
        {
            o.T("start");
            string list = p2.IndexOf(':') >= 0 ? p2.Substring(p2.IndexOf(':') + 1) : "";
            if (sport == "F1" || sport == "NASCAR")
            {
                Racing r = new Racing(srv, sport, o);
                if (p1 == "standings") r.Drivers((int)Db.Num(p3));
                else if (p1 == "events") r.Events();
                else o.T("no-data");
            }
            else if (p1 == "team_list" && p2 == "conf") Conferences(o);
            else if (p1 == "team_list") Teams(o);
            else if (p2.StartsWith("standings")) Standings(o, list);
            else if (p2.StartsWith("week_lite")) WeekLite(o, list);
            else if (p2 == "polls") Polls(o);
            else Schedules(o, p3);
        }

        public void Teams(Reply o)
        {
            o.T("teams-" + teams.Count);
            foreach (string[] t in teams) o.T("team", t[1], t[2], t[3], t[4], t[5]);
        }

        public void Conferences(Reply o)
        {
            List<string> confs = Confs();
            o.T("confs-" + confs.Count);
            foreach (string c in confs) o.T("conf", c, c);
        }

        List<string> Confs()
        {
            List<string> confs = new List<string>();
            foreach (string[] t in teams) if (!confs.Contains(t[4])) confs.Add(t[4]);
            return confs;
        }

        string[] Team(string id) { return teams.Find(delegate (string[] t) { return t[1] == id; }); }

        /// <summary>The conferences named in a request list; none that exist means all of them.</summary>
        List<string> Selected(string list)
        {
            List<string> all = Confs(), pick = new List<string>();
            foreach (string c in list.Split(',', ';')) if (all.Contains(c)) pick.Add(c);
            return pick.Count > 0 ? pick : all;
        }

        /// <summary>Records from the games played before the given day.</summary>
        Dictionary<string, Rec> Records(DateTime before)
        {
            Dictionary<string, Rec> recs = new Dictionary<string, Rec>();
            foreach (string[] t in teams)
            {
                Rec r = new Rec();
                r.Team = t;
                recs[t[1]] = r;
            }
            foreach (Game g in games)
            {
                if (!g.Played || g.Day >= before || !recs.ContainsKey(g.Away) || !recs.ContainsKey(g.Home)) continue;
                Rec a = recs[g.Away], h = recs[g.Home];
                bool conf = a.Team[4] == h.Team[4], div = conf && a.Team[5] == h.Team[5];
                Tally(a, g.AwayScore, g.HomeScore, false, conf, div);
                Tally(h, g.HomeScore, g.AwayScore, true, conf, div);
            }
            return recs;
        }

        static void Tally(Rec r, int us, int them, bool home, bool conf, bool div)
        {
            int res = us.CompareTo(them);
            if (res > 0) { r.W++; if (home) r.HW++; else r.RW++; if (conf) r.CW++; else r.OW++; if (div) r.DW++; }
            else if (res < 0) { r.L++; if (home) r.HL++; else r.RL++; if (conf) r.CL++; else r.OL++; if (div) r.DL++; }
            else r.T++;
            r.PF += us;
            r.PA += them;
            if (conf) { r.CPF += us; r.CPA += them; }
            r.Streak = res == 0 ? 0 : res > 0 ? Math.Max(r.Streak, 0) + 1 : Math.Min(r.Streak, 0) - 1;
            r.Results.Add(res);
        }

        static int ByRecord(Rec a, Rec b)
        {
            int c = b.Pct.CompareTo(a.Pct);
            return c != 0 ? c : (b.PF - b.PA).CompareTo(a.PF - a.PA);
        }

        static string Behind(Rec lead, Rec r)
        {
            double gb = ((lead.W - r.W) + (r.L - lead.L)) / 2.0;
            return gb <= 0 ? "-" : gb.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time stamp, "confs-N" and one table per conference and division (college: per selected
        /// conference); pro leagues add a second section of wild-card tables per conference.
        /// </summary>
        void Standings(Reply o, string list)
        {
            Dictionary<string, Rec> recs = Records(DateTime.Today.AddDays(1));
            List<string[]> tables = new List<string[]>();
            List<string> confs = College ? Selected(list) : Confs();
            foreach (string[] t in teams)
                if (confs.Contains(t[4]) && !tables.Exists(delegate (string[] x) { return x[0] == t[4] && x[1] == t[5]; }))
                    tables.Add(new string[] { t[4], t[5] });
            string stamp = DateTime.Now.ToString("MM/dd/yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
            o.T(stamp, "confs-" + tables.Count);
            List<string> leaders = new List<string>();
            foreach (string[] tb in tables)
            {
                List<Rec> rows = new List<Rec>(recs.Values).FindAll(delegate (Rec r) { return r.Team[4] == tb[0] && r.Team[5] == tb[1]; });
                rows.Sort(ByRecord);
                leaders.Add(rows[0].Team[1]);
                o.T("table", tb[0], tb[1], "teams-" + rows.Count);
                for (int i = 0; i < rows.Count; i++) Row(o, rows[i], i + 1, Behind(rows[0], rows[i]));
            }
            if (College) return;
            o.T(stamp, "confs-" + Confs().Count);
            foreach (string c in Confs())
            {
                List<Rec> rows = new List<Rec>(recs.Values).FindAll(delegate (Rec r) { return r.Team[4] == c && !leaders.Contains(r.Team[1]); });
                rows.Sort(ByRecord);
                o.T("table", c, "Wild Card", "teams-" + rows.Count);
                foreach (Rec r in rows)
                {
                    o.T("row", r.Team[1], r.W, r.L);
                    if (sport == "NFL") o.T(r.PctText);
                    else if (sport == "NHL") o.T(r.T, 2 * r.W + r.T);
                    else o.T(Behind(rows[0], r), r.PctText, r.StreakText);
                }
            }
        }

        /// <summary>One standings row: record token, team, then the league's fields (the *DivisionStanding parsers).</summary>
        void Row(Reply o, Rec r, int rank, string gb)
        {
            o.T("row", r.Team[1], rank, r.W, r.L);
            switch (sport)
            {
                case "NFL": o.T(r.T, r.CW, r.CL, r.OW, r.OL, r.DW, r.DL, r.HW, r.RW, r.HL, r.RL, r.PctText, r.PF, r.PA); break;
                case "NHL": o.T(r.T, 2 * r.W + r.T, r.DW, r.DL, r.HW, r.RW, r.HL, r.RL, 0, 0, 0, 0, r.PF, r.PA); break;
                case "NCAAF": o.T(r.CW, r.CL, r.PF, r.PA, r.CPF, r.CPA); break;
                case "NCAAB":
                case "NCAAW": o.T(r.CW, r.CL, r.PctText, r.ConfPct); break;
                default:
                    o.T(r.CW, r.CL, r.HW, r.RW, r.HL, r.RL, gb, r.PctText, r.StreakText);
                    if (sport == "NBA")
                    {
                        List<int> last = r.Results.GetRange(Math.Max(0, r.Results.Count - 10), Math.Min(10, r.Results.Count));
                        o.T(last.FindAll(delegate (int x) { return x > 0; }).Count, last.FindAll(delegate (int x) { return x < 0; }).Count);
                    }
                    break;
            }
        }

        /// <summary>p3 "ID,ID": per known team its ID, "games-N" and its games (Game's nine tokens).</summary>
        void Schedules(Reply o, string ids)
        {
            List<string> pick = new List<string>();
            foreach (string id in ids.Split(',')) if (Team(id) != null) pick.Add(id);
            o.T("teams-" + pick.Count);
            foreach (string id in pick)
            {
                List<Game> mine = games.FindAll(delegate (Game g) { return g.Away == id || g.Home == id; });
                o.T(id, "games-" + mine.Count);
                foreach (Game g in mine)
                    o.T("game", g.Day.ToString("MM/dd/yyyy"), g.Away, g.Home, g.When, g.Played ? "Final" : "Scheduled", g.Score, g.Winner, g.Played ? "Final" : g.Time);
            }
        }

        /// <summary>Games from three days back to three days ahead; college: of the selected conferences.</summary>
        List<Game> Week(string list)
        {
            List<string> confs = College ? Selected(list) : Confs();
            return games.FindAll(delegate (Game g)
            {
                string[] a = Team(g.Away), h = Team(g.Home);
                return Math.Abs((g.Day - DateTime.Today).TotalDays) <= 3 && a != null && h != null && (confs.Contains(a[4]) || confs.Contains(h[4]));
            });
        }

        /// <summary>"pdays-N", "cdays-N", "fdays-N", each day its date, "games-K" and the games; or "no-week-schedule".</summary>
        void WeekLite(Reply o, string list)
        {
            List<Game> week = Week(list);
            if (week.Count == 0)
            {
                o.T("no-week-schedule");
                return;
            }
            foreach (string grp in new string[] { "pdays", "cdays", "fdays" })
            {
                List<List<Game>> days = Days(week, grp);
                o.T(grp + "-" + days.Count);
                foreach (List<Game> day in days)
                {
                    o.T(day[0].Day.ToString("MM/dd/yyyy"), "games-" + day.Count);
                    foreach (Game g in day)
                        if (grp == "pdays") o.T("game", g.Day.ToString("MM/dd/yyyy"), g.Played ? "Final" : "Postponed", g.Winner, g.Away, g.Home, g.Time, g.Score);
                        else o.T("game", g.Away, g.Home, g.Time);
                }
            }
        }

        static List<List<Game>> Days(List<Game> week, string grp)
        {
            List<List<Game>> days = new List<List<Game>>();
            foreach (Game g in week)
            {
                int c = g.Day.CompareTo(DateTime.Today);
                if ((grp == "pdays" && c < 0) || (grp == "cdays" && c == 0) || (grp == "fdays" && c > 0))
                {
                    if (days.Count == 0 || days[days.Count - 1][0].Day != g.Day) days.Add(new List<Game>());
                    days[days.Count - 1].Add(g);
                }
            }
            return days;
        }

        /// <summary>
        /// College polls ranked by record (ties by points margin), the previous rank from the games
        /// before the last seven days. NCAAB/NCAAW answer "out-season" before any game is played.
        /// </summary>
        void Polls(Reply o)
        {
            List<Rec> now = Ranked(DateTime.Today.AddDays(1)), before = Ranked(DateTime.Today.AddDays(-6));
            if (now.Count == 0)
            {
                o.T(sport == "NCAAF" ? "polls-0" : "out-season");
                return;
            }
            o.T("polls-1", "poll", DateTime.Today.ToString("MM/dd/yyyy"), "12:00 PM", "AP", "items-" + now.Count);
            for (int i = 0; i < now.Count; i++)
            {
                int prev = before.FindIndex(delegate (Rec r) { return r.Team[1] == now[i].Team[1]; });
                o.T("rank-" + (i + 1), now[i].Team[1], now[i].W + "-" + now[i].L, (now.Count - i) * 25, prev < 0 ? "NR" : (prev + 1).ToString());
            }
        }

        List<Rec> Ranked(DateTime before)
        {
            List<Rec> r = new List<Rec>(Records(before).Values).FindAll(delegate (Rec x) { return x.W + x.L + x.T > 0; });
            r.Sort(ByRecord);
            return r.GetRange(0, Math.Min(25, r.Count));
        }
    }

    /// <summary>F1 and NASCAR: drivers, races and results of race.txt; standings from the results.</summary>
    class Racing
    {
        readonly string series;
        readonly Reply o;
        readonly List<string[]> drivers, events, results;
        static readonly int[] F1Points = { 25, 18, 15, 12, 10, 8, 6, 4, 2, 1 };

        public Racing(Server srv, string key, Reply reply)
        {
            series = key;
            o = reply;
            Predicate<string[]> mine = delegate (string[] r) { return r[0] == series; };
            drivers = Db.Kind(srv.DataDir, "race.txt", "driver").FindAll(mine);
            events = Db.Kind(srv.DataDir, "race.txt", "event").FindAll(mine);
            results = Db.Kind(srv.DataDir, "race.txt", "result").FindAll(mine);
            events.Sort(delegate (string[] a, string[] b) { return Db.Num(a[5]).CompareTo(Db.Num(b[5])); });
        }

        bool F1 { get { return series == "F1"; } }

        int Points(string[] res) { int p = (int)Db.Num(res[3]); return F1 ? (p <= 10 ? F1Points[p - 1] : 0) : 44 - p; }

        List<string[]> Of(string race) { return results.FindAll(delegate (string[] r) { return r[1] == race; }); }

        string[] Driver(string id) { return drivers.Find(delegate (string[] d) { return d[1] == id; }) ?? new string[13]; }

        /// <summary>Points by driver from the results of the races up to the given day.</summary>
        List<KeyValuePair<string, int>> Table(DateTime upTo)
        {
            Dictionary<string, int> pts = new Dictionary<string, int>();
            foreach (string[] d in drivers) pts[d[1]] = 0;
            foreach (string[] e in events)
                if (Db.Day(e[5]) <= upTo)
                    foreach (string[] r in Of(e[2])) if (pts.ContainsKey(r[2])) pts[r[2]] += Points(r);
            List<KeyValuePair<string, int>> t = new List<KeyValuePair<string, int>>(pts);
            t.Sort(delegate (KeyValuePair<string, int> a, KeyValuePair<string, int> b) { return b.Value.CompareTo(a.Value); });
            return t;
        }

        /// <summary>"standings", "drivers-N", per driver a record token and the FormulaDriver or NASCAR Driver fields.</summary>
        public void Drivers(int max)
        {
            List<KeyValuePair<string, int>> now = Table(DateTime.Today);
            DateTime lastRace = DateTime.MinValue;
            foreach (string[] e in events) if (Db.Day(e[5]) <= DateTime.Today && Of(e[2]).Count > 0) lastRace = Db.Day(e[5]);
            List<KeyValuePair<string, int>> before = Table(lastRace == DateTime.MinValue ? lastRace : lastRace.AddDays(-1));
            if (max > 0 && now.Count > max) now = now.GetRange(0, max);
            o.T("standings", "drivers-" + now.Count);
            for (int i = 0; i < now.Count; i++)
            {
                string[] d = Driver(now[i].Key);
                List<string[]> mine = results.FindAll(delegate (string[] r) { return r[2] == d[1]; });
                int[] top = new int[4];
                int wins = 0, poles = 0, led = 0, laps = 0, dnf = 0;
                foreach (string[] r in mine)
                {
                    int place = (int)Db.Num(r[3]);
                    for (int k = 0; k < 4; k++) if (place <= 5 * (k + 1)) top[k]++;
                    if (place == 1) wins++;
                    if (r[4] == "1") poles++;
                    led += (int)Db.Num(r[5]);
                    laps += (int)Db.Num(r[6]);
                    if (r[7] != "Running") dnf++;
                }
                int prev = before.FindIndex(delegate (KeyValuePair<string, int> x) { return x.Key == d[1]; }) + 1;
                o.T("driver", d[1], d[2], d[3], d[10], d[7], d[8], d[9], d[11], DateTime.Today.Year, "", "", d[4], d[5], mine.Count,
                    top[0], top[1], top[2], top[3], dnf, led, laps);
                if (F1) o.T(now[i].Value, 0, i + 1, prev, wins, poles, now[0].Value - now[i].Value);
                else o.T(wins * 100000, now[i].Value, 5 * wins, 0, i + 1, prev, wins, d[6], d[12], poles, now[0].Value - now[i].Value);
            }
        }

        /// <summary>"events", "events-N", per race a record token and the FormulaEvent or NASCAREvent fields.</summary>
        public void Events()
        {
            o.T("events", "events-" + events.Count);
            foreach (string[] e in events)
            {
                List<string[]> res = Of(e[2]);
                string[] win = res.Find(delegate (string[] r) { return r[3] == "1"; });
                string[] w = win == null ? new string[13] : Driver(win[2]);
                o.T("event", e[1], e[2], e[3], e[4], Db.Day(e[5]).ToString("MM/dd/yyyy"), e[6], e[7], e[8]);
                if (F1) o.T(25, res.Count > 0 ? "Final" : "Scheduled", w[2], w[3], e[9], "", "", "", "");
                else o.T(43, "", res.Count > 0 ? "Final" : "Scheduled", w[2], w[3], e[9], "", "", "", "", "", "", "", "", "", "", "", "", "", "");
            }
        }
    }
}
