// Local stand-in for the content server: express30_am_sc.php, the numbered account batch
// (c=1_ALRT_alerts,2_UPG_check,...; parameters &{n}_{CMD}_p{k}=). Each section is "s:=..." then
// "n:=count" then nodes, "!@~" after every token, and ends with its closing tag </{n}_{CMD}>.
using System;
using System.Collections.Generic;

namespace ContentServer
{
    class AccountPage
    {
        readonly Server srv;
        readonly Req req;
        readonly Reply o = new Reply("!@~");
        int n;
        string cmd;

        public AccountPage(Server server, Req request) { srv = server; req = request; }

        string P(int k) { return req.Get(n + "_" + cmd + "_p" + k); }

        public byte[] Run()
        {
            string[] items = req.Get("c").Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                n = i + 1;
                cmd = items[i].Substring(items[i].IndexOf('_') + 1);
                if (cmd == "ACC_create") srv.CreateAccount(req);
                if (!srv.Known(req)) Error(Server.InvalidLogin(req));
                else Section();
                o.Raw("</" + items[i] + ">");
            }
            return o.ToArray();
        }

        void Error(string msg)
        {
            o.KV("s", "error").KV("n", 1).T("NodeStart").KV("msg", msg);
        }

        void Section()
        {
            switch (cmd)
            {
                case "ALRT_alerts": Alerts(); break;
                case "UPG_check": Upgrade(); break;
                case "PRMS_status": ChannelStatus(); break;
                case "CAT_premium": Premium(); break;
                case "PREF_get": Preferences(P(1).Split(',')); break;
                case "ACC_create": Preferences(null); break;
                case "PREF_save": SavePreferences(); break;
                case "STD_data_updt": SystemData(); break;
                case "TRACK_tr_aut":
                    srv.Track(req, P(1));
                    o.KV("s", "success").KV("n", 0);
                    break;
                case "TRI_activate": Error("A trial of " + P(1) + " cannot be activated on this server."); break;
                case "PUR_account": Account(); break;
                case "PUR_status": Purchases(); break;
                case "PUR_cancel":
                    if (srv.CancelSubscription(P(1).Replace("SUB-", ""))) Purchases();
                    else Error("There is no subscription " + P(1) + " to cancel.");
                    break;
                case "PUR_purchase":
                case "PUR_purchase_carrierbill":
                case "PUR_validate":
                case "PUR_validate_carrierbill":
                    Error("Payment for " + P(1) + " was not accepted: billing is not available.");
                    break;
                default: o.T("s:=error unknown command " + cmd + "|"); break;
            }
        }

        /// <summary>Unexpired alerts of alerts.txt, seven pairs each (SupercallAlerts reads seven).</summary>
        void Alerts()
        {
            List<string[]> rows = Db.Rows(srv.DataDir, "alerts.txt").FindAll(delegate (string[] r)
            {
                return r[2] == "none" || Db.Day(r[2]) >= DateTime.Today;
            });
            o.KV("s", "success").KV("n", rows.Count);
            foreach (string[] r in rows)
                o.T("NodeStart").KV("title", r[1]).KV("expdate", r[2] == "none" ? "none" : Db.Day(r[2]).ToString("yyyy-MM-dd 23:59:59"))
                    .KV("urltype", r[3]).KV("id", r[0]).KV("urllabel", r[4]).KV("url", r[5]).KV("body", r[6]);
        }

        /// <summary>p1 "DRARODOR,&lt;version&gt;": a node only when upgrade.txt names a newer version.</summary>
        void Upgrade()
        {
            string[] p = P(1).Split(',');
            Dictionary<string, string> u = new Dictionary<string, string>();
            foreach (string[] r in Db.Rows(srv.DataDir, "upgrade.txt")) u[r[0]] = Db.At(r, 1);
            string have = p.Length > 1 ? p[1] : "0";
            if (!u.ContainsKey("version") || Compare(u["version"], have) <= 0)
            {
                o.KV("s", "success").KV("n", 0);
                return;
            }
            o.KV("s", "success").KV("n", 1).T("NodeStart").KV("alias", p[0]).KV("version", u["version"])
                .KV("url", u["url"]).KV("upgStatus", u["status"]);
            if (u.ContainsKey("message")) o.KV("upgradeMessage", u["message"]);
        }

