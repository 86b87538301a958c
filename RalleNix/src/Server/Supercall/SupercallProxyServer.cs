/*****************************************************************************
*
*       Class: SupercallProxyServer
*     Purpose: Supercall proxy server transaction class
*
*****************************************************************************/

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace RalleNix.Server.Supercall
{
    /// <summary>
    /// Sends several ISupportSupercall items in one request and splits the single response among
    /// them. Items must be filled before ConstructURL and kept in the same order for
    /// ProcessResponseFromStream. Each item's index numbers its URL parameters, and its part of the
    /// response is read in list order.
    /// </summary>
    public class SupercallProxyServer : ProxyServerBase
    {
        /// <summary>
        /// Set to true only by the bool constructor; it switches both the command names in the URL
        /// and the closing tags in the response to the numbered form.
        /// </summary>
        protected bool isAccountMgmtCall;
        public List<ISupportSupercall> Items = new List<ISupportSupercall>();
        
        public SupercallProxyServer()
		{
            this.BasePage = "express30_sc.php?";
		}

        public SupercallProxyServer(bool acctmgmt)
        {
            if (acctmgmt)
            {
                this.BasePage = "express30_am_sc.php?";
                isAccountMgmtCall = acctmgmt;
            }
            else
            {
                this.BasePage = "express30_sc.php?";
            }
        }

        public override bool ProcessResponse()
        {
            logger.entering("SupercallProxyServer", "ProcessResponse");

            // A null or empty stream returns false without asking any item to parse.
            if (this.dataStream == null || this.dataStream.Length == 0)
            {
                logger.warning("no data");
                return false;
            }

            bool bRet = ProcessResponseFromStream();

            logger.exiting("SupercallProxyServer", "ProcessResponse", bRet);

            return bRet;
        }

        public bool ProcessResponseFromStream()
        {
            bool br = true;
            int i;

            string strObjEnd;

            try
            {
                for (i = 0; i<Items.Count; i++)
                {
                    ISupportSupercall iss = Items[i];
                    if (isAccountMgmtCall)
                    {
                        // In account management mode the tag carries the one-based position, so
                        // item 0 with command wx ends at </1_wx>; otherwise it is just </wx>.
                        strObjEnd = "</" + (i + 1).ToString() + "_" + iss.GetCommand() + ">";
                    }
                    else
                    {
                        strObjEnd = "</" + iss.GetCommand() + ">";
                    }

                    try
                    {
                        logger.log(Level.INFO, "Processing supercall item {0}", iss.GetDesc());

                        // The item reads its part from the shared stream. A false result marks the
                        // whole call as failed, but later items still run.
                        if (!iss.ProcessResponse(this.dataStream, this))
                            br = false;

                        // Afterwards the stream is moved past this item's closing tag, so the next
                        // item starts at its own section. If ProcessResponse throws, this move
                        // does not happen for that item.
                        this.delimiter = strObjEnd;
                        this.ParseToken(this.dataStream);
                    }
                    catch (System.OutOfMemoryException)
                    {
                        logger.severe("OutOfMemoryException");
                        Utility.NotifyOutOfMemoryException();
                        br = false;
                    }
                    catch (AuthorizationException)
                    {
                        // An authorization failure stops the loop at once. The user sees LastError
                        // only when the call is not an auto-update, and DailyLastUpdated is reset
                        // to DateTime.MinValue.
                        if (!this.AutoUpdate)
                            MessageBox.Show(LastError);

                        logger.severe("AuthorizationException");

                        ExpressSettings.DailyLastUpdated = DateTime.MinValue;

                        br = false;
                        break;
                    }
                    catch (Exception e)
                    {
                        logger.severe(String.Format("{0}: {1}", iss.GetDesc(), e.Message));
                        br = false;
                    }
                }
            }
            catch (System.OutOfMemoryException)
            {
                // The outer handlers see only exceptions raised outside the per-item try, such as
                // from GetCommand; each of them makes the result false.
                logger.severe("OutOfMemoryException");
                br = false;
                if (!this.Silent)
                    Utility.NotifyOutOfMemoryException();
            }
            catch (System.FormatException)
            {
                logger.severe("FormatException");
                br = false;
            }
            catch
            {
                string strError = "Error encountered while reading data";
                logger.severe(strError);

                br = false;
                if (!this.Silent)
                {
                    MessageBox.Show(strError);
                }
            }

            return br;
        }

        /// <summary>
        /// add element for account management command
        /// </summary>
        /// <param name="id">the command id</param>
        /// <param name="cmd">the command name</param>
        /// <param name="iParam">the param number in the command</param>
        /// <param name="sbURL">all chars append to this string</param>
        public static void AccountMgmtURLElement(int id, string cmd, int iParam, StringBuilder sbURL)
        {
            // Example: id 0, cmd wx and iParam 2 append &1_wx_p2=. The id is made one-based to
            // match the numbered command list and closing tags.
            sbURL.Append("&");
            sbURL.Append(id + 1);
            sbURL.Append("_");
            sbURL.Append(cmd);
            sbURL.Append("_p");
            sbURL.Append(iParam);
            sbURL.Append("=");
        }

        /// <summary>
        /// add element for supercall command
        /// </summary>
        /// <param name="ProdID">the product id, should be Constants.Ref_Id</param>
        /// <param name="id">the command id</param>
        /// <param name="iParam">the param number in the command</param>
        /// <param name="sbURL">all chars append to this string</param>
        public static void SupercallURLElement(string ProdID, int id, int iParam, StringBuilder sbURL)
        {
            // Unlike the account form, the id stays zero-based and comes after the parameter
            // number: ProdID P, id 3 and iParam 1 give &P_p1_3=.
            sbURL.Append("&");
            sbURL.Append(ProdID);
            sbURL.Append("_p");
            sbURL.Append(iParam);
            sbURL.Append("_");
            sbURL.Append(id);
            sbURL.Append("=");
        }

        protected override string ConstructURL()
        {
            // With no items there is nothing to request, so an empty URL is returned.
            if (Items.Count <= 0)
                return string.Empty;

            StringBuilder sbCmd = new StringBuilder();

            int i;
            // Builds a comma list of commands in Items order. With commands news and wx this gives
            // news,wx, or 1_news,2_wx in account management mode.
            for (i = 0; i<Items.Count; i++)
            {
                if (i > 0)
                {
                    sbCmd.Append(",");
                }

                if (isAccountMgmtCall)
                {
                    sbCmd.Append(i + 1);
                    sbCmd.Append("_");
                }

                sbCmd.Append(Items[i].GetCommand());
            }

            StringBuilder sbURL = new StringBuilder();

            // The base URL comes first, then the shared components that carry the command list,
            // then each item's own parameters.
            sbURL.Append(base.ConstructURL());
            sbURL.Append(base.ConstructCommonURLComponents(sbCmd.ToString()));

            for (int id = 0; id < Items.Count; id++)
            {
                try
                {
                    // Each item appends its parameters tagged with its zero-based index. A failing
                    // item is logged and skipped, so the rest are still added.
                    Items[id].ConstructURL(id, sbURL);
                }
                catch (Exception e)
                {
                    logger.log(RalleNix.util.logging.Level.SEVERE,
                        "Supercall.ConstructURL, {0}", e.Message);
                }
            }

            return sbURL.ToString();
        }
    }
}
