/*
 * Requests a product download by ID and writes the reply body to a local file. The base Process
 * call buffers the whole reply in dataStream. ProcessResponse then copies it to LocalFile in 16 KB
 * pieces and always releases the buffer afterwards.
 */
using System.IO;
using System.Net;
using System.Text;

using RalleNix.util.logging;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
	internal class FreeDownloadProxyServer : ProxyServerBase
	{
		public string Command = "download";	
		protected string ProductID = string.Empty;
		protected string LocalFile = string.Empty;


		/// <summary>
		/// prodID is sent as p1. filename is where ProcessResponse writes, and FileMode.Create
		/// overwrites any existing file.
		/// </summary>
		public FreeDownloadProxyServer(string prodID, string filename) : base()
		{
			delimiter = "!@~";
			BasePage = "express30_free.php?";
			this.ProductID = prodID;
			this.LocalFile = filename;
		}

		protected override string ConstructURL()
		{
			StringBuilder sb = new StringBuilder(base.ConstructURL() + base.ConstructCommonURLComponents(this.Command));
			sb.Append("&p1=");
			sb.Append(this.ProductID);
			return sb.ToString();
		}

		public void CleanupRequest()
		{
			if (this.dataStream != null)
			{
				this.dataStream.Close();
				this.dataStream = null;
			}
		}

		public override bool ProcessResponse()
		{
            Logger.@global.entering("FreeDownloadProxyServer", "ProcessResponse");
			bool success = false;
			FileStream fs = null;

			try
			{
				int bytesToRead = 16384;
				byte[] buffer = new byte[bytesToRead];
				fs = new FileStream(this.LocalFile, FileMode.Create);
				// If Process left dataStream null, this read throws, a warning is logged and false
				// is returned. A Read that returns 0 at end of data writes nothing and ends the
				// loop.
				int ret = this.dataStream.Read(buffer, 0, bytesToRead);
				fs.Write(buffer, 0, ret);
				while (ret > 0)
				{
					// Cancellation stops the copy between pieces, and bytes already written stay
					// in the file.
					if (this.IsCancelled())
						break;
					ret = this.dataStream.Read(buffer, 0, bytesToRead);
					if ( !this.IsCancelled() )
					{
						fs.Write(buffer, 0, ret);
					}
				}
				fs.Flush();
				fs.Close();
				success = true;
			}
			catch
			{
                Logger.@global.warning("exception caught");
				if (fs != null)
					fs.Close();
			}

			// Runs after the catch too, so the response stream is always released. The FileStream
			// is closed in the catch if Write throws.
			this.CleanupRequest();
			
			return success;
		}

		/// <summary>
		/// Passing false skips the daily/monthly update check.
		/// </summary>
		public override HttpWebResponse Process()
		{
			return base.Process(false);
		}
	}
}
