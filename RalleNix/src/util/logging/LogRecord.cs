/*
 * Holds one log entry: its level, message, logger name, optional parameters, source class and
 * method, and thread, plus a sequence number and a timestamp. The constructor fills in the
 * timestamp, sequence number and thread id. Every field is exposed as a read/write property, so
 * callers can overwrite them afterwards.
 */
using System;
using System.IO;
using System.Threading;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

#pragma warning disable 0169, 1591

namespace RalleNix.util.logging
{
    public class LogRecord : ISerializable
    {
        private string message = string.Empty;
        private int level;
        private string name = string.Empty;
        private object[] parameters;
        private int sequence;
        /// <summary>
        /// Holds DateTime.Now.Ticks, counted in 100-nanosecond units, not milliseconds.
        /// </summary>
        private long millis;

        private string classname = string.Empty;
        private string methodname = string.Empty;
        private int threadid;
        /// <summary>
        /// Counter shared by all records. Each constructor takes its current value and then
        /// increments it, so the first record gets 0.
        /// </summary>
        private static int NextSequenceNumber;


        public LogRecord(int level, string msg)
        {
            this.level = level;
            this.message = msg;

            // Example: one millisecond between two records is a difference of 10,000 in this
            // value.
            this.millis = DateTime.Now.Ticks;
            this.sequence = NextSequenceNumber++;
            // The id is that of the thread that constructs the record, which need not be the
            // thread that later formats or writes it.
            this.threadid = Thread.CurrentThread.ManagedThreadId;
        }

        public int Level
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

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }

        public string LoggerName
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

        public object[] Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        public int SequenceNumber
        {
            get
            {
                return sequence;
            }
            set
            {
                sequence = value;
            }
        }

        /// <summary>
        /// Holds ticks as set by the constructor; a value assigned here replaces that timestamp.
        /// </summary>
        public long Millis
        {
            get
            {
                return millis;
            }
            set
            {
                millis = value;
            }
        }

        public string SourceClassName
        {
            get
            {
                return classname;
            }
            set
            {
                classname = value;
            }
        }

        public string SourceMethodName
        {
            get
            {
                return methodname;
            }
            set
            {
                methodname = value;
            }
        }

        public int ThreadID
        {
            get
            {
                return threadid;
            }
            set
            {
                threadid = value;
            }
        }

        public bool Serialize(BinaryWriter writer)
        {
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            return false;
        }
    }
}
