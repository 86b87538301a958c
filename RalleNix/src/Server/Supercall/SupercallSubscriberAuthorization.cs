/*
 * Asks the account server whether the subscriber is authorized and records the outcome in
 * ExpressSettings.AccountAuthorized. ConstructURL appends no parameters. ProcessResponse either
 * returns true or clears the flag and throws AuthorizationException.
 */
using System.Windows.Forms;
using System.IO;
using System.Text;

using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Server.Supercall
{
	public class SupercallSubscriberAuthorization : ISupportSupercall
    {
        protected static Logger logger = LogManager.getLogManager().getLogger("AccountMgmt");

        protected string Delimiter = "!@~";
        protected string ProductID = "SAU";
        protected string FeedID = "sa_au";


        public SupercallSubscriberAuthorization()
        {
            ExpressSettings.AccountAuthorized = true;   // this is to indicate that the account MAY be authorized
        }

        #region ISupportSupercall Members
        public string GetDesc()
        {
            return "Subscriber Authorization";
        }

        public string GetCommand()
        {
            return string.Format("{0}_{1}", ProductID, FeedID);
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
        }

        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            logger.entering("SupercallSubscriberAuthorization", "ProcessResponse");

            bool bReturn = false;

            // parse reply from server for status
            psBase.delimiter = Delimiter;

            string token = psBase.ParseToken(dataStream);
            // Success needs a token containing "start" followed by exactly "true". After "false",
            // the next token is kept as LastError. Any other value fails without setting an error.
            if (token.IndexOf("start") >= 0)
            {
                token = psBase.ParseToken(dataStream);
                if (token.Equals("true"))
                {
                    bReturn = true;
                }
                else if (token.Equals("false"))
                {
                    ProxyServerBase.LastError = psBase.ParseToken(dataStream);
                }
            }
            else
            {
                // Without a start token, the first token itself becomes the error text.
                ProxyServerBase.LastError = token;
            }

            // Every failure path clears the flag set in the constructor and throws, so callers
            // never see a false return.
            if (!bReturn)
            {
                ExpressSettings.AccountAuthorized = false;

                logger.severe("AuthorizationException");
                throw new AuthorizationException();
            }

            logger.exiting("SupercallSubscriberAuthorization", "ProcessResponse", bReturn);
            return (bReturn);
        }
        #endregion
    }
}
