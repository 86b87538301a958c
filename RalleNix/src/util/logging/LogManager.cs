/*
 * Reads logging settings from logging.xml and hands out loggers through a single LogManager. The
 * first getLogManager call builds the instance, and its constructor loads the file. Each top-level
 * element's attributes become a LogProperties set keyed by its Name, and elements marked Default
 * name the default formatter and handler. getLogger and getProperty then answer from those sets.
 * Handlers catch FormatFailedException to report a format failure.
 */
using System;
using System.Windows.Forms;

namespace RalleNix.util.logging
{
    public class InvalidFormatException : Exception
    {
        public InvalidFormatException (string invalidformat) : base(invalidformat){}
    }

    public class InvalidHandlerException : Exception
    {
        public InvalidHandlerException (string invalidhandler) : base(invalidhandler){}
    }


    public class NullFormatterException : Exception
    {
        public NullFormatterException (){}
    }


    public class FormatFailedException : Exception
    {
        public FormatFailedException(){}
        public FormatFailedException(string why) : base (why){}

    }

    public class NullWriterException : Exception
    {
        public NullWriterException(){}
    }

    public class NullStreamException : Exception
    {
        public NullStreamException(){}
    }

    /// <summary>
    /// Holds the attribute name and value pairs from one configuration element; a repeated name
    /// keeps its last value, and an unknown name reads as an empty string.
    /// </summary>
    internal class LogProperties
    {
        public void add (string name, string value )
        {
            if (namevaluepairs.ContainsKey(name) == true)
            {
                namevaluepairs[name] = value ; // replace new value

            }
            else // don't have this name, just add
            {
                namevaluepairs.Add(name, value) ;
            }
        }

        public string get (string name)
        {
             if (namevaluepairs.ContainsKey (name) == true)
                return namevaluepairs[name];
             else
                return String.Empty;
        }


        protected System.Collections.Generic.Dictionary<string, string> namevaluepairs
            = new System.Collections.Generic.Dictionary<string, string>();
    }

    public class LogManager
    {
        protected LogManager ()
        {
            readConfiguration () ;
        }

        private static LogManager logmanager;
        public string  defaultHandler
        {
            get
            {
                return DefaultHandlerName;
            }
        }

        public string defaultFormatter
        {
            get
            {
                return DefaultFormatterName;
            }
        }

        private System.Collections.Generic.Dictionary<string, Logger> namedloggers
            = new System.Collections.Generic.Dictionary<string, Logger>() ;

        private System.Collections.Generic.Dictionary<string, LogProperties> properties
            = new System.Collections.Generic.Dictionary<string, LogProperties>();

        private string DefaultFormatterName = String.Empty;
        private string DefaultHandlerName = String.Empty;

        public static LogManager getLogManager ()
        {
            // Created lazily on the first call, which also reads the configuration file.
            if (logmanager == null)
                logmanager = new LogManager ();

            return logmanager;
        }

		public void Stop()
		{
			Handler.Stop();
		}

        public bool addLogger (Logger logger)
        {
            if (logger == null)
                throw new NullReferenceException ();

            // Loggers are keyed by Name; a second logger with a name already taken is not stored,
            // and false is returned. namedloggers is filled only here.
            if (namedloggers.ContainsKey(logger.Name) == true)
                return false ;
            else
            {
                namedloggers[logger.Name] = logger ;
                return true ;
            }
        }


        public Logger getLogger (string name)
        {
            if (namedloggers.ContainsKey (name) == true)
                return namedloggers[name] ;

            // A logger stored through addLogger is returned first. Otherwise a configured name
            // gets a new Logger on each call, since it is not stored, and any other name gets
            // Logger.global.
            Logger logger = null;

            // check if there's global setting for this logger
            if (properties.ContainsKey(name) == true)
                logger =  new Logger (name) ;
            else
                logger = Logger.global;

            // The shared Handler is started unless the returned logger's level is OFF.
            if (logger.LogLevel != Level.OFF)
            {
                RalleNix.util.logging.Handler.Start();
            }

            return logger;
        }

        public string getProperty (string name)
        {
            char [] delimiters = new char[]{'/'} ;
            // Expects a "section/key" name: "net/Level" looks up the Level attribute of the
            // element named net; a missing section or key gives an empty string.
            string [] namecomps = name.Split (delimiters);
            string strvalue = String.Empty;
                    
            // check if key exists
            if (properties.ContainsKey(namecomps[0]) == true)
            {
                LogProperties lp = properties[namecomps[0]] ;
                strvalue = lp.get (namecomps[1]) ;
            }

            // if not present return empty string
            return strvalue;
            
        }


        public void readConfiguration ()
        {
            string fullpath = Miscellaneous.Utility.MakeLocalFilename("logging.xml");
            // Without the file nothing is loaded, and the default names stay empty.
            if (System.IO.File.Exists(fullpath) == true)
            {
               LoadConfigurationXml(fullpath);
            }
        }


        public void readConfiguration (System.IO.Stream ins)
        {
        }


        private void LoadConfigurationXml(string doc_name)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, external resources named in the file are not fetched while
            // loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load (doc_name);
            }
            catch {}

            // If Load failed, its exception was swallowed and DocumentElement is null, so no
            // settings are read.
            System.Xml.XmlElement root = doc.DocumentElement;
            if (root != null)
            {
                for (System.Xml.XmlNode loggingnode = root.FirstChild;
                    loggingnode != null; loggingnode=loggingnode.NextSibling)
                {
                    // Nodes without attributes, such as text or comments, are skipped.
                    if (loggingnode.Attributes != null)
                    {
                        LogProperties lp = new LogProperties();

                        string strname = String.Empty;

                        foreach (System.Xml.XmlAttribute attr in loggingnode.Attributes)
                        {
                            // Default is acted on with the Name seen so far, so Name must come
                            // before Default in the element. Otherwise an empty name is recorded,
                            // and a later Default element can still take its place.
                            if (attr.Name.Equals("Name"))
                            {
                                strname = attr.Value ;
                            }
                            else if (attr.Name.Equals("Default")
                                && (attr.Value.Equals("true")))
                            {
                                if (loggingnode.LocalName.Equals("Formatter"))
                                {
                                    // Only the first Default formatter or handler is kept.
                                    if (DefaultFormatterName.Equals(String.Empty))
                                        DefaultFormatterName = strname ;
                                }
                                else if (loggingnode.LocalName.Equals("Handler"))
                                {
                                    if (DefaultHandlerName.Equals(String.Empty))
                                        DefaultHandlerName = strname ;
                                }
                            }

                            // Every attribute, Name and Default included, is stored, so
                            // getProperty can read any of them.
                            lp.add (attr.Name, attr.Value);
                        }

                        if (strname != String.Empty)
                        {
                            // Elements without a Name are dropped; a repeated Name replaces the
                            // earlier element's settings.
                            properties[strname] = lp;
                        }
                    }
                } // end for loop over xml node
            }// end loop over root element
        }

        public void reset ()
        {
            // The default names are not cleared, and because only an empty name is overwritten,
            // they keep their first values after a reset.
            properties.Clear();
            readConfiguration ();
        }

    }
}
