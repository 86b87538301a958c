/*
 * Watches Windows CE power transitions on a background thread and turns them into the static
 * AllowAnimations flag and the StopAnimations and StartAnimations events. Start creates a message
 * queue and runs DoWork, which registers the queue for power-transition notifications and blocks
 * on it. The state word of each message decides between off, which clears the flag and raises
 * StopAnimations, and on, which sets the flag and raises StartAnimations. Stop sets done, signals
 * the queue handle, then aborts and joins the thread, and DoWork's finally block unregisters and
 * closes the queue. All state is static, so there is one watcher per process, and the events are
 * raised on the worker thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.CompilerServices;

namespace RalleNix.Miscellaneous
{
    public class PowerState
    {
        #region Windows CE dll hooks

        /// <summary>
        ///     Message queue option structure
        /// </summary>
        public struct MsgQOptions
        {
            /// <summary>
            /// Start sets this to the marshalled size of the struct before it calls CreateMsgQueue.
            /// </summary>
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public bool bReadAccess;
        }

        [DllImport("coredll.dll")]
        private static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, uint Flags);

        [DllImport("coredll.dll")]
        private static extern bool StopPowerNotifications(IntPtr hNotify);

        [DllImport("coredll.dll")]
        private static extern uint WaitForSingleObject(IntPtr hHandle, uint wait);

        [DllImport("coredll.dll")]
        private static extern IntPtr CreateMsgQueue(string name, ref MsgQOptions options);

        [DllImport("coredll.dll")]
        private static extern bool ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, uint cbBufSize,
            ref uint lpNumRead, int dwTimeout, ref uint pdwFlags);

        [DllImport("coredll.dll")]
        private static extern bool CloseMsgQueue(IntPtr hMsg);

        [DllImport("coredll.dll")]
        private static extern bool EventModify(IntPtr hEvent, uint flag);

        #endregion

        #region Constants and Variables

        private const uint PBT_TRANSITION = 0x00000001; // Power state transition
        private const uint INFINITE = 0xFFFFFFFF; // Infinite timeout
        private const uint POWER_STATE_ON = 0x00010000; // on state
        private const uint EVENT_SET = 0x00000003; // SetEvent
        /// <summary>
        /// Used both as the queue's largest message size and as the read buffer length, so one read
        /// fits any message.
        /// </summary>
        private const int MsgQueSize = 39; // size of message
        private static IntPtr hMsgQue = IntPtr.Zero;
        private static IntPtr hNotify = IntPtr.Zero;
        /// <summary>
        /// Set to true by Stop and checked by the worker after every wake-up.
        /// </summary>
        private static bool done;
        private static Thread t;
        /// <summary>
        /// Written by the worker thread and readable from anywhere.
        /// </summary>
        public static bool AllowAnimations = true;

        #endregion

        public delegate void AnimationState();
        #region Events

        private static AnimationState stopAnimationsHandlers;

        public static event AnimationState StopAnimations
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { stopAnimationsHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { stopAnimationsHandlers -= value; }
        }

        private static AnimationState startAnimationsHandlers;

        public static event AnimationState StartAnimations
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { startAnimationsHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { startAnimationsHandlers -= value; }
        }

        #endregion

        public static void Start()
        {
            // do not start this thread on a PocketPC
            if (Configuration.IsPocketPC)
            {
                return;
            }

            // A non-null thread means a watcher already exists, so a second Start returns at once.
            if (t != null)
            {
                return;
            }

            // create thread communication queue
            var options = new MsgQOptions();
            options.dwFlags = 0;
            options.dwMaxMessages = 0;
            options.cbMaxMessage = MsgQueSize;
            options.bReadAccess = true;
            // Marshal.SizeOf depends only on the layout, not on the field values, so setting this
            // last is fine.
            options.dwSize = (uint) Marshal.SizeOf(options);
            // The null name makes the queue unnamed. The returned handle is the one the worker
            // registers, waits on and reads from.
            hMsgQue = CreateMsgQueue(null, ref options);

            // unable to create communication queue, chances are it's a PPC 
            if (hMsgQue == IntPtr.Zero)
            {
                return;
            }

            // create thread
            t = new Thread(DoWork);
            // A background thread does not keep the process alive on exit.
            t.IsBackground = true;
            // Reset before starting, so a done flag left by an earlier Stop does not end the new
            // thread at once.
            done = false;
            t.Start();
        }

        public static void Stop()
        {
            // make sure the thread is actually running
            if (t == null)
            {
                return;
            }

            // stop the thread
            done = true;
            // Signalling the queue handle wakes WaitForSingleObject, so the worker sees done and
            // breaks. Abort covers a thread that has not yet exited: DoWork's catch absorbs the
            // abort, and its finally still closes the queue.
            EventModify(hMsgQue, EVENT_SET);
            Thread.Sleep(0);
            // A local copy, because DoWork sets t to null when it ends.
            var worker = t;
            if (worker != null)
            {
                worker.Abort();
                worker.Join();
            }
            // Cleared so that Start can create a new watcher.
            t = null;
        }

        private static void DoWork()
        {
            var b = new byte[MsgQueSize];
            uint rs = 0;
            uint f = 0;

            try
            {
                // Register to receive power notifications.
                hNotify = RequestPowerNotifications(hMsgQue, PBT_TRANSITION);
                // When registration fails, the finally block still closes the queue and the method
                // then clears t.
                if (hNotify == IntPtr.Zero)
                {
                    return;
                }

                do
                {
                    // Wait...
                    WaitForSingleObject(hMsgQue, INFINITE);
                    // Checked straight after waking, so Stop's signal ends the loop without
                    // reading a message.
                    if (done)
                    {
                        break;
                    }

                    // Receieved notification
                    ReadMsgQueue(hMsgQue, b, (uint) b.Length, ref rs, 0, ref f);
                    // The power state word sits in bytes 4 to 7 of the message.
                    uint msg = ConvertByteArray(b, 4);
                    // A clear POWER_STATE_ON bit is treated as power off.
                    if ((msg & POWER_STATE_ON) == 0)
                    {
                        // off
                        AllowAnimations = false;
                        // Subscriber exceptions are swallowed, so a failing handler does not end
                        // the watch loop.
                        try
                        {
                            if (stopAnimationsHandlers != null)
                                stopAnimationsHandlers();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // on
                        AllowAnimations = true;
                        try
                        {
                            if (startAnimationsHandlers != null)
                                startAnimationsHandlers();
                        }
                        catch
                        {
                        }
                    }
                } while (!done);
            }
            catch
            {
            }
            finally
            {
                // Stop receiving power notifications.
                if (hNotify != IntPtr.Zero)
                {
                    // Unregistered before the queue closes, and set to zero so the state reads as
                    // not registered.
                    StopPowerNotifications(hNotify);
                    hNotify = IntPtr.Zero;
                }

                // close message queue
                if (hMsgQue != IntPtr.Zero)
                {
                    // Zeroed so a later Start begins with a fresh queue.
                    CloseMsgQueue(hMsgQue);
                    hMsgQue = IntPtr.Zero;
                }
            }
            // done
            t = null;
        }

        /// <summary>
        /// Reads four bytes as a little-endian unsigned value. The weights are 1, 256,
        /// POWER_STATE_ON (which equals 65536) and 0x1000000. For example, the bytes 00 00 01 00
        /// give 0x00010000, which passes the on test.
        /// </summary>
        private static uint ConvertByteArray(byte[] array, int offset)
        {
            uint v = 0;
            v += array[offset];
            v += array[offset + 1]*256u;
            v += array[offset + 2]*POWER_STATE_ON;
            v += array[offset + 3]*0x1000000u;
            return v;
        }
    }
}
