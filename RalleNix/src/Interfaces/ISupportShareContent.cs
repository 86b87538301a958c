using System;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// Content that can be sent by SMS or e-mail. The texts keep the &lt;Name&gt; and
    /// &lt;Message&gt; placeholders for the sharing code to fill in.
    /// </summary>
    public interface ISupportShareContent
    {
        string ProvideSmsMessage();
        string ProvideEmailSubject();
        string ProvideEmailBody();
    }
}
