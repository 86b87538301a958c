using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Interfaces;

namespace RalleNix.Miscellaneous
{
    /// <summary>
    /// The library's IProvideCommonService, set into Utility.CommonService by each program's start
    /// in place of the shell that once handed one in. Alerts and the catalog are shown modally, so
    /// a true result means the user left the catalog for Extras and the caller may close.
    /// </summary>
    public class CommonService : IProvideCommonService
    {
        /// <summary>
        /// Key listing the open channel forms, one value per channel holding the form's window
        /// handle as decimal text (as the splash handle is given): AutoUpdate reads it to find
        /// and close a running program of the suite.
        /// </summary>
        public const string REG_RUNNING = Utility.REG_WIRELESSEXPRESS + @"\Running";

        /// <summary>
        /// The channel form is up, so a splash the start left open goes now, and the form is
        /// listed as running.
        /// </summary>
        public void ChannelFormReady(string channel, Form form)
        {
            Utility.CloseSplashForm();
            RegistryKey key = Registry.LocalMachine.CreateSubKey(REG_RUNNING);
            key.SetValue(channel, form.Handle.ToString());
            key.Close();
        }

        /// <summary>
        /// The form leaves the list of running forms.
        /// </summary>
        public void ChannelFormClosing(Form form)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(REG_RUNNING);
            foreach (string channel in key.GetValueNames())
            {
                if (form.Handle.ToString().Equals(key.GetValue(channel)))
                    key.DeleteValue(channel);
            }
            key.Close();
        }

        /// <summary>
        /// Shows the alert with that ID and marks it read. Its Phone, Product or URL link is offered
        /// as a Yes/No question; a channel link has no screen here and is not offered.
        /// </summary>
        public bool DisplayAlert(object sender, string key)
        {
            AlertItem alert = null;
            foreach (AlertItem item in AlertSettings.Instance.Items)
            {
                if (item.ID.Equals(key))
                    alert = item;
            }
            if (alert == null)
                return false;

            alert.Read = true;
            if (alert.UrlType == AlertItem.AlertUrlType.NA || alert.UrlType == AlertItem.AlertUrlType.Channel)
            {
                MessageBox.Show(alert.Body, alert.Title);
                return false;
            }
            if (MessageBox.Show(alert.Body + "\n\n" + alert.UrlLabel + "?", alert.Title, MessageBoxButtons.YesNo,
                MessageBoxIcon.None, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                return false;

            switch (alert.UrlType)
            {
                case AlertItem.AlertUrlType.Product:
                    return DisplayProduct(sender, alert.Url);
                case AlertItem.AlertUrlType.Phone:
                    Utility.Dial(alert.Url);
                    break;
                case AlertItem.AlertUrlType.Url:
                    Utility.BrowseToURL(alert.Url);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Opens the catalog straight on the product's details. True when the user left it with
        /// Extras; false when the product is unknown or the user came back.
        /// </summary>
        public bool DisplayProduct(object sender, string key)
        {
            CatalogItem item = CatalogSettings.Instance.GetItemByID(key);
            if (item == null)
                return false;

            CatalogForm form = new CatalogForm(CatalogForm.ViewTypes.Detail, item);
            form.ShowDialog();
            return form.ViewType == CatalogForm.ViewTypes.Extras;
        }

        /// <summary>
        /// Opens the catalog on the category's items; success only when something was bought there.
        /// </summary>
        public void DisplayCategory(object sender, string categoryID, out bool success)
        {
            success = false;
            CatalogCategory category = CatalogSettings.Instance.GetCategoryByID(categoryID);
            if (category == null)
                return;

            CatalogForm form = new CatalogForm(category);
            form.ShowDialog();
            success = form.Purchased;
        }

        /// <summary>
        /// The library has no search screen: no address is found, and the caller keeps its own path.
        /// </summary>
        public bool Search(Form form, out string address)
        {
            address = String.Empty;
            return false;
        }

        /// <summary>
        /// Sends the content's text by SMS (Yes) or e-mail (No). The SMS number is typed in the
        /// recipient screen; the e-mail goes the way Maps and News mail theirs.
        /// </summary>
        public void ShareContent(Form form, ShareContext context, object content)
        {
            ISupportShareContent share = content as ISupportShareContent;
            if (share == null)
                return;

            DialogResult how = MessageBox.Show("Send as a text message? (No sends an e-mail.)", SharedStrings.Share,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (how == DialogResult.Yes)
            {
                OutlookEMailForm numberForm = new OutlookEMailForm(SharedStrings.PhoneNumber);
                numberForm.rfTo.StrFieldValue = String.Empty;
                if (numberForm.ShowDialog() == DialogResult.OK)
                {
                    string to = numberForm.rfTo.StrFieldValue.Trim();
                    Utility.SendSMSMessage(to, FillPlaceholders(share.ProvideSmsMessage(), to));
                }
            }
            else if (how == DialogResult.No)
            {
                List<OutlookAccount> accounts = Utility.GetEMailAccounts();
                if (accounts.Count == 0)
                {
                    MessageBox.Show(SharedStrings.NoActiveEmailAcctsMsg, SharedStrings.AppName);
                    return;
                }

                string account = String.Empty;
                if (accounts.Count == 1)
                {
                    account = accounts[0].Name;
                }
                else
                {
                    OutlookAccountsForm accountsForm = new OutlookAccountsForm();
                    if (accountsForm.ShowDialog() == DialogResult.OK)
                        account = accountsForm.AccountName;
                }

                if (account != String.Empty)
                {
                    OutlookEMailForm emailForm = new OutlookEMailForm(share.ProvideEmailSubject());
                    if (emailForm.ShowDialog() == DialogResult.OK)
                    {
                        Utility.EMail(account, emailForm.rfTo.StrFieldValue, share.ProvideEmailSubject(),
                            FillPlaceholders(share.ProvideEmailBody(), String.Empty), null);
                    }
                }
            }
            form.Activate();
        }

        /// <summary>
        /// &lt;Name&gt; becomes the account holder's name (the phone number when none is known),
        /// &lt;Message&gt; is left empty, and the tag line's &lt;&lt;phn&gt;&gt; and
        /// &lt;&lt;recp_phn&gt;&gt; take this phone's and the recipient's numbers.
        /// </summary>
        private static string FillPlaceholders(string text, string recipientPhone)
        {
            string name = (AccountSettings.FirstName + " " + AccountSettings.LastName).Trim();
            if (name.Length == 0)
                name = Utility.FormatPhoneNumberDisplay(ExpressSettings.Phone);

            return text.Replace("<Name>", name).Replace("<Message>", String.Empty)
                .Replace("<<phn>>", ExpressSettings.Phone).Replace("<<recp_phn>>", recipientPhone);
        }
    }
}
