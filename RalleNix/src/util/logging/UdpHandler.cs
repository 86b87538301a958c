/*
 * Sends each log record as one ASCII datagram to a fixed address and port. The constructor stores
 * the target, and prepare either connects a new UdpClient or reuses one from the static senders
 * table. process then filters, formats and sends each record, reporting failures through
 * ErrorManager codes.
 */
using System;
using System.Text;
using System.Net.Sockets;
using RalleNix.Data;
using System.Collections.Generic;

namespace RalleNix.util.logging
{
    public class UdpHandler : StreamHandler
    {
        /// <summary>
        /// One UdpClient per address and port, shared by every handler in the process. The key
        /// includes the port, so handlers for different ports of one address get separate clients.
        /// </summary>
        protected static Dictionary<string, UdpClient> senders =
            new Dictionary<string, UdpClient>();


        protected UdpClient udpClient;
        protected int port;
        protected string address = string.Empty;

        public UdpHandler (string address, int port)
        {
            this.address = address;
            this.port = port;
            prepare ();
        }

        protected void prepare ()
        {
            string key = address + ":" + port;
            if (senders.ContainsKey (key) == true)
            {
                udpClient = senders[key];
            }
            else
            {
                try
                {
                    // Binds an ephemeral local port. Connect sets the default
                    // remote, so Send needs no endpoint.
                    udpClient = new UdpClient ();
                    udpClient.Connect (address, port);
                }
                catch (Exception ex)
                {
                    errmgr.error(string.Empty, ex, ErrorManager.GENERIC_FAILURE);
                }

                // The entry is stored even after a failure, so later handlers for the same key get
                // the same client and no new connection is tried.
                senders[key] = udpClient ;
            }
        }


        protected override void process(LogRecord record)
        {
            string output = string.Empty;

            try
            {
                bool toprint = true;
                // With no filter every record is sent; an empty formatted string sends nothing.
                if (this.filter != null)
                    toprint = filter.isLoggable (record);


                if (toprint == true)
                {
                    output = formatter.format (record);
                    if (output != string.Empty)
                    {
                        // ASCII encoding turns each non-ASCII character into '?'.
                        byte[] bmsg = Encoding.ASCII.GetBytes (output);
                        udpClient.Send (bmsg, bmsg.Length);
                    }
                }
            }
            catch (FormatFailedException format)
            {
                // Format failures are reported as FORMAT_FAILURE, while a send failure or any
                // other failure is WRITE_FAILURE.
                reportError (output, format, ErrorManager.FORMAT_FAILURE);
            }
            catch (System.Exception ex)
            {
                reportError (output, ex, ErrorManager.WRITE_FAILURE);
            }

        }

    }
}
