/*
 * Handles the account-creation supercall. It adds the ZIP setting to the request URL and reads a
 * delimited reply that carries channel preferences. ProcessResponse sets the "!@~" delimiter on
 * the ProxyServerBase, then reads tokens one by one: a status token, a count, then that many
 * nodes. Each node is a "NodeStart" marker, a "pref:=" token and the channel tokens that follow.
 * Each node's tokens are collected and passed to ChannelManagement.UpdateChannelPreferences
 * together with that node's pref value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace RalleNix.Server.Supercall
{
    public class SupercallAccountCreation : ISupportSupercall
    {
        protected string Delimiter = "!@~";

        protected string ProductID = "ACC";

        protected string FeedID = "create";

        protected static Logger logger = LogManager.getLogManager().getLogger("AccountMgmt");

        public string GetDesc()
        {
            return "Account Creation";
        }

        public string GetCommand()
        {
            // ProductID and FeedID are joined with an underscore, which gives "ACC_create".
            return string.Format("{0}_{1}", ProductID, FeedID);
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            // Appends only the URL-encoded ZIP setting.
            sbURL.Append("&zip=");
            sbURL.Append(Utility.EncodeURL(ExpressSettings.ZIP));
        }

        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            logger.entering("SupercallAccountCreation", "ProcessResponse");

            // The delimiter must be set before the first ParseToken call.
            psBase.delimiter = Delimiter;
            string strToken = psBase.ParseToken(dataStream);
            bool bResult = false;


            // Reply tokens are name:=value pairs, and tokens[1] is the value. A token without ":="
            // gives a one-element array, so the length is checked before indexing [1].
            string[] tokens = Regex.Split(strToken, ":=");
            // Only a status value of "success" leads to reading the nodes; any other reply returns
            // false.
            if (tokens.Length > 1 && tokens[1] == "success")
            {
                List<string> list = new List<string>();
                string strPreferences = string.Empty;

                // The second token carries the node count as its value; for example, "n:=3" gives
                // 3.
                tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
                int nCount = Utility.ParseInteger(tokens[1]);

                // The next token is read ahead so that the loop starts on the first node's marker.
                strToken = psBase.ParseToken(dataStream);

                bResult = true;

                for (int i = 0; i < nCount; i++)
                {
                    // Each node's list is flushed at the start of the next iteration, while
                    // strPreferences still holds that node's pref value.
                    if (list.Count > 0)
                    {
                        ChannelManagement.UpdateChannelPreferences(strPreferences, list);
                        list.Clear();
                    }

                    //NodeStart
                    if (strToken.Equals("NodeStart"))
                    {
                        //pref
                        strToken = psBase.ParseToken(dataStream);
                        logger.info(strToken);
                        tokens = Regex.Split(strToken, ":=");
                        if (tokens[0].Equals("pref"))
                        {
                            // Saved right after the pref token, so that a closing tag can rewind
                            // the stream to this point.
                            long lSavePos = dataStream.Position;

                            strPreferences = tokens[1];

                            while (true)
                            {
                                strToken = psBase.ParseToken(dataStream);
                                logger.info(strToken);
                                // A "NodeStart" ends this node and is kept in strToken, so the
                                // next iteration sees the marker without reading it again.
                                if (strToken.Equals("NodeStart"))
                                {
                                    break;
                                }
                                else if (strToken.IndexOf("</") == 0)
                                {
                                    // A token starting with "</" ends the data; the stream is
                                    // moved back to just after the pref token.
                                    dataStream.Position = lSavePos;
                                    break;
                                }
                                else
                                {
                                    list.Add(strToken);
                                }
                            }
                        }
                    }
                    else
                    {
                        logger.warning("NodeStart not found");
                    }
                }

                // The last node's tokens are flushed here, since no later iteration does it.
                if (list.Count > 0)
                {
                    ChannelManagement.UpdateChannelPreferences(strPreferences, list);
                    list.Clear();
                }
            }

            logger.exiting("SupercallAccountCreation", "ProcessResponse", bResult);

            // True once the status was "success", whatever the nodes contained.
            return bResult;
        }
    }
}
