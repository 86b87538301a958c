/*
 * Holds one advertisement from the server: its display text, target, images and expiry, plus
 * per-day impression and click counts, all written to and read from a binary record. Assigning the
 * comma-separated type string rebuilds a lookup of supported ad types. Impression and Action
 * update today's tracking entry. Action then carries out the ad's target (dialing, browsing, or
 * opening a product, message or information view) and tells the caller whether to notify the
 * server. Serialize and Deserialize must keep the same field order, because the optional image and
 * information blocks are written only when their flags or target call for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace RalleNix.Data
{
    /// <summary>
    /// Implements ISupportGetTickerText by returning adText. GetItemKey returns the instance
    /// itself, so object identity is the item's key.
    /// </summary>
    public class AdvertisingItem : RalleNix.Interfaces.ISerializable, RalleNix.Interfaces.ISupportGetTickerText
    {
        public enum AdType
        {
            NA,
            BANNER,
            Four11,
            CALLNOW,
            ENTERTAIN,
            EXTRAS,
            HOROSCOPE,
            HWOOD,
            MAPS,
            MONEY,
            MOVIES,
            NEWS,
            NOAD,
            OES,
            OSE,
            DRARODOR,
            SPORTS,
            TRAVEL,
            TVGUIDE,
            WEATHER,
            ZAGAT
        }

        /// <summary>
        /// Chooses what Action does when the ad is clicked. Serialize stores the member's Int16
        /// value, so reordering members changes the meaning of saved records.
        /// </summary>
        public enum TargetType
        {
            NA,
            Phone,
            Product,
            Url,
            Information,
            Message
        }

        public TargetType adTarget;
        /// <summary>
        /// Assigning rebuilds SupportedAdTypes: the string is split on commas, and each token that
        /// exactly matches a case below (case-sensitive, no trimming) adds its AdType; other tokens
        /// are dropped. For "NEWS,411,foo" the map holds NEWS and Four11.
        /// </summary>
        public string adType
        {
            get { return _adType; }
            set
            {
                _adType = value;
                char[] splitter = { ',' };
                string[] types = _adType.Split(splitter);

                // Cleared first so that a reassigned type string replaces the previous set instead
                // of adding to it.
                SupportedAdTypes.Clear();

                foreach (string strType in types)
                {
                    switch (strType)
                    {
                        case "BANNER":
                            SupportedAdTypes[AdType.BANNER] = true;
                            break;
                        case "CALLNOW":
                            SupportedAdTypes[AdType.CALLNOW] = true;
                            break;
                        case "ENTERTAIN":
                            SupportedAdTypes[AdType.ENTERTAIN] = true;
                            break;
                        case "EXTRAS":
                            SupportedAdTypes[AdType.EXTRAS] = true;
                            break;
                        case "HOROSCOPE":
                            SupportedAdTypes[AdType.HOROSCOPE] = true;
                            break;
                        case "HWOOD":
                            SupportedAdTypes[AdType.HWOOD] = true;
                            break;
                        case "MAPS":
                            SupportedAdTypes[AdType.MAPS] = true;
                            break;
                        case "MONEY":
                            SupportedAdTypes[AdType.MONEY] = true;
                            break;
                        case "MOVIES":
                            SupportedAdTypes[AdType.MOVIES] = true;
                            break;
                        case "NEWS":
                            SupportedAdTypes[AdType.NEWS] = true;
                            break;
                        case "NOAD":
                            SupportedAdTypes[AdType.NOAD] = true;
                            break;
                        case "OES":
                            SupportedAdTypes[AdType.OES] = true;
                            break;
                        case "OSE":
                            SupportedAdTypes[AdType.OSE] = true;
                            break;
                        case "DRARODOR":
                            SupportedAdTypes[AdType.DRARODOR] = true;
                            break;
                        case "SPORTS":
                            SupportedAdTypes[AdType.SPORTS] = true;
                            break;
                        case "TRAVEL":
                            SupportedAdTypes[AdType.TRAVEL] = true;
                            break;
                        case "TVGUIDE":
                            SupportedAdTypes[AdType.TVGUIDE] = true;
                            break;
                        case "WEATHER":
                            SupportedAdTypes[AdType.WEATHER] = true;
                            break;
                        case "ZAGAT":
                            SupportedAdTypes[AdType.ZAGAT] = true;
                            break;
                        // The numeric token maps to Four11, since an enum member cannot be named
                        // 411.
                        case "411":
                            SupportedAdTypes[AdType.Four11] = true;
                            break;
                    }
                }
            }
        }
        public string adText = String.Empty;
        public string adUrl = String.Empty;
        public string adID = String.Empty;
        /// <summary>
        /// MaxValue means no expiry: IsExpired never reports it as expired, and the server parser
        /// keeps it when expdate is none.
        /// </summary>
        public DateTime ExpDate = DateTime.MaxValue;
        /// <summary>
        /// Only "Y" marks an image as present; the image block is written and read only in that
        /// case.
        /// </summary>
        public string ImageFlag = "N";
        public string ImageExtension = String.Empty;
        public int ImageSize;
        public Image Image;
        public string ShortDesc = String.Empty;
        public string LongDesc = String.Empty;
        public string InfoImageFlag = "N";
        public string InfoImageExtension = String.Empty;
        public int InfoImageSize;
        public Image InfoImage;

        /// <summary>
        /// Entries are only ever added with the value true, and IsAdSupported checks whether the
        /// key is present.
        /// </summary>
        protected Dictionary<AdType, bool> SupportedAdTypes = new Dictionary<AdType, bool>();
        protected string _adType = String.Empty;
        /// <summary>
        /// Impression creates at most one entry per calendar day; entries from Deserialize or
        /// CopyTrackingData are appended as they come.
        /// </summary>
        List<AdTrackingData> trackingData = new List<AdTrackingData>();
        private Logger logger = LogManager.getLogManager().getLogger("Ads");

        public AdvertisingItem()
        {

        }

        public override string ToString()
        {
            return String.Format("{0} {1} {2} {3} {4} {5} {6}", adID, ExpDate, adTarget, _adType, adText, ImageFlag, ShortDesc);
        }

        public bool IsAdSupported(AdType type)
        {
            return SupportedAdTypes.ContainsKey(type);
        }
        public void ResetTracking()
        {
            trackingData.Clear();
        }
        /// <summary>
        /// Counts calendar days from the oldest tracking entry to today, inclusive. An oldest entry
        /// dated yesterday gives span.Days 1 and a result of 2; one dated today gives 1.
        /// </summary>
        public int DaysInCache
        {
            get
            {
                DateTime oldestDate = DateTime.MaxValue;
                for (int i = 0; i < trackingData.Count; i++)
                {
                    AdTrackingData data = trackingData[i];
                    if (data.date < oldestDate)
                        oldestDate = data.date;
                }
                TimeSpan span = DateTime.Now.Date - oldestDate.Date;
                return span.Days + 1;
            }
        }
        /// <summary>
        /// Appends the old item's entries without copying them, so both items share the same
        /// AdTrackingData objects and later counts made through either show in both.
        /// </summary>
        public void CopyTrackingData(AdvertisingItem olditem)
        {
            for (int i = 0; i < olditem.trackingData.Count; i++)
            {
                trackingData.Add(olditem.trackingData[i]);
            }
        }
        /// <summary>
        /// Returns the counts for dt's day as id, impressions and clicks, each followed by !@~. For
        /// adID A7 with 3 impressions and 1 click this gives "A7!@~3!@~1!@~". A day with no entry
        /// or zero impressions gives an empty string, and only the first entry for that day is
        /// checked.
        /// </summary>
        public String GetTrackingData(DateTime dt)
        {
            string FormatedTrackString = String.Empty;
            for (int i = 0; i < trackingData.Count; i++)
            {
                AdTrackingData data = trackingData[i];
                if (data.date.Date.Equals(dt.Date))
                {
                    if (data.adImpressions > 0)
                        FormatedTrackString = String.Format("{0}!@~{1}!@~{2}!@~", adID, data.adImpressions, data.adClicks);
                    break;
                }
            }
            return FormatedTrackString;
        }

        /// <summary>
        /// Finds today's entry or creates one stamped with the current time, then adds one
        /// impression. The first impression of a day is therefore what starts that day's entry.
        /// </summary>
        public void Impression()
        {
            AdTrackingData data_tmp = null;
            for (int i = 0; i < trackingData.Count; i++)
            {
                AdTrackingData data = trackingData[i];
                DateTime dtdate = data.date.Date;
                if (dtdate.Equals(DateTime.Now.Date))
                {
                    data_tmp = data;
                    break;
                }
            }

            if (data_tmp == null)
            {
                data_tmp = new AdTrackingData();
                data_tmp.date = DateTime.Now;
                trackingData.Add(data_tmp);
            }

            logger.log(Level.INFO, "Ad Impression: ID={0}", adID);
            data_tmp.adImpressions++;
        }

        /// <summary>
        /// Records a click on today's entry, then carries out the ad's target. The return value
        /// tells the caller whether to notify the server: Phone, Url and unmatched targets return
        /// true, Information returns false, and Product and Message return false only when
        /// CommonService is available. bCloseForm reports whether the caller's form should close.
        /// </summary>
        public bool Action(out bool bCloseForm)
        {
            bool bNotifyServer = true;
            // A click is counted only if Impression has already created today's entry; this loop
            // never creates one.
            for (int i = 0; i < trackingData.Count; i++)
            {
                AdTrackingData data = trackingData[i];
                DateTime dt = data.date.Date;
                if (dt.Equals(DateTime.Now.Date))
                {
                    logger.log(Level.INFO, "Ad Click: ID={0}", adID);
                    data.adClicks++;
                    break;
                }
            }

            RalleNix.Interfaces.IProvideCommonService service = null;

            bCloseForm = false;
            switch (adTarget)
            {
                case TargetType.Product:
                    {
                        service = RalleNix.Miscellaneous.Utility.CommonService;
                        if (service != null)
                        {
                            string key = this.adUrl.Replace("product://", "");

                            bCloseForm = service.DisplayProduct(this, key);
                            bNotifyServer = false;
                        }
                    }
                    break;
                case TargetType.Message:
                    {
                        service = RalleNix.Miscellaneous.Utility.CommonService;
                        if (service != null)
                        {
                            string key = this.adUrl.Replace("message://", "");

                            bCloseForm = service.DisplayAlert(this, key);
                            bNotifyServer = false;
                        }
                    }
                    break;
                case TargetType.Phone:
                    {
                        string numToDial = this.adUrl;
                        numToDial = numToDial.Replace("phone://", "");

                        Utility.Dial(numToDial);
                    }
                    break;
                case TargetType.Url:
                    {
                        Utility.BrowseToURL(this.adUrl);
                    }
                    break;
                case TargetType.Information:
                    {
                        // Shown modally, so ViewType is read only after the user has left the info
                        // form.
                        AdInfoForm infoform = new AdInfoForm();
                        infoform.Item = this;
                        infoform.ShowDialog();
                        // Only leaving the info page toward DraroDor closes the calling form.
                        if (infoform.ViewType == AdInfoForm.ViewTypes.DraroDor)
                            bCloseForm = true;
                        bNotifyServer = false;
                    }
                    break;
            }

            return bNotifyServer;
        }

        /// <summary>
        /// Expired only when ExpDate lies strictly before the current local time.
        /// </summary>
        public bool IsExpired()
        {
            DateTime dtCurrent = DateTime.Now;
            if (this.ExpDate < dtCurrent)
                return true;
            return false;
        }
        public string GetTickerText()
        {
            return adText;
        }
        public object GetItemKey()
        {
            return this;
        }

        /// <summary>
        /// Layout: type string, target as Int16, text, url, image flag, expiry ticks, optional
        /// image block, id, optional information block, then the tracking count and entries.
        /// Deserialize reads in this exact order, so any change here must be mirrored there.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(_adType);
            writer.Write((Int16)this.adTarget);
            writer.Write(adText);
            writer.Write(adUrl);
            writer.Write(ImageFlag);
            writer.Write(ExpDate.Ticks);
            if (ImageFlag == "Y")
            {
                writer.Write(this.ImageExtension);
                writer.Write(this.ImageSize);
                // The extra boolean lets the reader know whether bitmap data follows, since the
                // flag can be Y with no image loaded.
                if (Image != null)
                {
                    writer.Write(true);   // tell the reader an image follows
                    Bitmap bmp = this.Image as Bitmap;
                    if (bmp != null)
                        Utility.SerializeBitmap(writer, bmp);
                }
                else
                {
                    writer.Write(false);
                }
            }
            writer.Write(this.adID);
            // The information block exists only for Information targets; the reader decides the
            // same way from the target it has just read.
            if (this.adTarget == TargetType.Information)
            {
                writer.Write(ShortDesc);
                writer.Write(LongDesc);
                writer.Write(InfoImageFlag);
                if (this.InfoImageFlag == "Y")
                {
                    writer.Write(this.InfoImageExtension);
                    writer.Write(this.InfoImageSize);
                    if (InfoImage != null)
                    {
                        writer.Write(true);   // tell the reader an image follows
                        Bitmap bmp = this.InfoImage as Bitmap;
                        if (bmp != null)
                            Utility.SerializeBitmap(writer, bmp);
                    }
                    else
                    {
                        writer.Write(false);
                    }
                }
            }
            // The count comes first so the reader knows how many entries to read.
            writer.Write(this.trackingData.Count);
            for (int i = 0; i < trackingData.Count; i++)
            {
                trackingData[i].Serialize(writer);
            }
            return true;
        }
        public bool Deserialize(BinaryReader reader, String version)
        {
            double flVersion = Utility.ParseDouble(version);
            string adtype = reader.ReadString();
            // Assigned through the property so that SupportedAdTypes is rebuilt from the stored
            // string.
            this.adType = adtype;
            this.adTarget = (TargetType)reader.ReadInt16();
            adText = reader.ReadString();
            adUrl = reader.ReadString();
            ImageFlag = reader.ReadString();
            ExpDate = new DateTime(reader.ReadInt64());
            if (ImageFlag == "Y")
            {
                ImageExtension = reader.ReadString();
                ImageSize = reader.ReadInt32();
                bool bImageFollows = reader.ReadBoolean();
                if (bImageFollows)
                {
                    Image = Utility.DeserializeBitmap(reader);
                }
            }
            this.adID = reader.ReadString();
            if (this.adTarget == TargetType.Information)
            {
                ShortDesc = reader.ReadString();
                LongDesc = reader.ReadString();
                InfoImageFlag = reader.ReadString();
                if (this.InfoImageFlag == "Y")
                {
                    InfoImageExtension = reader.ReadString();
                    InfoImageSize = reader.ReadInt32();
                    bool bInfoImageFollows = reader.ReadBoolean();
                    if (bInfoImageFollows)
                    {
                        InfoImage = Utility.DeserializeBitmap(reader);
                    }
                }
            }
            // Restored entries are appended to whatever trackingData already holds.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                AdTrackingData data = new AdTrackingData();
                data.Deserialize(reader, version);
                trackingData.Add(data);
            }

            return true;
        }
    }

    /// <summary>
    /// One day's counters for an item, serialized as date ticks, impressions and clicks in that
    /// order. The version argument is not consulted when reading.
    /// </summary>
    class AdTrackingData : RalleNix.Interfaces.ISerializable
    {
        public DateTime date = DateTime.MaxValue;
        public int adImpressions;
        public int adClicks;

        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(this.date.Ticks);
            writer.Write(this.adImpressions);
            writer.Write(this.adClicks);
            return true;
        }
        public bool Deserialize(BinaryReader reader, string version)
        {
            long ticks = reader.ReadInt64();
            this.date = new DateTime(ticks);
            this.adImpressions = reader.ReadInt32();
            this.adClicks = reader.ReadInt32();
            return true;
        }
    }
}
