namespace RalleNix.util.logging {
	using System;
	using System.Threading;
	using System.IO;
	using System.Collections;

    /// <summary>
    /// Base class for all logging Handlers.
    /// </summary>
	public abstract class Handler {

        public bool Synchronous
        {
            get {  return synchronous; }
            set {  synchronous = value; }
        }

		/// <summary>
        /// Gets or sets the ErrorManager for this handler.  ErrorManager that will be used to report Handler failure.
        /// </summary>
        public ErrorManager ErrorManager
        {
            get { return errmgr; }
            // Setting null disables error reporting through reportError.
            set {
                if (errmgr != null)
                    errmgr = null;

                errmgr = value; 
            }
        }
		
        /// <summary>
        /// Gets or set the Filter object that is used to suppress subsequent logging.
        /// </summary>
        public Filter Filter
        {
            get { return filter; }
            set {  filter = value; }
        }
		
        /// <summary>
        /// Gets or sets the formatter used to format the outputted LogRecords
        /// </summary>
        public Formatter Formatter
        {
            get { return formatter; }
            set { formatter = value; }
        }

        /// <summary>
        /// Gets or sets the logging level.  All records having higher or equal logging values than this record will be logged.
        /// </summary>
        public int LogLevel
        {
            get { return level; }
            set { level = value; }
        }

        // Global list of all handlers - used to just "Close" all handlers when the log stops
        private static System.Collections.Generic.List<Handler> allHandlers = new System.Collections.Generic.List<Handler>();


        // List of all the outstanding LogRequests that need to processed
        private static System.Collections.Generic.List<LogRequest> logrequests = new System.Collections.Generic.List<LogRequest>();

        // Critical section objects used to lock access when
        //      - Adding / Removing requests in the queue
        //      - Calling the actual publish routine for each handler
        protected static object csReq = new object();
        /// <summary>
        /// csReq guards only the queue. csPub serialises every process() call, so synchronous and
        /// background writes never interleave.
        /// </summary>
        protected static object csPub = new object();


        // Busy flag - used ONLY to optimize - no need to raise the event if no handler is waiting to process
        protected static bool Busy = false;

        // Log thread that singlehandedly outputs ALL logging
        protected static System.Threading.Thread logThread = null;

        // Event that the log thread sits on and waits until signaled to start processing requests.
        protected static System.Threading.AutoResetEvent publishEvent = null;

        // Event that logThread signals once it has finished
        protected static System.Threading.AutoResetEvent shutdownEvent = null;



        // Internal state - the filter, format and error manager for this handler
        protected Formatter formatter;
        protected Filter filter;
        protected int level = Level.ALL;
        protected bool synchronous = false;
        protected ErrorManager errmgr = new ErrorManager();

		protected Handler() {
            // Every handler is registered so the log thread can close it on exit. After that, the
            // list is cleared.
            allHandlers.Add(this);
		}

        protected void reportError(string msg, Exception ex, int code)
        {
            if (errmgr != null)
                errmgr.error(msg, ex, code);
        }

        /// <summary>
        /// Closes this handler
        /// </summary>
        public abstract void close();

        /// <summary>
        /// Flushes contents and pending logging objects to their destinations.
        /// </summary>
        public abstract void flush();

        /// <summary>
        /// Publishes a LogRecord to this specific Handler.
        /// </summary>
        /// <param name="record">record LogRecord to be published</param>
        public abstract void publish(LogRecord record);

        /// <summary>
        /// Handles the actual logging of the data.
        /// </summary>
        /// <param name="record"></param>
        protected abstract void process(LogRecord record);

        /// <summary>
        /// Static routine that handles the actual logging
        /// </summary>
        protected static void log_proc()
        {
            try
            {
                // Loop until asked to shut down.
                while (true)
                {
                    // Start() creates the thread and publishEvent.
                    // Stop() signals the publish event, and waits for the thread to finish.
                    // The thread terminates after signaling shutdown.
                    publishEvent.WaitOne();

                    // Mark busy so pushes don't signal the event needlessly
                    Busy = true;

                    // process all events in queue
                    for (LogRequest req = pop_request(); req != null; req = pop_request())
                    {
                        // make the actual publish function thread safe
                        lock (csPub)
                        {
                            // A single thread drains the queue first in, first out across all
                            // handlers, so records keep push order.
                            req.handler.process(req.record);
                        }
                    }

                    // if asked to shut down, exit loop.  we are done
                    if (shutdownEvent != null)
                        break;

                    // Ready for push() to kick off the publish event after the last pop() has cleared the queue.
                    Busy = false;
                }
            }
            
            // The thread itself is never Abort()-ed except in an emergency.  Absolute last resort.
            catch (ThreadAbortException) {}

            // Anything unexpected happens then the thread will exit
            catch (System.Exception) {}

            finally
            {
                // close all known handlers
                foreach (Handler h in allHandlers)
                    h.close();
                // The finally block runs on every exit path, so Stop is released even after an
                // unexpected exception.
                allHandlers.Clear();
                
                // always tell Stop that we are done, this always happens unless we have to Abort()
                if (shutdownEvent != null)
                    shutdownEvent.Set();
            }
        }

