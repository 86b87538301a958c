/*
 * Runs a ProxyServerBase job on a background thread behind a progress strip and reports the
 * outcome on the UI thread. The constructor sizes the control from the measured Connecting text,
 * puts a Cancel menu on the parent form, links the proxy back to this control and, for the Process
 * type, starts the worker at once. The worker guards the job with a ten-minute timer that aborts
 * the thread, and on exit invokes ThreadFinished, which raises the completed event and stops the
 * animation timer. The size setters are exposed as delegates for marshalling with Invoke, and a
 * 200 ms timer cycles the hand images drawn at the right edge.
 */
using System;
using System.Collections.Generic;

using RalleNix.Miscellaneous;

namespace RalleNix.Server
{
    /// <summary>
    /// Callbacks carrying no payload, a progress value, or a size for the setters that update the
    /// bar.
    /// </summary>
    public delegate void ProxyRequestCompleted(object sender);
    public delegate void ProxyRequestCancelled(object sender);
    public delegate void ProxyRequestProgress(object sender, int progress);
    public delegate void DelegateThreadFinished();
    public delegate void DelegateSetTotalSize(int totalSize);
    public delegate void DelegateSetSizeDownloaded(int sizeDownloaded);

    public class ProxyServerProgressControl : System.Windows.Forms.UserControl
    {
        #region Member Variables
        // Required designer variable.
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label labelConnecting;

        /// <summary>
        /// Given to the constructor, which points the proxy's form field back at this control.
        /// </summary>
        public ProxyServerBase ProxyServer = null;
        /// <summary>
        /// Form that receives the Cancel menu; when null, no menu is installed.
        /// </summary>
        private RalleNix.Forms.BaseForm ParentForm = null;

        private System.Windows.Forms.MainMenu mainMenuCancelUpdate;
        private System.Windows.Forms.MenuItem menuItemCancel;

        /// <summary>
        /// Frame drawn by OnPaint; ndxAnimation is the index of the next frame to show.
        /// </summary>
        private System.Drawing.Image imgHand = null;
        int ndxAnimation = 0;

        protected static RalleNix.util.logging.Logger logger = RalleNix.util.logging.LogManager.getLogManager().getLogger("Server");

        /// <summary>
        /// Shared by every instance and filled once by LoadImages, so the frames are loaded only
        /// for the first control.
        /// </summary>
        protected static List<System.Drawing.Image> imgList = new List<System.Drawing.Image>();

        private DBGraphics memGraphics = new DBGraphics();

        /// <summary>
        /// Built in the constructor over ThreadFinished and ThreadCancelled so Invoke can run them
        /// on the UI thread.
        /// </summary>
        private DelegateThreadFinished delegateThreadFinished;
        private DelegateThreadFinished delegateThreadCancelled;
        public DelegateSetTotalSize delegateSetTotalSize;
        public DelegateSetSizeDownloaded delegateSetSizeDownloaded;
        #endregion

        /// <summary>
        /// The buffer is released on both dispose paths and nulled so a second call skips it;
        /// designer components only when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (memGraphics != null)
            {
                memGraphics.Dispose();
                memGraphics = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelConnecting = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            //
            // progressBar1
            //
            this.progressBar1.Visible = false;
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.progressBar1.Name = "progressBar1";
            //
            // labelConnecting
            //
            this.labelConnecting.Visible = false;
            this.labelConnecting.ForeColor = System.Drawing.Color.FromArgb(0, 173, 168);
            this.labelConnecting.Name = "labelConnecting";
            //
            // timer1
            //
            this.timer1.Enabled = true;
            this.timer1.Interval = 200;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // form
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.labelConnecting);
            this.Controls.Add(this.progressBar1);
            this.Name = "ProxyServerProgressControl";
            this.Size = new System.Drawing.Size(236, 0);
            this.ResumeLayout(false);
        }
        #endregion


        public enum ProxyTypes { Process, DownloadFile };
        /// <summary>
        /// Defaults to DownloadFile, but the constructors pass Process unless a type is given.
        /// </summary>
        public ProxyServerProgressControl.ProxyTypes ProxyType = ProxyTypes.DownloadFile;
        /// <summary>
        /// Both must be non-empty for a DownloadFile job to run; otherwise the worker does no work
        /// and still reports completion.
        /// </summary>
        public string RemoteFile = String.Empty;
        public string LocalFile = String.Empty;

