/*
 * Holds an item's short and long description and optional image, stored as three strings and then,
 * only when ImageFlag is "Y", the extension, size, text and a Boolean saying whether bitmap data
 * follows.
 */
using System;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using System.IO;
using System.Drawing;

namespace RalleNix.Data
{
	public class CallNowItemDetail : ISerializable
	{
		public string ShortDesc = String.Empty;
		public string LongDesc = String.Empty;
		public string ImageFlag = "N";
		public string ImageExtension = String.Empty;
		public string ImageText = String.Empty;
		public int ImageSize;
		public System.Drawing.Image Image;

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(ShortDesc);
			writer.Write(LongDesc);
			writer.Write(ImageFlag);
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

		/// <summary>
		/// Reads fields in exactly the order Serialize writes them; the version argument is not
		/// consulted here.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			ShortDesc = reader.ReadString();
			LongDesc = reader.ReadString();
			ImageFlag = reader.ReadString();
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
