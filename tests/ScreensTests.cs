/*
 * Opens the library's shared dialogs through the calls the programs use and scripts them from
 * inside their modal loops. Work fills a table of scripts keyed by form type and answers every
 * other dialog with a fixed result. Each script is posted with BeginInvoke, so it runs once the
 * dialog's own loop is turning. An exception a script throws is kept in failure and ends that
 * dialog with Abort, and Check, called after the opening call returns, rethrows it. Settings,
 * licences and device files a test changes are put back in finally blocks, because later tests in
 * the collection read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The library's shared screens, opened the way the programs open them (Helper, CommonService,
	/// the start's InitializeExpress, a channel's CanLaunch, an ad's action) and worked against the
	/// stand-ins. Each screen is modal: its script runs from the screen's own message loop, and the
	/// message boxes it raises are answered and recorded in UI.Seen.
	/// </summary>
	[Collection("Suite")]
	public class ScreensTests
	{
		/// <summary>
		/// Holds the first exception from any script since the last Work; later ones are dropped.
		/// </summary>
		static Exception failure;
		/// <summary>
		/// Keyed by the short type name, so "Form" matches only a plain Form and never its
		/// subclasses.
		/// </summary>
		static Dictionary<string, Action<Form>> scripts = new Dictionary<string, Action<Form>>();

		/// <summary>
		/// From now on a dialog of the named form type runs its script once it is up; any other
		/// dialog (a message box) is answered with box.
		/// </summary>
		static void Work(DialogResult box, params object[] typeThenScript)
		{
			// Each Work starts with no failure and with only its own scripts.
			failure = null;
			scripts.Clear();
			// Arguments come in pairs, type name then script. An odd count fails on the last
			// index, and a wrong type fails on the cast.
			for (int i = 0; i < typeThenScript.Length; i += 2)
				scripts[(string)typeThenScript[i]] = (Action<Form>)typeThenScript[i + 1];
			UI.Answer(delegate (Form f)
			{
				Action<Form> script;
				if (!scripts.TryGetValue(f.GetType().Name, out script))
					return box;
				// Posting defers the script until the dialog's message loop handles the post, so
				// the dialog is up when the script runs.
				f.BeginInvoke((MethodInvoker)delegate
				{
					try { script(f); }
					catch (Exception e) { failure = failure ?? e; f.DialogResult = DialogResult.Abort; }
				});
				// Unlike box, None leaves the dialog open for its script.
				return DialogResult.None;
			});
		}

		static void Check()
		{
			if (failure != null)
				throw new Exception("in a screen's script", failure);
		}

		/// <summary>Opens a field of a rendered form for editing the way a tap does; EndEditMode keeps the value.</summary>
		static Control Edit(RenderedControl rc, RenderedBase field)
		{
			// The selection moves down from the top until the selected item is the field; reaching
			// index 50 fails the test.
			for (rc.SelectedNdx = 0; UI.Call(rc, "GetSelectedItem") != field; rc.SelectedNdx++)
				Assert.True(rc.SelectedNdx < 50, "field not on the form");
			// BeginEditMode returns the editing control, which Type treats as text and Pick casts
			// to a ComboBox.
			return rc.BeginEditMode(0);
		}

		static void Type(RenderedControl rc, RenderedBase field, string text)
		{
			Edit(rc, field).Text = text;
			// EndEditMode writes the edited value back into the field.
			rc.EndEditMode();
		}

		static void Pick(RenderedControl rc, RenderedBase field, int index)
		{
			((ComboBox)Edit(rc, field)).SelectedIndex = index;
			rc.EndEditMode();
		}

		static void Tab(Form settings, int index)
		{
			// The tab change handler is raised directly with the new tab index.
			UI.Call(settings, "settingsTab_SettingsTabChanged", null, new SettingsTabEventArgs(index));
		}

		/// <summary>The premium channels the daily update fetches (the purchase form finds a channel there).</summary>
		static void PremiumChannels()
		{
			// Returns early when MAPS is already known, so the request is sent at most once while
			// it stays found.
			if (PremiumSettings.Instance.FindPremiumItemFromAlias("MAPS") != null)
				return;
			// Runs a premium purchase info request synchronously and requires its response to be
			// processed.
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.Add(new SupercallPremiumPurchaseInfo());
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
		}

		[Fact]
		public void PurchasesTabShowsTheStatusCancelsAndRenews()
		{
			PremiumChannels();
			// A purchased licence with 30 as its second argument, reset in the finally.
			Suite.Licence("Purchase", 30);
			List<string> seen = new List<string>();
			// Message boxes get Yes, which confirms the cancel.
			Work(DialogResult.Yes, "ExpressSettingsForm", (Action<Form>)delegate (Form f)
			{
				// Tab 5 is the purchases tab.
				Tab(f, 5);
				MenuItem cancel = UI.Get<MenuItem>(f, "menuItemCancelSub");
				// Records whether the item is in the second menu, whether it is enabled, and its
				// text.
				seen.Add(f.Menu.MenuItems[1].MenuItems.Contains(cancel) + " " + cancel.Enabled + " " + cancel.Text);
				// The first click cancels the subscription and turns the item into Renew. The
				// second click opens the purchase form in its Review view.
				UI.Call(f, "menuCancelSubscription_Click", null, EventArgs.Empty);
				seen.Add(cancel.Text);
				UI.Call(f, "menuCancelSubscription_Click", null, EventArgs.Empty);
				UI.Call(f, "menuCancel_Click", null, EventArgs.Empty);
			}, "SyrafenPurchaseForm", (Action<Form>)delegate (Form f)
			{
				seen.Add(UI.Get<string>(f, "ProductID") + " " + UI.Get<object>(f, "ViewType"));
				UI.Call(f, "menuItem_Cancel_Click", null, EventArgs.Empty);
			});
			try
			{
				Helper.ShowFenbenixSettingsForm(null);
				Check();
				Assert.Equal(new string[] { "True True " + SharedStrings.CancelSubscription, SharedStrings.RenewSubscription, "PRM-MAPS Review" }, seen);
				// The cancel sets AutoBill of the first purchased item to "N".
				Assert.Equal("N", PurchasedItemsCache.Instance.GetItem(0).AutoBill);
			}
			finally
			{
				Suite.Licence(null, 0);
			}
		}

		[Fact]
		public void PurchasesTabDownloadsABoughtExtra()
		{
			// The download is written as hmarkinst.cab at the root of the binaries' drive. It is
			// deleted first so the check reads this run's file.
			string file = Path.Combine(Path.GetPathRoot(Suite.Bin), "hmarkinst.cab");
			File.Delete(file);
			// P100 is marked purchased for 30 days, and the finally clears the mark.
			Suite.Server.SetChannelStatus("P100", "Purchase", DateTime.Today.AddDays(30));
			bool download = false;
			Work(DialogResult.OK, "ExpressSettingsForm", (Action<Form>)delegate (Form f)
			{
				Tab(f, 5);
				download = UI.Get<MenuItem>(f, "menuItemDownload").Enabled;
				UI.Call(f, "menuDownload_Click", null, EventArgs.Empty);
				UI.Call(f, "menuCancel_Click", null, EventArgs.Empty);
			}, "SyrafenPurchaseForm", (Action<Form>)delegate (Form f) { });
			try
			{
				Helper.ShowFenbenixSettingsForm(null);
				Check();
				Assert.True(download);
				// The file must start with the text for a purchased download of P100.
				Assert.StartsWith("Purchased download P100: Puzzle Pack", File.ReadAllText(file));
			}
			finally
			{
				Suite.Server.SetChannelStatus("P100", null, DateTime.MinValue);
				File.Delete(file);
			}
		}

		[Fact]
		public void SettingsTabsSaveOnOkAndRescheduleTheAutoUpdate()
		{
			// Current values are kept for the finally. runat.txt is removed so the schedule check
			// reads a fresh entry.
			ExpressSettings.AutoUpdateTypes type = ExpressSettings.AutoUpdateType;
			bool toolbar = ExpressSettings.ShowToolbar, news = HomeSettings.ShowNews;
			File.Delete(Path.Combine(Suite.Bin, "device", "runat.txt"));
			Work(DialogResult.OK, "ExpressSettingsForm", (Action<Form>)delegate (Form f)
			{
				Tab(f, 1);
				// Frequency entry 1 is every four hours, as asserted below.
				Pick(UI.Get<RenderedControl>(f, "rcAutoUpdates"), UI.Get<RenderedBase>(f, "rfFrequency"), 1);
				Tab(f, 2);
				// Action on the channels list turns off updates for the selected channel, which
				// the test expects to be NEWS.
				UI.Get<RenderedListControl>(UI.Get<Control>(f, "rcChannels"), "rlChannels").Action();
				Tab(f, 3);
				Type(UI.Get<RenderedControl>(f, "rcEMail"), UI.Get<RenderedBase>(f, "rfDefaultEMail"), "me@example.com");
				Tab(f, 4);
				Pick(UI.Get<RenderedControl>(f, "rcLocation"), UI.Get<RenderedBase>(f, "rfLocationDefaultUnits"), 1);
				Tab(f, 6);
				Pick(UI.Get<RenderedControl>(f, "rcHomeScreen"), UI.Get<RenderedBase>(f, "rfHomeNews"), 1);
				Tab(f, 7);
				Pick(UI.Get<RenderedControl>(f, "rcToolbar"), UI.Get<RenderedBase>(f, "rfToolbar"), 1);
				Tab(f, 0);
				// Save is clicked from tab 0, and the changes made on every tab are saved
				// together.
				UI.Call(f, "menuSave_Click", null, EventArgs.Empty);
			});
			try
			{
				Helper.ShowFenbenixSettingsForm(null);
				Check();
				Assert.Equal(ExpressSettings.AutoUpdateTypes.Every4Hours, ExpressSettings.AutoUpdateType);
				Assert.Equal("me@example.com", ExpressSettings.DefaultEMail);
				Assert.Equal("ME", ExpressSettings.DefaultUnits);
				Assert.False(HomeSettings.ShowNews);
				Assert.False(ExpressSettings.ShowToolbar);
				Assert.False(ExpressSettings.Instance.GetPlugin("NEWS").Update);
				// Saving reschedules the auto-update, written to runat.txt.
				Assert.Contains("AutoUpdate.exe", Device.Text("runat.txt"));
			}
			finally
			{
				ExpressSettings.AutoUpdateType = type;
				ExpressSettings.ShowToolbar = toolbar;
				HomeSettings.ShowNews = news;
				// Units and e-mail go back to EN and empty, not to the values held before the
				// test.
				ExpressSettings.DefaultUnits = "EN";
				ExpressSettings.DefaultEMail = "";
				ExpressSettings.Instance.GetPlugin("NEWS").Update = true;
				// Both caches are saved so later tests read the restored settings.
				ExpressSettings.SaveToCache();
				HomeSettings.SaveToCache();
			}
		}

		[Fact]
		public void TimePickerStepsTheHourWithTheArrowKeys()
		{
			int before = 0, after = 0;
			Work(DialogResult.OK, "ExpressSettingsForm", (Action<Form>)delegate (Form f)
			{
				Tab(f, 1);
				RenderedControl rc = UI.Get<RenderedControl>(f, "rcAutoUpdates");
				// A frequency is picked before the begin time picker is opened.
				Pick(rc, UI.Get<RenderedBase>(f, "rfFrequency"), 1);
				Control picker = Edit(rc, UI.Get<RenderedBase>(f, "rfBeginTime"));
				// The first two characters of the picker text are the hour.
				before = int.Parse(picker.Text.Substring(0, 2));
				// A key comes in as the message loop takes it: pre-processing first, then the window.
				Message down = Message.Create(picker.Handle, 0x100, (IntPtr)Keys.Down, IntPtr.Zero);
				// A false return means pre-processing did not handle the key, so it goes on to
				// WndProc.
				if (!picker.PreProcessMessage(ref down))
					UI.Call(picker, "WndProc", down);
				after = int.Parse(picker.Text.Substring(0, 2));
				// The text and the picker Value must agree on the 12-hour hour.
				Assert.Equal(after, int.Parse(((ExpressDateTimePicker)picker).Value.ToString("hh")));
				UI.Call(f, "menuCancel_Click", null, EventArgs.Empty);
			});
			Helper.ShowFenbenixSettingsForm(null);
			Check();
			// Down steps the hour back by one and wraps from 1 to 12: 5 becomes 4, and 1 becomes
			// 12.
			Assert.Equal(before == 1 ? 12 : before - 1, after);
		}

		[Fact]
		public void ChannelPurchaseGoesFromReviewToProcessingAndEndsUnpaid()
		{
			PremiumChannels();
			// No licence is held, so the purchase starts from Review.
			Suite.Licence(null, 0);
			List<string> views = new List<string>();
			Work(DialogResult.Yes, "SyrafenPurchaseForm", (Action<Form>)delegate (Form f)
			{
				// Continue from Review tries payment. Billing is unavailable, so the form moves to
				// TxFailed with Try Again in the top-level menu, and Try Again fails the same way.
				views.Add(UI.Get<object>(f, "ViewType") + " " + UI.Get<Control>(f, "ctrlReviewConfirmation").Visible);
				UI.Call(f, "menuItem_Continue_Click", null, EventArgs.Empty);
				views.Add(UI.Get<object>(f, "ViewType") + " " + UI.Get<MenuItem>(f, "menuItem_TryAgain").Parent.Equals(f.Menu));
				views.Add(UI.Get<MessageWindowControl>(f, "msgProcessingTx").Strings[0]);
				UI.Call(f, "menuItem_TryAgain_Click", null, EventArgs.Empty);
				views.Add(UI.Get<object>(f, "ViewType").ToString());
				UI.Call(f, "menuItem_Cancel_Click", null, EventArgs.Empty);
			});
			DialogResult result = Helper.ShowFenbenixPurchaseForm(null, "MAPS");
			Check();
			Assert.Equal(DialogResult.Cancel, result);
			Assert.Equal(new string[] { "Review True", "TxFailed True", "Payment for PRM-MAPS was not accepted: billing is not available.", "TxFailed" }, views);
			// A failed payment leaves MAPS unpurchased.
			Assert.False(ChannelManagement.Instance.GetChannel("MAPS").Purchased);
			// No seen message contains the text of PhoneException before its first backslash.
			Assert.DoesNotContain(UI.Seen, t => t.Contains(SharedStrings.PhoneException.Split('\\')[0]));
		}

		/// <summary>
		/// The catalog the library fetches in the background once it is first asked for; a catalog
		/// cached from other data is fetched anew as the Extras' Update menu does.
		/// </summary>
		static void Catalog()
		{
			// Waits up to 5000 ms for the background fetch to bring category 1, and otherwise
			// fetches it here.
			if (UI.Pump(() => CatalogSettings.Instance.GetCategoryByID("1") != null, 5000))
				return;
			ProxyServerBase ps = CatalogSettings.CreateUpdateRequest();
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
		}

		static string View(Form catalog)
		{
			return UI.Get<object>(catalog, "ViewType").ToString();
		}

		[Fact]
		public void CatalogShowsACategorysItemsAnItemItsImageAndBuys()
		{
			Catalog();
			List<string> seen = new List<string>();
			bool success;
			Work(DialogResult.Yes, "CatalogForm", (Action<Form>)delegate (Form f)
			{
				// Category 1 opens titled Games. Action opens the first item's detail, P100, and
				// Image opens its image view.
				seen.Add(View(f) + " " + UI.Get<TitleBar>(f, "TitleBar").Title);
				UI.Get<RenderedListControl>(f, "rlCatalog").Action();
				seen.Add(View(f) + " " + UI.Get<CatalogItem>(UI.Get<Control>(f, "viewerDetail"), "Item").ID);
				UI.Call(f, "menuImage_Click", null, EventArgs.Empty);
				// The image view is entered asynchronously, so the view is awaited.
				UI.Pump(() => View(f) == "Image");
				seen.Add(View(f) + " " + (UI.Get<System.Drawing.Image>(UI.Get<Control>(f, "viewerImage"), "Image") != null));
				// Buy opens the purchase form in Review, and two Backs leave the catalog.
				UI.Call(f, "menuBuy_Click", null, EventArgs.Empty);
				UI.Call(f, "menuBack_Click", null, EventArgs.Empty);
				UI.Call(f, "menuBack_Click", null, EventArgs.Empty);
			}, "SyrafenPurchaseForm", (Action<Form>)delegate (Form f)
			{
				seen.Add(UI.Get<string>(f, "ProductID") + " " + UI.Get<object>(f, "ViewType"));
				UI.Call(f, "menuItem_Cancel_Click", null, EventArgs.Empty);
			});
			Utility.CommonService.DisplayCategory(this, "1", out success);
			Check();
			// success is false because nothing was bought.
			Assert.False(success);
			Assert.Equal(new string[] { "Catalog Games", "Detail P100", "Image True", "P100 Review" }, seen);
		}

		[Fact]
		public void CatalogTilesFillFromTheirFirstUpdateAndOpenACategory()
		{
			Catalog();
			// Emptying categories and items makes the tile view fill from its own first update.
			CatalogSettings.Instance.Categories.Clear();
			CatalogSettings.Instance.Items.Clear();
			Type catalog = typeof(Utility).Assembly.GetType("RalleNix.Forms.CatalogForm");
			// The form is created by reflection with its Tile1 view.
			Form tiles = (Form)Activator.CreateInstance(catalog, Enum.Parse(catalog.GetNestedType("ViewTypes"), "Tile1"));
			List<string> seen = new List<string>();
			Work(DialogResult.OK, "CatalogForm", (Action<Form>)delegate (Form f)
			{
				// Waits for the tile view's update to finish before reading its list.
				UI.Pump(() => UI.Get<object>(f, "ProxyControl") == null);
				RenderedListControl list = UI.Get<RenderedListControl>(f, "rlCategories");
				// That update yields one category, and Action opens it as the Games catalog.
				seen.Add(View(f) + " " + list.SupportRenderedListHandler.GetNumItems());
				list.Action();
				seen.Add(View(f) + " " + UI.Get<TitleBar>(f, "TitleBar").Title);
				UI.Call(f, "menuBack_Click", null, EventArgs.Empty);
				UI.Call(f, "menuBack_Click", null, EventArgs.Empty);
			});
			tiles.ShowDialog();
			Check();
			Assert.Equal(new string[] { "Tile1 1", "Catalog Games" }, seen);
		}

		[Fact]
		public void CatalogDownloadsAFreeItem()
		{
			Catalog();
			string file = Path.Combine(Path.GetPathRoot(Suite.Bin), "hmarkinst.cab");
			File.Delete(file);
			string label = null;
			bool success;
			Work(DialogResult.Yes, "CatalogForm", (Action<Form>)delegate (Form f)
			{
				// Category 17 holds a free item, so the Buy item reads Download.
				label = UI.Get<MenuItem>(f, "menuBuy").Text;
				UI.Call(f, "menuBuy_Click", null, EventArgs.Empty);
			}, "SyrafenPurchaseForm", (Action<Form>)delegate (Form f) { });
			Utility.CommonService.DisplayCategory(this, "17", out success);
			Check();
			Assert.True(success);
			Assert.Equal(SharedStrings.Download, label);
			// The file must start with the text for a free download of P200.
			Assert.StartsWith("Free download P200: Unit Converter", File.ReadAllText(file));
			File.Delete(file);
		}

		[Fact]
		public void AboutOpensTheEulaFromItsLicenseMenu()
		{
			string url = null;
			Work(DialogResult.OK, "AboutForm", (Action<Form>)delegate (Form f)
			{
				// The license item opens an HtmlForm whose URL is recorded.
				UI.Call(f, "menuLicense_Click", null, EventArgs.Empty);
				UI.Call(f, "menuClose_Click", null, EventArgs.Empty);
			}, "HtmlForm", (Action<Form>)delegate (Form f)
			{
				url = UI.Get<string>(f, "URL");
				UI.Call(f, "menuItemBack_Click", null, EventArgs.Empty);
			});
			Helper.ShowFenbenixAboutForm(null);
			Check();
			Assert.Equal("http://express.vendor.example/eula/eula.html", url);
		}

		[Fact]
		public void HelpPageIsNavigatedInTheUsersLanguage()
		{
			string url = null;
			Work(DialogResult.OK, "HtmlForm", (Action<Form>)delegate (Form f)
			{
				url = UI.Get<string>(f, "URL");
				UI.Call(f, "menuItemBack_Click", null, EventArgs.Empty);
			});
			Utility.ShowHelp("news.htm");
			Check();
			// The help address embeds the settings language, lower-cased, before the page name.
			Assert.Equal("http://www.vendor.example/downloads/express/help/426/wm/us/" + ExpressSettings.Language.ToLower() + "/news.htm", url);
		}

		[Fact]
		public void InformationAdShowsMoreInfoCallsAndReachesSettingsAndAbout()
		{
			// Ads are refreshed first so AD3 can be found.
			AdvertisingCache.Instance.UpdateNow();
			AdvertisingItem ad = AdvertisingCache.Instance.FindAd("AD3");
			List<string> seen = new List<string>();
			bool close;
			Work(DialogResult.OK, "AdInfoForm", (Action<Form>)delegate (Form f)
			{
				// The info view opens with its About mode, and More Info switches both view and
				// mode.
				seen.Add(UI.Get<object>(f, "ViewType") + " " + UI.Get<object>(UI.Get<Control>(f, "ctrlAdInfo"), "Mode"));
				UI.Call(f, "menuItemMoreInfo_Click", null, EventArgs.Empty);
				seen.Add(UI.Get<object>(f, "ViewType") + " " + UI.Get<object>(UI.Get<Control>(f, "ctrlAdInfo"), "Mode"));
				// Call dials the ad's number, recorded in calls.txt. Back returns to InfoItem.
				UI.Call(f, "menuItemCall_Click", null, EventArgs.Empty);
				UI.Call(f, "menuItemBack_Click", null, EventArgs.Empty);
				seen.Add(UI.Get<object>(f, "ViewType").ToString());
				// Settings and About each open their own dialog from inside the ad form.
				UI.Call(f, "menuItemSettings_Click", null, EventArgs.Empty);
				UI.Call(f, "menuItemAbout_Click", null, EventArgs.Empty);
				UI.Call(f, "menuItemBack_Click", null, EventArgs.Empty);
			}, "ExpressSettingsForm", (Action<Form>)delegate (Form f)
			{
				seen.Add(f.Text);
				UI.Call(f, "menuCancel_Click", null, EventArgs.Empty);
			}, "AboutForm", (Action<Form>)delegate (Form f)
			{
				seen.Add(f.Name);
				UI.Call(f, "menuClose_Click", null, EventArgs.Empty);
			});
			// The action returns false and sets close to false, so the ad stays.
			Assert.False(ad.Action(out close));
			Check();
			Assert.False(close);
			Assert.Equal(new string[] { "InfoItem About", "MoreInfo Info", "InfoItem", SharedStrings.ExpressSettings, "AboutForm" }, seen);
			Assert.Contains("8005550123", Device.Text("calls.txt"));
		}

		[Fact]
		public void SharedStoryGoesToTheChosenAccountAndTypedOrContactRecipients()
		{
			Directory.CreateDirectory(Path.Combine(Suite.Bin, "device"));
			// Two accounts mean the account list is shown; MoveDown and Action pick the second,
			// Home.
			File.WriteAllText(Path.Combine(Suite.Bin, "device", "accounts.txt"), "Work\tSMTP\nHome\tPOP3\n");
			// One contact, whose fourth column is the e-mail address.
			File.WriteAllText(Path.Combine(Suite.Bin, "device", "contacts.txt"), "Ann\tLee\t\tann@example.com\t\t\t\t\t\t\t\t\t\t\n");
			NewsItem story = new NewsItem { Category = "T1", Number = "7", Title = "Storm ahead", Story = "Rain all week." };
			string to = null;
			// Message boxes get No.
			Work(DialogResult.No, "OutlookAccountsForm", (Action<Form>)delegate (Form f)
			{
				RenderedListControl list = UI.Get<RenderedListControl>(f, "rlEMailAccounts");
				list.MoveDown();
				list.Action();
			}, "OutlookEMailForm", (Action<Form>)delegate (Form f)
			{
				RenderedControl rc = UI.Get<RenderedControl>(f, "rcForm");
				// Send with an empty To is refused with the recipient message.
				Type(rc, UI.Get<RenderedBase>(f, "rfTo"), "");
				UI.Call(f, "menuSend_Click", null, EventArgs.Empty);
				Type(rc, UI.Get<RenderedBase>(f, "rfTo"), "bob@example.com");
				// From Contacts appends the chosen contact's address after a semicolon.
				UI.Call(f, "menuFromContacts_Click", null, EventArgs.Empty);
				to = UI.Get<RenderedField>(f, "rfTo").StrFieldValue;
				UI.Call(f, "menuSend_Click", null, EventArgs.Empty);
			}, "Form", (Action<Form>)delegate (Form f) { f.DialogResult = DialogResult.OK; });
			try
			{
				Utility.CommonService.ShareContent(new Form(), RalleNix.Interfaces.ShareContext.Maps, story);
			}
			finally
			{
				File.Delete(Path.Combine(Suite.Bin, "device", "accounts.txt"));
				File.Delete(Path.Combine(Suite.Bin, "device", "contacts.txt"));
			}
			Check();
			Assert.Equal("bob@example.com;ann@example.com", to);
			Assert.Contains(SharedStrings.RecipientMsg, string.Join("\n", UI.Seen.ToArray()));
			string[] sent = Device.Text("outbox.txt").TrimEnd().Split('\n');
			// Fields 1 to 3 of the last outbox line are type, account and recipients.
			Assert.Equal(new string[] { "EMAIL", "Home", to }, new ArraySegment<string>(sent[sent.Length - 1].Split('\t'), 1, 3));
		}

		/// <summary>Stores the account's ZIP, carrier and terms version as the next start will find them.</summary>
		static void Account(string zip, string carrier, string terms)
		{
			// These values are saved to the cache so that the next InitializeExpress reads them.
			ExpressSettings.ZIP = zip;
			ExpressSettings.CarrierID = carrier;
			ExpressSettings.TermsVersion = terms;
			ExpressSettings.SaveToCache();
		}

		[Fact]
		public void NewAccountRefusesAnEmptyZipOrCarrierOrAShortPhoneThenMakesTheAccount()
		{
			string carrier = ExpressSettings.CarrierID;
			List<string> seen = new List<string>();
			Work(DialogResult.OK, "NewAccountForm", (Action<Form>)delegate (Form f)
			{
				RenderedControl rc = UI.Get<RenderedControl>(f, "rcNewAccount");
				// Ending edit mode first commits whatever field was open.
				rc.EndEditMode();
				// OK is pressed with an empty ZIP, then an empty carrier, then a six-digit phone,
				// and each is refused with its message.
				UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
				Type(rc, UI.Get<RenderedBase>(f, "codeField"), "10001");
				UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
				Pick(rc, UI.Get<RenderedBase>(f, "carrierField"), 11);
				Type(rc, UI.Get<RenderedBase>(f, "phoneField"), "555010");
				UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
				// The first UI.Seen entry is skipped, and the rest are kept as the refusals.
				seen.AddRange(UI.Seen.GetRange(1, UI.Seen.Count - 1));
				Type(rc, UI.Get<RenderedBase>(f, "phoneField"), Configuration.PhoneNumber);
				UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
			});
			try
			{
				// A GSM device (its radio driver says so) has the phone number typed in the form too.
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Drivers\BuiltIn\RIL").SetValue("Dll", "rilgsm.dll");
				// An empty ZIP and carrier with current terms lead the start to the new account
				// form.
				Account("", "", Constants.CurrentVersion);
				// InitializeExpress returns 1 once the account is made.
				Assert.Equal(1, Utility.InitializeExpress(false));
				Check();
				Assert.Equal(new string[] { "|" + SharedStrings.PostalCodeRequredMsg, "|" + SharedStrings.CarrierRequiredMsg, "|" + SharedStrings.PhoneNumberMsg }, seen);
				Assert.Equal(new string[] { "10001", SharedStrings.Verizon, Configuration.PhoneNumber }, new string[] { ExpressSettings.ZIP, ExpressSettings.CarrierDesc, ExpressSettings.Phone });
			}
			finally
			{
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(@"Drivers\BuiltIn\RIL");
				// ZIP, carrier and current terms are restored for later tests.
				Account("10001", carrier, Constants.CurrentVersion);
			}
		}

		[Fact]
		public void UpgradeAsksForNewTermsThenRefusesAnEmptyCarrier()
		{
			string carrier = ExpressSettings.CarrierID;
			List<string> seen = new List<string>();
			Work(DialogResult.OK, "UpgradeForm", (Action<Form>)delegate (Form f)
			{
				// The form opens on its terms view.
				seen.Add(UI.Get<object>(f, "ViewType").ToString());
				UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
				// OK there moves to Carrier and records the current terms version.
				seen.Add(UI.Get<object>(f, "ViewType") + " " + ExpressSettings.TermsVersion);
				UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
				seen.AddRange(UI.Seen.GetRange(1, UI.Seen.Count - 1));
				Pick(UI.Get<RenderedControl>(f, "rcCarrier"), UI.Get<RenderedBase>(f, "rfCarrier"), 8);
				UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
			});
			try
			{
				// Terms version 3.0, older than current, leads the start to the upgrade form.
				Account("10001", "", "3.0");
				// InitializeExpress returns 0 here.
				Assert.Equal(0, Utility.InitializeExpress(false));
				Check();
				Assert.Equal(new string[] { "TermsAndConditions", "Carrier " + Constants.CurrentVersion, "|" + SharedStrings.CarrierRequiredMsg }, seen);
				Assert.Equal(SharedStrings.Verizon, ExpressSettings.CarrierDesc);
			}
			finally
			{
				Account("10001", carrier, Constants.CurrentVersion);
			}
		}

		[Fact]
		public void TrialStartIsRefusedByTheServerAndNoTrialIsRecorded()
		{
			// The call returns the MAPS channel item with no licence set.
			ChannelItem maps = Suite.Licence(null, 0);
			Work(DialogResult.OK, "TrialForm", (Action<Form>)delegate (Form f) { });
			// CanLaunch offers a trial; the trial form is passed with OK and the server refuses
			// it.
			ChannelManagement.CanLaunch("MAPS");
			Check();
			Assert.Contains("|A trial of MAPS cannot be activated on this server.", UI.Seen);
			Assert.False(maps.TrialStarted);
		}

		[Fact]
		public void TrialEndingWithinAWeekWarnsAndContinues()
		{
			string view = null;
			// A trial ending in 3 days shows TrialWarning, and menuItem2 continues the launch.
			Suite.Licence("Trial", 3);
			Work(DialogResult.OK, "TrialForm", (Action<Form>)delegate (Form f)
			{
				view = UI.Get<object>(f, "ViewType").ToString();
				UI.Call(f, "menuItem2_Click", null, EventArgs.Empty);
			});
			try
			{
				Assert.True(ChannelManagement.CanLaunch("MAPS"));
				Check();
				Assert.Equal("TrialWarning", view);
			}
			finally
			{
				Suite.Licence(null, 0);
			}
		}

		[Fact]
		public void ExpiredTrialBlocksTheLaunchUnlessThePurchaseIsPaid()
		{
			PremiumChannels();
			List<string> seen = new List<string>();
			Suite.Licence("Trial", -1);
			Work(DialogResult.Yes, "TrialForm", (Action<Form>)delegate (Form f)
			{
				seen.Add(UI.Get<object>(f, "ViewType").ToString());
				// The first launch takes menuItem2, and the second takes menuItem1, which opens
				// the purchase for PRM-MAPS.
				UI.Call(f, seen.Count == 1 ? "menuItem2_Click" : "menuItem1_Click", null, EventArgs.Empty);
			}, "SyrafenPurchaseForm", (Action<Form>)delegate (Form f)
			{
				seen.Add(UI.Get<string>(f, "ProductID"));
				// Continue fails to pay and Cancel closes the form, so both launches are refused.
				UI.Call(f, "menuItem_Continue_Click", null, EventArgs.Empty);
				UI.Call(f, "menuItem_Cancel_Click", null, EventArgs.Empty);
			});
			try
			{
				Assert.False(ChannelManagement.CanLaunch("MAPS"));
				Assert.False(ChannelManagement.CanLaunch("MAPS"));
				Check();
				Assert.Equal(new string[] { "TrialExpired", "TrialExpired", "PRM-MAPS" }, seen);
			}
			finally
			{
				Suite.Licence(null, 0);
			}
		}

		[Fact]
		public void HomeScreenOfferTurnsOnTheHomeScreenAndSchedulesFourHourlyUpdates()
		{
			ExpressSettings.AutoUpdateTypes type = ExpressSettings.AutoUpdateType;
			File.Delete(Path.Combine(Suite.Bin, "device", "runat.txt"));
			// The offer form is created by reflection.
			Form offer = (Form)Activator.CreateInstance(typeof(Utility).Assembly.GetType("RalleNix.Forms.ShellPluginForm"));
			List<string> seen = new List<string>();
			Work(DialogResult.OK, "ShellPluginForm", (Action<Form>)delegate (Form f)
			{
				// The first Yes on ShellScreen turns on the home screen, and the second, on
				// AutoUpdate, sets four-hourly updates.
				seen.Add(UI.Get<object>(f, "ViewType").ToString());
				UI.Call(f, "menuItemYes_Click", null, EventArgs.Empty);
				seen.Add(UI.Get<object>(f, "ViewType").ToString());
				UI.Call(f, "menuItemYes_Click", null, EventArgs.Empty);
			});
			try
			{
				Assert.Equal(DialogResult.OK, offer.ShowDialog());
				Check();
				Assert.Equal(new string[] { "ShellScreen", "AutoUpdate" }, seen);
				Assert.True(HomeSettings.ShowNews && HomeSettings.ShowStocks && HomeSettings.ShowWeather);
				Assert.Equal(ExpressSettings.AutoUpdateTypes.Every4Hours, ExpressSettings.AutoUpdateType);
				Assert.Contains("AutoUpdate.exe", Device.Text("runat.txt"));
			}
			finally
			{
				// Only the update type is restored; the home screen stays on.
				ExpressSettings.AutoUpdateType = type;
			}
		}

		[Fact]
		public void PluginsControlMovesAPluginToTheGridSlotChosenAndKeepsItsCacheLocation()
		{
			string order = ExpressSettings.ChannelOrder;
			Control plugins = (Control)Activator.CreateInstance(typeof(Utility).Assembly.GetType("RalleNix.Forms.DraroDorPluginsControl"));
			Form host = new Form();
			host.Controls.Add(plugins);
			host.Show();
			try
			{
				RenderedControl rc = UI.Get<RenderedControl>(plugins, "rcGeneral");
				// Grid slot 2 for the plugin in slot 0 swaps the two, so an order a,b,c becomes
				// c,b,a.
				Pick(rc, UI.Get<RenderedBase>(plugins, "rfGridLoc"), 2);
				string[] was = order.Split(','), now = ExpressSettings.ChannelOrder.Split(',');
				Assert.Equal(new string[] { was[2], was[1], was[0] }, new string[] { now[0], now[1], now[2] });
				// Cache location entry 1 turns off the device cache of plugin 0.
				Pick(rc, UI.Get<RenderedBase>(plugins, "rfCacheLoc"), 1);
				Assert.False(ExpressSettings.Instance.GetPlugin(0).DeviceCache);
			}
			finally
			{
				ExpressSettings.Instance.GetPlugin(0).DeviceCache = true;
				host.Close();
				ExpressSettings.ChannelOrder = order;
			}
		}

		[Fact]
		public void CategoryStripBrowsesWrapsAndSelects()
		{
			CategoriesControl strip = new CategoriesControl();
			foreach (string id in new string[] { "TOP", "US", "WORLD" })
				strip.AddItem(new NewsItemsCategory(id));
			object chosen = null;
			strip.CategorySelected += delegate (object sender, object category) { chosen = category; };
			Form host = new Form();
			host.Controls.Add(strip);
			host.Show();
			try
			{
				// A pause lets the shown strip lay out before focus is set.
				UI.Pump(() => false, 300);
				strip.SetFocus();
				// Four moves over three categories wrap, TOP→US→WORLD→TOP→US, so Action picks US.
				for (int i = 0; i < 4; i++)
					strip.MoveRight(false);
				strip.Action();
				Assert.Equal("US", ((RalleNix.Interfaces.ISupportCategoriesControl)chosen).CategoryID);
			}
			finally
			{
				host.Close();
			}
		}
	}
}
