// Stand-in for Microsoft.WindowsMobile.PocketOutlook mail and SMS (OutlookSession.EmailAccounts,
// EmailAccount, EmailMessage, Recipient, Attachment, SmsMessage). Accounts come from accounts.txt
// in the device folder (see DeviceFolder.cs); Send appends the message to outbox.txt there.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Accounts and contacts are read from the device folder on each access, so changes made
    /// there during a run are seen.
    /// </summary>
    public class OutlookSession
    {
        internal const string OutboxHeader = "# Messages sent: time<TAB>kind (EMAIL or SMS)<TAB>account<TAB>to (';' between)<TAB>subject<TAB>attachments (';' between)<TAB>body\n"
            + "# Tabs, line breaks and backslashes in a field are written as \\t, \\n, \\r and \\\\.\n";

        public EmailAccountCollection EmailAccounts
        {
            get { return new EmailAccountCollection(); }
        }

        public ContactFolder Contacts
        {
            get { return new ContactFolder(); }
        }
    }

    public class EmailAccount
    {
        private string name;
        private string transport;

        internal EmailAccount(string name, string transport)
        {
            this.name = name;
            this.transport = transport;
        }

        public string Name
        {
            get { return name; }
        }

        public string Transport
        {
            get { return transport; }
        }
    }

    public class EmailAccountCollection : IEnumerable<EmailAccount>
    {
        private const string Header = "# E-mail accounts, one per line: name<TAB>transport\n";
        private List<EmailAccount> accounts = new List<EmailAccount>();

        internal EmailAccountCollection()
        {
            foreach (string line in DeviceFolder.ReadLines("accounts.txt", Header))
            {
                string[] fields = line.Split('\t');
                accounts.Add(new EmailAccount(DeviceFolder.Unescape(fields[0]), fields.Length > 1 ? DeviceFolder.Unescape(fields[1]) : string.Empty));
            }
        }

        /// <summary>
        /// The account with this name, or null when there is none.
        /// </summary>
        public EmailAccount this[string name]
        {
            get { return accounts.Find(delegate(EmailAccount a) { return a.Name == name; }); }
        }

        public IEnumerator<EmailAccount> GetEnumerator()
        {
            return accounts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return accounts.GetEnumerator();
        }
    }

    public class Recipient
    {
        public readonly string Address;

        public Recipient(string address)
        {
            Address = address;
        }
    }

    public class RecipientCollection : List<Recipient>
    {
    }

    public class Attachment
    {
        public readonly string FileName;

        public Attachment(string fileName)
        {
            FileName = fileName;
        }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    public class EmailMessage
    {
        public string Subject = string.Empty;
        public string BodyText = string.Empty;
        public readonly RecipientCollection To = new RecipientCollection();
        public readonly AttachmentCollection Attachments = new AttachmentCollection();

        public void Send(EmailAccount account)
        {
            List<string> to = To.ConvertAll(delegate(Recipient r) { return r.Address; });
            List<string> files = Attachments.ConvertAll(delegate(Attachment a) { return a.FileName; });
            DeviceFolder.Append("outbox.txt", OutlookSession.OutboxHeader, "EMAIL", account.Name,
                string.Join(";", to.ToArray()), Subject, string.Join(";", files.ToArray()), BodyText);
        }
    }

    public class SmsMessage
    {
        private string to;
        private string body;
        /// <summary>
        /// Stored but ignored: Send asks for no delivery report.
        /// </summary>
        public bool RequestDeliveryReport;

        public SmsMessage(string to, string body)
        {
            this.to = to;
            this.body = body;
        }

        public void Send()
        {
            DeviceFolder.Append("outbox.txt", OutlookSession.OutboxHeader, "SMS", "SMS", to, string.Empty, string.Empty, body);
        }
    }
}
