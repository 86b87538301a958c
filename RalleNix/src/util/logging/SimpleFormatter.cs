/*
 * Formats a LogRecord as one line of space-separated fields. Each field is written only when the
 * matching flag read by the Formatter base constructor is set, in this order: date, time, thread
 * ID, sequence number, four-letter level code, source, then the message. No line terminator is
 * added. Any exception during formatting is rethrown as FormatFailedException, which
 * StreamHandler.process reports to its ErrorManager as a format failure.
 */
namespace RalleNix.util.logging
{

    /// <summary>
    /// Simple formatter used to output console logging
    /// </summary>
    public class SimpleFormatter : Formatter
    {

        /// <summary>
        /// Constructor creates a new simple formatter, registers itself with the 
        /// loggername that is passed in, then searches the registered loggername entries
        /// for any special entries like LogDate, logTime, etc. that if found will configure
        /// itself properly
        /// </summary>
        /// <param name="loggername"></param>
        public SimpleFormatter(string loggername) : base(loggername) { }



        /// <summary>
        /// Formats the record as a single line of text.
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public override string format(LogRecord record)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                // dt is only filled in when the date or the time will be written.
                System.DateTime dt = System.DateTime.MinValue;
                if (LogDate || LogTime)
                    dt = new System.DateTime(record.Millis);

                // Month and day are zero-padded to two digits, so month 3 prints as 03.
                if (LogDate)
                    sb.Append(string.Format("{0}-{1,2:00}-{2,2:00}", dt.Year, dt.Month, dt.Day));

                if (LogTime)
                {
                    // A space is added only after an earlier field, so the line never starts with
                    // one; every later field repeats this check.
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append(string.Format("{0,2:00}:{1,2:00}:{2,2:00}", dt.Hour, dt.Minute, dt.Second));
                }

                if (LogThread)
                {
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append(string.Format("TID:{0}", record.ThreadID));
                }

                if (LogSequence)
                {
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append(string.Format("SEQ:{0}", record.SequenceNumber));
                }

                if (LogLevel)
                {
                    if (sb.Length > 0)
                        sb.Append(" ");
                    // Each of the seven named levels maps to a fixed four-letter code. A level
                    // matching none of them writes nothing after the separator.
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
                }

                if (LogSource)
                { 
                    if (sb.Length > 0)
                        sb.Append(" ");
                    // Writes Class.Method when a source class is recorded, otherwise the logger
                    // name.
                    if (record.SourceClassName != string.Empty)
                    {
                        sb.Append(string.Format("{0}.{1}", record.SourceClassName, record.SourceMethodName));
                    }
                    else
                    {
                        sb.Append(record.LoggerName);
                    }
                }

                // With parameters, Message is a composite format string; "{0} of {1}" with 3 and 5
                // yields "3 of 5". A malformed format ends up in the catch below.
                if (record.Parameters != null)
                {
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append(string.Format(record.Message, record.Parameters));
                }
                else
                {
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append(record.Message);
                }
            }
            catch
            {
                // The exception text is "logger.class.method " with a trailing space, or just the
                // logger name. The caught exception itself is not passed on.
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
