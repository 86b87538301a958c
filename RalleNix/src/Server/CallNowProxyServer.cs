/*
 * Requests call-now data from the server page and parses its delimiter-separated response. The
 * parameterless constructor makes a silent "all" request whose response replaces the items of the
 * CallNowCache singleton; the item constructor makes a "details" request whose response becomes
 * that item's Detail. The URL adds p1, a size code, and p2, the item's list ID.
 */
using System;
using System.Drawing;
using RalleNix.Miscellaneous;
using RalleNix.Data;
using RalleNix.util.logging;
using System.Windows.Forms;
using System.Text;

namespace RalleNix.Server
{
	internal class CallNowProxyServer: ProxyServerBase
	{
		private CallNowItem Item;
		private string Command = "all";

		public CallNowProxyServer()
		{
			this.delimiter = "!@~";
			this.BasePage = "express30_callnow.php?";
			Silent = true;
		}

		public CallNowProxyServer(CallNowItem cnItem)
		{
			this.delimiter = "!@~";
			this.BasePage = "express30_callnow.php?";
			Command = "details";
			Item = cnItem;
		}

		protected override string ConstructURL()
		{
			StringBuilder url = new StringBuilder(base.ConstructURL() + ConstructCommonURLComponents(Command));

			url.Append("&p1=");
			url.Append(ConstructP1());
			url.Append("&p2=");
			url.Append(ConstructP2());

			return url.ToString();
		}

		protected string ConstructP1()
		{
			// Detail requests, and screens under 320 pixels in either dimension, get "l"; a
			// 240x320 screen gives "l", a 480x640 one gives "750".
			if (Item != null)
				return "l";
			Rectangle r = new Rectangle();
			r = Screen.PrimaryScreen.Bounds;
			if (r.Width >= 320 && Screen.PrimaryScreen.Bounds.Height >= 320)
			{
				return "750";
			}
			else
			{
				return "l";
			}
		}

		protected string ConstructP2()
		{
			if (this.Item != null)
				return this.Item.ListID;
			return string.Empty;
		}

		public override bool ProcessResponse()
		{
			// No token is read unless SkipToStart succeeds; an unknown command yields false.
			if (!this.SkipToStart())
			{
				return false;
			}
			if (this.Command == "all")
			{
				return this.ProcessListResponse();
			}
			if (this.Command == "details")
			{
				return this.ProcessDetailsResponse();
			}
			return false;
		}

		private bool ProcessListResponse()
		{
			Logger.@global.entering("CallNowProxyServer", "ProcessListResponse");

			// Items are cleared first, so the list then holds only what this response supplies.
			CallNowCache.Instance.Items.Clear();
			string str = ParseToken(dataStream);
			// The first token is the record count; each record then opens with a token that is
			// read and discarded.
			int num = Utility.ParseInteger(str);

			for (int i = 0; i < num; i++)
			{
				CallNowItem item = new CallNowItem();
				str = ParseToken(dataStream);
				item.DisplayOrder = Utility.ParseInteger(ParseToken(dataStream));
				item.ListID = ParseToken(dataStream);
				item.Title = ParseToken(dataStream);
				item.SubTitle = ParseToken(dataStream);
				string str3 = ParseToken(dataStream);
				// "None" keeps the MaxValue expiry, so the item never expires.
				if (str3 != "None")
				{
					item.ExpDate = Utility.ParseDateTime(str3);
				}
				item.Type = ParseToken(dataStream);
				item.HasDetails = "Y";
				item.Detail = new CallNowItemDetail();
				item.Detail.ShortDesc = ParseToken(dataStream);
				item.Detail.LongDesc = ParseToken(dataStream);
				item.ImageFlag = ParseToken(dataStream);
				if (item.ImageFlag == "Y")
				{
					item.ImageExtension = ParseToken(dataStream);
					item.ImageSize = Utility.ParseInteger(ParseToken(dataStream));
					item.Image = ParseImage(dataStream, item.ImageSize);
					// The image is read as ImageSize raw bytes, so the delimiter after it is
					// stepped over by moving the stream position by hand.
					this.dataStream.Position += delimiter.Length;
				}
				item.Detail.ImageFlag = ParseToken(dataStream);
				if (item.Detail.ImageFlag == "Y")
				{
					item.Detail.ImageExtension = ParseToken(dataStream);
					item.Detail.ImageSize = Utility.ParseInteger(ParseToken(dataStream));
					item.Detail.Image = ParseImage(dataStream, item.Detail.ImageSize);
					this.dataStream.Position += delimiter.Length;
				}
				CallNowCache.Instance.Items.Add(item);
				logger.info(item.ToString());
			}
			return true;
		}

		private bool ProcessDetailsResponse()
		{
			string s = ParseToken(dataStream);
			CallNowItemDetail detail = new CallNowItemDetail();
			s = ParseToken(dataStream);
			detail.ShortDesc = ParseToken(dataStream);
			detail.LongDesc = ParseToken(dataStream);
			detail.ImageFlag = ParseToken(dataStream);
			if (detail.ImageFlag == "Y")
			{
				detail.ImageExtension = ParseToken(dataStream);
				detail.ImageSize = Utility.ParseInteger(ParseToken(dataStream));
				// A "jpg" image is raw bytes plus a trailing delimiter, a "txt" one is a token
				// stored in ImageText, and any other extension reads nothing more.
				if (detail.ImageExtension == "jpg")
				{
					detail.Image = ParseImage(dataStream, detail.ImageSize);
					this.dataStream.Position += delimiter.Length;
				}
				else if (detail.ImageExtension == "txt")
				{
					detail.ImageText = ParseToken(dataStream);
				}
			}
			// Item is set only by the details constructor, the only place Command becomes
			// "details".
			Item.Detail = detail;
			return true;
		}
	}
}
