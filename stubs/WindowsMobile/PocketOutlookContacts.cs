// Stand-in for Microsoft.WindowsMobile.PocketOutlook contacts (OutlookSession.Contacts.Items,
// Contact, ContactProperty). Contacts live in contacts.txt in the device folder (see
// DeviceFolder.cs), one per line, the fields in the order of Contact.Fields, tab-separated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Only Email1Address exists here; the real ContactProperty enumeration has a value for each
    /// contact field.
    /// </summary>
    public enum ContactProperty
    {
        Email1Address
    }

    public class ContactFolder
    {
        private ContactCollection items = new ContactCollection();

        public ContactCollection Items
        {
            get { return items; }
        }
    }

    public class ContactCollection : IEnumerable<Contact>
    {
        private List<Contact> contacts = new List<Contact>();

        internal ContactCollection()
        {
            foreach (string line in DeviceFolder.ReadLines("contacts.txt", Contact.Header))
            {
                Contact contact = new Contact(this);
                string[] values = line.Split('\t');
                for (int i = 0; i < values.Length && i < contact.Fields.Length; i++)
                {
                    contact.Fields[i] = DeviceFolder.Unescape(values[i]);
                }
                contacts.Add(contact);
            }
        }

        public Contact AddNew()
        {
            Contact contact = new Contact(this);
            contacts.Add(contact);
            return contact;
        }

        /// <summary>
        /// Rewrites contacts.txt with every contact of this collection.
        /// </summary>
        internal void Save()
        {
            List<string> lines = new List<string>();
            foreach (Contact contact in contacts)
            {
                lines.Add(string.Join("\t", Array.ConvertAll<string, string>(contact.Fields, DeviceFolder.Escape)));
            }
            DeviceFolder.WriteLines("contacts.txt", Contact.Header, lines);
        }

        public IEnumerator<Contact> GetEnumerator()
        {
            return contacts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return contacts.GetEnumerator();
        }
    }

    /// <summary>
    /// Every property starts as an empty string.
    /// </summary>
    public class Contact
    {
        internal const string Header = "# Contacts, one per line, tab-separated (empty fields allowed):\n"
            + "# first name, last name, company, e-mail, home street, home city, home state, home postal code, home phone,\n"
            + "# business street, business city, business state, business postal code, business phone\n";

        internal readonly string[] Fields = new string[14];
        private ContactCollection owner;

        internal Contact(ContactCollection owner)
        {
            this.owner = owner;
            for (int i = 0; i < Fields.Length; i++)
            {
                Fields[i] = string.Empty;
            }
        }

        public string FirstName { get { return Fields[0]; } set { Fields[0] = value; } }
        public string LastName { get { return Fields[1]; } set { Fields[1] = value; } }
        public string CompanyName { get { return Fields[2]; } set { Fields[2] = value; } }
        public string Email1Address { get { return Fields[3]; } set { Fields[3] = value; } }
        public string HomeAddressStreet { get { return Fields[4]; } set { Fields[4] = value; } }
        public string HomeAddressCity { get { return Fields[5]; } set { Fields[5] = value; } }
        public string HomeAddressState { get { return Fields[6]; } set { Fields[6] = value; } }
        public string HomeAddressPostalCode { get { return Fields[7]; } set { Fields[7] = value; } }
        public string HomeTelephoneNumber { get { return Fields[8]; } set { Fields[8] = value; } }
        public string BusinessAddressStreet { get { return Fields[9]; } set { Fields[9] = value; } }
        public string BusinessAddressCity { get { return Fields[10]; } set { Fields[10] = value; } }
        public string BusinessAddressState { get { return Fields[11]; } set { Fields[11] = value; } }
        public string BusinessAddressPostalCode { get { return Fields[12]; } set { Fields[12] = value; } }
        public string BusinessTelephoneNumber { get { return Fields[13]; } set { Fields[13] = value; } }

        internal string this[ContactProperty property]
        {
            get
            {
                switch (property)
                {
                    case ContactProperty.Email1Address:
                        return Email1Address;
                }
                return string.Empty;
            }
        }

        public void Update()
        {
            owner.Save();
        }
    }
}
