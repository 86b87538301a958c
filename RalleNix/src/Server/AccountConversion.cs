/*
 * Sends the "acc_conv" command to the proxy server with Silent set and turns its one-token reply
 * into a bool.
 */
using System;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using System.Text;
using System.Windows.Forms;

namespace RalleNix.Server
{
    public class AccountConversion : ProxyServerBase
    {
        private string Command = "acc_conv";
        public AccountConversion()
        {
            delimiter = "!@~";
            BaseURL = "/jexpress/express/";
            BasePage = "acc_conv?";
            Silent = true;
        }

        protected override string ConstructURL()
        {
            // The URL is the base URL followed by the common components for this command.
            string szURL = base.ConstructURL() + base.ConstructCommonURLComponents(Command);
            StringBuilder sb = new StringBuilder(szURL);

            return sb.ToString();
        }

        public override bool ProcessResponse()
        {
            logger.info("AccountConversion.ProcessResponse");
            bool result = false;
            if (SkipToStart(dataStream))
            {
                string status = ParseToken(dataStream);
                logger.log(Level.INFO, "Server returned \"{0}\"", status);
                // Only the exact token "true" counts as success. A missing start marker or any
                // other token gives false.
                result = status.Equals("true");
            }
            return result;
        }
        
    }
}
