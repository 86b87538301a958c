using System;
using System.IO;
using System.Text;
using RalleNix.Server;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// One command of a SupercallProxyServer batch. GetDesc names the item in the log, GetCommand
    /// goes into the command list (its reply section ends with "&lt;/command&gt;"), ConstructURL
    /// appends the item's parameters for its position id, and ProcessResponse reads the item's
    /// section from the shared reply stream.
    /// </summary>
    public interface ISupportSupercall
    {
        string GetDesc();
        string GetCommand();
        void ConstructURL(int id, StringBuilder sbURL);
        bool ProcessResponse(Stream dataStream, ProxyServerBase psBase);
    }
}