        public event ProxyRequestCompleted ProxyRequestCompleted;
        /// <summary>
        /// Handler exceptions are logged and swallowed, as in the two raisers below.
        /// </summary>
        public virtual void OnProxyRequestCompleted()
        {
            try
            {
                if (ProxyRequestCompleted != null)
                {
                    ProxyRequestCompleted(this);
                }
            }
            catch (Exception e)
            {
                logger.severe(e.Message);
            }
        }

        public event ProxyRequestCancelled ProxyRequestCancelled;
        public virtual void OnProxyRequestCancelled()
        {
            try
            {
                if (ProxyRequestCancelled != null)
                {
                    ProxyRequestCancelled(this);
                }
            }
            catch (Exception e)
            {
                logger.severe(e.Message);
            }
        }

        public event ProxyRequestProgress ProxyRequestProgress;
        /// <summary>
        /// Called from SetSizeDownloaded with the raw downloaded size, not a percentage.
        /// </summary>
        public virtual void OnProxyReportProgress(int progress)
        {
            try
            {
                if (ProxyRequestProgress != null)
                {
                    ProxyRequestProgress(this, progress);
                }
            }
            catch (Exception e)
            {
                logger.severe(e.Message);
            }
        }

        #region Constructor
        /// <summary>
        /// Defaults to checkDailyMonthly true and the Process type, so this overload starts the
        /// worker at once.
        /// </summary>
        public ProxyServerProgressControl(RalleNix.Forms.BaseForm form, ProxyServerBase proxyServer)
            : this(form, proxyServer, true)
        { }

        public ProxyServerProgressControl(RalleNix.Forms.BaseForm form, ProxyServerBase proxyServer, bool checkDailyMonthly)
            : this(form, proxyServer, checkDailyMonthly, ProxyTypes.Process)
        { }

        public bool ParentVisible = true;
        /// <summary>
        /// Passed to ProxyServer.Process by the worker.
        /// </summary>
        bool CheckDailyMonthly = true;
        public ProxyServerProgressControl(RalleNix.Forms.BaseForm form, ProxyServerBase proxyServer, bool checkDailyMonthly, ProxyTypes type)
        {
            InitializeComponent();
            ParentForm = form;

            // Must run before the sizing below, which reads imgList[0].
            ProxyServerProgressControl.LoadImages();

            // Replaces the parent form's menu with a single Cancel item wired to CancelRequest.
            if (ParentForm != null)
            {
                mainMenuCancelUpdate = new System.Windows.Forms.MainMenu();
                this.menuItemCancel = new System.Windows.Forms.MenuItem();
                this.mainMenuCancelUpdate.MenuItems.Add(this.menuItemCancel);

                this.menuItemCancel.Text = RalleNix.Data.SharedStrings.Cancel;
                this.menuItemCancel.Click += new EventHandler(menuItemCancel_Click);

                ParentForm.Menu = mainMenuCancelUpdate;
            }

            labelConnecting.Text = RalleNix.Data.SharedStrings.Connecting;

            // A throwaway control supplies the Graphics used to measure the label text.
            using (System.Windows.Forms.Control c = new System.Windows.Forms.Control())
            {
                System.Drawing.Graphics g = c.CreateGraphics();
                System.Drawing.SizeF numSize = g.MeasureString(labelConnecting.Text, labelConnecting.Font);
                // Height is four thirds of the text height plus a scaled 4: text 18 pixels high
                // gives 24 plus ScaleY(4). The label is then centered vertically one pixel low.
                int height = (int)(numSize.Height * 4.0f / 3.0f) + Configuration.ScaleY(4);
                this.Size = new System.Drawing.Size(this.Size.Width, height);
                labelConnecting.Size = new System.Drawing.Size((int)numSize.Width, (int)numSize.Height);
                labelConnecting.Location = new System.Drawing.Point(labelConnecting.Location.X,
                    (this.Size.Height - labelConnecting.Size.Height) / 2 + 1);

                // progressBar
                this.progressBar1.Size = new System.Drawing.Size(this.Size.Width - imgList[0].Width - Configuration.ScaleX(20), (int)numSize.Height);
                // The bar's width is the control width less the first hand image and a scaled 20
                // margin, leaving the right edge for the animation; here it is centered
                // vertically.
                this.progressBar1.Location = new System.Drawing.Point(this.progressBar1.Location.X,
                    (this.Size.Height - this.progressBar1.Size.Height) / 2);

                g.Dispose();
            }

            CheckDailyMonthly = checkDailyMonthly;
            ProxyType = type;

            // Shows frame 0 first and leaves ndxAnimation at 1 for the next tick.
            imgHand = imgList[ndxAnimation++];

            delegateSetTotalSize = new DelegateSetTotalSize(this.SetTotalSize);
            delegateSetSizeDownloaded = new DelegateSetSizeDownloaded(this.SetSizeDownloaded);
            delegateThreadCancelled = new DelegateThreadFinished(ThreadCancelled);
            delegateThreadFinished = new DelegateThreadFinished(ThreadFinished);

            ProxyServer = proxyServer;
            // proxyServer must not be null, as it is dereferenced here.
            ProxyServer.form = this;

            // The handle is made now, on the UI thread, so the worker's Invoke is marshalled to it.
            this.CreateHandle();
            // Paints the control synchronously before the worker can start.
            this.Update();
            // Only Process jobs start here; a DownloadFile caller sets RemoteFile and LocalFile
            // and then calls StartThread.
            if (type == ProxyTypes.Process)
            {
                StartThread();
            }
            labelConnecting.Visible = true;
        }

