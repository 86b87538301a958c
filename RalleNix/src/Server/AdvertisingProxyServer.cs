/*
 * Requests the advertising list from the server and turns the reply into AdvertisingItem objects
 * stored in AdvertisingCache. ConstructURL adds a screen-size parameter and the cache's
 * last-updated stamp to the shared URL parts. ProcessResponse checks the status token, then
 * ProcessAdsResponse reads the ad count, the new last-updated stamp and each ad as a run of
 * key:=value tokens, with !@~ set as the delimiter. An ad's fields are optional but must come in a
 * fixed order, and ParseImage reads embedded image data straight from the stream.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using RalleNix.Miscellaneous;
using Microsoft.WindowsMobile.Forms;
using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.util.logging;

namespace RalleNix.Server
{
    class AdvertisingProxyServer : ProxyServerBase
    {
        /// <summary>
        /// Only all_ads is handled; ProcessResponse rejects any other command.
        /// </summary>
        string Command = "all_ads";
        public AdvertisingProxyServer()
        {
            // Also used by ParseImage to step past the delimiter that ends an image's data.
            delimiter = "!@~";
            BasePage = "express30_advertising.php?";
            Silent = true;
        }
        protected override string ConstructURL()
        {
            StringBuilder sb = new StringBuilder(base.ConstructURL() + base.ConstructCommonURLComponents(Command));

            Rectangle r = Screen.PrimaryScreen.Bounds;
            // p1 is 750 when both screen dimensions are at least 320 pixels, and l otherwise; a
            // 240x320 screen gets l.
            if ((r.Width >= 320) && (Screen.PrimaryScreen.Bounds.Height >= 320))
            {
                sb.Append("&p1=750");
            }
            else
            {
                sb.Append("&p1=l");
            }
            sb.Append("&p2=");
            // p2 carries the cache's last-updated stamp as AdvertisingCache formats it.
            sb.Append(AdvertisingCache.Instance.FormattedLastUpdated);

            return sb.ToString();
        }
        public override bool ProcessResponse()
        {
            string response = ParseToken(dataStream);

            if (response == String.Empty)
                return false;

            // The status token must split into exactly two parts with success as the value.
            // Because && stops early, ProcessAdsResponse runs only in that case and only for
            // all_ads.
            string[] values = Regex.Split(response, ":=");
            return (values.Length == 2) && (values[1] == "success") && (Command == "all_ads") &&
                (ProcessAdsResponse());
        }
        protected bool ProcessAdsResponse()
        {
            // The first two tokens are the ad count and the server's update time. They are read by
            // position, and their keys are ignored.
            string response = ParseToken(dataStream);
            string[] values = Regex.Split(response, ":=");
            int arraySize = Utility.ParseInteger(values[1]);
            response = ParseToken(dataStream);
            values = Regex.Split(response, ":=");
            AdvertisingCache.Instance.LastUpdated = Utility.ParseDateTime(values[1]);

            logger.info(response);

            // The cache is cleared only when ads arrive, so a reply with count 0 keeps the cached
            // ads while still advancing LastUpdated.
            if (arraySize > 0)
                AdvertisingCache.Instance.ClearCache();

            // This token must be NodeStart for each ad; anything else ends the loop early, leaving
            // fewer ads than the count.
            response = ParseToken(dataStream);
            for (int nAllAdsIdx = 0; nAllAdsIdx < arraySize; nAllAdsIdx++)
            {
                if (!(response.Equals("NodeStart")))
                    break;

                AdvertisingItem item = new AdvertisingItem();
                response = ParseToken(dataStream);
                values = Regex.Split(response, ":=");
                // Each optional field consumes the next token only when its key matches, so a
                // missing field leaves that token for the later checks. The checks must keep this
                // order: id, type, text, target, expdate, url.
                if (values[0].Equals("id"))
                {
                    item.adID = values[1];
                    response = ParseToken(dataStream);
                    values = Regex.Split(response, ":=");
                }
                if (values[0].Equals("type", StringComparison.OrdinalIgnoreCase))
                {
                    item.adType = values[1];
                    response = ParseToken(dataStream);
                    values = Regex.Split(response, ":=");
                }
                if (values[0].Equals("text", StringComparison.OrdinalIgnoreCase))
                {
                    item.adText = values[1];
                    response = ParseToken(dataStream);
                    values = Regex.Split(response, ":=");
                }
                if (values[0].Equals("target", StringComparison.OrdinalIgnoreCase))
                {
                    // Case-sensitive substring checks, in this order. In Box is also treated as
                    // Message, and a value matching none of them leaves the target at NA.
                    if (values[1].IndexOf("Phone") != -1)
                    {
                        item.adTarget = AdvertisingItem.TargetType.Phone;
                    }
                    else if (values[1].IndexOf("Product") != -1)
                    {
                        item.adTarget = AdvertisingItem.TargetType.Product;
                    }
                    else if (values[1].IndexOf("URL") != -1)
                    {
                        item.adTarget = AdvertisingItem.TargetType.Url;
                    }
                    else if (values[1].IndexOf("Information") != -1)
                    {
                        item.adTarget = AdvertisingItem.TargetType.Information;
                    }
                    else if (values[1].IndexOf("Message") != -1)
                    {
                        item.adTarget = AdvertisingItem.TargetType.Message;
                    }
                    else if (values[1].IndexOf("In Box") != -1)
                    {
                        item.adTarget = AdvertisingItem.TargetType.Message;
                    }
                    // Only this next token is lowercased, so an expiry of None still matches none
                    // below; if that token is some other field, its value is stored lowercased.
                    response = ParseToken(dataStream).ToLower();
                    values = Regex.Split(response, ":=");
                }
                if (values[0].Equals("expdate", StringComparison.OrdinalIgnoreCase))
                {
                    if (!(values[1].Equals("none")))
                        item.ExpDate = Utility.ParseDateTime(values[1]);
                    response = ParseToken(dataStream);
                    values = Regex.Split(response, ":=");
                }
                if (values[0].Equals("url", StringComparison.OrdinalIgnoreCase))
                {
                    item.adUrl = values[1];
                    // Information ads carry three more tokens after url, read by position: short
                    // description, long description and image flag, followed by an image when the
                    // flag is Y.
                    if (item.adTarget == AdvertisingItem.TargetType.Information)
                    {
                        response = ParseToken(dataStream);
                        values = Regex.Split(response, ":=");
                        item.ShortDesc = values[1];

                        response = ParseToken(dataStream);
                        values = Regex.Split(response, ":=");
                        item.LongDesc = values[1];

                        response = ParseToken(dataStream);
                        values = Regex.Split(response, ":=");
                        if (values[0].Equals("listImageFlag") || values[0].Equals("imageFlag"))
                            item.InfoImageFlag = values[1];
                        if (item.InfoImageFlag == "Y")
                        {
                            ParseImage(out item.InfoImageExtension, out item.InfoImageSize, out item.InfoImage);
                        }
                    }
                }
                bool bNeedParse = true;
                // An ad with a type may carry an imageFlag token. If that token is NodeStart
                // instead, it already begins the next ad, so no further token is read for this
                // one.
                if (item.adType != string.Empty)
                {
                    response = ParseToken(dataStream);
                    values = Regex.Split(response, ":=");
                    if (values[0].Equals("imageFlag"))
                    {
                        item.ImageFlag = values[1];
                    }
                    else if (values[0].Equals("NodeStart"))
                    {
                        bNeedParse = false;
                    }
                    if (item.ImageFlag == "Y")
                    {
                        ParseImage(out item.ImageExtension, out item.ImageSize, out item.Image);
                    }
                }
                // Reads the token after this ad, which the next iteration expects to be NodeStart.
                if (bNeedParse)
                    response = ParseToken(dataStream);

                AdvertisingCache.Instance.AddItem(item);

                logger.info(item.ToString());
            }

            return true;
        }
        /// <summary>
        /// Defaults the outputs, reads the optional type and size tokens, skips the image:= or
        /// listImage:= key in the raw stream, passes ImageSize to the base ParseImage, then skips
        /// the delimiter. For imageSize:=2048 the position moves 7 for image:=, ParseImage gets
        /// 2048, and the position then moves 3 more for !@~.
        /// </summary>
        private void ParseImage(out string ImageExtension, out int ImageSize, out Image Image)
        {
            string response = ParseToken(dataStream);
            string[] values = Regex.Split(response, ":=");
            ImageExtension = string.Empty;
            ImageSize = 0;
            Image = null;

            if (values[0].Equals("imageType") || values[0].Equals("listImageType"))
            {
                ImageExtension = values[1];
                response = ParseToken(dataStream);
                values = Regex.Split(response, ":=");
            }
            if (values[0].Equals("imageSize"))
            {
                ImageSize = Utility.ParseInteger(values[1]);
                dataStream.Position += "image:=".Length;
            }
            if (values[0].Equals("listImageSize"))
            {
                ImageSize = Utility.ParseInteger(values[1]);
                dataStream.Position += "listImage:=".Length;
            }

            // With size 0 no image is read and Image stays null, but the delimiter is still
            // skipped.
            if (ImageSize > 0)
            {
                Image = ParseImage(this.dataStream, ImageSize);
            }

            dataStream.Position += this.delimiter.Length;
        }
    }
}
