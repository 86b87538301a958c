// Stand-in for Microsoft.WindowsMobile.Forms (ChooseContactDialog): a small list dialog over the
// contacts in contacts.txt of the device folder (see PocketOutlookContacts.cs).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;

namespace Microsoft.WindowsMobile.Forms
{
    /// <summary>
    /// Lists the contacts that have every one of RequiredProperties filled. OK (button, Enter or a
    /// double click) with a row selected gives SelectedContact and, when properties were required,
    /// the first one's value as SelectedPropertyValue.
    /// </summary>
    public class ChooseContactDialog
    {
        public string Title = "Contacts";
        public ContactProperty[] RequiredProperties = new ContactProperty[0];
        private Contact selectedContact;
        private string selectedPropertyValue = string.Empty;

        public Contact SelectedContact
        {
            get { return selectedContact; }
        }

        public string SelectedPropertyValue
        {
            get { return selectedPropertyValue; }
        }

        public DialogResult ShowDialog()
        {
            List<Contact> shown = new List<Contact>();
            Form form = new Form();
            form.Text = Title;
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            foreach (Contact contact in new OutlookSession().Contacts.Items)
            {
                string text = contact.LastName.Length > 0 ? contact.LastName + ", " + contact.FirstName : contact.CompanyName + " " + contact.FirstName;
                bool complete = true;
                foreach (ContactProperty property in RequiredProperties)
                {
                    complete &= contact[property].Length > 0;
                    text += "  " + contact[property];
                }
                if (complete)
                {
                    shown.Add(contact);
                    list.Items.Add(text.Trim());
                }
            }
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
            form.Controls.Add(list);
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            if (shown.Count > 0)
            {
                list.SelectedIndex = 0;
            }
            DialogResult result = form.ShowDialog();
            int index = list.SelectedIndex;
            form.Dispose();
            if (result == DialogResult.OK && index >= 0)
            {
                selectedContact = shown[index];
                if (RequiredProperties.Length > 0)
                {
                    selectedPropertyValue = selectedContact[RequiredProperties[0]];
                }
                return result;
            }
            return DialogResult.Cancel;
        }
    }
}
