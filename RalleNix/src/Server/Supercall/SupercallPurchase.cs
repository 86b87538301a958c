/*
 * Sends a purchase request to the account server and reads back the order details. The constructor
 * picks the carrier-billed or the standard feed. ConstructURL sends the purchase ID, CCData and,
 * outside carrier billing, the password. ProcessResponse parses a status token, a count and a node
 * of name:=value fields into the public result strings. Callers read ErrorMsg on failure and the
 * order fields on success.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Server.Supercall
{
	public class SupercallPurchase : ISupportSupercall
    {
        protected static Logger logger = LogManager.getLogManager().getLogger("AccountMgmt");

        protected string Delimiter = "!@~";
        protected string ProductID = "PUR";
        protected string FeedID = "purchase";

        protected string CCData = string.Empty;
        protected string IDPurchase = string.Empty;
        protected string Password = string.Empty;

        public string ErrorMsg = string.Empty;
        public string Order = string.Empty;
        public string SubTotal = string.Empty;
        public string Tax = string.Empty;
        public string Total = string.Empty;
        public string Response = string.Empty;
        public string Warning = string.Empty;

        public string DLink = string.Empty;
        public string DSize = string.Empty;

        public SupercallPurchase(string ccData, string idPurchase, string password, bool bBillCarrier)
        {
            // The feed name decides both the command string, e.g. PUR_purchase_carrierbill, and
            // whether ConstructURL sends the password.
            if (bBillCarrier)
            {
                this.FeedID = "purchase_carrierbill";
            }
            else
            {
                this.FeedID = "purchase";
            }

            CCData = ccData;
            IDPurchase = idPurchase;
            Password = password; 
        }
		
        #region ISupportSupercall Members
        public string GetDesc()
        {
            return "Purchase";
        }
		
        public string GetCommand()
        {
            return string.Format("{0}_{1}", ProductID, FeedID);
        }
		
		
        public void ConstructURL(int id, StringBuilder sbURL)
        {
            // Parameters are numbered 1, 2 and 3 under this command; for carrier billing the
            // server receives no parameter 3.
            SupercallProxyServer.AccountMgmtURLElement(id, this.GetCommand(), 1, sbURL);
            sbURL.Append(IDPurchase);

            SupercallProxyServer.AccountMgmtURLElement(id, this.GetCommand(), 2, sbURL);
            sbURL.Append(CCData);

            // 
            // no password for carrier billing
            //
            if (!FeedID.Equals("purchase_carrierbill"))
			{
	            SupercallProxyServer.AccountMgmtURLElement(id, this.GetCommand(), 3, sbURL);
	            sbURL.Append(Password);
			}
			

            //
            // Append Test Servers flag
            //
            if (Constants.Ref_Id.Equals("ex_qaonly", System.StringComparison.OrdinalIgnoreCase))
            {
                // Added only when the reference ID matches ex_qaonly, ignoring case.
                sbURL.Append("&test=y");
            }

        }


        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            logger.entering("SupercallPurchase", "ProcessResponse");

            psBase.delimiter = Delimiter;

            string token = psBase.ParseToken(dataStream);

            // Cleared on each call so a success never carries an earlier error.
            ErrorMsg = string.Empty;

            bool bReturn = false;
            // Tokens have the form name:=value; the status value at index 1 must be exactly
            // "success" for the call to succeed.
            string[] result = Regex.Split(token, ":=");
            if (result[1] == "success")
            {
                bReturn = true;
            }

            // 
            // get field count
            // 
            result = Regex.Split(psBase.ParseToken(dataStream), ":=");
            int fieldCount = Utility.ParseInteger(result[1]);
            // Exactly one result node is expected; any other count returns false before the node
            // is read, even after a success status.
            if (fieldCount != 1)
            {
                logger.warning("\tcount!=1, returning false");
                return false;
            }

            token = psBase.ParseToken(dataStream);
            // If the next token is not NodeStart, nothing more is read and the status alone
            // decides the result.
            if (token.Equals("NodeStart"))
            {
                if (!bReturn)
                {
                    // On failure, the node holds a single name:=value token whose value becomes
                    // ErrorMsg.
                    result = Regex.Split(psBase.ParseToken(dataStream), ":=");
                    ErrorMsg = result[1];
                }
                else
                {
                    Dictionary<string, string> fields = new Dictionary<string, string>();

                    // read the remaining 11 nodes
                    for (int k = 0; k < 11; ++k)
                    {
                        // Names are lowercased so the lookups below ignore the server's casing; a
                        // repeated name makes Dictionary.Add throw.
                        result = Regex.Split(psBase.ParseToken(dataStream), ":=");

                        logger.log(Level.INFO, "\t{0} = {1}", result[0], result[1]);
                        fields.Add(result[0].ToLower(), result[1]);
                    }


                    // Only known names are copied and others are just logged; a name absent from
                    // the reply leaves its field holding any earlier value.
                    if (fields.ContainsKey("order"))
                    {
                        Order = fields["order"];
                    }

                    if (fields.ContainsKey("subtotal"))
                    {
                        SubTotal = fields["subtotal"];
                    }

                    if (fields.ContainsKey("tax"))
                    {
                        Tax = fields["tax"];
                    }

                    if (fields.ContainsKey("total"))
                    {
                        Total = fields["total"];
                    }

                    if (fields.ContainsKey("warning"))
                    {
                        Warning = fields["warning"];
                    }

                    if (fields.ContainsKey("dlink"))
                    {
                        DLink = fields["dlink"];
                    }

                    if (fields.ContainsKey("dsize"))
                    {
                        DSize = fields["dsize"];
                    }

                }
            }

            logger.exiting("SupercallPurchase", "ProcessResponse", bReturn);

            return (bReturn);
        }
        #endregion
    }
}
