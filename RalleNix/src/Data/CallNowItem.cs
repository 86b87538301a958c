using System;
using System.Drawing;
using System.IO;
using RalleNix.Server;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using System.Text.RegularExpressions;

namespace RalleNix.Data
{
	public class CallNowItem : ISerializable
	{
		public enum ActionType
		{
			NA = 0,
			Info = 1,
			Message,
			Phone,
			Product,
			Url,
		}

		public int DisplayOrder;
		public string ListID = String.Empty;
		public string Title = String.Empty;
		public string SubTitle = String.Empty;
		/// <summary>
		/// MaxValue means no expiry, because IsExpired can never find it earlier than now.
		/// </summary>
		public DateTime ExpDate = DateTime.MaxValue;
		public string ImageFlag = "N";
		public string ImageText = String.Empty;
		public int ImageSize;
		public string ImageExtension = String.Empty;
		public string HasDetails = "N";
		public System.Drawing.Image Image;
		public string ActionInfo = String.Empty;
		public ActionType Action;
		public CallNowItemDetail Detail;

		protected string _type = String.Empty;
		public string Type
		{
			get 
			{
				return _type;
			}

			set
			{
				_type = value;
				string[] parts = Regex.Split(_type, "://");
				ActionInfo = parts.Length > 1 ? parts[1] : String.Empty;

				switch (parts[0].ToLower())
				{
					case "call":
						Action = ActionType.Phone;
						return;

					case "info":
						Action = ActionType.Info;
						return;

					case "http":
						Action = ActionType.Url;
						ActionInfo = _type;
						return;

					case "product":
						Action = ActionType.Product;
						return;

					case "message":
						Action = ActionType.Message;
						return;
				}
			}
		}

		/// <summary>
		/// Space-separated one-line form, logged for each item parsed from a list response.
		/// </summary>
		public override string ToString()
		{
			string s = "{0} {1} {2} {3} {4} {5} {6} {7} {8}";
			object[] args = new object[] {ListID, Action, ActionInfo, Title, ExpDate.ToShortDateString(), HasDetails, ImageFlag, ImageText, ImageSize};
			return String.Format(s, args);
		}

		public bool IsExpired()
		{
			DateTime serverTime = DateTime.Now;
			if (ExpDate < serverTime)
				return true;
			return false;
		}

		/// <summary>
		/// Builds a "details" request for this item; its ProcessResponse stores the parsed detail
		/// in Detail.
		/// </summary>
		public ProxyServerBase CreateDetailRequest()
		{
			return new CallNowProxyServer(this);
		}

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(DisplayOrder);
			writer.Write(ListID);
			writer.Write(Title);
			writer.Write(SubTitle);
			writer.Write(ExpDate.Ticks);
			writer.Write(Type);
			writer.Write(HasDetails);
			writer.Write(ImageFlag);
			// The detail block, and below it the image block, are written only when their flag is
			// "Y"; the leading Boolean tells Deserialize whether data follows.
			if (this.HasDetails == "Y")
			{
				if (Detail != null)
				{
					writer.Write(true);
					Detail.Serialize(writer);
				}
				else
				{
					writer.Write(false);
				}
			}
			if (ImageFlag == "Y")
			{
				writer.Write(ImageExtension);
				writer.Write(ImageSize);
				writer.Write(ImageText);
				if (Image != null)
				{
					writer.Write(true);
					Bitmap imgBmp = Image as Bitmap;
					if (imgBmp != null)
					{
						Utility.SerializeBitmap(writer, imgBmp);
					}
				}
				else
				{
					writer.Write(false);
				}
			}
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			double ver = Utility.ParseDouble(version);

			DisplayOrder = reader.ReadInt32();
			ListID = reader.ReadString();
			Title = reader.ReadString();
			SubTitle = reader.ReadString();
			ExpDate = new DateTime(reader.ReadInt64());
			// Files older than version 4.0 hold an extra string after the expiry ticks, which is
			// read and discarded.
			if(ver < 4.0)
				reader.ReadString();
			// Going through the Type setter rebuilds Action and ActionInfo, which are not stored
			// themselves.
			Type = reader.ReadString();
			HasDetails = reader.ReadString();
			ImageFlag = reader.ReadString();
			if (this.HasDetails == "Y")
			{
				bool bRead = reader.ReadBoolean();
				if (bRead)
				{
					Detail = new CallNowItemDetail();
					Detail.Deserialize(reader, version);
				}
			}
			if (ImageFlag == "Y")
			{
				ImageExtension = reader.ReadString();
				ImageSize = reader.ReadInt32();
				ImageText = reader.ReadString();
				bool bRead = reader.ReadBoolean();
				if (bRead)
				{
					Image = Utility.DeserializeBitmap(reader);
				}
			}
			return true;
		}
	}
}
