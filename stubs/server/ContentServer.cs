// Local stand-in for the content server (the express30_*.php pages the programs POST to). It listens
// on 127.0.0.1, reads its answers from the plain files of a data folder and builds every reply from
// that data and the request. This file: start/stop, request parsing, dispatch, the account table,
// the licence state, and the shared helpers (token writer, data tables, pictures).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ContentServer
{
    /// <summary>
    /// The server. Start(port, dataDir) serves until Stop(). Accounts created over HTTP are appended to
    /// accounts.txt in the state folder; channel licences exist only through SetChannelStatus.
    /// </summary>
    public class Server
    {
        HttpListener listener;
        readonly object sync = new object();
        readonly Dictionary<string, string[]> licences = new Dictionary<string, string[]>();

        public string DataDir { get; private set; }
        public string StateDir { get; private set; }
        public int Port { get; private set; }

        public static void Main(string[] args)
        {
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string data = args.Length > 1 ? args[1] : FirstDir(Path.Combine(exeDir, "..", "stubs", "server", "data"),
                Path.Combine("stubs", "server", "data"), "data");
            string state = args.Length > 2 ? args[2] : Path.Combine(exeDir, "contentserver-state");
            Server s = new Server();
            s.Start(port, data, state);
            Console.WriteLine("content server on http://127.0.0.1:{0}/ data={1} state={2}", port, s.DataDir, s.StateDir);
            Thread.Sleep(Timeout.Infinite);
        }

        static string FirstDir(params string[] dirs)
        {
            foreach (string d in dirs)
                if (Directory.Exists(d)) return d;
            return dirs[dirs.Length - 1];
        }

        /// <summary>State goes to a fresh temporary folder.</summary>
        public void Start(int port, string dataDir)
        {
            Start(port, dataDir, Path.Combine(Path.GetTempPath(), "contentserver-" + port + "-" + Guid.NewGuid().ToString("N")));
        }

        public void Start(int port, string dataDir, string stateDir)
        {
            Port = port;
            DataDir = Path.GetFullPath(dataDir);
            StateDir = Path.GetFullPath(stateDir);
            Directory.CreateDirectory(StateDir);
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread loop = new Thread(Serve);
            loop.IsBackground = true;
            loop.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        /// <summary>
        /// Sets what PRMS_status reports for a channel: status "Trial" or "Purchase" with its expiry,
        /// or null to report neither again. A catalog product's ID with "Purchase" makes it bought
        /// (PUR_status lists it with its download link). Not reachable over HTTP.
        /// </summary>
        public void SetChannelStatus(string alias, string status, DateTime expires)
        {
            lock (sync)
            {
                if (status == null) licences.Remove(alias);
                else licences[alias] = new string[] { status, expires.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
            }
        }

        internal string[] ChannelStatus(string alias)
        {
            lock (sync)
            {
                string[] s;
                return licences.TryGetValue(alias, out s) ? s : new string[] { "None", "" };
            }
        }

        /// <summary>A purchase stops renewing itself (its third entry, autobill, becomes "N").</summary>
        internal bool CancelSubscription(string alias)
        {
            lock (sync)
            {
                string[] s;
                if (!licences.TryGetValue(alias, out s) || s[0] != "Purchase") return false;
                licences[alias] = new string[] { s[0], s[1], "N" };
                return true;
            }
        }

        void Serve()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch { break; }
                ThreadPool.QueueUserWorkItem(delegate { Handle(ctx); });
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            byte[] body;
            try
            {
                string text;
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    text = r.ReadToEnd();
                Req req = new Req(ctx.Request.Url.AbsolutePath, text);
                Console.WriteLine("{0} {1}", req.Page, text);
                body = Answer(req);
            }
            catch (Exception e)
            {
                body = Reply.Latin1.GetBytes("error: server fault " + e.Message.Replace("~", "-") + "!@~");
            }
            try
            {
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "application/octet-stream";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.OutputStream.Close();
            }
            catch { }
        }

        /// <summary>Builds the reply for one request; public so a test can call it without HTTP.</summary>
        public byte[] Answer(Req req)
        {
            // Dates and numbers are written in the invariant culture whatever the caller's culture.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { return AnswerPage(req); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        byte[] AnswerPage(Req req)
        {
            string page = req.Page.Substring(req.Page.LastIndexOf('/') + 1);
            switch (page)
            {
                case "express30_am_sc.php": return new AccountPage(this, req).Run();
                case "express30_sc.php": return new ContentPage(this, req).Run();
                case "express30_news.php": return Pages.News(this, req);
                case "express30_callnow.php": return Pages.CallNow(this, req);
                case "express30_advertising.php": return Pages.Ads(this, req);
                case "express30_catalog.php": return Pages.Catalog(this, req);
                case "express30_free.php": return Pages.Free(this, req);
                case "express30_maps.php": return new MapsPage(this, req).Run();
                case "acc_conv": return new Reply("!@~").T("start", Known(req) ? "true" : "false").ToArray();
            }
            if (req.Page.StartsWith("/download/")) return Pages.Purchased(this, page.Replace(".cab", ""));
            return new Reply("!@~").T("error: unknown page " + page).ToArray();
        }

        #region accounts

        static string Key(Req r) { return (r.Wifi ? "e" : "phn") + "\t" + r.Who + "\t" + r.Get("sn"); }

        /// <summary>True when the request's identity (phn+sn, or e+sn for wifi) is in the account table.</summary>
        public bool Known(Req r)
        {
            string key = Key(r);
            lock (sync)
            {
                foreach (string[] row in Db.Rows(DataDir, "accounts.txt"))
                    if (string.Join("\t", row, 0, Math.Min(3, row.Length)) == key) return true;
                foreach (string[] row in Db.Rows(StateDir, "accounts.txt"))
                    if (string.Join("\t", row, 0, Math.Min(3, row.Length)) == key) return true;
            }
            return false;
        }

        /// <summary>ACC_create: adds the identity with its ZIP unless it is known already.</summary>
        public void CreateAccount(Req r)
        {
            if (Known(r)) return;
            lock (sync)
                File.AppendAllText(Path.Combine(StateDir, "accounts.txt"),
                    Key(r) + "\t" + r.Get("zip") + "\t" + DateTime.Now.ToString("s") + "\n", Encoding.UTF8);
        }

        public static string InvalidLogin(Req r)
        {
            return "error: This login (" + r.Who + ") is not a valid account. Please set up your account again.";
        }

        /// <summary>Preferences saved by PREF_save for this identity, else the defaults of prefs.txt.</summary>
        public List<string[]> Preferences(Req r)
        {
            string file = PrefsFile(r);
            lock (sync)
            {
                List<string[]> saved = Db.Rows(StateDir, file);
                return saved.Count > 0 ? saved : Db.Rows(DataDir, "prefs.txt");
            }
        }

        /// <summary>Keeps one line per channel alias: the alias, then its "key:=value" entries.</summary>
        public void SavePreferences(Req r, List<string[]> groups)
        {
            string file = Path.Combine(StateDir, PrefsFile(r));
            lock (sync)
            {
                List<string[]> rows = Db.Rows(StateDir, Path.GetFileName(file));
                if (rows.Count == 0) rows = Db.Rows(DataDir, "prefs.txt");
                foreach (string[] g in groups)
                {
                    rows.RemoveAll(delegate (string[] x) { return x[0] == g[0]; });
                    rows.Add(g);
                }
                StringBuilder sb = new StringBuilder();
                foreach (string[] row in rows) sb.Append(string.Join("\t", row)).Append('\n');
                File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
            }
        }

        static string PrefsFile(Req r)
        {
            StringBuilder sb = new StringBuilder("prefs-");
            foreach (char c in Key(r)) sb.Append(char.IsLetterOrDigit(c) ? c : '_');
            return sb.Append(".txt").ToString();
        }

        public void Track(Req r, string data)
        {
            lock (sync)
                File.AppendAllText(Path.Combine(StateDir, "tracking.txt"), Key(r) + "\t" + data.Replace('\n', ' ') + "\n", Encoding.UTF8);
        }

        #endregion
    }

    /// <summary>
    /// One request: the page path and the form fields. The programs send most values raw; '+' and
    /// %XX (from Utility.EncodeURL) are decoded.
    /// </summary>
    public class Req
    {
        public readonly string Page;
        public readonly Dictionary<string, string> Form = new Dictionary<string, string>();

        public Req(string page, string body)
        {
            Page = page;
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0) continue;
                string k = Decode(pair.Substring(0, eq));
                if (!Form.ContainsKey(k)) Form[k] = Decode(pair.Substring(eq + 1));
            }
        }

        public string Get(string key)
        {
            string v;
            return Form.TryGetValue(key, out v) ? v : "";
        }

        public bool Wifi { get { return Get("wifi") == "y"; } }
        public string Who { get { return Wifi ? Get("e") : Get("phn"); } }

        static string Decode(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                int v;
                if (s[i] == '+') sb.Append(' ');
                else if (s[i] == '%' && i + 2 < s.Length && int.TryParse(s.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
                {
                    sb.Append((char)v);
                    i += 2;
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Token writer: every token is followed by the delimiter, the last one too. Text goes out as
    /// Latin-1, one byte per char, as the client reads it.
    /// </summary>
    public class Reply
    {
        public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        readonly MemoryStream ms = new MemoryStream();
        public string D;

        public Reply(string delimiter) { D = delimiter; }

        public Reply T(params object[] tokens)
        {
            foreach (object t in tokens) Raw(Str(t) + D);
            return this;
        }

        /// <summary>A "key:=value" token.</summary>
        public Reply KV(string key, object value) { return T(key + ":=" + Str(value)); }

        public Reply Raw(string s)
        {
            byte[] b = Latin1.GetBytes(s);
            ms.Write(b, 0, b.Length);
            return this;
        }

        public Reply Bytes(byte[] b)
        {
            ms.Write(b, 0, b.Length);
            return this;
        }

        public byte[] ToArray() { return ms.ToArray(); }

        public static string Str(object o)
        {
            if (o is double) return ((double)o).ToString("0.####", CultureInfo.InvariantCulture);
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Data tables: tab-separated lines; blank lines and lines starting with '#' are skipped.</summary>
    public static class Db
    {
        public static List<string[]> Rows(string dir, string file)
        {
            List<string[]> rows = new List<string[]>();
            string path = Path.Combine(dir, file);
            if (!File.Exists(path)) return rows;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                if (line.Trim().Length > 0 && !line.StartsWith("#")) rows.Add(line.TrimEnd('\r').Split('\t'));
            return rows;
        }

        /// <summary>Rows whose first column is kind, without that column.</summary>
        public static List<string[]> Kind(string dir, string file, string kind)
        {
            List<string[]> rows = new List<string[]>();
            foreach (string[] r in Rows(dir, file))
                if (r[0] == kind)
                {
                    string[] x = new string[r.Length - 1];
                    Array.Copy(r, 1, x, 0, x.Length);
                    rows.Add(x);
                }
            return rows;
        }

        /// <summary>Column i, or "" past the end of a short row.</summary>
        public static string At(string[] row, int i) { return i < row.Length ? row[i] : ""; }

        public static double Num(string s)
        {
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>A day offset such as "-2" or "+1" counted from today.</summary>
        public static DateTime Day(string offset) { return DateTime.Today.AddDays((int)Num(offset.TrimStart('+'))); }

        /// <summary>Great-circle distance in miles.</summary>
        public static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, a = Math.Sin((lat2 - lat1) * r / 2), b = Math.Sin((lon2 - lon1) * r / 2);
            return 3958.8 * 2 * Math.Asin(Math.Sqrt(a * a + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * b * b));
        }

        /// <summary>Data text may carry "\\n" for a line break.</summary>
        public static string Text(string s) { return s.Replace("\\n", "\n"); }

        public static string Inv(string format, params object[] args) { return string.Format(CultureInfo.InvariantCulture, format, args); }
    }

    /// <summary>Plain pictures drawn at run time: a colour from the seed text with the caption on it.</summary>
    public static class Pic
    {
        public static byte[] Make(int w, int h, string caption, ImageFormat format)
        {
            int seed = 0;
            foreach (char c in caption) seed = seed * 31 + c;
            seed &= 0xffffff;
            using (Bitmap bmp = new Bitmap(Math.Max(1, w), Math.Max(1, h)))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.FromArgb(60 + seed % 140, 60 + (seed >> 8) % 140, 60 + (seed >> 16) % 140));
                    Text(g, caption, new RectangleF(2, 2, w - 4, h - 4), Brushes.White, Math.Max(6, Math.Min(12, h / 3)));
                }
                return Encode(bmp, format);
            }
        }

        public static void Text(Graphics g, string text, RectangleF r, Brush b, float size)
        {
            try
            {
                using (Font f = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel))
                    g.DrawString(text, f, b, r);
            }
            catch { }
        }

        public static byte[] Encode(Bitmap bmp, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }

        /// <summary>"240x290" gives 240 and 290; anything else the defaults.</summary>
        public static Size ParseSize(string s, int w, int h)
        {
            string[] p = s.Split('x');
            int a, b;
            if (p.Length == 2 && int.TryParse(p[0], out a) && int.TryParse(p[1], out b) && a > 0 && b > 0 && a <= 2000 && b <= 2000)
                return new Size(a, b);
            return new Size(w, h);
        }
    }
}
