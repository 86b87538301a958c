using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Assist.Controls;
using Assist.Forms;
using Assist.Handler_Support;
using RalleNix.Controls;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The jobs of Assist's Call Now form (Assist.Forms.MainForm) against the content-server
	/// stand-in: the list and its ad row, Update, opening an entry, More info, Call, Back and
	/// leaving, Settings and About, and the ad banner.
	/// </summary>
	[Collection("Suite")]
	public class AssistTests
	{
		/// <summary>
		/// The IDs in the server's list order, joined by single spaces so they compare directly
		/// with the output of Ids.
		/// </summary>
		const string Entries = "CN1 CN2 CN3 CN4 CN5";
		/// <summary>
		/// The title and text, joined by '|', that UI.Seen records when the message entry CN5 shows
		/// its alert.
		/// </summary>
		const string StormAlert = "Storm season tips|Check the 7-day forecast before you travel this week.";

		/// <summary>The cache holding the server's list, once a refresh already under way is over.</summary>
		static CallNowCache Listed()
		{
			CallNowCache cache = CallNowCache.Instance;
			// Waits while the cache's bUpdatingNow flag is set, so that a refresh already running
			// cannot overwrite the list fetched below.
			UI.Pump(() => !UI.Get<bool>(cache, "bUpdatingNow"));
			// The update is processed with Process(false), and its reply must parse before the
			// cache is handed back.
			ProxyServerBase ps = CallNowCache.CreateUpdateRequest();
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			return cache;
		}

		/// <summary>The server's ads in the ad cache.</summary>
		static void Ads()
		{
			// Refreshes only when AD3 is missing, so repeated calls do not fetch again, and then
			// pumps until AD3 is present.
			if (AdvertisingCache.Instance.FindAd("AD3") == null)
				AdvertisingCache.Instance.RefreshContent(true);
			Assert.True(UI.Pump(() => AdvertisingCache.Instance.FindAd("AD3") != null));
		}

		/// <summary>The alerts of the daily update, which the next request that checks for it brings.</summary>
		static void Alerts()
		{
			// MinValue makes the daily update overdue, so the request below carries it, and alert
			// A1 must then be in AlertSettings.
			ExpressSettings.DailyLastUpdated = DateTime.MinValue;
			CallNowCache.CreateUpdateRequest().Process();
			Assert.Contains(AlertSettings.Instance.Items, a => a.ID == "A1");
		}

		static MainForm Open()
		{
			MainForm form = new MainForm();
			// Show rather than ShowDialog, so the test keeps control and drives the form step by
			// step.
			form.Show();
			return form;
		}

		static CallNowListHandler List(MainForm form)
		{
			return UI.Get<CallNowListHandler>(form, "listHandler");
		}

		static string Ids(CallNowListHandler list)
		{
			List<string> ids = new List<string>();
			for (int row = 0; row < list.GetNumItems(); row++)
			{
				CallNowItem item = list.GetItem(row) as CallNowItem;
				// Rows that are not CallNowItem, such as the ad row whose GetItem gives null, are
				// skipped, so an empty list gives "".
				if (item != null)
					ids.Add(item.ListID);
			}
			return string.Join(" ", ids.ToArray());
		}

		/// <summary>Selects the entry and opens it the way a tap or Enter on the list does.</summary>
		static CallNowItem Choose(MainForm form, string id)
		{
			CallNowListHandler list = List(form);
			for (int row = 0; row < list.GetNumItems(); row++)
			{
				CallNowItem item = list.GetItem(row) as CallNowItem;
				if (item != null && item.ListID == id)
				{
					// The row is selected first, so the list control's Action opens that entry.
					list.SetSelectedIndex(row);
					UI.Get<RenderedListControl>(form, "rlCallNow").Action();
					return item;
				}
			}
			// An ID that is not in the list fails the test here instead of passing quietly.
			throw new ArgumentException(id);
		}

		/// <summary>The number the phone stand-in was last asked to dial.</summary>
		static string LastCall()
		{
			return Device.Last("calls.txt")[1];
		}

		static bool Busy(MainForm form)
		{
			// An update counts as running while the form's ProxyControl member is set.
			return UI.Get<ProxyServerProgressControl>(form, "ProxyControl") != null;
		}

		[Fact]
		public void ListRedrawsWithTheDueRefreshAndShowsAnAdRow()
		{
			ExpressSettings.ShowAssistAds = true;
			Ads();
			CallNowCache cache = Listed();
			// The list is emptied after loading, so the form opens with no entries and only the
			// refresh below can fill it.
			cache.Items.Clear();
			MainForm form = Open();
			CallNowListHandler list = List(form);
			Assert.Equal("", Ids(list));

			// A due update runs on the scheduler's thread; the open list takes what it brought.
			cache.RefreshContent(false);
			Assert.True(UI.Pump(() => Ids(list) == Entries));
			// With the ad row shown, row 0 holds the ad, so GetItem(0) is null while the five
			// entries still follow it.
			Assert.True(list.ShowAd());
			Assert.Null(list.GetItem(0));
			Assert.True(UI.Get<RenderedListControl>(form, "rlCallNow").Visible);
			form.Close();
		}

		[Fact]
		public void ListComesFromTheCacheWithoutExpiredEntries()
		{
			CallNowCache cache = Listed();
			// CN1 has expired a minute ago, and Unload drops the cache, so the list the form
			// builds must leave CN1 out.
			cache.Items.Find(i => i.ListID == "CN1").ExpDate = DateTime.Now.AddMinutes(-1);
			CallNowCache.Unload();

			MainForm form = Open();
			CallNowListHandler list = List(form);
			Assert.Equal("CN2 CN3 CN4 CN5", Ids(list));
			CallNowItem info = CallNowCache.Instance.Items.Find(i => i.ListID == "CN2");
			// The image and detail of CN2 must still be held after the reload.
			Assert.NotNull(info.Image);
			Assert.NotNull(info.Detail.Image);
			Assert.Equal("Clinics near you give free flu shots.", info.Detail.ShortDesc);
			form.Close();
		}

		[Fact]
		public void UpdateFetchesTheListAndCancelStopsIt()
		{
			CallNowCache cache = Listed();
			cache.Items.Clear();
			MainForm form = Open();

			// Cancelled before the reply is read (the worker waits for this thread to show its
			// progress): the list stays as it was.
			UI.Get<MenuItem>(form, "menuItemUpate").PerformClick();
			// While the update runs, its progress control is on the form and the list menu is
			// replaced.
			ProxyServerProgressControl progress = UI.Get<ProxyServerProgressControl>(form, "ProxyControl");
			Assert.True(form.Controls.Contains(progress));
			Assert.NotSame(UI.Get<MainMenu>(form, "mainMenuList"), form.Menu);
			// The first item of the replacement menu cancels the update; the cache then stays
			// empty.
			form.Menu.MenuItems[0].PerformClick();
			Assert.True(UI.Pump(() => !Busy(form)));
			Assert.Empty(cache.Items);

			// Key 2 starts an Update as well, and this time it is left to finish and refill the
			// list.
			UI.Press(form, 2);
			Assert.True(Busy(form));
			Assert.True(UI.Pump(() => !Busy(form)));
			Assert.Equal(Entries, Ids(List(form)));
			Assert.Equal(MainForm.ViewTypes.CallNowList, form.ViewType);
			// After the update the list view and the list menu come back.
			Assert.Same(UI.Get<MainMenu>(form, "mainMenuList"), form.Menu);
			form.Close();
		}

		[Fact]
		public void OpeningAnEntryRunsWhatItsKindAsks()
		{
			Listed();
			Alerts();
			// The catalog must hold PRM-MAPS before any entry that opens the catalog is chosen.
			Assert.True(UI.Pump(() => CatalogSettings.Instance.GetItemByID("PRM-MAPS") != null));
			MainForm form = Open();
			List<string> urls = new List<string>();
			// Every modal form is answered with Cancel, and the URL of each HtmlForm is collected.
			UI.Answer(f =>
			{
				if (f is HtmlForm)
					urls.Add(((HtmlForm)f).URL);
				return DialogResult.Cancel;
			});

			// An info entry whose detail is not held yet fetches it first.
			CallNowItem info = CallNowCache.Instance.Items.Find(i => i.ListID == "CN2");
			// The detail is cleared so that choosing CN2 has to fetch it, which is why the view
			// change is pumped for rather than checked at once.
			info.Detail = null;
			Choose(form, "CN2");
			Assert.True(UI.Pump(() => form.ViewType == MainForm.ViewTypes.CallNowItem));
			CallNowControl detail = UI.Get<CallNowControl>(form, "ctrlCallNow");
			Assert.Same(info, detail.Item);
			Assert.True(detail.Visible);
			Assert.NotNull(info.Detail.Image);
			Assert.Equal("Clinics near you give free flu shots.", info.Detail.ShortDesc);
			form.Close();
			// Closing from the entry view goes back to the list and does not close the form, as
			// the IsDisposed check further down confirms.
			Assert.Equal(MainForm.ViewTypes.CallNowList, form.ViewType);

			Choose(form, "CN1");
			// CN1 dials its number at once.
			Assert.Equal("8005550100", LastCall());
			Choose(form, "CN5");
			Choose(form, "CN4");
			Choose(form, "CN3");
			// Choosing CN5, CN4 and CN3 brought up three forms: the alert first, then the catalog,
			// and one HtmlForm whose URL is checked.
			Assert.Equal(3, UI.Seen.Count);
			Assert.Equal(StormAlert, UI.Seen[0]);
			Assert.EndsWith("|CatalogForm", UI.Seen[1]);
			Assert.Equal(new string[] { "http://127.0.0.1/bus" }, urls.ToArray());
			Assert.False(form.IsDisposed);
			form.Close();
		}

		[Fact]
		public void MessageEntryFindsItsAlertOnceTheAlertsAreReloaded()
		{
			Listed();
			Alerts();
			// Saved and dropped; the next use reads the alerts back from their file.
			AlertSettings.Unload();
			MainForm form = Open();
			// Every form is answered with OK; the alert must still be found after AlertSettings
			// reloads.
			UI.Answer(f => DialogResult.OK);
			Choose(form, "CN5");
			Assert.Equal(new string[] { StormAlert }, UI.Seen.ToArray());
			form.Close();
		}

		[Fact]
		public void MoreInfoShowsTheLongTextOnlyWhereThereIsOne()
		{
			Listed();
			MainForm form = Open();
			CallNowItem info = Choose(form, "CN2");
			Assert.Equal(MainForm.ViewTypes.CallNowItem, form.ViewType);
			Assert.True(UI.Get<MenuItem>(form, "menuItemMoreInfo").Enabled);
			// Key 4 is More info; it switches the view to the info mode of the same detail
			// control.
			UI.Press(form, 4);
			CallNowControl detail = UI.Get<CallNowControl>(form, "ctrlCallNow");
			Assert.Equal(MainForm.ViewTypes.CallNowInfo, form.ViewType);
			Assert.Equal(CallNowControl.ControlMode.Info, detail.Mode);
			Assert.StartsWith("Free flu shots", UI.Get<List<string>>(detail, "Lines")[0]);

			// The first Close steps from the info view back to the entry, the second from the
			// entry back to the list.
			form.Close();
			form.Close();
			Assert.Equal(MainForm.ViewTypes.CallNowList, form.ViewType);
			// With LongDesc set to "None", reopening CN2 disables More info and leaves key 4 off
			// the keys offered.
			info.Detail.LongDesc = "None";
			Choose(form, "CN2");
			Assert.False(UI.Get<MenuItem>(form, "menuItemMoreInfo").Enabled);
			Assert.False(UI.Offered(form, 4));
			form.CloseEx();
		}

		[Fact]
		public void CallDialsTheNumberWithLettersAsDigits()
		{
			Listed();
			MainForm form = Open();
			Choose(form, "CN2");
			UI.Press(form, 5);
			Assert.Equal("1-800-358-7468", LastCall());
			form.CloseEx();
		}

		[Fact]
		public void ArrowKeysMoveTheSelectionNotTheFocus()
		{
			Listed();
			MainForm form = Open();
			// Waits until the list has rows, since the selection can only move within them.
			UI.Pump(() => List(form).GetNumItems() > 0);
			int before = List(form).GetSelectedIndex();
			// A key comes in as the message loop takes it: pre-processing first, then the window.
			Message down = Message.Create(form.Handle, 0x100, (IntPtr)Keys.Down, IntPtr.Zero);
			if (!form.PreProcessMessage(ref down))
				UI.Call(form, "WndProc", down);
			Assert.Equal(before + 1, List(form).GetSelectedIndex());
			form.CloseEx();
		}

		[Fact]
		public void BackStepsInfoItemListAndLeavingSavesTheCaches()
		{
			Listed();
			MainForm form = Open();
			Choose(form, "CN2");
			UI.Press(form, 4);
			// Key 3 is Back, stepping from the info view to the entry; Done then returns to the
			// list.
			UI.Press(form, 3);
			Assert.Equal(MainForm.ViewTypes.CallNowItem, form.ViewType);
			UI.Get<MenuItem>(form, "menuItemDone").PerformClick();
			Assert.Equal(MainForm.ViewTypes.CallNowList, form.ViewType);
			Assert.False(form.IsDisposed);

			string saved = CacheFileTool.CalcCacheFileName("callnow");
			// The saved cache file is deleted first, so its presence after key 1 shows that
			// leaving the form wrote it.
			File.Delete(saved);
			UI.Press(form, 1);
			Assert.True(form.IsDisposed);
			Assert.Equal(BaseForm.CommonViewType.ViewOne, form.ReturnType);
			Assert.True(File.Exists(saved));
		}

		[Fact]
		public void SettingsAndAboutOpenFromTheMenus()
		{
			Listed();
			MainForm form = Open();
			UI.Answer(f => DialogResult.Cancel);
			// The list view and the entry view each have their own Settings and About items, and
			// the four clicks must show four forms in order.
			UI.Get<MenuItem>(form, "menuItemSettings").PerformClick();
			UI.Get<MenuItem>(form, "menuItemAbout").PerformClick();
			Choose(form, "CN2");
			UI.Get<MenuItem>(form, "menuItemSettings1").PerformClick();
			UI.Get<MenuItem>(form, "menuItemAbout1").PerformClick();
			Assert.Equal(4, UI.Seen.Count);
			Assert.EndsWith("|ExpressSettingsForm", UI.Seen[0]);
			Assert.EndsWith("|AboutForm", UI.Seen[1]);
			Assert.EndsWith("|ExpressSettingsForm", UI.Seen[2]);
			Assert.EndsWith("|AboutForm", UI.Seen[3]);
			form.CloseEx();
		}

		[Fact]
		public void BannerRotatesTheServersAdsAndATapRunsTheAd()
		{
			// Both ad switches are on, and the ad cache is cleared once any refresh has ended, so
			// the form opens with a hidden banner and no ad row.
			ExpressSettings.ShowBannerAds = true;
			ExpressSettings.ShowAssistAds = true;
			Listed();
			UI.Pump(() => !UI.Get<bool>(AdvertisingCache.Instance, "bUpdatingNow"));
			AdvertisingCache.Instance.ClearCache();
			MainForm form = Open();
			VerticalTickerControl banner = UI.Get<VerticalTickerControl>(form, "AdsBanner");
			CallNowListHandler list = List(form);
			Assert.False(banner.Visible);
			Assert.False(list.ShowAd());
			List<string> shown = new List<string>();
			// Records the ID of each ad the banner rotates in.
			banner.EventTickerChanged += delegate(object sender, object key) { shown.Add(((AdvertisingItem)key).adID); };

			// The ads arrive while the list shows: the banner rotates its banner ads, the list
			// gains its ad row, and each ad rotated in counts as seen.
			AdvertisingCache.Instance.RefreshContent(true);
			Assert.True(UI.Pump(() => shown.Contains("AD1") && shown.Contains("AD2")));
			Assert.True(banner.Visible);
			// AD3 and AD4 never rotate in the banner, and the list's ad row takes AD3.
			Assert.DoesNotContain("AD3", shown);
			Assert.DoesNotContain("AD4", shown);
			Assert.Equal("AD3", UI.Get<AdvertisingItem>(list, "AdItem").adID);
			// Tracking data for AD2 is no longer empty, because it counts as seen.
			Assert.NotEqual("", AdvertisingCache.Instance.FindAd("AD2").GetTrackingData(DateTime.Now));

			// Waits until AD1 is the current ad, so a tap on the banner runs AD1, which dials its
			// number.
			Assert.True(UI.Pump(() => shown[shown.Count - 1] == "AD1"));
			banner.Action();
			Assert.Equal("8005550199", LastCall());
			form.Close();
		}
	}
}
