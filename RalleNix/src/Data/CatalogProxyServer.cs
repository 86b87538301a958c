/*
 * Fetches catalog data from the content server and loads it into the shared CatalogSettings
 * instance, or fetches the image for one product. Command picks the request. With "all",
 * ConstructURL asks for the whole catalog and ProcessResponse parses the delimited reply into
 * categories and items. Any other value requests ProductID, and the reply is decoded into Image.
 * Process fills dataStream first; ProcessResponse must run after it and always closes that stream
 * through CleanupRequest.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;

using RalleNix.util.logging;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	internal class CatalogProxyServer : ProxyServerBase
	{
		/// <summary>
		/// Any value other than "all" makes ConstructURL send ProductID and makes ProcessResponse
		/// treat the reply as an image.
		/// </summary>
		public string     Command             = "all";
		public string     ProductID           = String.Empty;
		/// <summary>
		/// Set by ProcessImageUpdate when the reply decodes as a bitmap; left unchanged otherwise.
		/// </summary>
		public Image      Image               = null;
        /// <summary>
        /// Separates a field name from its value inside one token, as in "label:=Music".
        /// </summary>
        private string    nameValueDelimiter = ":=";

		public CatalogProxyServer() : base()
		{
			// Tokens in replies are separated by this three-character sequence; ParseToken and the
			// iconsize step depend on its length.
			delimiter = "!@~";
			BasePage = "express30_catalog.php?";
		}

		protected override string ConstructURL()
		{
			// The base URL ends in '?', and the common components start with "&c=" and Command,
			// followed by the authentication and store parts.
			StringBuilder sb = new StringBuilder(base.ConstructURL() + base.ConstructCommonURLComponents(Command));
			
			if (Command.Equals("all"))
			{
				// For "all", p1=m is always sent, and p2 only when the "catalog" setting is
				// non-empty; a setting of "abc" adds "&p1=m&p2=abc".
				string args = Configuration.GetProperty("catalog");
				sb.Append("&p1=m");
				if (!args.Equals(string.Empty))
				{
					sb.Append("&p2=");
					sb.Append(args);
				}
			}
			else
			{
				sb.Append("&p1=");
				sb.Append(ProductID);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Parses a full-catalog reply in this order: a status token, a category count and that
		/// many category entries, a NodeStart marker, a product count, then product blocks of
		/// name/value tokens until an empty token. The catalog is left untouched unless the status
		/// value is "success". A missing NodeStart returns false after categories and items have
		/// already been replaced.
		/// </summary>
		protected bool ProcessGeneralUpdate()
		{
            Logger.@global.entering("CatalogProxyServer", "ProcessGeneralUpdate");
			bool success = false;
			string token = string.Empty;
            string[] splitToken;
			string commandId = string.Empty;
            string commandName = string.Empty;

			token = base.ParseToken(this.dataStream, this.delimiter);
			if (token == string.Empty)
			{
                Logger.@global.warning("no data");
				return false;
			}

			// The status token is expected as name:=value, and only its value decides whether
			// anything is loaded.
			splitToken = Regex.Split(token, this.nameValueDelimiter);
			if (splitToken[1].Equals("success")) 
			{
				//Clear the global Catalog data
				CatalogSettings.Instance.Categories.Clear();
				CatalogSettings.Instance.Items.Clear();

				success = true;

				//Read the root node
				token = base.ParseToken(this.dataStream, this.delimiter);
				token = base.ParseToken(this.dataStream, this.delimiter);
				token = base.ParseToken(this.dataStream, this.delimiter);

				///////////////////////////////////////////////////
				// add root node info
				int cat_count = 0;
                // Only the third token after the status is checked. The 11 characters of
                // "cat_count:=" are cut off, so "cat_count:=4" yields 4; without that prefix the
                // count stays 0 and no categories are read.
                if (token.IndexOf("cat_count:=") == 0)
                {
                    cat_count = Utility.ParseInteger(token.Substring(11));
                }

				//Read in the categories
				for (int i = 0; i < cat_count; i++)
				{
					// Each category takes two tokens, "cat-<id>" then "label:=<text>", and 4 and 7
					// are those prefix lengths. A category whose description ends up empty is read
					// but dropped.
					CatalogCategory cat = new CatalogCategory();
					token = base.ParseToken(this.dataStream, this.delimiter);
					if (token.IndexOf("cat-") == 0) 
					{
						cat.ID = token.Substring(4);
					}
					token = base.ParseToken(this.dataStream, this.delimiter);
					if (token.IndexOf("label:=") == 0) 
					{
						cat.Description = token.Substring(7);
					}
					//verify 
					if (cat.Description != string.Empty)
					{
						CatalogSettings.Instance.Categories.Add(cat);
					}
				}

				//Beginning of NodeStart
				token = base.ParseToken(this.dataStream, this.delimiter);
				// By this point the categories have already been replaced and the items cleared,
				// so returning here leaves the new categories with no items.
				if (!token.Equals("NodeStart")) 
				{
                    Logger.@global.warning("NodeStart not found");
					return false;
				}
				token = base.ParseToken(this.dataStream, this.delimiter);

                int prod_count = 0;
                // 15 is the length of "product_count:=". The count only pre-sizes the list and
                // does not limit how many products are read.
                if (token.IndexOf("product_count:=") == 0)
                {
                    prod_count = Utility.ParseInteger(token.Substring(15));
                }
				
				// set the capacity to be known number of results.
				if (prod_count > CatalogSettings.Instance.Items.Capacity)
					CatalogSettings.Instance.Items.Capacity = prod_count;

				// Holds the product being filled. It is stored when the next "product-" token
				// arrives, so the last product needs the separate add after the loop.
				CatalogItem catItem = null;
				while (true)
				{
					token = base.ParseToken(this.dataStream, this.delimiter);
					if (token.IndexOf("product-") == 0) 
					{
						//End of product item, add it to the list
						if (catItem != null) 
						{
							CatalogSettings.Instance.AddItem(catItem);
						}
						catItem = new CatalogItem();
					}
					else if (token.Equals(string.Empty)) 
					{
						// An empty token ends the product list; this happens at end of stream and
						// also for two delimiters in a row.
						break;
					}
					else 
					{
						commandId = string.Empty;
						commandName = string.Empty;
						
						try 
						{
							// A token without ":=" splits into one element, so reading pair[1]
							// throws after commandId is set. commandName then stays empty and a
							// warning is logged; names not listed below are ignored.
							string[] pair = Regex.Split(token, nameValueDelimiter);
							commandId = pair[0];
							commandName = pair[1];
						}
						catch 
						{
							Logger.@global.warning("invalid name/value pair");
						}

						switch (commandId) 
						{
							case "id": 
							{
								catItem.ID = commandName;
								break;
							}
							case "name": 
							{
								catItem.Name = commandName;
								break;
							}
							case "desc": 
							{
								catItem.Description = commandName;
								break;
							}
							case "cat": 
							{
								catItem.Category = commandName;
								break;
							}
							case "price": 
							{
								catItem.Price = commandName;
								break;
							}
							case "ptype": 
							{
								catItem.PType = commandName;
								break;
							}
							case "poptions": 
							{
								catItem.POptions = commandName;
								break;
							} 
							case "image": 
							{
								catItem.HasImage = (commandName);
								break;
							}
							case "purl": 
							{
								catItem.PUrl = commandName;
								break;
							}
							case "featured": 
							{
								catItem.Featured = commandName;
								break;
							}
							case "shortname": 
							{
								catItem.ShortName = commandName;
								break;
							}
							case "require_email": 
							{
								catItem._RequireEmail = commandName;
								break;
							}
							case "require_shipping": 
							{
								catItem._RequireShipping = commandName;
								break;
							}
							// Raw icon bytes follow in the stream. The text up to the next ":=" is
							// consumed, size bytes are decoded from the shared buffer by
							// ParseImage, and then the item delimiter after the image is skipped
							// by its length. For iconsize:=900, 900 bytes are taken and 3 are
							// skipped.
							case "iconsize":
								int size = Utility.ParseInteger(commandName);
								if (size > 0)
								{
									token = base.ParseToken(this.dataStream, this.nameValueDelimiter);
									catItem.Icon = base.ParseImage(this.dataStream, size);
									this.dataStream.Position += this.delimiter.Length;
								}
								break;
						}
					}
				}

				//Catch last one
				if (catItem != null)
				{
					CatalogSettings.Instance.AddItem(catItem);
				}

				// Counts are recomputed for every category once all items are added, so NumItems
				// reflects this reply only.
				foreach (CatalogCategory category in CatalogSettings.Instance.Categories)
				{
					category.NumItems = CatalogSettings.Instance.GetCategoryItemCount(category.ID);
				}
			}

			return success;
		}

		/// <summary>
		/// A second call does nothing, because dataStream is null by then.
		/// </summary>
		public void CleanupRequest()
		{
			if (this.dataStream != null)
			{
				dataStream.Close();
				dataStream = null;
			}
		}

		/// <summary>
		/// Dispatches on Command the same way ConstructURL does, so Command must not change between
		/// Process and this call. The buffered reply is closed whatever the parse result is.
		/// </summary>
		public override bool ProcessResponse()
		{
			bool success = false;
			
			if (Command.Equals("all"))
			{
				success = ProcessGeneralUpdate();
			}
			else
			{
				success = ProcessImageUpdate();
			}

			CleanupRequest();
			
			return success;
		}

		/// <summary>
		/// First treats the whole reply as an image. If building the Bitmap throws, the stream is
		/// rewound and read as a delimited error reply, and its fourth token, in the form
		/// msg:=text, is shown to the user. Returns true only when an image was decoded.
		/// </summary>
		protected bool ProcessImageUpdate()
		{
			bool success = false;
			if ( dataStream == null )
				return false;

			try
			{
				this.Image = new Bitmap(this.dataStream);
				success = true;
			}
			catch
			{
				string token = String.Empty;

				dataStream.Seek(0, SeekOrigin.Begin);
				token = base.ParseToken(this.dataStream, this.delimiter);						

				if ( token.IndexOf("error") >= 0 ) 
				{
					token = base.ParseToken(this.dataStream, this.delimiter);			
					token = base.ParseToken(this.dataStream, this.delimiter);			
					token = base.ParseToken(this.dataStream, this.delimiter);			
					
					string[] splitToken = Regex.Split(token, this.nameValueDelimiter);

					if (splitToken[0].Equals("msg"))
					{
						System.Windows.Forms.MessageBox.Show(splitToken[1]);
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Passing false skips the base class's daily/monthly update check for catalog requests.
		/// </summary>
		public override HttpWebResponse Process()
		{
			return base.Process(false);
		}
	}
}
