using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using News.Data;
using News.Forms;
using News.Handler_Support;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Handler_Support;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The jobs of the news reader (News.Forms.MainForm) against the content-server stand-in: the
	/// category list, a category's stories, reading and paging, Update, the full story, the picture,
	/// the video, mailing a story, mark all read, the settings screens, Back and leaving.
	/// </summary>
	[Collection("Suite")]
	public class NewsTests
	{
		/// <summary>
		/// Button IDs matched against the ID of each TuxedoCommandBar item by UI.Press and
		/// UI.Offered; Press throws ArgumentException when the bar does not offer that ID at that
		/// moment.
		/// </summary>
		const int Update = 2, Settings = 3, Back = 4, Full = 5, Mail = 6, Picture = 7, Video = 8;

		/// <summary>
		/// Pumps messages for up to UI.Pump's default 20 seconds until the form reports the Entry
		/// view, so every test starts from the category list.
		/// </summary>
		static MainForm Open()
		{
			MainForm form = new MainForm();
			form.Show();
			Assert.True(UI.Pump(() => form.ViewType == MainForm.ViewTypes.Entry));
			return form;
		}

		/// <summary>Leaves through the menu's DraroDor, which closes the form for real.</summary>
		static void Leave(MainForm form)
		{
			// The form is passed as sender with empty arguments, as the menu's click event would
			// pass them; the pump's result is not asserted, so a finally block calling Leave does
			// not add a failure of its own.
			UI.Call(form, "menuDraroDor_Click", form, EventArgs.Empty);
			UI.Pump(() => form.IsDisposed || !form.Visible, 5000);
		}

		static bool Idle(MainForm form)
		{
			// After Update, ProxyControl holds a ProxyServerProgressControl; true once that member
			// is null again, false if it is still set after 20 seconds.
			return UI.Pump(() => UI.Get<object>(form, "ProxyControl") == null);
		}

		static void Key(MainForm form, Keys key)
		{
			// Calls the KeyDown handler itself instead of posting a key message, so focus and the
			// message queue play no part.
			UI.Call(form, "MainForm_KeyDown", form, new KeyEventArgs(key));
		}

		static CategoryListHandler Categories(MainForm form)
		{
			return UI.Get<CategoryListHandler>(form, "CategoryListHandler");
		}

		static StoryListHandler Stories(MainForm form)
		{
			return UI.Get<StoryListHandler>(form, "StoryListHandler");
		}

		static NewsItem Shown(MainForm form)
		{
			return UI.Get<StoryHandler>(form, "StoryViewerHandler").Story;
		}

		/// <summary>Updates every listed category from the category list, as Update there does.</summary>
		static void Fetch(MainForm form)
		{
			// Every test that reads stories calls this first, because the Suite fixture deletes
			// the cache directory before the run.
			UI.Press(form, Update);
			Assert.True(Idle(form));
		}

		/// <summary>Selects the category and opens it the way a tap or Enter on the list does.</summary>
		static void OpenCategory(MainForm form, string id)
		{
			// The selection is set on the handler and Action is run on the list control; no view
			// is asserted, because an empty category stays on Entry after asking about an update.
			Categories(form).SetSelectedItem(NewsSettings.Instance.GetCategory(id));
			UI.Get<RenderedListControl>(form, "CategoryList").Action();
		}

		/// <summary>Opens the story with that number from the story list.</summary>
		static NewsItem OpenStory(MainForm form, string number)
		{
			// Rows that are not NewsItem are skipped; with no row of that number it throws
			// ArgumentException carrying the number.
			StoryListHandler list = Stories(form);
			for (int row = 0; row < list.GetNumItems(); row++)
			{
				NewsItem item = list.GetItem(row) as NewsItem;
				if (item != null && item.Number == number)
				{
					list.SetSelectedIndex(row);
					UI.Get<RenderedListControl>(form, "StoryList").Action();
					Assert.Equal(MainForm.ViewTypes.Story, form.ViewType);
					return item;
				}
			}
			throw new ArgumentException(number);
		}

		[Fact]
		public void CategoryListShowsTheSelectedCategoriesWithTheirCounts()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				// After this loop only story 1001 is read in TOP and TECHNOLOGY, whatever an
				// earlier test left behind.
				foreach (string id in new[] { "TOP", "TECHNOLOGY" })
					foreach (NewsItem story in NewsItemsCache.Instance.GetItemsForCategory(id))
						story.ReadStory = story.Number == "1001";
				List<string> rows = new List<string>();
				for (int row = 0; row < Categories(form).GetNumItems(); row++)
				{
					CategoryItem item = Categories(form).GetItem(row) as CategoryItem;
					if (item != null)
						rows.Add(string.Format("{0} ({1}/{2})", item.CategoryTitle, NewsItemsCache.Instance.UnreadItems(item.CategoryID), NewsItemsCache.Instance.TotalItems(item.CategoryID)));
				}
				// Only CategoryItem rows are collected, so the count must equal the selected
				// categories exactly. TOP holds 1001 (read) and 1002 (unread), giving "Top News
				// (1/2)", and TECHNOLOGY holds only unread 1201, giving 1/1.
				Assert.Equal(NewsSettings.Instance.GetSelectedItems().Count, rows.Count);
				Assert.Equal("Top News (1/2)", rows[0]);
				Assert.Contains("Technology (1/1)", rows);
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void CategoryOpensItsStoriesAndAnEmptyOneOffersAnUpdate()
		{
			// SCIENCE is enabled only for this test and disabled again in its finally block, so
			// Fetch in other tests never asks for it.
			NewsSettings.Instance.EnableCategory("SCIENCE");
			MainForm form = Open();
			try
			{
				// Rebuilds the category rows so the newly enabled category can be selected.
				Categories(form).InitializeItems();
				// Answering No to the update prompt leaves the form on Entry with no request
				// started, which the null ProxyControl confirms.
				UI.Answer(f => DialogResult.No);
				OpenCategory(form, "SCIENCE");
				Assert.Equal(new[] { "Express|" + Strings.UpdateNowMsg }, UI.Seen.ToArray());
				Assert.Equal(MainForm.ViewTypes.Entry, form.ViewType);
				Assert.Null(UI.Get<object>(form, "ProxyControl"));

				// Yes starts an update of SCIENCE alone. Once it is idle the cache holds one
				// story, so the third open goes to the Category view showing 2501.
				UI.Answer(f => DialogResult.Yes);
				OpenCategory(form, "SCIENCE");
				Assert.True(Idle(form));
				Assert.Equal(1, NewsItemsCache.Instance.TotalItems("SCIENCE"));

				OpenCategory(form, "SCIENCE");
				Assert.Equal(MainForm.ViewTypes.Category, form.ViewType);
				Assert.Equal("2501", ((NewsItem)Stories(form).GetItem(0)).Number);
				Assert.Equal(1, Stories(form).GetNumItems());
			}
			finally
			{
				Leave(form);
				NewsSettings.Instance.DisableCategory("SCIENCE");
			}
		}

		[Fact]
		public void ReadingAStoryMarksItReadAndScrollsIt()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				OpenCategory(form, "TOP");
				// Story 1002 is marked unread first, so opening it must lower TOP's unread count
				// by exactly one.
				NewsItemsCache.Instance.GetItemsForCategory("TOP").Find(i => i.Number == "1002").ReadStory = false;
				int unread = NewsItemsCache.Instance.UnreadItems("TOP");
				NewsItem story = OpenStory(form, "1002");
				Assert.True(story.ReadStory);
				Assert.Equal(unread - 1, NewsItemsCache.Instance.UnreadItems("TOP"));
				Assert.Same(story, Shown(form));

				// The full text is longer than the screen: Down scrolls it, Up comes back to the top.
				UI.Press(form, Full);
				Assert.True(Idle(form));
				StoryViewerControl viewer = UI.Get<StoryViewerControl>(form, "StoryViewer");
				viewer.Refresh();
				Key(form, Keys.Down);
				// AutoScrollPosition is negative once scrolled, so Y below zero shows Down moved
				// the text and zero shows Up reached the top again.
				Assert.True(viewer.AutoScrollPosition.Y < 0);
				Key(form, Keys.Up);
				Assert.Equal(0, viewer.AutoScrollPosition.Y);

				// The text wraps clear of the scroll bar.
				using (Bitmap drawn = new Bitmap(viewer.Width, viewer.Height))
				{
					viewer.DrawToBitmap(drawn, new Rectangle(0, 0, viewer.Width, viewer.Height));
					// Because x is the outer loop, right ends as the largest column holding a dark
					// pixel (brightness under 0.3). For a 240-wide viewer with a 16-pixel scroll
					// bar, it must fall between 120 and 224.
					int right = 0;
					for (int x = 0; x < drawn.Width; x++)
						for (int y = 0; y < drawn.Height; y++)
							if (drawn.GetPixel(x, y).GetBrightness() < 0.3)
								right = x;
					Assert.InRange(right, viewer.Width / 2, viewer.Width - SystemInformation.VerticalScrollBarWidth);
				}
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void StoriesAndCategoriesPageForwardAndBack()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				OpenCategory(form, "TOP");
				OpenStory(form, "1001");
				// In the Story view P shows the next story of the category and Q the previous one.
				Key(form, Keys.P);
				Assert.Equal("1002", Shown(form).Number);
				Assert.Equal(MainForm.ViewTypes.Story, form.ViewType);
				// The last story pages no further.
				Key(form, Keys.P);
				Assert.Equal("1002", Shown(form).Number);
				Key(form, Keys.Q);
				Assert.Equal("1001", Shown(form).Number);

				// Back returns to the story list, where P and Q step through categories instead:
				// from TOP, P opens US, whose first story is 1101.
				UI.Press(form, Back);
				Assert.Equal(MainForm.ViewTypes.Category, form.ViewType);
				Key(form, Keys.P);
				Assert.Equal("US", Stories(form).CategoryID);
				Assert.Equal("1101", ((NewsItem)Stories(form).GetItem(0)).Number);
				Key(form, Keys.Q);
				Assert.Equal("TOP", Stories(form).CategoryID);
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void UpdateFetchesTheListedCategoriesOrTheOpenOne()
		{
			MainForm form = Open();
			try
			{
				UI.Press(form, Update);
				// The request is read while the progress control still exists, since ProxyControl
				// is null once the update is done. From Entry it asks for all selected categories.
				ProxyServerProgressControl progress = UI.Get<ProxyServerProgressControl>(form, "ProxyControl");
				Assert.Equal(NewsSettings.Instance.SelectedCategories, ((SupercallNews)((SupercallProxyServer)progress.ProxyServer).Items[0]).Categories);
				Assert.True(Idle(form));
				Assert.Equal(MainForm.ViewTypes.Entry, form.ViewType);
				Assert.Equal(1, NewsItemsCache.Instance.TotalItems("TECHNOLOGY"));

				// With a category open, Update asks for that category alone and stays on its story
				// list, which then holds every cached US story.
				OpenCategory(form, "US");
				UI.Press(form, Update);
				progress = UI.Get<ProxyServerProgressControl>(form, "ProxyControl");
				Assert.Equal("US", ((SupercallNews)((SupercallProxyServer)progress.ProxyServer).Items[0]).Categories);
				Assert.True(Idle(form));
				Assert.Equal(MainForm.ViewTypes.Category, form.ViewType);
				Assert.Equal(NewsItemsCache.Instance.TotalItems("US"), Stories(form).GetNumItems());
				Assert.True(UI.Get<RenderedListControl>(form, "StoryList").Visible);
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void FullStoryReplacesTheSummary()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				OpenCategory(form, "TECHNOLOGY");
				NewsItem story = OpenStory(form, "1201");
				// Before Full the story holds the one-line summary. After the request it holds the
				// full two-paragraph text, Summary is false and the Full button is no longer
				// offered.
				Assert.Equal("A new chip halves the power a phone uses while idle.", story.Story);
				UI.Press(form, Full);
				Assert.True(Idle(form));
				Assert.Equal("A new chip design halves the power a phone uses while it is idle, its makers said.\n\nThe first phones with the chip are due next year.", Shown(form).Story);
				Assert.False(story.Summary);
				Assert.Equal(MainForm.ViewTypes.Story, form.ViewType);
				Assert.False(UI.Offered(form, Full));
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void PictureShowsWithCaptionAndCredit()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				OpenCategory(form, "TOP");
				OpenStory(form, "1001");
				// Empties the image cache before the press, so the picture shown does not come
				// from an image an earlier test stored.
				ImageCache.Empty();
				string shown = null;
				// The answer records the viewer's caption, credit and image size, then closes it
				// with OK; Size prints as {Width=…, Height=…}.
				UI.Answer(f =>
				{
					ImageViewerForm viewer = (ImageViewerForm)f;
					shown = viewer.Caption + "|" + viewer.Credit + "|" + viewer.Image.Size;
					return DialogResult.OK;
				});
				UI.Press(form, Picture);
				// The dialog is only seen on a tick of UI's timer, so the test pumps until the
				// answer has run.
				Assert.True(UI.Pump(() => shown != null));
				Assert.Equal("Council members at the vote|City Hall Press|{Width=240, Height=290}", shown);
				Assert.Equal(MainForm.ViewTypes.Story, form.ViewType);
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void VideoPlaysPausesStopsAndBacksOut()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				OpenCategory(form, "TOP");
				OpenStory(form, "1002");
				UI.Press(form, Video);
				Assert.True(UI.Pump(() => form.ViewType == MainForm.ViewTypes.Video));
				EmbeddedVideoControl player = UI.Get<EmbeddedVideoControl>(form, "VideoPlayer");
				Assert.Equal("http://127.0.0.1/video/1002.3gp", player.URL);
				Assert.True(player.IsPlaying && player.Visible);
				// While the video plays, the form's menu is the video menu instead of the story
				// menu.
				Assert.Same(UI.Get<MainMenu>(form, "mainMenuVideo"), form.Menu);
				// Return is sent during playback and must not stop or pause it.
				Key(form, Keys.Return);
				Assert.True(player.IsPlaying);

				// The pause/resume item toggles between paused and playing; after Stop the same
				// item starts playback again.
				UI.Call(form, "menuItemPauseResume_Click", form, EventArgs.Empty);
				Assert.True(player.IsPaused);
				UI.Call(form, "menuItemPauseResume_Click", form, EventArgs.Empty);
				Assert.True(player.IsPlaying);
				UI.Call(form, "menuItemFullScreen_Click", form, EventArgs.Empty);
				UI.Call(form, "menuItemShowControls_Click", form, EventArgs.Empty);
				Assert.True(player.FullScreen && player.ControlsVisible);
				UI.Call(form, "menuItemStop_Click", form, EventArgs.Empty);
				Assert.True(player.IsStopped);
				UI.Call(form, "menuItemPauseResume_Click", form, EventArgs.Empty);
				Assert.True(player.IsPlaying);

				// Back stops the video and returns to the story.
				UI.Call(form, "menuBack_Click", form, EventArgs.Empty);
				Assert.Equal(MainForm.ViewTypes.Story, form.ViewType);
				Assert.True(player.IsStopped);
				Assert.False(player.Visible);
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void StoryIsMailedThroughTheChosenAccount()
		{
			// Two accounts, Work then Home. The answer moves the account list down one row so Home
			// is chosen, fills To on the mail form, and closes both dialogs with OK.
			Device.Accounts("Work", "Home");
			MainForm form = Open();
			try
			{
				Fetch(form);
				OpenCategory(form, "US");
				NewsItem story = OpenStory(form, "1101");
				UI.Answer(f =>
				{
					if (f is OutlookAccountsForm)
						UI.Get<RenderedListControl>(f, "rlEMailAccounts").MoveDown();
					OutlookEMailForm mail = f as OutlookEMailForm;
					if (mail != null)
						mail.rfTo.StrFieldValue = "pat@example.com";
					return DialogResult.OK;
				});
				UI.Press(form, Mail);
				// Fields 1 to 4 and 6 of the last outbox line are kind, account, recipient,
				// subject and body; the time in field 0 and the attachments in field 5 are not
				// compared.
				string[] sent = Device.Last("outbox.txt");
				Assert.Equal(new[] { "EMAIL", "Home", "pat@example.com", "Rail line adds evening trains", story.Story },
					new[] { sent[1], sent[2], sent[3], sent[4], sent[6] });
				Assert.Equal(MainForm.ViewTypes.Story, form.ViewType);
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void MissingAccountPictureAndVideoAreReported()
		{
			// With no names the accounts file is written empty, so mailing has no account to
			// offer.
			Device.Accounts();
			MainForm form = Open();
			NewsItem story = null;
			try
			{
				Fetch(form);
				OpenCategory(form, "TECHNOLOGY");
				story = OpenStory(form, "1201");
				// Story 1201 has neither picture nor video, so neither button is offered and their
				// handlers are called directly to reach the messages.
				Assert.False(UI.Offered(form, Picture) || UI.Offered(form, Video));
				UI.Answer(f => DialogResult.OK);
				UI.Press(form, Mail);
				UI.Call(form, "menuNewsImage_Click", form, EventArgs.Empty);
				UI.Call(form, "menuNewsVideo_Click", form, EventArgs.Empty);
				// Flagged with a video the server has no link for: the blank reply is reported too.
				story.HasVideo = 'Y';
				UI.Call(form, "menuNewsVideo_Click", form, EventArgs.Empty);
				Assert.True(Idle(form));
				// The fourth message follows a request to the server, so the test waits for it.
				// Expected are the no-account message, no-picture and no-video with empty
				// captions, then the blank video reply under the application name.
				Assert.True(UI.Pump(() => UI.Seen.Count == 4));
				Assert.Equal(new[] { SharedStrings.AppName + "|" + SharedStrings.NoActiveEmailAcctsMsg, "|" + SharedStrings.NoStoryImageMsg,
					"|" + SharedStrings.NoStoryVideoMsg, SharedStrings.AppName + "|" + SharedStrings.NoStoryVideoMsg }, UI.Seen.ToArray());
				Assert.Equal(MainForm.ViewTypes.Story, form.ViewType);
			}
			finally
			{
				// Puts the flag back on the cached story so later tests do not see a video that
				// the server cannot link.
				if (story != null)
					story.HasVideo = 'N';
				Leave(form);
			}
		}

		[Fact]
		public void MarkAllReadClearsEveryCategoryOrTheOpenOne()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				// Both categories are made fully unread first; US then has one unread story.
				foreach (string id in new[] { "TOP", "US" })
					foreach (NewsItem story in NewsItemsCache.Instance.GetItemsForCategory(id))
						story.ReadStory = false;
				OpenCategory(form, "TOP");
				// From the Category view, Mark All Read clears only TOP; after Back to Entry the
				// same handler clears US as well.
				UI.Call(form, "menuMarkAllRead_Click", form, EventArgs.Empty);
				Assert.Equal(0, NewsItemsCache.Instance.UnreadItems("TOP"));
				Assert.Equal(1, NewsItemsCache.Instance.UnreadItems("US"));

				UI.Press(form, Back);
				UI.Call(form, "menuMarkAllRead_Click", form, EventArgs.Empty);
				Assert.Equal(0, NewsItemsCache.Instance.UnreadItems("US"));
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void NewsSettingsChangeTheListedCategories()
		{
			MainForm form = Open();
			try
			{
				bool cancel = false;
				// The answer toggles HEALTH on the settings form each time it opens. With OK the
				// change is kept and HEALTH is listed; with Cancel the second toggle is dropped
				// and HEALTH stays listed.
				UI.Answer(f =>
				{
					UI.Get<List<RenderedCheckBox>>(f, "rfCategories").Find(c => c.Name == "HEALTH").ToggleState();
					return cancel ? DialogResult.Cancel : DialogResult.OK;
				});
				Assert.DoesNotContain(CategoryTitle("HEALTH"), Listed(form));
				UI.Press(form, Settings);
				Assert.Contains(CategoryTitle("HEALTH"), Listed(form));
				cancel = true;
				UI.Call(form, "menuNewsSettings_Click", form, EventArgs.Empty);
				Assert.Contains(CategoryTitle("HEALTH"), Listed(form));
				// The settings form has no msgbox_text field, so Describe gives its type name;
				// only the part from the '|' on is compared.
				Assert.Equal(new[] { "|NewsSettingsForm", "|NewsSettingsForm" }, UI.Seen.ConvertAll(t => t.Substring(t.IndexOf('|'))).ToArray());
			}
			finally
			{
				Leave(form);
				// Disables HEALTH again so the selected categories that later tests count are
				// unchanged.
				NewsSettings.Instance.DisableCategory("HEALTH");
			}
		}

		static string CategoryTitle(string id)
		{
			return NewsSettings.Instance.GetCategory(id).CategoryTitle;
		}

		static List<string> Listed(MainForm form)
		{
			List<string> titles = new List<string>();
			for (int row = 0; row < Categories(form).GetNumItems(); row++)
			{
				CategoryItem item = Categories(form).GetItem(row) as CategoryItem;
				if (item != null)
					titles.Add(item.CategoryTitle);
			}
			return titles;
		}

		[Fact]
		public void MenusReachSettingsAboutAndHelp()
		{
			MainForm form = Open();
			try
			{
				string help = null;
				UI.Answer(f =>
				{
					if (f is HtmlForm)
						help = ((HtmlForm)f).URL;
					return DialogResult.Cancel;
				});
				UI.Call(form, "menuExpressSettings_Click", form, EventArgs.Empty);
				UI.Call(form, "menuAbout_Click", form, EventArgs.Empty);
				UI.Call(form, "menuHelp_Click", form, EventArgs.Empty);
				// None of the three forms has a msgbox_text field, so Describe gives their type
				// names; each form is closed with Cancel.
				Assert.Equal(new[] { "ExpressSettingsForm", "AboutForm", "HtmlForm" }, UI.Seen.ConvertAll(t => t.Substring(t.IndexOf('|') + 1)).ToArray());
				Assert.EndsWith("/news.htm", help);
				Assert.Equal(MainForm.ViewTypes.Entry, form.ViewType);
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void BackWalksTheViewsAndLeavingSavesTheCaches()
		{
			MainForm form = Open();
			try
			{
				Fetch(form);
				OpenCategory(form, "TOP");
				NewsItemsCache.Instance.GetItemsForCategory("TOP").Find(i => i.Number == "1002").ReadStory = false;
				NewsItem story = OpenStory(form, "1002");
				UI.Press(form, Video);
				Assert.True(UI.Pump(() => form.ViewType == MainForm.ViewTypes.Video));
				// The cache files are deleted while the Video view is shown, so finding them after
				// leaving shows that leaving wrote them.
				foreach (string cache in new[] { "newsitems.data", "news_TOP.data" })
					File.Delete(Path.Combine(Suite.Bin, "cache", cache));
				List<MainForm.ViewTypes> views = new List<MainForm.ViewTypes>();
				// Three Backs walk Video to Story, Story to Category, and Category to Entry, and
				// the form stays visible throughout.
				for (int i = 0; i < 3; i++)
				{
					UI.Call(form, "menuBack_Click", form, EventArgs.Empty);
					views.Add(form.ViewType);
				}
				Assert.Equal(new[] { MainForm.ViewTypes.Story, MainForm.ViewTypes.Category, MainForm.ViewTypes.Entry }, views.ToArray());
				Assert.True(form.Visible);

				// Back from the category list leaves, saving the stories.
				UI.Call(form, "menuBack_Click", form, EventArgs.Empty);
				Assert.True(UI.Pump(() => form.IsDisposed || !form.Visible, 5000));
				Assert.True(File.Exists(Path.Combine(Suite.Bin, "cache", "newsitems.data")));
				Assert.Contains(story.Title, File.ReadAllText(Path.Combine(Suite.Bin, "cache", "news_TOP.data")));
			}
			finally
			{
				// Leave runs only if the fourth Back did not already close the form.
				if (!form.IsDisposed && form.Visible)
					Leave(form);
			}
		}

		[Fact]
		public void RequestCompletionIsReportedOnTheFormsThread()
		{
			MainForm form = Open();
			try
			{
				// Not yet on the form when the fast local reply comes back.
				NewsProxyServer request = new NewsProxyServer();
				// The handler is attached only after the control is made with the request. It must
				// still run, and on the test's thread, which is the form's thread.
				request.FullStoryItem = new NewsItem { Number = "1001" };
				int thread = 0;
				ProxyServerProgressControl progress = new ProxyServerProgressControl(form, request);
				progress.ProxyRequestCompleted += delegate { thread = System.Threading.Thread.CurrentThread.ManagedThreadId; };
				Assert.True(UI.Pump(() => thread != 0));
				Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, thread);
				progress.Dispose();
			}
			finally
			{
				Leave(form);
			}
		}

		[Fact]
		public void WrappedTextKeepsTheSpaceAfterEachWord()
		{
			using (Bitmap bmp = new Bitmap(240, 100))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				// Wide enough for both words run together, too narrow for them with the space.
				int together = g.MeasureString("Council", Constants.FontBold).ToSize().Width + g.MeasureString("members", Constants.FontBold).ToSize().Width;
				// The width is the two words' measured widths plus 11 pixels; measuring each word
				// on its own leaves the space out of that sum.
				Rectangle rc = new Rectangle(0, 0, together + 10 + 1, 10);
				Assert.Equal(30, Utility.WrapString(g, "Council members", rc, Constants.FontBold));
			}
		}
	}
}
