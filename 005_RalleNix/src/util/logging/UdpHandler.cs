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
        /// One UdpClient per address, shared by every handler in the process. The key ignores the
        /// port, so a later handler for the same address reuses the first one's port.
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
            if (senders.ContainsKey (address) == true)
            {
                udpClient = senders[address];
            }
            else
            {
                try
                {
                    // Binds the local port equal to the remote one. Connect sets the default
                    // remote, so Send needs no endpoint.
                    udpClient = new UdpClient (port);
                    udpClient.Connect (address, port);
                }
                catch (Exception ex)
                {
                    errmgr.error(string.Empty, ex, ErrorManager.GENERIC_FAILURE);
                }

                // Stored even when creation failed. Later sends to that address then fail and are
                // reported as WRITE_FAILURE.
                senders[address] = udpClient ;
            }
        }


        protected override void process(LogRecord record)
        {
            string output = string.Empty;

            try
            {
                bool toprint = true;
                if (this.filter != null)
                    toprint = filter.isLoggable (record);


                if (toprint == true)
                {
                    output = formatter.format (record);
                    if (output != string.Empty)
                    {
                        // ASCII encoding turns any non-ASCII character into '?'.
                        byte[] bmsg = Encoding.ASCII.GetBytes (output);
                        udpClient.Send (bmsg, bmsg.Length);
                    }
                }
            }
            catch (FormatFailedException format)
            {
                errmgr.error (output, format, ErrorManager.FORMAT_FAILURE);
            }
            catch (System.Exception ex)
            {
                errmgr.error (output, ex, ErrorManager.WRITE_FAILURE);
            }

        }

    }
}
