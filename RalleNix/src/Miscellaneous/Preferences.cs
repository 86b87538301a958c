/*
 * Builds the query-string fragment that identifies the account and device to the proxy server.
 * Each parameter starts with "&", so the result is appended to an existing URL.
 */
using System;
using System.Windows.Forms;
using System.Text;
using RalleNix.Data;

namespace RalleNix.Miscellaneous
{
    public class Preferences
    {
        public static string GetProxyAuthenticationString()
        {
            StringBuilder sb = new StringBuilder();
            // Wi-Fi accounts identify by email and Configuration.ID, and others by phone and
            // device ID. The email and phone values are URL-encoded.
            if (ExpressSettings.IsWiFiAccount == true)
            {
                sb.Append("&wifi=y");
                sb.Append("&e=");
                sb.Append(Utility.EncodeURL(ExpressSettings.EMail));

                sb.Append("&sn=");
                sb.Append(Utility.EncodeURL(Configuration.ID));
            }
            else
            {
				sb.Append("&phn=");
                sb.Append(Utility.EncodeURL(ExpressSettings.Phone));
                sb.Append("&sn=");
                sb.Append(Utility.EncodeURL(Configuration.GetDeviceID()));
			}
            
            // The NAI, language and version are appended without URL encoding, and the NAI only
            // when it is present.
            if (Configuration.NAI.Length > 0)
            {
                sb.Append("&pNAI=");
                sb.Append(Configuration.NAI);
            }
            // The country and API version are fixed values.
            sb.Append("&co=us");
            sb.Append("&l=");
            sb.Append(ExpressSettings.Language);
            sb.Append("&dn=");
            sb.Append(Utility.EncodeURL(Configuration.OEMInfo));
            sb.Append("&carrier=");
            sb.Append(Utility.EncodeURL(ExpressSettings.CarrierID));
            sb.Append("&ref=");
            sb.Append(Utility.EncodeURL(Constants.Ref_Id));
            sb.Append("&pg_ver=");
            sb.Append(Utility.Version);
            sb.Append("&api_ver=5.1");

            // Any extra text in Constants.AppendURL goes on the end unchanged.
            if(Constants.AppendURL.Length>0)
                sb.Append(Constants.AppendURL);

            return sb.ToString();
        }
    }
}
