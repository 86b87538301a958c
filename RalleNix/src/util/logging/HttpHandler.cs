/*
 * A StreamHandler subclass that takes a URL; its process method filters and formats each record
 * and reports failures with ErrorManager codes.
 */
using System;


namespace RalleNix.util.logging
{
    public class HttpHandler : StreamHandler
    {
        protected string Url = String.Empty ;


        public HttpHandler (string url)
        {
        }


        //
        // never to be used
        //
        protected override void process(LogRecord record)
        {
            string output = string.Empty;

            try
            {
                bool toprint = true;
                // With no filter set, every record passes.
                if (this.filter != null)
                    toprint = filter.isLoggable (record);


                if (toprint == true)
                {
                    output = formatter.format (record);
                    if (output != string.Empty)
                    {
                    }
                }
            }
            catch (FormatFailedException format)
            {
                // A formatting failure is reported as FORMAT_FAILURE and any other exception as
                // WRITE_FAILURE; output is still empty if the formatter threw.
                reportError (output, format, ErrorManager.FORMAT_FAILURE);
            }
            catch (System.Exception ex)
            {
                reportError (output, ex, ErrorManager.WRITE_FAILURE);
            }

        }


    }
}
