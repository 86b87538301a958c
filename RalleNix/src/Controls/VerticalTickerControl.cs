/*
 * Shows a list of ticker messages one line at a time, sliding each new line up from the bottom
 * edge and then holding it. A scroll timer and a hold timer take turns. Holding ends by advancing
 * the index and starting the scroll. The scroll ends when the line reaches the top, which starts
 * the hold again. Source texts too wide for the text area are split at spaces into several lines
 * ending or starting with "...", which share the source's key; that key is passed with the click
 * and change events. Power-state events stop and restart the animation, and focus pauses it and
 * can grow the control's height.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.WindowsMobile.Forms;
using RalleNix.Miscellaneous;
using PowerState = RalleNix.Miscellaneous.PowerState;
using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Controls
{
    public class VerticalTickerControl : UserControl, ISupportTabbing
    {
        /// <summary>
        /// Used to marshal Stop and Start onto the UI thread through Invoke.
        /// </summary>
        private delegate void Task();
        /// <summary>
        /// Both timers are created lazily by Start and are never enabled together: each start
        /// routine calls StopTimers first.
        /// </summary>
        private System.Windows.Forms.Timer timerScrolling = null, timerStable = null;
        IContainer components = null;

        #region old memberlis
        private static string Ellipses = "...";
        /// <summary>
        /// Milliseconds between scroll steps; each step moves the text up by nPixelSlide pixels.
        /// Only read when Start creates the timers.
        /// </summary>
        public int timerScrollingInterval = 50;
        /// <summary>
        /// Milliseconds a line stays still before the next one scrolls in. Only read when Start
        /// creates the timers.
        /// </summary>
        public int timerStableInterval = 2000;
        /// <summary>
        /// When true, moving past either end wraps around; when false, NextMessage and
        /// PreviousMessage stay put and report false at the ends.
        /// </summary>
        public bool bLoopMessages = true;

        /// <summary>
        /// Static texts shared by every instance, drawn while a deferred list is split and for the
        /// previous line before any has been shown; they remain empty until LocalizeControl runs.
        /// </summary>
        static private string Initializing = string.Empty;
        static private string Loading = string.Empty;

        private bool bUseRenderedBkgrnd = true;
        private bool bStopped = true;

        /// <summary>
        /// One drawable line and the key of the source item it came from; a long source yields
        /// several items with the same key.
        /// </summary>
        private class TMessageItem {
            public object objKey;
            public string sMessage = string.Empty;

            public TMessageItem(string sMsg, object key) {
                this.sMessage = sMsg;
                this.objKey = key;
            }
        }

        private List<TMessageItem> listMessages;
        /// <summary>
        /// Holds a list passed with deferred loading; the next paint splits it into listMessages
        /// and sets this back to null.
        /// </summary>
        private List<ISupportGetTickerText> SourceMessageList = null;

        /// <summary>
        /// Both indices are -1 until the first NextMessage. nPreviousMessage is the line that
        /// slides off the top during a scroll.
        /// </summary>
        private int nCurrentMessage = -1;
        private int nPreviousMessage = -1;
        private bool bHaveFocus = false;

        /// <summary>
        /// Cached height of the left banner image, shared by all instances and filled on first read
        /// of TickerHeight.
        /// </summary>
        static private int _TickerHeight = 0;
        static private Image imgLeft = null, imgMiddle = null, imgRight = null;

        private Rectangle rectTextCurrent = Rectangle.Empty;
        private Rectangle rectTextPrevious = Rectangle.Empty;
        private Rectangle rectLeftArrow = Rectangle.Empty;
        private Rectangle rectRightArrow = Rectangle.Empty;

        /// <summary>
        /// Width of each navigation arrow area; it sets the gap between the text rectangle and the
        /// side edges.
        /// </summary>
        private int nNavigationArrowWidth = Configuration.ScaleX(8);
        private int nPixelSlide = 1;

        /// <summary>
        /// Height before SetFocus grew the control; LoseFocus restores it only when it is nonzero.
        /// </summary>
        private int nOriginalHeight = 0;
        #endregion

        /// <summary>
        /// Subscribes to the static PowerState events through stored delegates, so that Dispose can
        /// remove the same delegate instances.
        /// </summary>
        public VerticalTickerControl() {
            InitializeComponent();

            if (Configuration.IsHiResScreen) {
                nNavigationArrowWidth = Configuration.ScaleX(12);
            } else {
                nNavigationArrowWidth = Configuration.ScaleX(8);
            }

            SourceMessageList = null;
            listMessages = new List<TMessageItem>();

            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            stringFormat.LineAlignment = StringAlignment.Center;

            StopAnimationDelegate = new PowerState.AnimationState(PowerState_StopAnimations);
            StartAnimationDelegate = new PowerState.AnimationState(PowerState_StartAnimations);
            PowerState.StopAnimations += StopAnimationDelegate;
            PowerState.StartAnimations += StartAnimationDelegate;
        }

        /// <summary>
        /// Off-screen buffer that OnPaint draws into when double buffering is possible, then copies
        /// to the screen in one step.
        /// </summary>
        private DBGraphics memGraphics = new DBGraphics();
        private Size thisSize = new Size(0, 0);
        private StringFormat stringFormat = new StringFormat();
        /// <summary>
        /// Returned by getItem for any out-of-range index, so painting an empty or unselected
        /// ticker draws an empty string instead of indexing out of range.
        /// </summary>
        private TMessageItem NullMessageItem = new TMessageItem(string.Empty, null);

        #region static desingner InitializeComponent()
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #region Dispose()
        /// <summary>
        /// Unsubscribes from the static power events, which would otherwise keep this control
        /// reachable and call it after disposal. It then stops and disables both timers.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                PowerState.StopAnimations -= StopAnimationDelegate;
                PowerState.StartAnimations -= StartAnimationDelegate;

                Stop();

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Set/GetFocus()

        #region status member
        /// <summary>
        /// Reused triangle buffer filled by DrawNavigationArrows for each arrow.
        /// </summary>
        private Point[] points = new Point[3];
        #endregion

        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);
        }
        #endregion

        protected override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Stops the timers before the window goes away, so no tick invalidates a control without a
        /// handle.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e) {
            Stop();
            base.OnHandleDestroyed(e);
        }

        #region LoadImages()
        /// <summary>
        /// Loads the three banner pieces into static fields shared by every instance; OnPaint and
        /// TickerHeight call this when the left image is still null.
        /// </summary>
        static private void LoadImages() {
            imgLeft = Utility.LoadImage("ExpressResources.Shared.banner_left.png");
            imgMiddle = Utility.LoadImage("ExpressResources.Shared.banner_middle.png");
            imgRight = Utility.LoadImage("ExpressResources.Shared.banner_right.png");
        }
        #endregion

        #region properties
        /// <summary>
        /// Setting this also resets the arrow width: 12 scaled pixels only for a rendered
        /// background on a hi-res screen, 8 otherwise.
        /// </summary>
        public bool UseRenderedBkgrnd {
            get { return this.bUseRenderedBkgrnd; }
            set {
                this.bUseRenderedBkgrnd = value;
                if (value && Configuration.IsHiResScreen) {
                    nNavigationArrowWidth = Configuration.ScaleX(12);
                } else {
                    nNavigationArrowWidth = Configuration.ScaleX(8);
                }
            }
        }

        /// <summary>
        /// Loads the banner images if needed and caches the left image's height, so callers can
        /// size the control before any instance paints.
        /// </summary>
        static public int TickerHeight {
            get {
                if (imgLeft == null) {
                    LoadImages();
                }
                if (_TickerHeight == 0) {
                    _TickerHeight = imgLeft.Height;
                }
                return _TickerHeight;
            }
        }

        private bool _SupportsScrolling = true;
        public bool SupportsScrolling {
            get { return _SupportsScrolling; }
            set { _SupportsScrolling = value; }
        }

        /// <summary>
        /// True when split lines exist or a deferred source list is still waiting to be split.
        /// </summary>
        public bool MessagesExist {
            get {
                bool result = false;
                if (this.listMessages != null)
                    result = (this.listMessages.Count > 0);

                // the SourceMessage list will be created on demand by whoever 
                // wants the sourcelist
                if (!result && SourceMessageList != null)
                    result = SourceMessageList.Count > 0;

                return result;
            }
        }
        #endregion

        #region LocalizeControl()
        public void LocalizeControl() {
            Initializing = SharedStrings.Initializing;
            Loading = SharedStrings.Loading;
        }
        #endregion

        #region LoadMessageList()
        /// <summary>
        /// Accepted only when no deferred list is pending; otherwise it returns false and ignores
        /// the new list. With bDeferLoad the list is only stored, and the next paint splits it.
        /// Without it, existing lines are replaced at once, measured with a temporary control's
        /// Graphics because this control may not have a handle yet.
        /// </summary>
        public bool LoadMessageList(List<ISupportGetTickerText> MessageList, bool bDeferLoad) {
            if (this.SourceMessageList == null) {
                if (bDeferLoad) {
                    // we just want to load this list on demand
                    SourceMessageList = MessageList;
                } else {
                    listMessages.Clear();

                    using (Control tempControl = new Control()) {
                        Graphics g = tempControl.CreateGraphics();

                        SplitMessages(MessageList, g, Constants.FontSmallBold);

                        g.Dispose();
                    }
                    // While stopped, the text rectangle is reset at once, because StartScrollTimer
                    // below returns early and would not reposition it.
                    if (bStopped) {
                        rectTextCurrent = GetRectangleForDrawingText();
                    }
                    StartScrollTimer();
                    // Moves to the first line (index 0 after -1); if the ticker is running, the
                    // first line slides up from the bottom.
                    this.NextMessage();
                }
                this.Invalidate();
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Selects the first line whose key equals the given key, setting both indices to it so no
        /// previous line is drawn. It raises no change event and does not repaint; when no key
        /// matches, nothing changes.
        /// </summary>
        public void SelectMessageByKey(object key) {
            for (int i = 0; i < listMessages.Count; i++) {
                if (listMessages[i].objKey.Equals(key)) {
                    nPreviousMessage = i;
                    nCurrentMessage = i;
                    break;
                }
            }
        }

        private TMessageItem getItem(int ndx) {
            if ((ndx >= 0) && (ndx < listMessages.Count)) {
                return listMessages[ndx];
            } else {
                return this.NullMessageItem;
            }
        }
        #endregion

        #region Start/Stop/StartStableTimer()
        public bool HandleKey(KeyEventArgs e) { return false; }

        #region EventTickerClicked
        public event EventTickerClicked EventTickerClicked;
        /// <summary>
        /// Raises the click event with the current line's key. It does nothing when no handler is
        /// attached, the list is empty or no line has been shown yet.
        /// </summary>
        protected virtual void OnTickerClicked() {
            if ((EventTickerClicked != null) && (listMessages != null) && (listMessages.Count > 0) && (nCurrentMessage >= 0)) {
                EventTickerClicked(this, this.getItem(nCurrentMessage).objKey);
            }
        }
        #endregion

        #region EventTickerChanged
        public event EventTickerChanged EventTickerChanged;

        protected virtual void OnTickerChanged() {
            if ((EventTickerChanged != null) && (listMessages != null) && (listMessages.Count > 0) && (nCurrentMessage >= 0)) {
                EventTickerChanged(this, this.getItem(nCurrentMessage).objKey);
            }
        }
        #endregion

        /// <summary>
        /// Pauses the animation while focused and, when nIncreaseHeightWhenFocused is positive,
        /// remembers the current height and grows the control by that amount. For example, 20
        /// pixels plus 6 gives 26, and the text rectangle is recomputed for the new size.
        /// </summary>
        public bool SetFocus() {
            bHaveFocus = true;
            Stop();

            if (nIncreaseHeightWhenFocused > 0) {
                this.nOriginalHeight = this.Height;
                this.Height += this.nIncreaseHeightWhenFocused;
                rectTextCurrent = GetRectangleForDrawingText();
            }

            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Restarts the animation and restores the remembered height. It also clears the arrow hit
        /// areas unless the arrows are always drawn, so an edge tap is treated as a click until the
        /// areas are recomputed.
        /// </summary>
        public bool LoseFocus() {
            bHaveFocus = false;
            Start();

            if ((this.Height != this.nOriginalHeight) && (this.nOriginalHeight != 0)) {
                this.Height = this.nOriginalHeight;
                rectTextCurrent = GetRectangleForDrawingText();
            }

            if (!bAlwaysDrawBorderAndNavArrows) {
                rectLeftArrow = Rectangle.Empty;
                rectRightArrow = Rectangle.Empty;
            }

            this.Invalidate();

            return true;
        }


        /// <summary>
        /// Does nothing when scrolling is not supported. When neither timer is running, it advances
        /// one line and begins holding it; calling it while a timer is running only clears the
        /// stopped flag.
        /// </summary>
        public void Start() {
            if (!SupportsScrolling) return;

            bStopped = false;
            if (timerScrolling == null) {
                timerScrolling = new System.Windows.Forms.Timer();
                timerScrolling.Interval = timerScrollingInterval;
                timerScrolling.Enabled = false;
                timerScrolling.Tick += new EventHandler(timerScrolling_tick);
            }

            if (timerStable == null) {
                timerStable = new System.Windows.Forms.Timer();
                timerStable.Interval = timerStableInterval;
                timerStable.Enabled = false;
                timerStable.Tick += new EventHandler(timerStable_tick);
            }

            if (!timerScrolling.Enabled && !timerStable.Enabled) {
                if (this.SourceMessageList != null || this.listMessages != null) {
                    NextMessage();
                    StartStableTimer();
                }
            }
        }

        private PowerState.AnimationState StopAnimationDelegate;
        private PowerState.AnimationState StartAnimationDelegate;

        /// <summary>
        /// Power events may arrive off the UI thread, so Stop and Start are invoked on the
        /// control's thread; each is skipped when the ticker is already in the requested state.
        /// </summary>
        private void PowerState_StopAnimations() {
            if (!bStopped) {
                if (InvokeRequired) {
                    Invoke(new Task(Stop));
                } else {
                    Stop();
                }
            }
        }

        public void Stop() {
            bStopped = true;
            StopTimers();
        }

        private void PowerState_StartAnimations() {
            if (bStopped) {
                if (InvokeRequired) {
                    Invoke(new Task(Start));
                } else {
                    Start();
                }
            }
        }
        #endregion

        #region timer stuff


        #region SplitMessages()
        /// <summary>
        /// Fits each source text into the current text width. A text that fits becomes one line. A
        /// longer text is built word by word, and when a word plus the ellipsis width would
        /// overflow, that word is dropped, "..." is appended and the line is stored. The next line
        /// then starts with "..." followed by the dropped word. For example, with width 100 and
        /// ellipsis 12, "alpha beta" at 75 gives 87 and fits, but "alpha beta gamma" at 110 gives
        /// 122. That produces "alpha beta..." and then the remainder "...gamma ".
        /// </summary>
        private void SplitMessages(List<ISupportGetTickerText> Messages, Graphics g, Font font) {
            SizeF size = g.MeasureString(Ellipses, font);
            float ellipseWidth = size.Width;

            Rectangle rect = this.GetRectangleForDrawingText();

            foreach (ISupportGetTickerText msg in Messages) {
                string txt = msg.GetTickerText();
                object key = msg.GetItemKey();
                SizeF sz = g.MeasureString(txt, font);

                if (sz.Width <= rect.Width) {
                    listMessages.Add(new TMessageItem(txt, key));
                } else {
                    StringBuilder sb = new StringBuilder();
                    string[] splitted = txt.Split(' ');
                    try {
                        for (int i = 0; i < splitted.Length; i++) {
                            sb.Append(splitted[i]);
                            int w = (int)(g.MeasureString(sb.ToString(), font).Width + ellipseWidth);

                            // An exact fit keeps the current word, ends the line with "..." and
                            // starts the next line with "...".
                            if (w == rect.Width) {
                                sb.Append(Ellipses);
                                listMessages.Add(new TMessageItem(sb.ToString(), key));
                                sb = new StringBuilder(Ellipses);
                            } else if (w > rect.Width) {
                                // Removes the word plus one character, the space added after the
                                // previous word. If the first word alone overflows, there is no
                                // such space, the removal starts before the buffer and throws, and
                                // the catch below empties the buffer, so the rest of that text is
                                // dropped.
                                int nLength = splitted[i].Length + 1;
                                sb.Remove(sb.Length - nLength, nLength);
                                sb.Append(Ellipses);
                                listMessages.Add(new TMessageItem(sb.ToString(), key));
                                sb = new StringBuilder(Ellipses);
                                sb.Append(splitted[i]);
                            }
                            sb.Append(" ");
                        }
                    } catch {
                        sb = new StringBuilder();
                    }

                    // Whatever remains after the last word, including its trailing space, becomes
                    // the final line for this key.
                    if (sb.Length > 0) {
                        listMessages.Add(new TMessageItem(sb.ToString(), key));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Arrow hit areas are enlarged by 5 pixels on every side for easier tapping; a tap
        /// anywhere else counts as a click on the current line.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            Rectangle rect = this.rectLeftArrow;
            rect.Inflate(5, 5);
            if (rect.Contains(e.X, e.Y)) {
                this.MoveLeft(false);
            } else {
                rect = this.rectRightArrow;
                rect.Inflate(5, 5);
                if (rect.Contains(e.X, e.Y)) {
                    this.MoveRight(false);
                } else {
                    this.Action();
                }
            }
        }


        /// <summary>
        /// Does nothing while stopped or when there are no lines. The line on screen becomes the
        /// previous line, which scrolls off the top. The new current line starts just below the
        /// bottom edge, so it slides into view.
        /// </summary>
        private void StartScrollTimer() {
            if (bStopped) return;

            StopTimers();

            if (listMessages != null && listMessages.Count > 0) {
                rectTextPrevious = rectTextCurrent;
                rectTextCurrent = GetRectangleForDrawingText();
                rectTextCurrent.Y = this.ClientRectangle.Bottom;

                if (timerScrolling != null)
                    timerScrolling.Enabled = true;
            }
        }

        /// <summary>
        /// Moves both lines up by nPixelSlide each tick. When the new line reaches the top, it is
        /// snapped there and the hold phase begins. For example, with a height of 20, a slide of 1
        /// and a 50 ms interval, a scroll takes about 20 ticks, or one second.
        /// </summary>
        private void timerScrolling_tick(object sender, EventArgs e) {
            if (rectTextPrevious != Rectangle.Empty) {
                rectTextPrevious.Y -= nPixelSlide;
            }
            try {
                rectTextCurrent.Y -= nPixelSlide;
                if (rectTextCurrent.Y <= this.ClientRectangle.Top) {
                    rectTextCurrent.Y = this.ClientRectangle.Top;
                    StartStableTimer();
                } else {
                    this.Invalidate();
                }
            } catch {
                Logger.global.warning("timerScrolling_tick catch {}");
            }
        }

        /// <summary>
        /// Ends any scroll, drops the previous line and puts the current line in its resting place,
        /// then waits timerStableInterval before the next scroll.
        /// </summary>
        private void StartStableTimer() {
            if (bStopped) return;

            StopTimers();

            rectTextPrevious = Rectangle.Empty;
            rectTextCurrent = GetRectangleForDrawingText();

            this.Invalidate();

            if (timerStable != null)
                timerStable.Enabled = true;
        }

        /// <summary>
        /// A hold ends by advancing the index first, so the scroll that follows slides the newly
        /// selected line in.
        /// </summary>
        private void timerStable_tick(object sender, EventArgs e) {
            NextMessage();
            StartScrollTimer();
        }

        /// <summary>
        /// Besides disabling both timers, it resets both text rectangles so a paused ticker shows
        /// the current line at rest.
        /// </summary>
        private void StopTimers() {
            if (timerScrolling != null)
                timerScrolling.Enabled = false;

            if (timerStable != null)
                timerStable.Enabled = false;

            rectTextPrevious = Rectangle.Empty;
            rectTextCurrent = GetRectangleForDrawingText();
        }

        /// <summary>
        /// Besides returning the text area, this recalculates both arrow hit areas as a side
        /// effect; that is why callers sometimes ignore the result. Padding is 5 scaled pixels with
        /// the rendered background and 1 without. For example, a width of 240, padding 5 and arrows
        /// 12 wide give a left arrow at 5–17, a right arrow starting at 222, and text from 17 with
        /// width 205.
        /// </summary>
        private Rectangle GetRectangleForDrawingText() {
            int padding = Configuration.ScaleY(1);
            if(bUseRenderedBkgrnd) {
                padding = Configuration.ScaleY(5);
            }

            rectLeftArrow.X = ClientRectangle.X + padding;
            rectLeftArrow.Y = ClientRectangle.Y;
            rectLeftArrow.Width = this.nNavigationArrowWidth;
            rectLeftArrow.Height = ClientRectangle.Height;

            rectRightArrow.X = ClientRectangle.Right - nNavigationArrowWidth - padding - 1;
            rectRightArrow.Y = ClientRectangle.Y;
            rectRightArrow.Width = this.nNavigationArrowWidth;
            rectRightArrow.Height = ClientRectangle.Height;

            return new Rectangle(rectLeftArrow.Right, ClientRectangle.Y, rectRightArrow.Left - rectLeftArrow.Right, ClientRectangle.Height);
        }

        /// <summary>
        /// Keeps the text area and arrow hit areas in step with the new size, but only while the
        /// control is visible.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            if (this.Visible) {
                rectTextCurrent = GetRectangleForDrawingText();
            }
        }

        /// <summary>
        /// Left empty so the background is not erased before OnPaint, which draws the backdrop
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {

        }
        /// <summary>
        /// Draws into the off-screen buffer when possible and copies it out at the end. A pending
        /// deferred list is handled in this pass instead of drawing lines. Otherwise it draws the
        /// background, the arrows when focused or always on, the previous line while it is still on
        /// screen, and the current line.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            if (imgLeft == null) {
                LoadImages();
            }

            memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer()) {
                g = memGraphics.g;
            }

            Font fontTemp = Constants.FontSmallBold;
            // This frame shows only the loading text; the split lines start scrolling through the
            // timers once splitting is done here.
            if (this.SourceMessageList != null) {
                // we need to build the vertical message list
                if (bUseRenderedBkgrnd) {
                    DrawBackground(g);
                } else {
                    g.FillRectangle(Constants.WhiteBrush, ClientRectangle);
                }
                if (!bUseRenderedBkgrnd) {
                    g.DrawLine(Constants.SeparatorLinePen, 0, ClientRectangle.Bottom - 1, ClientRectangle.Right, ClientRectangle.Bottom - 1);
                }

                // We say loading while we split up the lis
                g.DrawString(Loading, fontTemp, Constants.BlackBrush, GetRectangleForDrawingText());

                this.listMessages.Clear();
                this.SplitMessages(SourceMessageList, g, fontTemp);
                this.StartScrollTimer();

                // Clearing the deferred list makes later paints take the normal drawing branch and
                // lets LoadMessageList accept a new list.
                SourceMessageList = null;
            } else if (this.listMessages.Count > 0) {
                // We must calculate this...
                this.GetRectangleForDrawingText();

                if (bUseRenderedBkgrnd) {
                    DrawBackground(g);
                } else {
                    g.FillRectangle(Constants.WhiteBrush, ClientRectangle);
                }

                if (bHaveFocus || bAlwaysDrawBorderAndNavArrows) {
                    DrawNavigationArrows(g, ClientRectangle);
                }

                // A previous rectangle whose bottom has risen to 0 or above the top is off screen,
                // as is the empty rectangle set outside scrolling, so it is skipped.
                if (rectTextPrevious.Bottom > 0) {
                    g.DrawString(nPreviousMessage < 0 ? Initializing : getItem(nPreviousMessage).sMessage, fontTemp,
                            Constants.BlackBrush, rectTextPrevious, stringFormat);
                }

                if (!bUseRenderedBkgrnd) {
                    g.DrawLine(Constants.SeparatorLinePen, 0, ClientRectangle.Bottom - 1, ClientRectangle.Right, ClientRectangle.Bottom - 1);
                }

                // An index of -1 or past the end draws NullMessageItem's empty text.
                g.DrawString(getItem(nCurrentMessage).sMessage, fontTemp, Constants.BlackBrush, rectTextCurrent, stringFormat);
            }

            if (memGraphics.CanDoubleBuffer()) {
                memGraphics.Render(e.Graphics, 0, 0);
            }
        }

        /// <summary>
        /// Draws the left cap, repeats the middle piece until it reaches the right cap's position,
        /// then draws the right cap flush with the right edge. It does nothing if any image failed
        /// to load.
        /// </summary>
        private void DrawBackground(Graphics g) {
            if (imgLeft == null || imgMiddle == null || imgRight == null) return;

            g.DrawImage(imgLeft, ClientRectangle.X, ClientRectangle.Y);
            for (int i = ClientRectangle.X + imgLeft.Width; i < ClientRectangle.Width - imgRight.Width; i += imgMiddle.Width) {
                g.DrawImage(imgMiddle, i, ClientRectangle.Y);
            }

            g.DrawImage(imgRight, ClientRectangle.Right - imgRight.Width, ClientRectangle.Y);
        }


        /// <summary>
        /// Without looping, the left arrow is hidden on the first line and the right arrow on the
        /// last line. Each arrow is a filled triangle with its point 2 scaled pixels from the outer
        /// edge and its base on the edge next to the text. The base spans 40% of the half-height
        /// above and below the middle. For example, a height of 30 gives a point at y 15 and base
        /// corners at 9 and 21.
        /// </summary>
        private void DrawNavigationArrows(Graphics g, Rectangle r) {
            int offset = Configuration.ScaleX(2);
            bool lArrow = true;
            bool rArrow = true;

            if (!bLoopMessages) {
                if (nCurrentMessage == 0) {
                    lArrow = false;
                }
                if (nCurrentMessage == listMessages.Count - 1) {
                    rArrow = false;
                }
            }


            //Draw Left arrow
            if (lArrow) {
                points[0].X = rectLeftArrow.X + offset;
                points[0].Y = rectLeftArrow.Height / 2;
                points[1].X = rectLeftArrow.Right;
                points[1].Y = points[0].Y - (int)(points[0].Y * 0.4);
                points[2].X = rectLeftArrow.Right;
                points[2].Y = points[0].Y + (int)(points[0].Y * 0.4);
                g.FillPolygon(Constants.BlackBrush, points);
            }
            //Draw Right arrow
            if (rArrow) {
                points[0].X = rectRightArrow.Right - offset;
                points[0].Y = rectRightArrow.Height / 2;
                points[1].X = rectRightArrow.X;
                points[1].Y = points[0].Y - (int)(points[0].Y * 0.4);
                points[2].X = rectRightArrow.X;
                points[2].Y = points[0].Y + (int)(points[0].Y * 0.4);
                g.FillPolygon(Constants.BlackBrush, points);
            }
        }

        /// <summary>
        /// With looping, going past the end, or any call on an empty list, sets the index to 0.
        /// Without looping it stays on the last line and returns false. The change event and
        /// repaint happen only when the index actually changes. On an empty list, going from -1 to
        /// 0 repaints, but the event is not raised because the list has no lines.
        /// </summary>
        public bool NextMessage() {
            bool fReturn = true;
            nPreviousMessage = nCurrentMessage;

            int next = nCurrentMessage + 1;

            // If (last one displayed) or (no messages), then - display first message
            if (next >= listMessages.Count) {
                if (bLoopMessages) {
                    nCurrentMessage = 0;
                } else {
                    fReturn = false;    //they are at the last message
                }
            } else {
                nCurrentMessage = next;
            }

            if (nPreviousMessage != nCurrentMessage) {
                OnTickerChanged();
                this.Invalidate();
            }

            return fReturn;
        }

        /// <summary>
        /// Mirrors NextMessage: with looping, moving before the first line goes to the last, and on
        /// an empty list that gives -1. Without looping it stays on the first line and returns
        /// false.
        /// </summary>
        public bool PreviousMessage() {
            bool fReturn = true;

            nPreviousMessage = nCurrentMessage;

            int previous = nCurrentMessage - 1;


            // If (first one displayed) or (no messages), then - display last message
            if (previous < 0) {
                if (bLoopMessages) {
                    nCurrentMessage = listMessages.Count - 1;
                } else {
                    fReturn = false;    //they are at the first message now...
                }
            } else {
                nCurrentMessage = previous;
            }

            if (nPreviousMessage != nCurrentMessage) {
                OnTickerChanged();
                this.Invalidate();
            }

            return fReturn;
        }

        #endregion

        public bool MoveDown() { return false; }
        public bool MoveUp() { return false; }
        /// <summary>
        /// Only taps, not rocker presses, change the line. A successful move restarts the hold, so
        /// the chosen line stays still for a full interval before scrolling resumes.
        /// </summary>
        public bool MoveLeft(bool bRocker) {
            bool fReturn = false;

            if (!bRocker) {
                fReturn = PreviousMessage();
                if (fReturn) {
                    StartStableTimer();
                } else {
                    //user is at first message and wants to go left, we will stop it there
                    if (bLoopMessages) {
                        return true;
                    }
                }
            }

            return fReturn;
        }

        /// <summary>
        /// Like MoveLeft but advances. A successful move restarts the hold, and rocker input always
        /// returns false.
        /// </summary>
        public bool MoveRight(bool bRocker) {
            bool fReturn = false;
            //only react if they are NOT physically using the rocker (this should be 
            //handled by the panes)
            if (!bRocker) {
                fReturn = NextMessage();
                if (fReturn) {
                    StartStableTimer();
                } else {
                    //they are at end and want to go right...just loop them around
                    if (bLoopMessages) {
                        fReturn = true;
                    }
                }
            }

            return fReturn;
        }

        /// <summary>
        /// Raises the click event when there is a current line; it reports the action as handled
        /// even when nothing is raised.
        /// </summary>
        public bool Action() {
            OnTickerClicked();
            return true;
        }

        #region new member
        /// <summary>
        /// When true, the arrows are drawn without focus and LoseFocus keeps their hit areas.
        /// nIncreaseHeightWhenFocused is the number of pixels SetFocus adds to the height.
        /// </summary>
        public bool bAlwaysDrawBorderAndNavArrows = false;
        public int nIncreaseHeightWhenFocused = 0;
        #endregion
    }
}
