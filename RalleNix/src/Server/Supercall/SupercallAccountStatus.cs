/*
 * Requests the account record and, when the reply holds exactly one record, copies its sixteen
 * fields into AccountSettings. ConstructURL writes URL element 1 for the PUR_account command and
 * then the value ALL. ProcessResponse reads the reply as a series of key:=value tokens through
 * psBase.ParseToken. Fields are taken strictly by position and their keys are never checked, so
 * the token order in the reply is the contract.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Server.Supercall {
	public class SupercallAccountStatus : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		/// <summary>
		/// Assigned to psBase.delimiter at the start of ProcessResponse, before any ParseToken call
		/// reads the reply.
		/// </summary>
		protected string Delimiter = "!@~";

		protected string ProductID = "PUR";
		protected string FeedID = "account";

		public SupercallAccountStatus() {	}

		public String GetDesc() { return "Account Status"; }

		/// <summary>
		/// Yields PUR_account, which is passed to AccountMgmtURLElement as the request's command.
		/// </summary>
		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 1, (StringBuilder) sbURL);
			sbURL.Append("ALL");
		}
			
		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallAccountStatus", "ProcessResponse");

			psBase.delimiter = Delimiter;

			string token = psBase.ParseToken(dataStream);

			bool bSuccess = false;
			// A token such as x:=success splits into [x, success]; only the value at index 1 is
			// compared.
			String[] tokens = Regex.Split(token, ":=");
			if (tokens[1] == "success") {
				tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
				int nRecords = Utility.ParseInteger(tokens[1]);

				// Any count other than one, including zero, returns false before AccountSettings
				// is touched.
				if (nRecords != 1)
					return false;

				token = psBase.ParseToken(dataStream);

				// Without NodeStart no fields are read, and bSuccess stays false.
				if (token.Equals("NodeStart")) {
					// Sixteen tokens are read in this fixed order; each is split on := and only
					// element 1, the value, is kept.
					String[] strEmail_address = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strFirst_name = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strLast_name = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strPassword = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strZip = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strVref = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strType = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strLast4 = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strMM = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strYY = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strShip_Address1 = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strShip_Address2 = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strShip_City = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strShip_State = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strShip_Zip = Regex.Split(psBase.ParseToken(dataStream), ":=");
					String[] strShip_Phone = Regex.Split(psBase.ParseToken(dataStream), ":=");
					// Every token is read before any setting is written. LastRead records the
					// local time of this successful read.
					AccountSettings.Email = strEmail_address[1];
					AccountSettings.LastRead = DateTime.Now;
					AccountSettings.FirstName = strFirst_name[1];
					AccountSettings.LastName = strLast_name[1];
					AccountSettings.Password = strPassword[1];
					AccountSettings.Zip = strZip[1];
					AccountSettings.Vref = strVref[1];
					AccountSettings.Type = strType[1];
					AccountSettings.Last4 = strLast4[1];
					AccountSettings.MM = strMM[1];
					AccountSettings.YY = strYY[1];
					AccountSettings.ShipAddress1 = strShip_Address1[1];
					AccountSettings.ShipAddress2 = strShip_Address2[1];
					AccountSettings.ShipCity = strShip_City[1];
					AccountSettings.ShipState = strShip_State[1];
					AccountSettings.ShipZip = strShip_Zip[1];
					AccountSettings.ShipPhone = strShip_Phone[1];
					bSuccess = true;
				}
			}

			logger.exiting("SupercallAccountStatus", "ProcessResponse", bSuccess);
			return bSuccess;
		}
	}
}
