/*
 * Fetches the full text, an image or a video link for one news item and writes the reply back into
 * that item. Setting ImageItem, VideoItem or FullStoryItem picks both the mode and the item.
 * ConstructURL then builds the request from that mode, and ProcessResponse parses the reply by the
 * same mode. The item must be set before ConstructURL runs, because its number goes into p2.
 */
#region References
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using RalleNix.util.logging;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Miscellaneous;
#endregion

namespace RalleNix.Server
{
    public class NewsProxyServer : ProxyServerBase
    {
        public NewsProxyServer()
        {
            // This is the same delimiter string that DefaultListHandler splits rows on.
            delimiter = "!@~";
            BasePage = "express30_news.php?";
        }

        #region Members
        public NewsItem Item ;

        protected bool GetImage = false;
        protected bool GetVideo = false;

        protected bool GetFullStory = false;

        #endregion Members

        #region Properties
        public NewsItem ImageItem
        {
            set
            {
                GetImage = true;
                // GetVideo is also set here, but ConstructP1 and ProcessResponse check the image
                // flag first, so image mode wins.
                GetVideo = true;
                GetFullStory = false;
                Item = value;
            }
        }

        public NewsItem VideoItem
        {
            set
            {
                GetVideo = true;
                GetImage = false;
                GetFullStory = false;
                Item = value;
            }
        }

        public NewsItem FullStoryItem
        {
            set
            {
                GetFullStory = true;
                GetVideo  = false;
                GetImage = false;
                Item = value;
            }
        }
        #endregion Properties

        public string Command = "n_apf";

        #region Response String Construction
        protected override string ConstructURL()
        {
            StringBuilder sb = new StringBuilder(base.ConstructURL() + base.ConstructCommonURLComponents(Command));

            sb.Append("&p1=");
            sb.Append(ConstructP1());

            sb.Append("&p2=");
            sb.Append(ConstructP2());
            
            // p3 is sent for image and video requests and also when no mode was set; for video it
            // is empty.
            if (!GetFullStory)
            {
                sb.Append("&p3=");
                sb.Append(ConstructP3());
            }

            if (GetImage)
            {
                int nHeight;
                Rectangle rcScreen = Screen.PrimaryScreen.Bounds;
                // Asks for a JPEG the width of the screen and 30 pixels shorter: a 240x320 screen
                // requests ims=240x290.
                nHeight = rcScreen.Height - 30;

                sb.Append("&ctype=image/jpg");
                sb.Append("&imf=jpeg&ims=");
                sb.Append(Screen.PrimaryScreen.Bounds.Width);
                sb.Append("x");
                sb.Append(nHeight);
            }

            return sb.ToString();
        }

        protected string ConstructP1()
        {
            // Checked in the same order as ProcessResponse; with no mode set, p1 is empty.
            if (GetFullStory)
                return "i";

            if (GetImage)
                return "image";

            if (GetVideo)
                return "video";

            return "";
        }

        protected string ConstructP2()
        {
            return Item.Number;
        }

        protected string ConstructP3()
        {
            if (GetImage)
                return "caption,credit";

            return "";
        }
        #endregion Response String Construction

        #region Response Processing
        public override bool ProcessResponse()
        {
            logger.entering("NewsProxyServer", "ProcessResponse");

            bool success = false;

			if ( GetImage )
				success = ProcessImage();
            else if (GetVideo)
                success = ProcessVideo();
            else if (SkipToStart (dataStream))
            {
                // A story reply holds three tokens in order: title, text and timestamp. If all
                // three are blank, the reply counts as no story and false is returned.
                string title = ParseToken(dataStream); // story title
                string story = ParseToken(dataStream); // actual story
                string storytimestamp = ParseToken (dataStream); // time

                if ((title.Trim().Length == 0) && (story.Trim().Length == 0)
                    && (storytimestamp.Trim().Length == 0))
                {
                    MessageBox.Show("The full story is not available.", SharedStrings.AppName);
                }
                else
                {
                    // Carriage returns become newlines, and Summary is cleared once the full text
                    // is stored.
                    story = story.Replace ("\r", "\n");

                    Item.Title = title;
                    Item.Story = story;
                    Item.Timestamp = storytimestamp;
                    Item.Summary = false;

                    success = true;
                }
            }

            logger.exiting ("NewsProxyServer", "ProcessResponse", success);
            return success;
        }


        public bool ProcessImage()
        {
            bool retVal = false;

            if (SkipToStart(dataStream))
            {
                // The caption and credit tokens come first, then every remaining byte of the
                // stream goes to ParseImage. A decoded image is cached under the item number, and
                // only then is true returned.
                Item.ImageCaption = ParseToken(dataStream);
                Item.ImageCredit = ParseToken(dataStream);

                Image jpgimage = ParseImage (dataStream, (int)(dataStream.Length - dataStream.Position));

                if (jpgimage != null)
                {
                    ImageCache.AddImage(Item.Number, jpgimage);
                    retVal = true;
                }
            }
            
            return retVal;
        }

        public bool ProcessVideo()
        {
            bool retVal = false;

            if (SkipToStart(dataStream))
            {
                // The reply holds the link the player opens; a blank one means no video.
                Item.VideoURL = ParseToken(dataStream);
                retVal = Item.VideoURL.Length > 0;
                if (!retVal)
                {
                    MessageBox.Show(SharedStrings.NoStoryVideoMsg, SharedStrings.AppName);
                }
            }

            return retVal;
        }
        #endregion Response Processing
    }

}
