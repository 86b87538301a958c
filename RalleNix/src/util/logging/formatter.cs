/*
 * The abstract Formatter holds six switches, all on by default, that choose which LogRecord fields
 * a formatter writes. Its constructor lets LogManager properties named after the logger and each
 * switch override them. Subclasses implement format and read the switches directly. XMLFormatter
 * writes a record as a single <log> element with one child per enabled field plus an unconditional
 * <message> child, with no separators or line break. Its failures surface as
 * FormatFailedException, the same as SimpleFormatter's.
 */
namespace RalleNix.util.logging {
    /// <summary>
    /// Base class for logging formatters
    /// </summary>
	public abstract class Formatter {

        /// <summary>
        /// Abstract method formats log record
        /// </summary>
        /// <param name="record">LogRecord to format</param>
        /// <returns>string containing formatted LogRecord</returns>
		public abstract string format(LogRecord record);

        // whether or not to include various properties
        protected bool LogDate = true;
        protected bool LogTime = true;
        protected bool LogThread = true;
        protected bool LogLevel = true;
        protected bool LogSequence = true;
        protected bool LogSource = true;

        protected string loggername = string.Empty;
        /// <summary>
        /// Each key is loggername + "/" + switch name, such as "app/LogTime" for a logger named
        /// app. An empty value keeps the default of true. Any other value sets the switch only if
        /// it equals "true" exactly, so "True" or "yes" turn it off.
        /// </summary>
        protected Formatter(string loggername)
		{
           string val = string.Empty;
            this.loggername = loggername;

            val = LogManager.getLogManager().getProperty(loggername + "/" + "LogDate");
            if (val != string.Empty)
                LogDate = val.Equals("true");

            val = LogManager.getLogManager().getProperty(loggername + "/" + "LogTime");
            if (val != string.Empty)
                LogTime = val.Equals("true");

            val = LogManager.getLogManager().getProperty(loggername + "/" + "LogThread");
            if (val != string.Empty)
                LogThread = val.Equals("true");

            val = LogManager.getLogManager().getProperty(loggername + "/" + "LogLevel");
            if (val != string.Empty)
                LogLevel = val.Equals("true");

            val = LogManager.getLogManager().getProperty(loggername + "/" + "LogSequence");
            if (val != string.Empty)
                LogSequence = val.Equals("true");

            val = LogManager.getLogManager().getProperty(loggername + "/" + "LogSource");
            if (val != string.Empty)
                LogSource = val.Equals("true");
        }

		
		/// <summary>
		/// Default hooks that return empty strings; subclasses may override them.
		/// </summary>
		public virtual string formatMessage(LogRecord record) {
			return string.Empty;
		}

		public virtual string getHead(Handler h) {
			return string.Empty;
		}

		public virtual string getTail(Handler h) {
			return string.Empty;
		}


        protected static int LastTickCount = System.Environment.TickCount;
    }

    /*
     * XML Formatter
     */
    public class XMLFormatter : Formatter {

        public XMLFormatter(string loggername) : base(loggername) { }

        /// <summary>
        /// With only the thread switch on, a record from thread 7 with text "hi" becomes
        /// &lt;log&gt;&lt;thread&gt;7&lt;/thread&gt;&lt;message&gt;hi&lt;/message&gt;&lt;/log&gt;.
        /// Date and time use the same zero-padded layout as SimpleFormatter.
        /// </summary>
        public override string format(LogRecord record)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                System.DateTime dt = System.DateTime.MinValue;

                if (LogDate || LogTime)
                    dt = new System.DateTime(record.Millis);

                sb.Append("<log>");

                if (LogDate)
                    sb.Append(string.Format("<date>{0}-{1,2:00}-{2,2:00}</date>", dt.Year, dt.Month, dt.Day));

                if (LogTime) 
                    sb.Append(string.Format("<time>{0,2:00}:{1,2:00}:{2,2:00}</time>", dt.Hour, dt.Minute, dt.Second));
                
                // Thread ID and sequence number are appended through StringBuilder.Append, so they
                // appear in their default text form.
                if (LogThread) {
                    sb.Append("<thread>");
                    sb.Append(record.ThreadID);
                    sb.Append("</thread>");
                }

                if (LogSequence)
                {
                    sb.Append("<seq>");
                    sb.Append(record.SequenceNumber);
                    sb.Append("</seq>");
                }

                if (LogLevel)
                {
                    sb.Append("<level>");
                    // Unlike SimpleFormatter, a level outside the seven named ones is written as
                    // its raw value.
                    if (record.Level == Level.CONFIG)
                        sb.Append("CNFG");
                    else if (record.Level == Level.FINE)
                        sb.Append("FINE");
                    else if (record.Level == Level.FINER)
                        sb.Append("FINR");
                    else if (record.Level == Level.FINEST)
                        sb.Append("FNST");
                    else if (record.Level == Level.INFO)
                        sb.Append("INFO");
                    else if (record.Level == Level.SEVERE)
                        sb.Append("SEVR");
                    else if (record.Level == Level.WARNING)
                        sb.Append("WARN");
                    else
                        sb.Append(record.Level);
                    sb.Append("</level>");
                }

                if (LogSource)
                {
                    if (record.SourceClassName != string.Empty)
                    {
                        sb.Append("<source>");
                        sb.Append(string.Format("{0}.{1}", record.SourceClassName, record.SourceMethodName));
                        sb.Append("</source>");
                    }
                    else
                    {
                        sb.Append("<source>");
                        sb.Append(record.LoggerName);
                        sb.Append("</source>");
                    }
                }

                // With parameters, Message is treated as a composite format string, as in
                // SimpleFormatter. Otherwise it is written unchanged.
                if (record.Parameters != null)
                {
                    sb.Append("<message>");
                    sb.Append(string.Format(record.Message, record.Parameters));
                    sb.Append("</message>");
                }
                else
                {
                    sb.Append("<message>");
                    sb.Append(record.Message);
                    sb.Append("</message>");
                }

                sb.Append("</log>");
            }
            catch
            {
                // Builds the same source text as SimpleFormatter, with a trailing space after the
                // method name, and rethrows as FormatFailedException.
                string source = string.Empty;
                if (record.SourceClassName != string.Empty)
                    source = string.Format("{0}.{1}.{2} ", record.LoggerName, record.SourceClassName, record.SourceMethodName);
                else
                    source = record.LoggerName;
                throw new FormatFailedException(source);
            }

            return sb.ToString();
        }
    }
}
