/*
 * Requests validation of a purchase from the account server and collects the priced result:
 * subtotal, discount, shipping, tax, total and any warning or error. It uses the same request and
 * reply layout as SupercallPurchase, but sends only the purchase ID and CCData, with no password,
 * and reads six fields instead of eleven.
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
	public class SupercallValidatePurchase : ISupportSupercall
    {
        protected static Logger logger = LogManager.getLogManager().getLogger("AccountMgmt");

        protected string Delimiter = "!@~";
        protected string ProductID = "PUR";
        protected string FeedID = "validate";

        protected string CCData = string.Empty;
        protected string IDPurchase = string.Empty;
        public string SubTotal = string.Empty;
        public string Discount = string.Empty;
        public string Shipping = string.Empty;
        public string Tax = string.Empty;
        public string Total = string.Empty;
        public string ErrorMsg = string.Empty;
        public string WarningMsg = string.Empty;

        public SupercallValidatePurchase(string ccData, string idPurchase, bool bBillCarrier)
        {
            // The carrier flag only switches the feed, giving PUR_validate_carrierbill or
            // PUR_validate; the URL parameters are the same either way.
            if (bBillCarrier)
            {
                this.FeedID = "validate_carrierbill";
            }
            else
            {
                this.FeedID = "validate";
            }

            CCData = ccData;
            IDPurchase = idPurchase;
        }

        #region ISupportSupercall Members
        public string GetDesc()
        {
            return "Validate Purchase";
        }

        public string GetCommand()
        {
            return string.Format("{0}_{1}", ProductID, FeedID);
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            // Parameter 1 is the purchase ID and parameter 2 is CCData; "&test=y" follows only for
            // the ex_qaonly reference ID, matched ignoring case.
            SupercallProxyServer.AccountMgmtURLElement(id, this.GetCommand(), 1, sbURL);
            sbURL.Append(IDPurchase);

            SupercallProxyServer.AccountMgmtURLElement(id, this.GetCommand(), 2, sbURL);
            sbURL.Append(CCData);

            //
            // Append Test Servers flag
            //
            if (Constants.Ref_Id.Equals("ex_qaonly", System.StringComparison.OrdinalIgnoreCase))
            {
                sbURL.Append("&test=y");
            }
        }

        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            logger.entering("SupercallValidatePurchase", "ProcessResponse");

            psBase.delimiter = Delimiter;
            string token = psBase.ParseToken(dataStream);

            ErrorMsg = string.Empty;
            bool bReturn = false;
            // The first token is name:=value, and only the exact value "success" counts; the rest
            // of the reply is still parsed so a failure message can be read.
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
            // Any count other than 1 returns false at once, even when the status said success, and
            // the node is left unread.
            if (fieldCount != 1)
            {
                logger.warning("\tcount!=1, returning false");
                return false;
            }

            token = psBase.ParseToken(dataStream);
            if (token.Equals("NodeStart"))
            {
                if (!bReturn)
                {
                    result = Regex.Split(psBase.ParseToken(dataStream), ":=");
                    // On failure, the node carries one name:=value token whose value is the error
                    // text.
                    ErrorMsg = result[1];
                }
                else
                {
                    Dictionary<string, string> fields = new Dictionary<string, string>();

                    // read the remaining 6 nodes
                    for (int k = 0; k < 6; ++k)
                    {
                        result = Regex.Split(psBase.ParseToken(dataStream), ":=");

                        logger.log(Level.INFO, "\t{0} = {1}", result[0], result[1]);
                        // Names are lowercased for the lookups below; a repeated name makes
                        // Dictionary.Add throw.
                        fields.Add(result[0].ToLower(), result[1]);
                    }


                    // Names missing from the reply leave their fields holding whatever value the
                    // object already had; only ErrorMsg is reset on each call.
                    if (fields.ContainsKey("subtotal"))
                    {
                        SubTotal = fields["subtotal"];
                    }

                    if (fields.ContainsKey("discount"))
                    {
                        Discount = fields["discount"];
                    }

                    if (fields.ContainsKey("shipping"))
                    {
                        Shipping = fields["shipping"];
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
                        // The server's warning field lands in WarningMsg, unlike the Warning field
                        // SupercallPurchase fills.
                        WarningMsg = fields["warning"];
                    }
                }
            }

            logger.exiting("SupercallValidatePurchase", "ProcessResponse", bReturn);

            return (bReturn);
        }
        #endregion
    }
}
