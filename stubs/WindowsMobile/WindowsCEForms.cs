// Stand-in for Microsoft.WindowsCE.Forms (Message.Create, MessageWindow.PostMessage only). Each
// posted message is appended to messages.txt in the device folder (see DeviceFolder.cs) where a
// run can read it. A message to a window (not HWND_BROADCAST, 0xFFFF) is also posted to that window
// through the X display, the way Mono's own PostMessage queues one (a _SWF_PostMessageAtom client
// message; under Mono a window handle is its X window), so a window of another program of the
// suite on the same display gets it in its message loop.
using System;
using System.Runtime.InteropServices;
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
            if (m.HWnd != (IntPtr)0xFFFF)
            {
                X11.Post(m);
            }
        }
    }

    /// <summary>
    /// The client message Mono's X11 driver turns into a posted message: window, then hwnd, msg,
    /// wparam and lparam. Without a display nothing is sent; an X error (a window that is gone) is
    /// ignored.
    /// </summary>
    internal static class X11
    {
        [StructLayout(LayoutKind.Sequential, Size = 192)]
        private struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            public IntPtr hwnd, msg, wparam, lparam, unused;
        }

        private delegate int ErrorHandler(IntPtr display, IntPtr error);
        private static readonly ErrorHandler ignore = delegate { return 0; };

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport("libX11")]
        private static extern int XSync(IntPtr display, bool discard);
        [DllImport("libX11")]
        private static extern IntPtr XSetErrorHandler(ErrorHandler handler);
        [DllImport("libX11")]
        private static extern IntPtr XSetErrorHandler(IntPtr handler);

        public static void Post(Message m)
        {
            IntPtr display;
            try
            {
                display = XOpenDisplay(IntPtr.Zero);
            }
            catch (DllNotFoundException)
            {
                return;
            }
            if (display == IntPtr.Zero)
            {
                return;
            }
            XClientMessageEvent e = new XClientMessageEvent();
            e.type = 33; // ClientMessage
            e.window = m.HWnd;
            e.message_type = XInternAtom(display, "_SWF_PostMessageAtom", false);
            e.format = 32;
            e.hwnd = m.HWnd;
            e.msg = (IntPtr)m.Msg;
            e.wparam = m.WParam;
            e.lparam = m.LParam;
            IntPtr old = XSetErrorHandler(ignore);
            XSendEvent(display, m.HWnd, false, IntPtr.Zero, ref e);
            XSync(display, false);
            XSetErrorHandler(old);
            XCloseDisplay(display);
        }
    }
}
