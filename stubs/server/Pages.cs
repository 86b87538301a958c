// Local stand-in for the content server: the single-request pages express30_news.php (full story,
// story picture, video link), express30_callnow.php (list, details), express30_advertising.php,
// express30_catalog.php (catalog, product picture) and express30_free.php (free download).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ContentServer
{
    static class Pages
    {
        /// <summary>The refusal for an unknown identity: an error token the client's SkipToStart shows.</summary>
        static byte[] Refuse(Req r, string d) { return new Reply(d).T(Server.InvalidLogin(r)).ToArray(); }

        /// <summary>The same refusal as the "s:=error" node the ads, catalog and download pages read.</summary>
        static byte[] RefuseNode(string msg) { return new Reply("!@~").KV("s", "error").KV("n", 1).T("NodeStart").KV("msg", msg).ToArray(); }

        /// <summary>
        /// c=n_apf. p1=i: start, title, full story, time. p1=image: start, caption, credit, then a JPEG
        /// of the size in ims to the end. p1=video: start and the story's video link.
        /// </summary>
        public static byte[] News(Server srv, Req r)
        {
            if (!srv.Known(r)) return Refuse(r, "!@~");
            string[] s = Db.Kind(srv.DataDir, "news.txt", "story").Find(delegate (string[] x) { return x[1] == r.Get("p2"); });
            Reply o = new Reply("!@~").T("start");
            switch (r.Get("p1"))
            {
                case "i":
                    if (s == null) o.T("", "", "");
                    else o.T(s[3], Db.Text(s[5]).Replace("\n", "\r\n"), ContentPage.Stamp(s[2]));
                    break;
                case "image":
                    string[] cc = s == null || s[6] == "-" ? new string[] { "", "" } : s[6].Split(';');
                    o.T(cc[0], Db.At(cc, 1));
                    if (s != null && s[6] != "-")
                    {
                        Size z = Pic.ParseSize(r.Get("ims"), 240, 290);
                        o.Bytes(Pic.Make(z.Width, z.Height, s[3], ImageFormat.Jpeg));
                    }
                    break;
                case "video":
                    o.T(s == null || s[7] == "-" ? "" : s[7]);
                    break;
            }
            return o.ToArray();
        }

        /// <summary>
        /// c=all: start, count, then per unexpired entry of callnow.txt its fields and its list and
        /// detail pictures (JPEG, p1 "750" asks for the larger sizes). c=details&amp;p2=ListID: start,
        /// ID, title, short and long text, then the detail picture or text.
        /// </summary>
        public static byte[] CallNow(Server srv, Req r)
        {
            if (!srv.Known(r)) return Refuse(r, "!@~");
            bool big = r.Get("p1") == "750";
            List<string[]> rows = Db.Rows(srv.DataDir, "callnow.txt").FindAll(delegate (string[] x)
            {
                return x[4] == "None" || Db.Day(x[4]) >= DateTime.Today;
            });
            rows.Sort(delegate (string[] a, string[] b) { return Db.Num(a[1]).CompareTo(Db.Num(b[1])); });
            Reply o = new Reply("!@~").T("start");
            if (r.Get("c") == "details")
            {
                string[] x = rows.Find(delegate (string[] y) { return y[0] == r.Get("p2"); });
                if (x == null) return o.T(r.Get("p2"), "", "", "", "N").ToArray();
                o.T(x[0], x[2], Db.Text(x[6]), Db.Text(x[7]));
                if (x[9].StartsWith("txt:")) o.T("Y", "txt", x[9].Length - 4, x[9].Substring(4));
                else Picture(o, x[9], x[2], big ? 300 : 200, big ? 180 : 120);
                return o.ToArray();
            }
            o.T(rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                string[] x = rows[i];
                o.T("item-" + (i + 1), x[1], x[0], x[2], x[3], x[4] == "None" ? "None" : Db.Day(x[4]).ToString("yyyy-MM-dd 23:59:59"),
                    x[5], Db.Text(x[6]), Db.Text(x[7]));
                Picture(o, x[8], x[2], big ? 48 : 32, big ? 48 : 32);
                Picture(o, x[9].StartsWith("txt:") ? "N" : x[9], x[2], big ? 300 : 200, big ? 180 : 120);
            }
            return o.ToArray();
        }

        /// <summary>Flag "Y": Y, jpg, size, the JPEG bytes and the delimiter; else just N.</summary>
        static void Picture(Reply o, string flag, string caption, int w, int h)
        {
            if (flag != "Y")
            {
                o.T("N");
                return;
            }
            byte[] b = Pic.Make(w, h, caption, ImageFormat.Jpeg);
            o.T("Y", "jpg", b.Length).Bytes(b).Raw(o.D);
        }

        /// <summary>
        /// c=all_ads, p1 750|l, p2 the client's last update. s:=success, n:=N, updated:=the stamp of
        /// ads.txt, then the unexpired ads; none when the client is already up to date.
        /// </summary>
        public static byte[] Ads(Server srv, Req r)
        {
            if (!srv.Known(r)) return RefuseNode(Server.InvalidLogin(r));
            DateTime stamp = File.GetLastWriteTime(Path.Combine(srv.DataDir, "ads.txt"));
            stamp = stamp.AddTicks(-(stamp.Ticks % TimeSpan.TicksPerSecond));
            DateTime have;
            bool current = DateTime.TryParse(r.Get("p2"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out have) && have >= stamp;
            List<string[]> ads = current ? new List<string[]>() : Db.Rows(srv.DataDir, "ads.txt").FindAll(delegate (string[] x)
            {
                return x[4] == "none" || Db.Day(x[4]) >= DateTime.Today;
            });
            bool big = r.Get("p1") == "750";
            Reply o = new Reply("!@~").KV("s", "success").KV("n", ads.Count).KV("updated", stamp.ToString("yyyy-MM-dd HH:mm:ss"));
            foreach (string[] a in ads)
            {
                o.T("NodeStart").KV("id", a[0]).KV("type", a[1]).KV("text", a[2]).KV("target", a[3])
                    .KV("expdate", a[4] == "none" ? "none" : Db.Day(a[4]).ToString("yyyy-MM-dd 23:59:59")).KV("url", a[5]);
                if (a[3] == "Information")
                {
                    o.KV("shortDesc", a[6]).KV("longDesc", a[7]).KV("listImageFlag", a[9]);
                    if (a[9] == "Y") AdPicture(o, "listImage", a[2], 32, 32);
                }
                if (a[1].Length > 0)
                {
                    o.KV("imageFlag", a[8]);
                    if (a[8] == "Y") AdPicture(o, "image", a[2], big ? 480 : 240, big ? 80 : 40);
                }
            }
            return o.ToArray();
        }

        static void AdPicture(Reply o, string name, string caption, int w, int h)
        {
            byte[] b = Pic.Make(w, h, caption, ImageFormat.Png);
            o.KV(name + "Type", "png").KV(name + "Size", b.Length).Raw(name + ":=").Bytes(b).Raw(o.D);
        }

        /// <summary>
        /// c=all: the catalog of catalog.txt (categories, then products, each with a PNG icon).
        /// c=image&amp;p1=ID: the product's picture as plain PNG bytes.
        /// </summary>
        public static byte[] Catalog(Server srv, Req r)
        {
            if (!srv.Known(r)) return RefuseNode(Server.InvalidLogin(r));
            List<string[]> cats = Db.Kind(srv.DataDir, "catalog.txt", "cat");
            List<string[]> prods = Db.Kind(srv.DataDir, "catalog.txt", "product");
            if (r.Get("c") != "all")
            {
                string[] p = prods.Find(delegate (string[] x) { return x[0] == r.Get("p1"); });
                if (p == null) return RefuseNode("There is no product " + r.Get("p1") + ".");
                return Pic.Make(120, 120, p[1], ImageFormat.Png);
            }
            Reply o = new Reply("!@~").KV("s", "success").KV("n", 1).T("NodeStart").KV("cat_count", cats.Count);
            foreach (string[] c in cats) o.T("cat-" + c[0]).KV("label", c[1]);
            o.T("NodeStart").KV("product_count", prods.Count);
            for (int i = 0; i < prods.Count; i++)
            {
                string[] p = prods[i];
                o.T("product-" + (i + 1)).KV("id", p[0]).KV("name", p[1]).KV("desc", p[2]).KV("cat", p[3]).KV("price", p[4])
                    .KV("ptype", p[5]).KV("poptions", p[6]).KV("image", "Y").KV("purl", p[7]).KV("featured", p[8])
                    .KV("shortname", p[9]).KV("require_email", p[10]).KV("require_shipping", p[11]);
                byte[] icon = Pic.Make(24, 24, p[1], ImageFormat.Png);
                o.KV("iconsize", icon.Length).Raw("icon:=").Bytes(icon).Raw(o.D);
            }
            return o.ToArray();
        }

        /// <summary>GET /download/ID.cab: the file of a product whose licence is a purchase (the link the purchase status gives).</summary>
        public static byte[] Purchased(Server srv, string id)
        {
            string[] p = Db.Kind(srv.DataDir, "catalog.txt", "product").Find(delegate (string[] x) { return x[0] == id; });
            if (p == null || srv.ChannelStatus(id)[0] != "Purchase") return RefuseNode("Product " + id + " has not been bought.");
            return Reply.Latin1.GetBytes("Purchased download " + p[0] + ": " + p[1] + "\r\n" + p[2] + "\r\n");
        }

        /// <summary>c=download&amp;p1=ID: the file of a free product (price 0), else an error node.</summary>
        public static byte[] Free(Server srv, Req r)
        {
            if (!srv.Known(r)) return RefuseNode(Server.InvalidLogin(r));
            string[] p = Db.Kind(srv.DataDir, "catalog.txt", "product").Find(delegate (string[] x) { return x[0] == r.Get("p1"); });
            if (p == null || Db.Num(p[4]) != 0) return RefuseNode("Product " + r.Get("p1") + " is not a free download.");
            return Reply.Latin1.GetBytes("Free download " + p[0] + ": " + p[1] + "\r\n" + p[2] + "\r\n");
        }
    }
}
