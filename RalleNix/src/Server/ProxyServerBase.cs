/*
 * Provides the shared request machinery for the content-server clients: host selection, URL
 * building, the HTTP POST exchange and token parsing of the buffered reply. A subclass sets
 * BasePage and delimiter, overrides ConstructURL and calls Process. Process may first run a
 * daily/monthly update through Supercall requests, then posts the query and loads the whole reply
 * into buffer and dataStream. The subclass's ProcessResponse then reads dataStream with
 * ParseToken, SkipToStart and ParseImage. Cancel, Success and the static LastError and
 * ConnectionActive carry state across these calls, and progress goes to the optional form.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Windows.Forms;
using Microsoft.WindowsMobile.Telephony;

using RalleNix.util.logging;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Server
{
	public class ProxyServerBase
	{
		#region constructor

		/// <summary>
		/// Each construction sets the process-wide certificate policy on ServicePointManager, then
		/// picks the plain and secure hosts.
		/// </summary>
		public ProxyServerBase()
		{
			ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();
			
			string dotnetdomain = Configuration.GetProperty("usedotnetdomain");

			// Only the exact value "1" selects the alternative hosts.
			bool useRealDomain = dotnetdomain.Equals("1");

			// A configured ContentServer overrides both the plain-HTTP and the secure host;
			// without one, "usedotnetdomain" chooses them.
			if (Constants.ContentServer.Length > 0)
			{
				this.ProtocolNormal = Constants.ContentServer;
				this.ProtocolSecure = Constants.ContentServer;
			}
			else
			{
				this.ProtocolNormal = useRealDomain ? "http://express.dranerel.net" : "http://express.dranerel.com";
				this.ProtocolSecure = useRealDomain ? "https://store.dranerel.net" : "https://store.dranerel.com";
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Static, so one error text is shared by every instance; Process and DownloadFile clear it
		/// when they start.
		/// </summary>
		public static string LastError
		{
			set { ProxyServerBase._error_message = value; }
			get {return ProxyServerBase._error_message;}
		}

		/// <summary>
		/// Returns a host prefix, not just a scheme: the secure host when UseSecureConnection is
		/// set, otherwise the plain one.
		/// </summary>
		public string Protocol
		{
			get
			{
				if (this.UseSecureConnection)
					return this.ProtocolSecure;
				else
					return this.ProtocolNormal;
			}
		}

		/// <summary>
		/// Nothing clears the flag, so a cancelled instance stays cancelled and later Process calls
		/// return null early.
		/// </summary>
		public void Cancel()
		{
			_Cancel = true;
			_Success = false;
		}
	
		public bool IsCancelled()
		{
			return _Cancel;
		}

		/// <summary>
		/// True until an error or Cancel; Process and DownloadFile reset it to true when they
		/// start.
		/// </summary>
		public bool Success
		{
			get {return _Success;}
		}

		#endregion

		#region protected methods

		#endregion

		#region general server stuff

		/// <summary>
		/// Default token separator. Subclasses replace it, and ParseLBSTranslation switches it for
		/// the duration of its call.
		/// </summary>
		public string delimiter = "~";
		protected string ProtocolNormal = String.Empty;
		protected string ProtocolSecure = String.Empty;

		private bool _Cancel  = false;
		private bool _Success = true;

		public bool Silent = false;
		public bool NoErrorMsg = false;
		public bool AutoUpdate = false;
        public bool UseGZIP = false;
		/// <summary>
		/// Holds the reply buffered by Process over buffer, and is null when no reply was read.
		/// ParseToken returns an empty token for a null stream.
		/// </summary>
		public MemoryStream dataStream = null;
		public ProxyServerProgressControl form = null;
		public bool UseSecureConnection = false;


		//Data members mainly used with idle processing task/update
		public string BaseURL  = "/proxy30/";
		public string BasePage = "entry.php?";
		

		protected static string _error_message = String.Empty;
		/// <summary>
		/// Set true once a response arrives; this class never sets it back to false.
		/// </summary>
		public static bool ConnectionActive = false;

        /// <summary>
        /// The full reply body. ParseImage slices images out of it by stream position, so it must
        /// be the array behind dataStream.
        /// </summary>
        protected byte[] buffer = null;
		protected bool SupportsPostMethod = true;

        protected static Logger logger = LogManager.getLogManager().getLogger("Server");

        #region construction

        #endregion

        #region public methods

        /// <summary>
        /// Progress calls go through form.Invoke with the form's delegates and do nothing without a
        /// form; SetSizeDownloaded also requires ParentVisible.
        /// </summary>
        public void SetTotalSize(int size)
		{
			if (this.form != null)
			{
				this.form.Invoke(this.form.delegateSetTotalSize , new object[]{size}); 
			}
		}
		
		public void SetSizeDownloaded(int size)
		{
            if ((this.form != null) && this.form.ParentVisible)
			{
				this.form.Invoke(this.form.delegateSetSizeDownloaded , new object[]{size}); 
			}
		}

		/// <summary>
		/// Sends behavioural tracking only when a daily update has happened before. The nested
		/// request uses Process(false) so it does not start another daily check, and its reply is
		/// parsed only if data came back.
		/// </summary>
		private void UpdateTrackingData()
		{
			if (ExpressSettings.DailyLastUpdated != DateTime.MinValue)
			{
				Supercall.SupercallProxyServer sc = new Supercall.SupercallProxyServer(true);
				sc.form = this.form;
				sc.Silent = true;
				sc.AutoUpdate = this.AutoUpdate;
				sc.Items.Add(new Supercall.SupercallBehavioralTracking());
				sc.Process(false);
				if (sc.dataStream != null)
				{
					sc.ProcessResponse();
				}
			}
		}

		/// <summary>
		/// Always sends the alerts, upgrade, channel and purchase items, plus default preferences
		/// when an earlier daily update exists, plus system data flagged for monthly. The
		/// timestamps are set before the request is sent, so a failed request still counts as the
		/// update for scheduling.
		/// </summary>
		private bool PerformDailyUpdate(bool bMonthly)
		{
            logger.entering("ProxyServerBase", "PerformDailyUpdate", bMonthly);

			if (this.IsCancelled())
				return false;

			UpdateTrackingData();

			Supercall.SupercallProxyServer sc = new Supercall.SupercallProxyServer(true);

			bool success = true;
			// these calls are on all the time.
			sc.Items.Add(new Supercall.SupercallAlerts());
			sc.Items.Add(new Supercall.SupercallUpgradeStatus());
			sc.Items.Add(new Supercall.SupercallChannelStatus());
			sc.Items.Add(new Supercall.SupercallPremiumPurchaseInfo());

			if (ExpressSettings.DailyLastUpdated != DateTime.MinValue)
			{
				sc.Items.Add(new Supercall.SupercallDefaultPreferences("DRARODOR,NEWS,SPORTS,WEATHER,MONEY,MOVIES", true));
			}

			sc.Items.Add(new Supercall.SupercallSystemData(bMonthly));

			sc.form = this.form;
			sc.Silent = true;
			sc.AutoUpdate = this.AutoUpdate;

			ExpressSettings.DailyLastUpdated = DateTime.Now;
			if (bMonthly)
				ExpressSettings.MonthlyLastUpdated = DateTime.Now;

			// A cancel during the request makes the update report failure without parsing the
			// reply.
			sc.Process(false);
			if (this.IsCancelled())
			{
				success = false;
			}
			else
			{
				success = sc.ProcessResponse();
			}
			
			logger.exiting("ProxyServerBase", "PerformDailyUpdate", success);
			return success;
		}

		/// <summary>
		/// The parameterless form always includes the daily/monthly check; the subclasses shown
		/// override it to skip that check.
		/// </summary>
		public virtual HttpWebResponse Process()
		{
			return Process(true);
		}

		/// <summary>
		/// The base implementation parses nothing and reports failure; subclasses supply the
		/// parsing.
		/// </summary>
		public virtual bool ProcessResponse()
		{
			return false;
		}

		/// <summary>
		/// Streams a remote file straight to disk instead of buffering it in dataStream, reporting
		/// progress after each 16 KB read. Any buffered reply is discarded first. Returns Success,
		/// which is false after any exception.
		/// </summary>
		public virtual bool DownloadFile(string remoteFile, string localFile)
		{
			logger.entering("ProxyServerBase", "DownloadFile", localFile);

			_Success = true;
			LastError = string.Empty;

			HttpWebResponse resp = null;
			if (this.dataStream != null)
			{
				this.dataStream.Close();
				this.dataStream = null;
			}

			try
			{
				HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(remoteFile);
				resp = (HttpWebResponse)req.GetResponse();

				// A Content-Disposition filename overrides localFile. Quotes are removed,
				// Path.GetFileName drops any directory part, and empty, "." or ".." names are
				// rejected. For example, filename="dir\song.mp3" becomes \My Documents\song.mp3.
				string[] headers = resp.Headers.GetValues("Content-Disposition");
				if (headers != null && headers.Length > 0)
				{
					string y = headers[0];
					int x = y.IndexOf("filename=");
					if (x >= 0) 
					{
						string z = Path.GetFileName(y.Substring(x + 9).Replace("\"",""));
						if (z.Length > 0 && z != "." && z != "..")
						{
							localFile = @"\My Documents\" + z;
						}
					}
				}

				if (!this.IsCancelled())
				{
					Stream stream = resp.GetResponseStream();
					FileStream fs = new FileStream(localFile, FileMode.Create);
					this.SetTotalSize((int)resp.ContentLength);
					ConnectionActive = true;

					if (resp.ContentLength == 0)
					{
						logger.warning("resp.ContentLength == 0");
					}

					int bytesToRead = 16384;
					byte[] buffer = new byte[bytesToRead];
					Utility.ResetSleepTimer();
					// The first read is written before the loop. The loop then reads until Read
					// returns 0, adding each count to bytes_read for progress.
					int ret = stream.Read(buffer, 0, bytesToRead);
					fs.Write(buffer, 0, ret);
					int bytes_read = ret;
					while (ret > 0)
					{
						if (this.IsCancelled())
							break;
						Utility.ResetSleepTimer();
						ret = stream.Read(buffer, 0, bytesToRead);
						bytes_read += ret;
						if ( !this.IsCancelled() )
						{
							fs.Write(buffer, 0, ret);
							this.SetSizeDownloaded(bytes_read);
						}
					}
					fs.Flush();
					fs.Close();
					resp.Close();
				}
			}
			catch (WebException webException)
			{
				logger.log(Level.SEVERE, "WebException({0})", webException.Message);
				// Unless Silent, a message containing "404" is shown as it is, and other web
				// errors get the generic phone error notice.
				if (!this.Silent)
				{
					if (webException.Message.IndexOf("404") != -1)
					{ 
						MessageBox.Show(webException.Message); 
					}
					else
					{
						Utility.PhoneException();
					}
				}
				this._Success = false;
			}
			catch (Exception ex)
			{
				logger.severe(ex.Message);
				this._Success = false;
			}

			logger.exiting("ProxyServerBase", "DownloadFile", _Success);
			return _Success;
		}
	
		/// <summary>
		/// Runs one full request. It closes any previous reply, resets Success and LastError,
		/// optionally runs the daily/monthly update, builds and posts the URL, then buffers the
		/// reply into dataStream. Returns null when cancelled, when the URL is empty or has no
		/// split point, when the account is unauthorized after a failed daily update, or when the
		/// request cannot be sent. Otherwise it returns the response, which is already closed, so
		/// callers read dataStream instead.
		/// </summary>
		public virtual HttpWebResponse Process(bool checkDailyMonthly)
		{
			logger.entering("ProxyServerBase", "Process");

			// close the stream if it open (so new info will parse correctly)
			if (this.dataStream != null)
			{
				this.dataStream.Close();
				this.dataStream = null;
			}
			
			// reset error counter
			_Success = true;
			LastError = string.Empty;
			
			if (this.IsCancelled())
				return null;
			
			// do the daily/monthly stuff if necessary
			bool needsDaily   = false;
			bool needsMonthly = false;

			if (checkDailyMonthly)
			{
				// Zero ticks is DateTime.MinValue, meaning no update has ever run, so both updates
				// run.
				if (ExpressSettings.DailyLastUpdated.Ticks == 0)
				{
					needsDaily   = true;
					needsMonthly = true;
				}
				else
				{
					TimeSpan time = DateTime.Now - ExpressSettings.DailyLastUpdated;
					// The stagger minutes are added to the elapsed time, so an update falls due
					// that much earlier. With AutoUpdate off, 2 days 23 hours elapsed plus a
					// 60-minute stagger gives Days 3, and the daily update runs.
					time = time.Add(TimeSpan.FromMinutes(Constants.AutoUpdateStagger));

					if (time.Days >= (this.AutoUpdate ? 1 : 3))
					{
						needsDaily = true;
						time = DateTime.Now - ExpressSettings.MonthlyLastUpdated;
						// The monthly check has no stagger and is made only when the daily update
						// is due: 30 days with AutoUpdate, 31 without.
						if (time.Days >= (this.AutoUpdate ? 30 : 31))
						{
							needsMonthly = true;
						}
					}
				}
			}

			if (needsDaily)
			{
				bool dailyUpdated = PerformDailyUpdate(needsMonthly);
				// Express settings are saved even after a failed update; the other caches are
				// saved only after a successful one.
				ExpressSettings.SaveToCache();

				if (dailyUpdated)
				{
					AlertSettings.SaveToCache();
					PremiumSettings.SaveToCache();
					TravelSettings.SaveToCache();
				}
				else if (!ExpressSettings.AccountAuthorized)
				{
					logger.severe("Account not authorized");
					return null;
				}
			}

			// Construct the url/file to POST to and open the connection
			string furl = string.Empty;
			try
			{
				furl = this.ConstructURL();
				int queryIndex = furl.IndexOf('?');
				// Only the part before '?' is logged, so the query with the authentication string
				// stays out of the log.
				logger.log(Level.INFO, "URL = {0}", queryIndex >= 0 ? furl.Substring(0, queryIndex) : furl);
			}
			catch(Exception ex)
			{
 				logger.severe(ex.Message); 
			}

			if (this.IsCancelled() || furl.Length <= 0)
				return null;

			HttpWebRequest req = null;
			StreamWriter postStream = null;

			try
			{
				logger.config("making request...");
				if ( this.SupportsPostMethod )
				{
					// The query is split off into the POST body. With ".php", index + 5 skips the
					// '?' after it: ".../entry.php?&c=all" gives url ".../entry.php" and body
					// "&c=all". Without ".php" the split is at the last '?', and a URL with
					// neither is abandoned.
					int index = furl.LastIndexOf(".php");
					string url;
					string postData;
					if (index != -1) 
					{
						url = furl.Substring(0, index + 4);
						postData = furl.Substring(index + 5);
					}
					else
					{
						index = furl.LastIndexOf("?");
						if (index == -1)
						{
							return null;
						}
						url = furl.Substring(0, index);
						postData = furl.Substring(index + 1);
					}

					//Create a POST HTTP request and add data to the request parameters. 
					req = (HttpWebRequest)HttpWebRequest.Create(url);

					// specify the proxy (to intercept on the laptop)
					if (Configuration.GetProperty("usedesktopproxy").Equals("1") && Utility.IsInCradle())
					{
						// Routes the request through the desktop-side proxy only when the setting
						// is "1" and the device is cradled.
						req.Proxy = new WebProxy("PPP_PEER",8888);
					}

					req.Method = "POST";
					req.ContentType = "application/x-www-form-urlencoded";
					// ContentLength is the character count, which matches the bytes written only
					// while postData is ASCII.
					req.ContentLength = postData.Length;

                    // send over that we support gzip
                    if (this.UseGZIP)
                    {
                        req.Headers.Add("Accept-Encoding", "gzip");
                    }

					//Get the stream associated with the response and write the token data. 
					postStream = new StreamWriter(req.GetRequestStream()); 
					postStream.Write(postData);
					postStream.Close();
					postStream = null;
				}
				else
				{
					req = (HttpWebRequest)HttpWebRequest.Create(furl);
				}
			}
			catch (System.Threading.ThreadAbortException tae)
			{
				if (postStream != null)
				{
					postStream.Close();
				}
				if (req != null)
				{
					req.Abort();
				}
				logger.severe(tae.Message);
				return null;
			}
			catch (Exception ex)
			{
				if (postStream != null)
				{
					postStream.Close();
				}
				if (req != null)
				{
					req.Abort();
				}
				if (!this.Silent && Miscellaneous.Configuration.IsAppActive)
				{
					Miscellaneous.Utility.PhoneException();
				}
				logger.severe(ex.Message);
				_Success = false;

				return null;
			}

			//Now when the response is ready with the data, we can read it away. 
			HttpWebResponse resp = null;
			Stream       responseStream = null;
			try
			{
				if (this.IsCancelled())
					return null;

				//Set timeout to 1 minute
				req.Timeout = 60000;

				//Get ready for the response
				logger.config("getting response...");
				resp = (HttpWebResponse)req.GetResponse();
				ConnectionActive = true;

				/////////////////////////////////////////////
				//
				// Now read in the response to the memory stream
				// If no content size is supplied, read 16K at a time until finished
				//

				if (resp.ContentLength == -1) 
				{
					// Without a Content-Length, the body is read in 16 KB chunks kept in a list. A
					// short read is copied into an array of exactly that size, so every chunk
					// holds only real data.
					responseStream = resp.GetResponseStream();
					System.Collections.Generic.List<byte[]>  buffers = new System.Collections.Generic.List<byte[]>();
					int  bytesToRead = 1024*16;
					int  bytesRead   = bytesToRead;
					int  totalBytes  = 0;
					while (bytesRead > 0)
					{
						if (this.IsCancelled())
							break;
						
						this.buffer = new byte[bytesToRead];
						Utility.ResetSleepTimer();
						bytesRead = responseStream.Read(this.buffer, 0, bytesToRead);
						if (bytesRead > 0) 
						{
							totalBytes += bytesRead;
							byte[] chunk = this.buffer;
							if (bytesRead < bytesToRead)
							{
								chunk = new byte[bytesRead];
								Array.Copy(this.buffer, chunk, bytesRead);
							}
							buffers.Add(chunk);
						}
					}

					/////////////////////////////////////////////
					//
					// now that the data is collected, copy it to the 
					// local stream
					//
					if (!this.IsCancelled())
					{
						// The buffer is one byte longer than the data, and that last byte stays
						// zero inside dataStream.
						this.buffer = new byte[totalBytes+1];
						SetTotalSize(totalBytes);

						// write it
						int totalBytesRead = 0;
						foreach (byte[] rbuffer in buffers) 
						{
							// Copying stops at totalBytes. Each chunk holds exactly the bytes read
							// into it.
							for (int i=0; i<rbuffer.Length && totalBytesRead<totalBytes; i++)
							{
								this.buffer[totalBytesRead++] = rbuffer[i];
							}

							this.SetSizeDownloaded(totalBytesRead);
						}

						this.dataStream = new MemoryStream(this.buffer);
						logger.log(Level.CONFIG, "returned {0} bytes", totalBytes);
					}
				}
				else if (resp.ContentLength > 0) 
				{
					// With a known length, the body is read straight into a buffer of that size.
					// Once total_read reaches the length, the next Read asks for 0 bytes and
					// returns 0, which ends the loop.
					this.SetTotalSize((int)resp.ContentLength);
					responseStream = resp.GetResponseStream();
					this.buffer = new byte[resp.ContentLength];
					Utility.ResetSleepTimer();
					int ret = responseStream.Read(this.buffer, 0, (int)resp.ContentLength);
					int total_read = ret;
					while (ret > 0) 
					{
						if (this.IsCancelled())
							break;

						Utility.ResetSleepTimer();
						ret = responseStream.Read(this.buffer, total_read, (int)resp.ContentLength-total_read);
						total_read += ret;
						this.SetSizeDownloaded(total_read);
					}
					// A cancelled read leaves dataStream null but still reports full progress.
					if (!this.IsCancelled())
					{
						this.dataStream = new MemoryStream(this.buffer);
					}
					else
					{
						this.SetSizeDownloaded((int)resp.ContentLength);
					}
					logger.log(Level.CONFIG, "\t returned {0} bytes", total_read);
				}
				else
				{
					// A zero-length reply leaves dataStream null.
					logger.warning("resp.ContentLength == 0");
				}

				logger.config("closing HttpWebResponse...");

				resp.Close(); //Always close the response to free the connection for new requests.
			}
			catch (Exception ex)
			{
				if (resp != null)
				{
					resp.Close();
				}
				
                req.Abort();

				if (!this.Silent && Miscellaneous.Configuration.IsAppActive)
				{
					bool doExcep = true;
					System.Type type = ex.GetType();
					// The notice depends on the exception type. Out-of-memory errors and timeouts
					// get their own notices; disposed objects, thread aborts and socket errors
					// show nothing; everything else gets the generic phone error.
					switch (type.Name)
					{
						case "OutOfMemoryException":
							Utility.NotifyOutOfMemoryException();
							doExcep = false;
							break;
						case "WebException":
							WebException wex = ex as WebException;
							if (wex != null)
							{
								if (wex.Status == WebExceptionStatus.Timeout)
								{
									Utility.NotifyTimeOutException();
									doExcep = false;
								}
							}
							break;
						case "ObjectDisposedException":
						case "ThreadAbortException":
						case "SocketException":
							doExcep = false;
							break;
					}
					if (doExcep)
					{
						Utility.PhoneException();
					}
				}

                logger.severe(ex.Message);
				this._Success = false;
			}

			logger.exiting("ProxyServerBase", "Process");
			return resp;
		}
		
		/// <summary>
		/// Reads the whole stream as text; a null stream gives an empty string.
		/// </summary>
		public string ConvertStreamToString(Stream stream, bool freeStream)
		{
			string str_ret = string.Empty;
			if (stream != null)
			{
                TextReader tr = new StreamReader(stream);
                str_ret = tr.ReadToEnd();

				tr.Close();
				if (freeStream)
					stream.Close();
			}
			return str_ret;
		}

		/// <summary>
		/// A one-character delimiter uses String.Split. Longer ones go to Regex.Split as a pattern,
		/// so they must contain no regex metacharacters to split literally. Null input returns
		/// null.
		/// </summary>
		public string [] SplitOnDelimiter(string data)
		{
			if (data != null)
			{
                if (this.delimiter.Length == 1)
                { 
                    return data.Split(this.delimiter[0]);
                }
                else
                {
                    string [] strArray = Regex.Split(data, this.delimiter);
                    return strArray;
                }
			}
			return null;
		}

		/// <summary>
		/// Reused by every ParseToken call and cleared at its start, so one instance must not parse
		/// two streams at the same time.
		/// </summary>
		StringBuilder _sb = new StringBuilder();
		/// <summary>
		/// Reads bytes one at a time, casting each to a char, until delim is matched or the stream
		/// ends; ReadByte's -1 becomes 0xFFFF and stops the loop. The delimiter is cut from the
		/// result only when it was found. If a partial match fails, matching restarts when the byte
		/// equals delim[0]. With "!@~", "ab!!@~c" returns "ab!" and leaves the stream at "c".
		/// </summary>
		public string ParseToken(Stream stream, string delim)
		{
			_sb.Length = 0;
			bool found = false;
			if (stream != null)
			{
				bool found_partial = false;
				int count = 0;
				char ch = (char)stream.ReadByte();
                while (ch != (char)0xFFFF) 
				{
					_sb.Append(ch);

                    if (found_partial == false && delim[0] == ch)
                    {
                        found_partial = true;
                        count++;
                        if (count == delim.Length)
                        {
                            found = true;
                            break;
                        }
                    }
                    else if (found_partial == true && delim[count] == ch)
                    {
                        count++;
                        if (count == delim.Length)
                        {
                            found = true;
                            break;
                        }
                    }
                    else if (found_partial == true)
                    {
                        if (delim[0] == ch)
                        {
                            count = 1;
                        }
                        else
                        {
                            found_partial = false;
                            count = 0;
                        }
                    }

					ch = (char)stream.ReadByte();
				}
			}

			if ( found )
			{
				_sb.Length -= delim.Length;
			}

			string str_ret = _sb.ToString();
            logger.log(Level.FINEST, "ParseToken = \"{0}\"", str_ret);
			return str_ret;
		}

		public string ParseToken(Stream stream)
		{
            return this.ParseToken(stream, this.delimiter);
		}

        /// <summary>
        /// Decodes imgSize bytes from buffer, starting at stream.Position, so stream must be
        /// dataStream over that buffer. On success the position moves past the image; on failure a
        /// warning is logged and null is returned.
        /// </summary>
        public Bitmap ParseImage(Stream stream, int imgSize)
		{
			Bitmap retVal = null;
			try
			{
				Stream is_tmp = new MemoryStream(this.buffer,(int)stream.Position,imgSize);

				if (is_tmp != null) 
				{
					retVal = new Bitmap(is_tmp);
					is_tmp.Close();
				}
				stream.Position += imgSize;
			}
			catch
			{
                logger.warning("ParseImage exception");
			}
			return retVal;
		}
	
        protected virtual string ConstructURL()
		{
			return Protocol + this.BaseURL + this.BasePage; 
		}
        
        /// <summary>
        /// Builds "&amp;c=&lt;command&gt;" (left out when command is null), then the authentication
        /// string, "&amp;test=y" when the test flag is 1, and always "&amp;store=y".
        /// </summary>
        protected virtual string ConstructCommonURLComponents(string command)
		{
			StringBuilder sb = new StringBuilder();

            if (command != null)
            {
                sb.Append("&c=");
                sb.Append(command);
            }

			sb.Append(Preferences.GetProxyAuthenticationString());

			if (Miscellaneous.Constants.SupportTestFlag == 1)
			{
				sb.Append("&test=y");
			}

			sb.Append("&store=y");

			return sb.ToString();
		}

		public bool SkipToStart()
		{
			return SkipToStart(this.dataStream);
		}

		/// <summary>
		/// Scans lowercased tokens until one contains "start" (returns true) or "error", or until
		/// the stream ends. On an error, and only when not Silent, the token is shown unless
		/// NoErrorMsg is set, and it is stored as LastError.
		/// </summary>
		public virtual bool SkipToStart(Stream dataStream)
		{
            logger.entering("ProxyServerBase", "SkipToStart");
			bool start = false;
			bool error = false;
			string token = string.Empty;
			if (dataStream != null)
			{
				token = ParseToken(dataStream).ToLower();
				while (!token.Equals(String.Empty))
				{
					if (this.IsStart(token))
					{
						start = true;
						break;
					}
					if (this.IsError(token))
					{
						error = true;
						break;
					}
					token = ParseToken(dataStream).ToLower();
				}
			}
			if (error && !this.Silent)
			{	
				if (!this.NoErrorMsg)
				{
					MessageBox.Show(token);
				}
                logger.warning(LastError);
				LastError = token;
			}

            logger.exiting("ProxyServerBase", "SkipToStart");
			return (start);
		}

		/// <summary>
		/// These are plain case-sensitive substring tests. SkipToStart lowercases tokens first, so
		/// a token such as "Restart" also counts as a start.
		/// </summary>
		protected bool IsStart(string str)
		{
			return str.IndexOf("start") >= 0 ;
		}

		protected bool IsError(string str)
		{
			return str.IndexOf("error") >= 0 ;
		}

		/// <summary>
		/// Expects the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss, in the invariant culture. Any
		/// other text returns DateTime.MinValue and logs a warning.
		/// </summary>
		public static DateTime ParseDateTime(string strIn)
		{
			DateTime dt = DateTime.MinValue;

			try
			{
				dt = DateTime.ParseExact(strIn, "s", System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
                logger.log(Level.WARNING, "DateTime.ParseExact({0}) failed", strIn);
			}

			return dt;
		}

		/// <summary>
		/// Splits on "T": the first part becomes strDate and the second strTime. Text without "T"
		/// yields the whole text as the date and an empty time.
		/// </summary>
		public static void ParseLocalizedDateTime(string strIn, out string strDate, out string strTime)
		{
			string[] dateTime = null;

			strDate = String.Empty;
			strTime = String.Empty;

			dateTime = Regex.Split(strIn, "T");
			if (dateTime == null)
			{
				return;
			}
			else if (dateTime.Length < 1)
			{
				return;
			}

			strDate = dateTime[0];

			if (dateTime.Length > 1)
				strTime = dateTime[1];
		}

		/// <summary>
		/// Switches to the "~" delimiter while reading and restores the previous one on every
		/// return. When str starts with the opening tag, seven tokens are read from dataStream and
		/// only the last is kept. That token must begin with the closing tag, and the text after
		/// the tag replaces str. A str without the opening tag is left unchanged and the method
		/// returns true.
		/// </summary>
		public bool ParseLBSTranslation(ref string str)
		{
			string previousDelim = this.delimiter;
			this.delimiter = "~";

			if (str.StartsWith("<lbsTranslation>"))
			{
				string token = str.Substring("<lbsTranslation>".Length);
				token = ParseToken(this.dataStream);
				token = ParseToken(this.dataStream);
				token = ParseToken(this.dataStream);
				token = ParseToken(this.dataStream);
				token = ParseToken(this.dataStream);
				token = ParseToken(this.dataStream);
				token = ParseToken(this.dataStream);

				if (!token.StartsWith("</lbsTranslation>"))
				{
					this.delimiter = previousDelim; //restore delimiter
					return false;
				}

				str = token.Substring("</lbsTranslation>".Length);
			}

			this.delimiter = previousDelim; //restore delimiter
			return true;
		}
		#endregion

		#endregion

		#region internal classes

		/// <summary>
		/// Installed through ServicePointManager.CertificatePolicy by every ProxyServerBase
		/// constructor, so it applies to all requests in the process.
		/// </summary>
		internal class AcceptAllCertificatePolicy : ICertificatePolicy
		{
			public AcceptAllCertificatePolicy()
			{}
		
			public bool CheckValidationResult(ServicePoint sPoint, 
				System.Security.Cryptography.X509Certificates.X509Certificate cert,
				WebRequest wRequest, int certProb)
			{
				// Accept only certificates without validation problems
				return certProb == 0;
			}
		}

		#endregion
	}//end class ProxyServerBase
}//end namespace RalleNix.Server
