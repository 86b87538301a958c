/*
 * A logger with named levels and pluggable handlers, configured from LogManager properties keyed
 * by the logger's name. Construction registers the logger and reads name/Level. Unless that yields
 * OFF, it builds one handler from name/Handler, or the manager default, and a filter from
 * name/Filter. Each logging call compares its level with the threshold, wraps the message in a
 * LogRecord, lets the filter veto it, then passes it to every handler in the order added. A lazily
 * created global logger and a memory trace helper built on it serve code with no logger of its
 * own.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.Reflection;

using RalleNix.Miscellaneous;

namespace RalleNix.util.logging
{
    public class Logger
    {
        /// <summary>
        /// The level used by entering and exiting; they log only when it passes isLoggable.
        /// </summary>
        private int plevel = Level.FINE;
        /// <summary>
        /// The threshold. It stays OFF unless the configured level string names another level.
        /// </summary>
        private int level = Level.OFF;
        private Filter filter = null;
        private string name = "";
        private Logger parent = null;

        private List<Handler> handlers = new List<Handler>();

        /// <summary>
        /// Created on first read of global; its constructor registers it with LogManager and
        /// configures it from the global properties.
        /// </summary>
        private static Logger _global = null;
        public static Logger global
        {
            get
            {
                if (_global == null)
                {
                    _global = new Logger("global");
                }
                return _global;
            }
        }

        /// <summary>
        /// Returns whatever LogManager holds for this name, rather than constructing a logger here.
        /// </summary>
        public static Logger getLogger(string name)
        {
            return LogManager.getLogManager().getLogger(name);
        }

        public Logger(string name)
        {
            this.name = name;

            // Registration happens before configuration, so the manager holds this logger even if
            // reading its handler settings throws InvalidHandlerException.
            LogManager.getLogManager().addLogger(this);

            string strlevel = LogManager.getLogManager().getProperty(name + "/Level");
            setLevel(strlevel);
            if (level != Level.OFF)
            {
                //only add a handler if level indicates logging 
                string strhandler = LogManager.getLogManager().getProperty(name + "/Handler");
                // An empty Handler property falls back to the manager's defaultHandler name.
                if (strhandler.Equals(String.Empty))
                {
                    strhandler = LogManager.getLogManager().defaultHandler;
                }
                handlers.Add(configHandler(strhandler));
                filter = configFilter(name);
            }
        }

        protected void setLevel(string loglevel)
        {
            // Matches exact lowercase names only. Info, an empty string, null or any unknown value
            // all give OFF.
            switch (loglevel)
            {
                case "all":
                    level = Level.ALL;
                    break;
                case "severe":
                    level = Level.SEVERE;
                    break;
                case "warning":
                    level = Level.WARNING;
                    break;
                case "config":
                    level = Level.CONFIG;
                    break;
                case "info":
                    level = Level.INFO;
                    break;
                case "fine":
                    level = Level.FINE;
                    break;
                case "finer":
                    level = Level.FINER;
                    break;
                case "finest":
                    level = Level.FINEST;
                    break;
                default:
                    level = Level.OFF;
                    break;
            }
        }

        /// <summary>
        /// Returns 0 for an empty string and for any text Int32.Parse rejects, such as 12x, because
        /// the exception is swallowed; 42 gives 42.
        /// </summary>
        public int toint(string s)
        {
            int i = 0;
            try
            {
                if (!s.Equals(String.Empty))
                {
                    i = Int32.Parse(s);
                }
            }
            catch
            { };

            return i;
        }

        /// <summary>
        /// A message passes when its level value is at or above the threshold, so this filters
        /// correctly only while the level constants rise with severity.
        /// </summary>
        public bool isLoggable(int level)
        {
            if (level >= this.level)
                return true;
            else
                return false;
        }


        public void addHandler(Handler handler)
        {
            handlers.Add(handler);
        }

        /// <summary>
        /// Returns a new array, so changing it does not alter this logger's list; the Handler
        /// objects themselves are shared.
        /// </summary>
        public Handler[] getHandlers()
        {
            Handler[] h = new Handler[handlers.Count];

            for (int i = 0; i < handlers.Count; i++)
            {
                h[i] = handlers[i];
            }

            return h;
        }

        /// <summary>
        /// Type file, http or udp selects the handler. An empty Type also gives a file handler, and
        /// any other value throws InvalidHandlerException.
        /// </summary>
        private Handler configHandler(string handlername)
        {
            Handler h = null;

            string strtype = LogManager.getLogManager().getProperty(handlername + "/Type");
            string strsync = LogManager.getLogManager().getProperty(handlername + "/Sync");
            string strfilter = LogManager.getLogManager().getProperty(handlername + "/Filter");
            string strformatter = LogManager.getLogManager().getProperty(handlername + "/Formatter");
            if (!strtype.Equals(String.Empty))
            {
                switch(strtype)
                
                {
                    case "file":
                        h = configFileHandler(handlername);
                        break;
                    case "http":
                        h = configHttpHandler(handlername);
                        break;

                    case "udp":
                        h = configUdpHandler(handlername);
                        break;
                    default:
                        throw new InvalidHandlerException(strtype);
                 }
            }
            else
            {
                h = configFileHandler(handlername);
            }
            

            // An empty Formatter property uses the manager's defaultFormatter name.
            if (strformatter.Equals(String.Empty))
                strformatter = LogManager.getLogManager().defaultFormatter;

            // Synchronous is true only for the exact string true; True or yes leave it false.
            h.Synchronous = strsync.Equals("true");
            h.Formatter = configFormatter(strformatter);
            // The handler's Filter property value is itself used as a name, and configFilter reads
            // that name plus /Filter to find the type.
            h.Filter = configFilter(strfilter);
            
            return h;
        }

        /// <summary>
        /// Builds the log path by concatenation: with StorageCard "true" and Path "\logs\a.log" the
        /// file is "\Storage Card\logs\a.log"; with neither it is "\Temp\dranerel.log".
        /// </summary>
        private Handler configFileHandler(string handlername)
        {
            string path = string.Empty;

            string strpath = LogManager.getLogManager().getProperty(handlername + "/Path");
            string strstoragecard = LogManager.getLogManager().getProperty(handlername + "/StorageCard");
            string strappend = LogManager.getLogManager().getProperty(handlername + "/Append");
            // Limit and Count go through toint, so missing or bad values become 0; Append is true
            // only for exactly true.
            string strlimit= LogManager.getLogManager().getProperty(handlername + "/Limit");
            string strcount = LogManager.getLogManager().getProperty(handlername + "/Count");
            
            bool bsd = strstoragecard.Equals("true");
            
            if (bsd)
            {
                path = "\\Storage Card";
            }

            if (strpath != String.Empty)
            {
                path += strpath;
            }
            else
            {
                path += "\\Temp\\dranerel.log";
            }

            return new FileHandler(path, toint(strlimit), toint(strcount), strappend.Equals("true"));
        }

        private Handler configHttpHandler(string handlername)
        {
            string url = LogManager.getLogManager().getProperty(handlername + "/Url");

            return new HttpHandler(url);
        }

        private Handler configUdpHandler(string handlername)
        {
            string address = LogManager.getLogManager().getProperty(handlername + "/Address");
            int port = toint(LogManager.getLogManager().getProperty(handlername + "/Port"));

			// A missing or unparseable Port reads as 0 through toint and becomes 8080.
			if (port == 0)
			{
				port = 8080;
			}
            return new UdpHandler(address, port);
        }

        private Formatter configFormatter(string formattername)
        {
            Formatter f = null;

            // simple or xml choose the formatter and empty falls back to simple, while anything
            // else throws InvalidFormatException. The logger's own name is passed to the
            // formatter.
            string strtype = LogManager.getLogManager().getProperty(formattername + "/Type");
            if (!strtype.Equals(String.Empty))
            {
                switch (strtype)
                {
                    case "simple":
                        f = new SimpleFormatter(name);
                        break;
                    case "xml":
                        f = new XMLFormatter(name);
                        break;
                    default:
                        throw new InvalidFormatException(strtype);
                }
            }
            else
            {
                f = new SimpleFormatter(name);
            }

            
            return f;
        }

        private Filter configFilter(string objname)
        {
            Filter f = null;

            // The property holds a full type name created by reflection. A type that cannot be
            // created, or is not a Filter, leaves the filter null, so nothing is vetoed.
            string strtype = LogManager.getLogManager().getProperty(objname + "/Filter");
            if (!strtype.Equals(String.Empty))
            {
                object o = CreateObject(strtype);
                if (o != null)
                {
                    f = (o as Filter);
                }
            }

            return f;
        }

        private object CreateObject(string type_string)
        {
            object obj = null;
            char[] seps = new char[] {'.'};
            // The text before the first dot is taken as the assembly name: a.b.MyFilter loads
            // assembly a and asks it for type a.b.MyFilter. A name with no dot returns null at
            // once.
            string[] type_split = type_string.Split(seps);
            if (type_split.GetUpperBound(0) > 0)
            {
                try
                {
                    Assembly assemb = Assembly.Load(type_split[0]);
                    if (assemb != null)
                    {
                        Type t = assemb.GetType(type_string);
                        // If GetType returns null or construction fails, the exception is
                        // swallowed and null is returned.
                        obj = Activator.CreateInstance(t);
                    }
                }
                catch
                { }
            }
            return obj;
        }

        private void handleLog(LogRecord log)
        {
            bool bLog = true;
            // A filter, when present, can drop the record before any handler sees it; with no
            // filter every record goes through.
            if (this.filter != null)
            {
                bLog = this.filter.isLoggable(log);
            }
            if (!bLog)
            {
                log = null;
                return;
            }

            // Handlers publish in the order they were added, so the configured handler comes
            // before any added by addHandler.
            for (int i = 0; i < handlers.Count; i++)
            {
                handlers[i].publish(log);
            }
        }

        //accessors
        public Filter Filter
        {
            get 
            { 
                return filter; 
            }
            set 
            { 
                filter = value;
            }
        }

        /// <summary>
        /// Setting LogLevel changes the threshold at once but adds no handler. A logger built with
        /// level OFF has none, so raising its level alone publishes nothing unless addHandler is
        /// also called.
        /// </summary>
        public int LogLevel
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public Logger Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        #region Loggers
        /// <summary>
        /// Logs at CONFIG loglevel
        /// </summary>
        /// <param name="msg"></param>
        public void config(string msg)
        {
            // Each level method checks isLoggable before calling log, which checks again; the
            // early test skips the call when the level is filtered out.
            if (!isLoggable(Level.CONFIG))
                return;

            log(Level.CONFIG, msg);
        }

        /// <summary>
        /// Logs at FINE loglevel
        /// </summary>
        /// <param name="msg"></param>
        public void fine(string msg)
        {
            if (!isLoggable(Level.FINE))
                return;

            log(Level.FINE, msg);
        }

        /// <summary>
        /// Logs at FINER loglevel
        /// </summary>
        /// <param name="msg"></param>
        public void finer(string msg)
        {
            if (!isLoggable(Level.FINER))
                return;

            log(Level.FINER, msg);
        }

        /// <summary>
        /// Logs at FINEST loglevel
        /// </summary>
        /// <param name="msg"></param>
        public void finest(string msg)
        {
            if (!isLoggable(Level.FINEST))
                return;

            log(Level.FINEST, msg);
        }

        /// <summary>
        /// Logs at INFO loglevel
        /// </summary>
        /// <param name="msg"></param>
        public void info(string msg)
        {
            if (!isLoggable(Level.INFO))
                return;

            log(Level.INFO, msg);
        }

        /// <summary>
        /// Logs at SEVERE loglevel
        /// </summary>
        /// <param name="msg"></param>
        public void severe(string msg)
        {
            if (!isLoggable(Level.SEVERE))
                return;

            log(Level.SEVERE, msg);
        }

        /// <summary>
        /// Logs at WARNING loglevel
        /// </summary>
        /// <param name="msg"></param>
        public void warning(string msg)
        {
            if (!isLoggable(Level.WARNING))
                return;

            log(Level.WARNING, msg);
        }
        #endregion


        #region log
        /// <summary>
        /// Generic logging function
        /// </summary>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        public void log(int level, string msg)
        {
            if (!isLoggable(level))
                return;

            LogRecord log = new LogRecord(level, msg);
            // The record carries this logger's name alongside the level and message.
            log.LoggerName = name;

            handleLog(log);
        }

        /// <summary>
        /// Generic logging function with
        /// parameters
        /// </summary>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        /// <param name="param1"></param>
        public void log(int level, string msg, params object[] param1)
        {
            if (!isLoggable(level))
                return;

            LogRecord log = new LogRecord(level, msg);
            log.LoggerName = name;
            // The arguments are stored on the record as given, not merged into msg here.
            log.Parameters = param1;

            handleLog(log);
        }

        /// <summary>
        /// Context logging
        /// </summary>
        /// <param name="level"></param>
        /// <param name="sourceClass"></param>
        /// <param name="sourceMethod"></param>
        /// <param name="msg"></param>
        public void logp(int level, string sourceClass, string sourceMethod, string msg)
        {
            // Adds the class and method names to the record; otherwise it follows the same path as
            // log.
            if (!isLoggable(level))
                return;

            LogRecord log = new LogRecord(level, msg);
            log.LoggerName = name;
            log.SourceClassName = sourceClass;
            log.SourceMethodName = sourceMethod;

            handleLog(log);

        }

        /// <summary>
        /// Context logging with params
        /// </summary>
        /// <param name="level"></param>
        /// <param name="sourceClass"></param>
        /// <param name="sourceMethod"></param>
        /// <param name="msg"></param>
        /// <param name="param1"></param>
        public void logp(int level, string sourceClass, string sourceMethod, string msg, params object[] param1)
        {
            if (!isLoggable(level))
                return;

            LogRecord log = new LogRecord(level, msg);
            log.LoggerName = name;
            log.SourceClassName = sourceClass;
            log.SourceMethodName = sourceMethod;
            log.Parameters = param1;

            handleLog(log);
        }
        #endregion

        /// <summary>
        /// Logs an event at FINE level before
        /// a method call
        /// </summary>
        /// <param name="sourceClass"></param>
        /// <param name="sourceMethod"></param>
        public void entering(string sourceClass, string sourceMethod)
        {
            if (!isLoggable(plevel))
                return;

            logp(plevel, sourceClass, sourceMethod, "entering");
        }

        /// <summary>
        /// Logs an event at FINE level before
        /// a method call
        /// </summary>
        /// <param name="sourceClass"></param>
        /// <param name="sourceMethod"></param>
        /// <param name="param1"></param>
        public void entering(string sourceClass, string sourceMethod, params object[] param1)
        {
            if (!isLoggable(plevel))
                return;

            // The params array is passed on unchanged as the record's parameters.
            logp(plevel, sourceClass, sourceMethod, "entering({0})", param1);
        }

        /// <summary>
        /// Logs an event at FINE level directly before
        /// a return of a method
        /// </summary>
        /// <param name="sourceClass"></param>
        /// <param name="sourceMethod"></param>
        public void exiting(string sourceClass, string sourceMethod)
        {
            if (!isLoggable(plevel))
                return;

            logp(plevel, sourceClass, sourceMethod, "exiting");
        }

        /// <summary>
        /// Logs an event at FINE level directly before
        /// a return of a method
        /// </summary>
        /// <param name="sourceClass"></param>
        /// <param name="sourceMethod"></param>
        /// <param name="result"></param>
        public void exiting(string sourceClass, string sourceMethod, object result)
        {
            if (!isLoggable(plevel))
                return;

            // The single result becomes a one-element parameter array for the {0} in the message.
            logp(plevel, sourceClass, sourceMethod, "exiting return={0}", result);
        }

        /// <summary>
        /// Zero means no reading yet; the first TraceMemory call stores its reading in both.
        /// </summary>
        private static int StartAvailablePhysical = 0;
        private static int LastAvailablePhysical = 0;

        public static void TraceMemory(string label)
        {
            // An empty label logs nothing extra; the memory lines are written either way.
            if (label != string.Empty)
                global.finer(label);

            TraceMemory();
        }

        public static void TraceMemory()
        {
            MemoryStatus memStatus = Utility.GlobalMemoryStatus();

            // Every line goes through the global logger at FINER, so it appears only when the
            // global threshold lets FINER through.
            global.log(Level.FINER, "MEMORY -- MemoryLoad = {0}", memStatus.MemoryLoad);
            global.log(Level.FINER, "MEMORY -- TotalPhysical = {0}", memStatus.TotalPhysical);
            global.log(Level.FINER, "MEMORY -- AvailablePhysical = {0}", memStatus.AvailablePhysical);
            global.log(Level.FINER, "MEMORY -- TotalVirtual = {0}", memStatus.TotalVirtual);
            global.log(Level.FINER, "MEMORY -- AvailableVirtual = {0}", memStatus.AvailableVirtual);

            if (StartAvailablePhysical == 0)
                StartAvailablePhysical = memStatus.AvailablePhysical;

            if (LastAvailablePhysical == 0)
                LastAvailablePhysical = memStatus.AvailablePhysical;

            // Example: readings of 10000, then 9000, then 9500 give delta start 0, -1000 and -500,
            // and delta last 0, -1000 and 500.
            global.log(Level.FINER, "MEMORY -- delta start = {0}", (memStatus.AvailablePhysical - StartAvailablePhysical));
            global.log(Level.FINER, "MEMORY -- delta last  = {0}", (memStatus.AvailablePhysical - LastAvailablePhysical));

            // Stored after logging, so the next call's delta last measures the change since this
            // call.
            LastAvailablePhysical = memStatus.AvailablePhysical;
        }
    }

}