        /// <summary>
        /// Pushes a LogRequest on the Queue and signals that there is another request
        /// </summary>
        /// <param name="req"></param>
        protected static void push_request(LogRequest req)
        {
            lock (csReq)
            {
                logrequests.Add(req);
            }

            // The Busy flag is used so we don't signal the event excessively
            // when the other thread is already in running mode processing all
            // requests.
            if (!Busy)
            {
                // Before Start, publishEvent is null and requests only accumulate. They are
                // written once the thread runs and is signalled.
                if (publishEvent != null)
                    publishEvent.Set();
            }
        }

        /// <summary>
        /// Pops the first request from the queue
        /// </summary>
        /// <returns>LogRequest object that needs to be processed</returns>
        protected static LogRequest pop_request()
        {
            LogRequest req = null;
            lock (csReq)
            {
                if (logrequests.Count > 0)
                {
                    req = logrequests[0];
                    logrequests.RemoveAt(0);
                }
            }
            return req;
        }

        /// <summary>
        /// Determines whether or not a LogRecord passes for consideration
        /// </summary>
        /// <param name="record">LogRecord to verify</param>
        /// <returns>True if LogRecord meets evaluation criteria in respect to logging level settings.</returns>
        public bool isLoggable(LogRecord record)
        {
            // The comparison is inclusive: a record at exactly the handler's level is loggable.
            return record.Level >= level;
        }

        /// <summary>
        /// Starts up the logging thread if not already started.
        /// </summary>
        public static void Start()
        {
            // Starting a second time is a no-op while logThread is set; Stop never clears it, so
            // the thread cannot be restarted.
            if (logThread == null)
            {
                publishEvent = new AutoResetEvent(false);
                logThread = new Thread(new ThreadStart(log_proc));
                logThread.Start();
            }

        }

        /// <summary>
        /// Instructs the logging thread to close all logging and then kills the thread.
        /// </summary>
        public static void Stop()
        {
            if (logThread != null)
            {
                // This event must exist before publishEvent is set, because the thread tests it to
                // decide whether to exit.
                shutdownEvent = new AutoResetEvent(false);
                
                if (publishEvent != null)
                    publishEvent.Set();
                
                // Blocks until the log thread has drained the queue and closed all handlers.
                logThread.Join();
            }
        }
    }

    /*
     * A utility class that publishes LogRecord to an OutputStream.
     */

    /// <summary>
    /// Base(default) logging handler.  Logs to an output stream via provided logging formatter.  This is the default console logger.
    /// </summary>
    public class StreamHandler : Handler {

        // The abstract stream that actually does the logging for this handler
		protected Stream outstream = null;

		public StreamHandler() {}

		public StreamHandler(Stream outstream, Formatter formatter) {
            this.outstream = outstream;
			this.formatter = formatter;
		}

		public override void close() {
			flush();
            if (outstream != null)
                outstream.Close();
		}

		public override void flush() {

            if (outstream != null)
                outstream.Flush();
		}

		public override void publish(LogRecord record)
        {
			bool okay = true;
			if (formatter == null) {
				// A missing formatter is reported and the record is dropped.
				reportError(string.Empty, new NullFormatterException(), ErrorManager.FORMAT_FAILURE);
				okay = false;
			}

			if (okay)
            {
                // Synchronous handlers write on the caller's thread but still take csPub, so they
                // never overlap the background thread.
                if (synchronous == true)
                {
                    lock (csPub)
                        process(record);
                }
                else
                {
                    Handler.push_request(new LogRequest(this, record));
                }
			}
		}


		/// <summary>
		/// The previous stream is flushed and closed before it is replaced, so this handler owns
		/// the streams it is given.
		/// </summary>
		protected void setOutputStream(Stream newstream) {
            if (outstream != null)
            {
                outstream.Flush();
                outstream.Close();
                outstream = null;
            }

            outstream = newstream;
		}


		protected override void process(LogRecord record)
        {
            string msg = string.Empty;

            try
            {
                bool ok = true;

                if (filter != null)
                    ok = filter.isLoggable(record);

                if (ok)
                {
                    // Formatting happens before the stream check, so a format failure is reported
                    // even when there is no stream.
                    msg = formatter.format(record);
                    if (outstream == null)
                        throw new NullStreamException();

                    if (msg != string.Empty)
                    {
                        // ASCII encoding turns any non-ASCII character into '?'.
                        System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                        byte[] bytes = ascii.GetBytes(msg);
                        outstream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (RalleNix.util.logging.FormatFailedException fEx)
            {
                // msg is still empty here, because format threw before assigning it.
                reportError(msg, fEx, RalleNix.util.logging.ErrorManager.FORMAT_FAILURE);
            }
            catch (RalleNix.util.logging.NullStreamException nEx)
            {
                reportError(msg, nEx, RalleNix.util.logging.ErrorManager.WRITE_FAILURE);
            }
            catch (Exception ex)
            {
                reportError(msg, ex, RalleNix.util.logging.ErrorManager.WRITE_FAILURE);
            }
		}
	}
}
