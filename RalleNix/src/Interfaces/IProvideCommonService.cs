using System;
using System.Windows.Forms;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// The channel whose content ShareContent is asked to share.
    /// </summary>
    public enum ShareContext
    {
        Maps
    }

    /// <summary>
    /// Services the host offers the channel forms through Utility.CommonService, which may be null.
    /// The channel forms report ChannelFormReady on their first activation and ChannelFormClosing
    /// when they close. DisplayAlert, DisplayProduct and Search return true when the host has
    /// taken over, so a caller may close its form.
    /// </summary>
    public interface IProvideCommonService
    {
        void ChannelFormReady(string channel, Form form);
        void ChannelFormClosing(Form form);
        bool DisplayAlert(object sender, string key);
        bool DisplayProduct(object sender, string key);
        void DisplayCategory(object sender, string categoryID, out bool success);
        bool Search(Form form, out string address);
        void ShareContent(Form form, ShareContext context, object content);
    }
}
