// Stand-in for Microsoft.WindowsCE.Forms (Message.Create, MessageWindow.PostMessage only). There
// are no device windows to post to, so each posted message is appended to messages.txt in the
// device folder (see DeviceFolder.cs) where a run can read it.
using System;
using Microsoft.WindowsMobile;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wparam;
            m.LParam = lparam;
            return m;
        }
    }

    public class MessageWindow
    {
        private const string Header = "# Messages posted by MessageWindow.PostMessage: time<TAB>hwnd<TAB>msg<TAB>wparam<TAB>lparam (hex)\n";

        public static void PostMessage(ref Message m)
        {
            DeviceFolder.Append("messages.txt", Header, m.HWnd.ToString("X"), m.Msg.ToString("X"),
                m.WParam.ToString("X"), m.LParam.ToString("X"));
        }
    }
}