        static int Compare(string a, string b)
        {
            string[] x = a.Split('.'), y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int c = Db.Num(i < x.Length ? x[i] : "0").CompareTo(Db.Num(i < y.Length ? y[i] : "0"));
                if (c != 0) return c;
            }
            return 0;
        }

        /// <summary>
        /// Per channel of channels.txt: alias, status, expiry and three more pairs (the client reads
        /// six). Neither trial nor purchase unless Server.SetChannelStatus set one.
        /// </summary>
        void ChannelStatus()
        {
            List<string> wanted = new List<string>(P(1).Split(','));
            List<string[]> rows = Db.Rows(srv.DataDir, "channels.txt").FindAll(delegate (string[] r)
            {
                return wanted.Contains("ALL") || wanted.Contains(r[0]);
            });
            o.KV("s", "success").KV("n", rows.Count);
            foreach (string[] r in rows)
            {
                string[] st = srv.ChannelStatus(r[0]);
                o.T("NodeStart").KV("productAlias", r[0]).KV("currentStatus", st[0]).KV("expDate", st[1])
                    .KV("name", r[1]).KV("trialDays", r[2]).KV("price", r[4]);
            }
        }

        /// <summary>
        /// The channels and catalog products whose licence is a purchase, eight pairs each
        /// (SupercallPurchaseStatus reads eight): subscription "SUB-key", product, name, price,
        /// expiry, autobill (N once cancelled), and for a product its download link.
        /// </summary>
        void Purchases()
        {
            List<string[]> rows = new List<string[]>();
            foreach (string[] r in Db.Rows(srv.DataDir, "channels.txt"))
                rows.Add(new string[] { r[0], r[3], r[1], r[4], "" });
            foreach (string[] p in Db.Kind(srv.DataDir, "catalog.txt", "product"))
                rows.Add(new string[] { p[0], p[0], p[1], p[4], "http://127.0.0.1:" + srv.Port + "/download/" + p[0] + ".cab" });
            rows = rows.FindAll(delegate (string[] r) { return srv.ChannelStatus(r[0])[0] == "Purchase"; });
            o.KV("s", "success").KV("n", rows.Count);
            foreach (string[] r in rows)
            {
                string[] st = srv.ChannelStatus(r[0]);
                o.T("NodeStart").KV("subid", "SUB-" + r[0]).KV("id", r[1]).KV("name", r[2]).KV("price", r[3])
                    .KV("expdate", st[1]).KV("autobill", st.Length > 2 ? st[2] : "Y").KV("dlink", r[4]).KV("dsize", "");
            }
        }

        /// <summary>Priced channels of channels.txt, nine pairs each (SupercallPremiumPurchaseInfo reads nine).</summary>
        void Premium()
        {
            List<string[]> rows = Db.Rows(srv.DataDir, "channels.txt").FindAll(delegate (string[] r) { return Db.Num(r[4]) > 0; });
            o.KV("s", "success").KV("n", rows.Count);
            foreach (string[] r in rows)
                o.T("NodeStart").KV("alias", r[0]).KV("id", r[3]).KV("name", r[1]).KV("price", r[4]).KV("ptype", r[5])
                    .KV("poptions", r[6]).KV("image", r[7]).KV("bundled", r[8]).KV("trialdays", r[2]);
        }

        /// <summary>
        /// One node per channel: "pref:=ALIAS" and its entries. aliases null means every channel.
        /// A token always follows the count, because the parsers read one ahead.
        /// </summary>
        void Preferences(string[] aliases)
        {
            List<string[]> rows = srv.Preferences(req).FindAll(delegate (string[] r)
            {
                return aliases == null || Array.IndexOf(aliases, r[0]) >= 0;
            });
            o.KV("s", "success").KV("n", rows.Count);
            if (rows.Count == 0) o.T("NodeStart");
            foreach (string[] r in rows)
            {
                o.T("NodeStart").KV("pref", r[0]);
                for (int i = 1; i < r.Length; i++) o.T(r[i]);
            }
        }

        /// <summary>p1 is "pref:=ALIAS!@~key:=value!@~...", one group per alias.</summary>
        void SavePreferences()
        {
            List<string[]> groups = new List<string[]>();
            List<string> g = null;
            foreach (string t in P(1).Split(new string[] { "!@~" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (t.StartsWith("pref:="))
                {
                    if (g != null) groups.Add(g.ToArray());
                    g = new List<string>();
                    g.Add(t.Substring(6));
                }
                else if (g != null) g.Add(t);
            }
            if (g != null) groups.Add(g.ToArray());
            srv.SavePreferences(req, groups);
            o.KV("s", "success").KV("n", 0);
        }

        void Account()
        {
            o.KV("s", "success").KV("n", 1).T("NodeStart").KV("email_address", req.Wifi ? req.Who : "")
                .KV("first_name", "").KV("last_name", "").KV("password", "").KV("zip", req.Get("zip"))
                .KV("vref", "").KV("type", "").KV("last4", "").KV("mm", "").KV("yy", "").KV("ship_address1", "")
                .KV("ship_address2", "").KV("ship_city", "").KV("ship_state", "").KV("ship_zip", "").KV("ship_phone", "");
        }

        /// <summary>
        /// Tagged sections in the order p1 names them (TRAV, FDS, HTS, CCV, SPO) inside
        /// &lt;n_STD_data_updt&gt;; the closing tag is written by Run.
        /// </summary>
        void SystemData()
        {
            o.Raw("<" + n + "_" + cmd + ">");
            foreach (string s in P(1).Split(','))
            {
                o.Raw("<" + s + ">");
                switch (s)
                {
                    case "TRAV": Travel.Links(srv, o); break;
                    case "FDS":
                        o.Raw("<AL>");
                        Travel.Pairs(srv, o, "airline");
                        o.Raw("</AL><CL>");
                        Travel.Pairs(srv, o, "city");
                        o.Raw("</CL>");
                        break;
                    case "HTS": Travel.Pairs(srv, o, "country"); break;
                    case "CCV": Travel.Currencies(srv, o); break;
                    case "SPO":
                        Reply r = new Reply("~");
                        foreach (string sport in new string[] { "MLB", "NBA", "NFL", "NHL", "NCAAB", "NCAAW", "NCAAF" })
                        {
                            r.Raw("<" + sport + ">").T("start");
                            Sports sp = new Sports(srv, sport);
                            sp.Teams(r);
                            if (sport.StartsWith("NCAA")) sp.Conferences(r);
                            r.Raw("</" + sport + ">");
                        }
                        o.Bytes(r.ToArray());
                        break;
                }
                o.Raw("</" + s + ">");
            }
        }
    }
}
