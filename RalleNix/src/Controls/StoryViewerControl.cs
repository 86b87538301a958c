/*
 * Shows one story from an ISupportStoryViewer: an optional image at the top left, the bold title
 * wrapped beside it, and the text below. It scrolls vertically with AutoScroll over a hidden panel
 * whose height is the measured story height. CalcHeightForStory measures at the current display
 * width, and OnPaint measures again when that width changes, then draws everything offset by the
 * scroll position into a double buffer. Dragging more than 10 pixels scrolls by the drag distance,
 * MoveUp and MoveDown scroll by a page less one line, and P and Q raise NextStoryPage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;

namespace RalleNix.Controls
{
	/// <summary>
	/// pageDir is 1 for the next page and 0 for the previous one.
	/// </summary>
	public delegate void NextStoryPage(object sender, int pageDir);

	/// <summary>
	/// Summary description for StoryViewer.
	/// </summary>
	public class StoryViewerControl : System.Windows.Forms.UserControl, ISupportTabbing
	{
		#region variables

		private System.ComponentModel.IContainer components;
        /// <summary>
        /// A 1-pixel-wide child whose height gives AutoScroll the story's scroll range.
        /// </summary>
        private Panel hiddenPanel = new Panel();
		private DBGraphics memGraphics = new DBGraphics();
        /// <summary>
        /// The display width TotalHeight was measured for; OnPaint measures again when the width no
        /// longer matches.
        /// </summary>
        private int hiddenPanelWidth;
        private int XPageAdjust = 25;
        /// <summary>
        /// Page step: the client height less one normal line, so a line stays on screen across a
        /// page. It is set on each paint and is 0 before the first.
        /// </summary>
        private int nScrollAdjust;
		/// <summary>
		/// prevPoint is the last drag point that caused a scroll; Empty means no button is down.
		/// </summary>
		private Point origPoint = Point.Empty;
		private Point prevPoint = Point.Empty;
        private int TotalHeight;
        /// <summary>
        /// Horizontal offset for title, image and text; only HandleNextPage changes it from 0.
        /// </summary>
        private int XScrollPos;
        public bool CanPageBack;
        public bool CanPageForward;
        public bool SupportPaging;
        protected ISupportStoryViewer supportStoryViewer;
        #endregion variables

        #region events
        public event NextStoryPage NextStoryPage;

        protected virtual void OnNextStoryPage(int pageDir)
        {
            if (NextStoryPage != null)
            {
                NextStoryPage(this, pageDir);
            }
        }
        #endregion events

        #region construction
        public StoryViewerControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            hiddenPanel.Location = new Point(0, 0);
            hiddenPanel.Size = new Size(1, 1);
            this.Controls.Add(hiddenPanel);
            this.AutoScroll = true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The double buffer is released whatever the disposing flag is, and nulled so a second
			// Dispose skips it.
			if(memGraphics != null)
			{
				memGraphics.Dispose();
				memGraphics = null;
			}
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion construction

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		}
		#endregion Component Designer generated code

		#region properties
		public ISupportStoryViewer SupportStoryViewer
		{
			get { return supportStoryViewer; }
            set 
            {
                // The field is set first so CalcHeightForStory measures the new story; the view
                // then returns to the top left.
                supportStoryViewer = value;
                TotalHeight = CalcHeightForStory();
                hiddenPanelWidth = this.DisplayRectangle.Width;
                hiddenPanel.Size = new Size(1, TotalHeight);
                this.AutoScrollPosition = new Point(0, 0);
                XScrollPos = 0;
            }
		}
		#endregion properties

		#region methods

		#region mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Point ptHit = new Point(e.X, e.Y);
			origPoint = ptHit;
			prevPoint = ptHit;

		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			origPoint = Point.Empty;
			prevPoint = Point.Empty;
		}

		/// <summary>
		/// Dragging down scrolls back toward the start and dragging up scrolls on, both by the
		/// distance moved. Moves of 10 pixels or less leave prevPoint unchanged, so they add up.
		/// Example: prev Y 100 and now 115 give MoveUp(15).
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(prevPoint != Point.Empty)
			{
				Point ptHit = new Point(e.X, e.Y);
				if(ptHit.Y > prevPoint.Y + 10)
				{
					MoveUp(Math.Abs(ptHit.Y - prevPoint.Y));
					prevPoint = ptHit;
					return;
				}
				if(ptHit.Y < prevPoint.Y - 10)
				{
					MoveDown(Math.Abs(ptHit.Y - prevPoint.Y));
					prevPoint = ptHit;
					return;
				}
			}
		}
		#endregion mouse

		#region paint
		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
            memGraphics.CreateDoubleBuffer(e.Graphics,
                this.ClientRectangle.Width, this.ClientRectangle.Height);

            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
            {
                g = memGraphics.g;
            }

            g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

            nScrollAdjust = this.ClientRectangle.Height - Constants.FontNormalHeight;
			
            if (SupportStoryViewer != null)
            {
                // A change in width alters how the text wraps, so the total height is measured
                // again. The width is DisplayRectangle's, which leaves out the scroll bar (Mono's
                // ClientRectangle includes it).
                if (hiddenPanelWidth != this.DisplayRectangle.Width)
                {
                    TotalHeight = CalcHeightForStory();
                    hiddenPanelWidth = this.DisplayRectangle.Width;
                    hiddenPanel.Size = new Size(1, TotalHeight);
                }
                string storyTitle = SupportStoryViewer.GetStoryTitle();
                Image storyImage = SupportStoryViewer.GetStoryImage();

                int imageHeight = 0;
                int titleStart = 5;
                // The image is drawn 2 pixels in from the scrolled corner, and the title starts
                // after its width.
                if (storyImage != null)
                {
                    if (this.AutoScrollPosition.Y < storyImage.Height)
                    {
                        Utility.DrawImageTransparent(g, storyImage,
                            XScrollPos + 2, this.AutoScrollPosition.Y + 2);
                    }
                    imageHeight = storyImage.Height;
                    titleStart += storyImage.Width;
                }

                SizeF sizeTitle = Utility.MeasureString(g, storyTitle, Constants.FontBold,
                    this.DisplayRectangle.Width - titleStart - 5);

                // The title block is at least as tall as the image.
                if (sizeTitle.Height < imageHeight)
                {
                    sizeTitle.Height = imageHeight;
                }

                // The height is rounded to whole normal-font lines plus one. Example: height 30
                // and line height 14 give 2 + 1 = 3 lines, so 42; an exact 28 also becomes 42.
                int nLines = ((int)(sizeTitle.Height / Constants.FontNormalHeight)) + 1;
                sizeTitle.Height = nLines * Constants.FontNormalHeight;

                if (this.AutoScrollPosition.Y < (int)sizeTitle.Height)
                {
                    Rectangle recTitle = new Rectangle(XScrollPos + titleStart, this.AutoScrollPosition.Y,
                        this.DisplayRectangle.Width - titleStart - 5, (int)sizeTitle.Height);
                    g.DrawString(storyTitle, Constants.FontBold, Constants.BlackBrush, recTitle);
                }

                // The text has a 5-pixel margin on each side and starts just under the title
                // block.
                Rectangle recText = new Rectangle(XScrollPos + 5, this.AutoScrollPosition.Y + (int)sizeTitle.Height,
                    this.DisplayRectangle.Width - 10, TotalHeight);
                g.DrawString(SupportStoryViewer.GetStoryText(), Constants.FontNormal,
                    Constants.BlackBrush, recText);

            }

            if (memGraphics.CanDoubleBuffer())
            {
                memGraphics.Render(e.Graphics);
            }
		}

        /// <summary>
        /// Mirrors OnPaint's layout to get the scroll height; ClientRectangle.Left is 0, so
        /// titleStart matches OnPaint's. It returns 0 with no story source.
        /// </summary>
        protected int CalcHeightForStory()
        {
            if (SupportStoryViewer == null)
            {
                return 0;
            }

            SizeF sizeTitle, sizeText;

            // A temporary Graphics is made only to measure and is disposed when the using block
            // ends.
            using (Graphics g = this.CreateGraphics())
            {
                int titleStart;
                int imageHeight;
                Image storyImage = SupportStoryViewer.GetStoryImage();
                if (storyImage != null)
                {
                    titleStart = this.ClientRectangle.Left + 5 + storyImage.Width;
                    imageHeight = storyImage.Height;
                }
                else
                {
                    titleStart = this.ClientRectangle.Left + 5;
                    imageHeight = 0;
                }

                string storyTitle = supportStoryViewer.GetStoryTitle();
                sizeTitle = Utility.MeasureString(g, storyTitle, Constants.FontBold,
                    this.DisplayRectangle.Width - titleStart - 5);

                if (sizeTitle.Height < imageHeight)
                {
                    sizeTitle.Height = imageHeight;
                }

                int nLines = ((int)(sizeTitle.Height / Constants.FontNormalHeight)) + 1;
                sizeTitle.Height = nLines * Constants.FontNormalHeight;

                string storyText = supportStoryViewer.GetStoryText();
                sizeText = Utility.MeasureString(g, storyText, Constants.FontNormal, this.DisplayRectangle.Width - 10);
            }
            // Total height is the title block, the text and 10 pixels of padding.
            return (int)(sizeTitle.Height + sizeText.Height + 10);
        }
		#endregion paint

        /// <summary>
        /// With a subscriber, paging on and a nonzero offset, the offset moves further by
        /// XPageAdjust in its own direction. It repaints until the offset reaches the width, then
        /// raises the event: 0 if negative, 1 if positive. Example: width 240 and offset 220 give
        /// 245, so 1 is raised.
        /// </summary>
        private void HandleNextPage()
        {
            if (NextStoryPage == null)
            {
                return;
            }

            if (SupportPaging)
            {
                if (XScrollPos != 0)
                {
                    if (XScrollPos < 0)
                        XScrollPos -= XPageAdjust;
                    else
                        XScrollPos += XPageAdjust;

                    if (Math.Abs(XScrollPos) < this.ClientRectangle.Width)
                    {
                        this.Invalidate();
                    }
                    else
                    {
                        OnNextStoryPage(XScrollPos < 0 ? 0 : 1);
                    }
                }
            }
        }

        /// <summary>
        /// AutoScroll limits the new position to the scroll range; the result says whether the
        /// position actually changed.
        /// </summary>
        private bool MoveDown(int nScroll)
        {
            int orig = this.AutoScrollPosition.Y;
            int nScrollTo = Math.Abs(this.AutoScrollPosition.Y);
            nScrollTo += nScroll;
            this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, nScrollTo);
            return (this.AutoScrollPosition.Y != orig);
        }

        /// <summary>
        /// Returns false when already at the top; otherwise the target is held at 0 or more and it
        /// returns true.
        /// </summary>
        private bool MoveUp(int nScroll)
        {
            int nScrollTo;

            if (this.AutoScrollPosition.Y != 0)
            {
                nScrollTo = Math.Abs(this.AutoScrollPosition.Y);
                nScrollTo -= nScroll;
                if (nScrollTo < 0)
                {
                    nScrollTo = 0;
                }
                this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, nScrollTo);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pages down by the step set in the last paint.
        /// </summary>
        public bool MoveDown()
        {
            return MoveDown(nScrollAdjust);
        }

        public bool MoveUp()
        {
            return MoveUp(nScrollAdjust);
        }

        /// <summary>
        /// Left, right and Action do nothing for a story and report not handled.
        /// </summary>
        public bool MoveLeft(bool bRocker)
        {
            return false;
        }

        public bool MoveRight(bool bRocker)
        {
            return false;
        }

        public bool Action()
        {
            return false;
        }

        /// <summary>
        /// The story viewer keeps no focus state; both calls just report success.
        /// </summary>
        public bool SetFocus()
        {
            return true;
        }

        public bool LoseFocus()
        {
            return true;
        }
        /// <summary>
        /// P asks for the next page (1) and Q for the previous (0); both count as handled even when
        /// paging is not allowed, and other keys return false.
        /// </summary>
        public bool HandleKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.P)
            {
                if (CanPageForward)
                {
                    OnNextStoryPage(1);
                }
                return true;
            }
            if (e.KeyCode == Keys.Q)
            {
                if (CanPageBack)
                {
                    OnNextStoryPage(0);
                }
                return true;
            }
            return false;
        }
		#endregion methods
	}
}
