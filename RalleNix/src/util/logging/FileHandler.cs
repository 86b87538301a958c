/*
 * Writes formatted log records to a text file. All handlers opened on the same path share one
 * StreamWriter through static maps of writers and use counts. Each public constructor records its
 * settings and calls prepare, which either reuses the writer already open for that path or creates
 * the directory and file. close lowers the count and shuts the writer only when the last user
 * closes. process filters, formats and writes one line per record, passing failures to reportError
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalleNix.util.logging
{
	public class FileHandler : StreamHandler
	{
		protected TextWriter writer;

		protected string filename = string.Empty;

		/// <summary>
		/// Only used when the file is first opened for a path; a handler that joins an existing
		/// writer ignores its own setting.
		/// </summary>
		protected bool append;
			
		protected int limit;

		protected int count = 1;
		
		/// <summary>
		/// Keyed by the exact path string, so two spellings of one file get separate writers.
		/// </summary>
		protected static Dictionary<string, TextWriter> writers = new Dictionary<string, TextWriter>();

		/// <summary>
		/// Number of open handlers using each shared writer, keyed like writers.
		/// </summary>
		private static Dictionary<string, int> users = new Dictionary<string, int>();

		#region Constructors
		/// <summary>
		/// Leaves writer null, so process reports a write failure for every record until a writer
		/// is assigned.
		/// </summary>
		protected FileHandler()
		{}

		public FileHandler(string pattern)
		{
			filename = pattern;
			prepare();
		}

		public FileHandler(string pattern, bool append)
		{
			this.append = append;
			filename = pattern;
			prepare();
		}

		public FileHandler(string pattern, int limit, int count)
		{
			this.limit = limit;
			this.count = count;
			filename = pattern;
			prepare();
		}

		public FileHandler(string pattern, int limit, int count, bool append)
		{
			this.append = append;
			this.limit = limit;
			this.count = count;
			filename = pattern;
			prepare();
		}
		#endregion // End of Constructors.

		public override void close()
		{
			if(writer != null)
			{
				int remaining = 0;
				// If the path is missing from users, remaining stays 0 and the writer is closed
				// and unmapped at once.
				if(users.TryGetValue(filename, out remaining))
				{
					remaining--;
					users[filename] = remaining;
				}
				if(remaining <= 0)
				{
					writer.Close();
					writers.Remove(filename);
					users.Remove(filename);
				}
				// Cleared even while other handlers still use the shared writer, so only this
				// handler stops writing.
				writer = null;
			}
		}

		public override void flush()
		{
			if(writer != null)
			{
				// AutoFlush is off, so lines stay buffered until flush or close runs.
				writer.Flush();
			}
		}

		protected void prepare()
		{
			if(writers.ContainsKey(filename))
			{
				writer = writers[filename];
				int current = 0;
				users.TryGetValue(filename, out current);
				// Counts this handler as one more user. Example: a third handler on the path
				// raises the count from 2 to 3, so after two closes the file is still open.
				users[filename] = current + 1;
				return;
			}
				
			try
			{
				//opening file stream for file logging
				int index = filename.LastIndexOfAny(new char[] { '\\', '/' });
				// A path with no directory part is opened relative to the working directory.
				string dirName = index > 0 ? filename.Substring(0, index) : string.Empty;
				// Example: "logs/app.txt" gives "logs". A name with no slash, or whose only slash
				// is at index 0, gives an empty string and skips directory creation.
				if (dirName.Length > 0 && !Directory.Exists(dirName))
				{
					Directory.CreateDirectory(dirName);
				}

				StreamWriter stream = new StreamWriter(filename, append);
				writers[filename] = stream;
				users[filename] = 1;
				// Passes the underlying stream to the base class through setOutputStream.
				setOutputStream(stream.BaseStream);
				stream.AutoFlush = false;
				
				writer = stream;
			}
			catch(Exception exc)
			{
				// On failure writer stays null and nothing is mapped, so a later handler for the
				// same path tries to open it again.
				errmgr.error(string.Empty, exc, ErrorManager.GENERIC_FAILURE);
			}
		}

		protected override void process(LogRecord record)
		{
			string msg = string.Empty;
			try
			{
				bool doLog = true;
				if(filter != null)
					doLog = filter.isLoggable(record);

				if(doLog == true)
				{
					msg = formatter.format(record);
					if(writer == null)
						throw new NullWriterException();

					// An empty formatted message writes no line at all.
					if(msg != string.Empty)
						writer.WriteLine(msg);
				}
			}
			catch(FormatFailedException _fe)
			{
				reportError(msg, _fe, ErrorManager.FORMAT_FAILURE);
			}
			catch(NullWriterException _writeException)
			{
				reportError(msg, _writeException, ErrorManager.WRITE_FAILURE);
			}
			catch(Exception _e)
			{
				// Any other exception from the filter, formatter or writer is reported as a write
				// failure, carrying whatever message was formatted so far.
				reportError(msg, _e, ErrorManager.WRITE_FAILURE);
			}
		}
	}
}