        /// <summary>
        /// Fills the shared list only while it is empty, so later calls return without loading.
        /// </summary>
        private static void LoadImages()
        {
            if (imgList.Count == 0)
            {
                imgList.Add(Utility.LoadImage("ExpressResources.Shared.aHand_0.png"));
                imgList.Add(Utility.LoadImage("ExpressResources.Shared.aHand_1.png"));
                imgList.Add(Utility.LoadImage("ExpressResources.Shared.aHand_2.png"));
                imgList.Add(Utility.LoadImage("ExpressResources.Shared.aHand_3.png"));
                imgList.Add(Utility.LoadImage("ExpressResources.Shared.aHand_4.png"));
                imgList.Add(Utility.LoadImage("ExpressResources.Shared.aHand_5.png"));
            }
        }

        #endregion

        private System.Threading.Thread workerThread;

        /// <summary>
        /// Runs Process on a background thread, which does not keep the application alive; calling
        /// it again starts another worker and replaces the stored reference.
        /// </summary>
        public void StartThread()
        {
            logger.info("ProxyServerProgressControl.StartThread");
            this.workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.Process));
            this.workerThread.IsBackground = true;
            this.workerThread.Start();
        }

        /// <summary>
        /// Callback for the watchdog timer, whose state argument is not used. Abort raises
        /// ThreadAbortException inside Process, and its finally block still reports completion.
        /// </summary>
        public void KillThread(Object o)
        {
            logger.info("ProxyServerProgressControl.KillThread");
            if (this.workerThread != null)
            {
                try
                {
                    this.workerThread.Abort();
                }
                catch (Exception ex)
                {
                    logger.severe(ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks the proxy to cancel, then runs ThreadCancelled on the UI thread, raising the
        /// cancelled event and stopping the animation. The worker is not stopped here, so when it
        /// ends ThreadFinished raises the completed event as well.
        /// </summary>
        public void CancelRequest()
        {
            logger.info("ProxyServerProgressControl.CancelRequest");
            try
            {
                if (ProxyServer != null)
                {
                    this.ProxyServer.Cancel();
                }

                this.Invoke(this.delegateThreadCancelled);
            }
            catch (Exception ex)
            {
                logger.severe(ex.Message);
            }
        }

        /// <summary>
        /// Swaps the Connecting label for the progress bar with range 0 to totalSize; it touches
        /// controls, so it must run on the UI thread, e.g. through delegateSetTotalSize.
        /// </summary>
        private void SetTotalSize(int totalSize)
        {
            labelConnecting.Visible = false;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = totalSize;
            this.progressBar1.Visible = true;
        }

        /// <summary>
        /// Returns the ProgressBar default maximum of 100 until SetTotalSize runs.
        /// </summary>
        public int TotalSize
        {
            get { return this.progressBar1.Maximum; }
        }

        /// <summary>
        /// Setting Value outside Minimum to Maximum makes ProgressBar throw
        /// ArgumentOutOfRangeException, so sizes must stay within the total set earlier; the
        /// progress event then gets the same raw size.
        /// </summary>
        private void SetSizeDownloaded(int sizeDownloaded)
        {
            progressBar1.Value = sizeDownloaded;

            OnProxyReportProgress(sizeDownloaded);
        }

        #region thread callbacks
        /// <summary>
        /// Raises the cancelled event before stopping the animation timer.
        /// </summary>
        private void ThreadCancelled()
        {
            logger.info("ProxyServerProgressControl.ThreadCancelled");

            OnProxyRequestCancelled();

            timer1.Enabled = false;
            timer1.Dispose();
        }

        /// <summary>
        /// Raises the completed event, then stops and disposes the animation timer so the hand
        /// stops moving.
        /// </summary>
        private void ThreadFinished()
        {
            logger.info("ProxyServerProgressControl.ThreadFinished");

            OnProxyRequestCompleted();

            timer1.Enabled = false;
            timer1.Dispose();
        }
        #endregion

        /// <summary>
        /// Keeps the device awake and arms a one-shot watchdog that aborts this thread, then runs
        /// the job chosen by ProxyType. Aborts and disposed-object errors are logged; other
        /// exceptions are not caught here, though the finally block still runs.
        /// </summary>
        private void Process()
        {
            logger.entering("ProxyServerProgressControl", "Process");
            System.Threading.Timer timer = null;
            try
            {
                if (this.ProxyServer != null)
                {
                    Utility.AllowDeviceSleep(false);
                    System.Threading.TimerCallback cb = new System.Threading.TimerCallback(this.KillThread);
                    // Due time 600000 ms and period -1, so it fires at most once, ten minutes
                    // after the job starts.
                    timer = new System.Threading.Timer(cb, null, 10 * 60 * 1000, -1);

                    if (ProxyType == ProxyTypes.Process)
                    {
                        ProxyServer.Process(this.CheckDailyMonthly);
                    }
                    else if (ProxyType == ProxyTypes.DownloadFile && RemoteFile.Length > 0 && LocalFile.Length > 0)
                    {
                        ProxyServer.DownloadFile(RemoteFile, LocalFile);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                logger.severe("ThreadAbortException");
            }
            catch (ObjectDisposedException)
            {
                logger.severe("ObjectDisposedException");
            }
            finally
            {
                if (timer != null)
                {
                    // Disarms the watchdog before disposing it so it cannot abort the thread
                    // during the completion steps.
                    timer.Change(-1, -1);
                    timer.Dispose();
                }

                // Completion is reported on the UI thread, including after an abort or a
                // disposed-object error, unless the control itself has already been disposed.
                try
                {
                    // Invoke blocks until ThreadFinished has run on the UI thread; it throws
                    // InvalidOperationException when the control has no window handle any more.
                    this.Invoke(this.delegateThreadFinished);
                }
                catch (InvalidOperationException ex)
                {
                    logger.severe(ex.Message);
                }
                // Sleep is allowed again only after completion has been reported.
                Utility.AllowDeviceSleep(true);
                logger.exiting("ProxyServerProgressControl", "Process");
            }
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            this.CancelRequest();
        }

        /// <summary>
        /// Steps through the shared frames and wraps to 0 after the last, so six frames show 0 to 5
        /// and then 0 again.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (ndxAnimation >= 0 && ndxAnimation < imgList.Count)
            {
                imgHand = imgList[ndxAnimation++];
                if (ndxAnimation >= imgList.Count)
                {
                    ndxAnimation = 0;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Left empty so no background is painted separately; OnPaint fills the whole area itself.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
        }

        /// <summary>
        /// Clears to white and draws the hand frame 5 scaled pixels from the right edge, centered
        /// vertically, then a separator line at y = 1. Any painting exception is swallowed.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                memGraphics.CreateDoubleBuffer(e.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);

                System.Drawing.Graphics g = e.Graphics;
                if (memGraphics.CanDoubleBuffer())
                {
                    g = memGraphics.g;
                }

                g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

                if (imgHand != null)
                {
                    int x, y;
                    x = this.ClientRectangle.Right - Configuration.ScaleX(5) - imgHand.Width;
                    y = this.ClientRectangle.Top + (this.ClientRectangle.Height / 2 - imgHand.Height / 2);
                    g.DrawImage(imgHand, x, y);
                }

                g.DrawLine(Constants.SeparatorLinePen, 0, 1, this.ClientRectangle.Right, 1);

                if (memGraphics.CanDoubleBuffer())
                {
                    memGraphics.Render(e.Graphics);
                }
            }
            catch { }
        }
    }
}
