/*
 * Drives the maps form from end to end by reflection. Each test opens the form with Open, sets its
 * rendered fields and invokes its private menu handlers through UI.Call. Do then waits until the
 * form's ProxyControl is cleared, and only after that are ViewType and the MapsProxyServer held in
 * the form's "ps" field checked. The found address, zoom, radius and images are all read from that
 * proxy, so a handler's request must finish before its outcome is inspected. Each test ends with
 * Leave, and every dialog is answered by whatever handler UI.Answer installed last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Maps.Controls;
using Maps.Data;
using Maps.Forms;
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
	/// Maps' jobs through MapRouteForm and its MapsProxyServer, against the content-server stand-in
	/// (stubs/server/data/geo.txt) and the device's e-mail and contacts stand-ins.
	/// </summary>
	[Collection("Suite")]
	public class MapsTests
	{

		static MapRouteForm Open()
		{
			// Any dialog raised while the form starts is cancelled. Tests that need other answers
			// install their own handler after Open returns.
			UI.Answer(f => DialogResult.Cancel);
			MapRouteForm form = new MapRouteForm();
			// CanLaunch must report true before Show, so a test left with a refusing licence fails
			// here rather than on a form that never appears.
			Assert.True(form.CanLaunch());
			form.Show();
			// Show returns before the form has settled, so messages are pumped until the start
			// view is Maps.
			Assert.True(UI.Pump(() => form.ViewType == MapRouteForm.ViewTypes.Maps));
			return form;
		}

		/// <summary>Leaves the form: each close from a result view is one Back step.</summary>
		static void Leave(MapRouteForm form)
		{
			// Close is repeated because a close from a result view only steps back one view. The
			// six tries bound the loop, so a form that never closes fails the assertion below
			// instead of hanging.
			for (int i = 0; i < 6 && !form.IsDisposed; i++)
			{
				form.Close();
				// A short pump lets each close's messages run before IsDisposed is read again.
				UI.Pump(() => false, 50);
			}
			Assert.True(form.IsDisposed);
		}

		static RenderedField Field(MapRouteForm form, string name)
		{
			// Reads the named private field of the form, so a renamed field fails here by name.
			return UI.Get<RenderedField>(form, name);
		}

		static MapsProxyServer Ps(MapRouteForm form)
		{
			return UI.Get<MapsProxyServer>(form, "ps");
		}

		static MapAddressItem Found(MapRouteForm form, string which)
		{
			// The found address lives on the proxy, not on the form; these tests ask for its
			// "_mapAddress" field.
			return UI.Get<MapAddressItem>(Ps(form), which);
		}

		static bool Busy(MapRouteForm form)
		{
			// A non-null ProxyControl is taken to mean a request is still running; a null one
			// counts as idle.
			return UI.Get<object>(form, "ProxyControl") != null;
		}

		/// <summary>Runs one of the form's handlers and waits for the request it starts, if any.</summary>
		static void Do(MapRouteForm form, string handler)
		{
			// Handlers are called with the signature of a menu click, with the form itself as
			// sender.
			UI.Call(form, handler, form, EventArgs.Empty);
			// Waits until no request runs; a handler that starts none passes at once.
			Assert.True(UI.Pump(() => !Busy(form)));
		}

		/// <summary>Maps the location in the US, or in the country given; entries keep their country from run to run.</summary>
		static void MapIt(MapRouteForm form, string location, string country = "US")
		{
			Field(form, "rfLocation").StrFieldValue = location;
			// The country goes through the form's SetDefaultCountry on the country field. Because
			// entries keep their country from run to run, every call sets it explicitly.
			UI.Call(form, "SetDefaultCountry", Field(form, "rfCtryField"), country);
			Do(form, "menuItemMap_Click");
			// Only a single match reaches MapViewer; ambiguous text stops at Multiples, which has
			// its own test.
			Assert.Equal(MapRouteForm.ViewTypes.MapViewer, form.ViewType);
		}

		static void Route(MapRouteForm form, string from, string to)
		{
			// The switch is made only when the form is not already on Directions, so a repeated
			// Route stays on the current view.
			if (form.ViewType != MapRouteForm.ViewTypes.Directions)
				UI.Call(form, "menuItemMapDirections_Click", form, EventArgs.Empty);
			Field(form, "rfOrigin").StrFieldValue = from;
			Field(form, "rfDestination").StrFieldValue = to;
			UI.Call(form, "SetDefaultCountry", Field(form, "rfOrigCtryField"), "US");
			UI.Call(form, "SetDefaultCountry", Field(form, "rfDestCtryField"), "US");
			// No view is asserted here, because an ambiguous origin or destination stops at
			// Multiples instead of RouteViewer.
			Do(form, "menuItemRoute_Click");
		}

		/// <summary>Centre of the red mark the map draws on the mapped address.</summary>
		static PointF Mark(Image image)
		{
			// The cast requires the proxy's map image to be a Bitmap.
			Bitmap bmp = (Bitmap)image;
			float x = 0, y = 0, n = 0;
			for (int i = 0; i < bmp.Width; i++)
				for (int j = 0; j < bmp.Height; j++)
				{
					Color c = bmp.GetPixel(i, j);
					// A pixel counts as red when R is above 200 and G and B are both below 60. The
					// mark is the mean of those pixels: red pixels at x 10 and 12 give x 11.
					if (c.R > 200 && c.G < 60 && c.B < 60) { x += i; y += j; n++; }
				}
			// A map with no such pixel fails here, rather than returning NaN from 0 / 0.
			Assert.True(n > 0);
			return new PointF(x / n, y / n);
		}

		[Fact]
		public void MapsAnAddress()
		{
			MapRouteForm form = Open();
			Field(form, "rfLocation").StrFieldValue = "";
			// An empty location is refused with the common error message. Seen entries carry a
			// leading '|', and the form stays on Maps.
			Do(form, "menuItemMap_Click");
			Assert.Contains("|" + Strings.ErrorMsg, UI.Seen);
			Assert.Equal(MapRouteForm.ViewTypes.Maps, form.ViewType);

			// The same free-form text finds the US place, then with Canada chosen the Canadian one.
			MapIt(form, "Riverton");
			// The same text with country US resolves to the Illinois place.
			Assert.Equal("IL", Found(form, "_mapAddress").State);
			// Back returns to Maps so the same entry can be mapped again.
			UI.Call(form, "menuItemBack_Click", form, EventArgs.Empty);
			MapIt(form, "Riverton", "CA");
			// The proxy keeps the country the form passed. The viewer shows the proxy's own image
			// instance, not a copy.
			Assert.Equal("CA", Ps(form).MapCountry);
			Assert.Equal("MB", Found(form, "_mapAddress").State);
			Assert.Same(Ps(form).MapImage, UI.Get<ImageViewerControl>(form, "ctrlMapControl").Image);

			// An address nowhere is reported, and no earlier map is shown for it.
			UI.Call(form, "menuItemBack_Click", form, EventArgs.Empty);
			Field(form, "rfLocation").StrFieldValue = "Nowhere";
			Do(form, "menuItemMap_Click");
			// The error echoes the entered location in lower case.
			Assert.Contains("|error: no address matches \"nowhere\".", UI.Seen);
			Assert.Equal(MapRouteForm.ViewTypes.Maps, form.ViewType);
			Leave(form);
		}

		[Fact]
		public void ChoosesAmongAmbiguousAddresses()
		{
			MapRouteForm form = Open();
			Field(form, "rfLocation").StrFieldValue = "100 Main St";
			UI.Call(form, "SetDefaultCountry", Field(form, "rfCtryField"), "US");
			Do(form, "menuItemMap_Click");
			// A street with no city matches two places, so the form lists both in Multiples
			// instead of mapping.
			Assert.Equal(MapRouteForm.ViewTypes.Multiples, form.ViewType);
			Assert.Equal(2, Ps(form).Multiples.Count);
			// MoveDown selects the second entry. OK writes its full address back into the location
			// and returns to Maps without mapping it.
			UI.Get<RenderedListControl>(form, "rlMultiples").MoveDown();
			Do(form, "menuItemOK_Click");
			Assert.Equal(MapRouteForm.ViewTypes.Maps, form.ViewType);
			Assert.Equal("100 Main St, Riverton, IL 62561", Field(form, "rfLocation").StrFieldValue);

			// Origin first, then destination; each choice goes back into its own entry.
			Route(form, "Main St", "Oak Ave");
			Assert.Equal(MapRouteForm.ViewTypes.Multiples, form.ViewType);
			// MultiplesReason names the entry being resolved: frLine1 for the origin, toLine1 for
			// the destination.
			Assert.Equal("frLine1", Ps(form).MultiplesReason);
			// OK takes the first entry this time, and it goes into the origin.
			Do(form, "menuItemOK_Click");
			Assert.Equal("100 Main St, Springfield, IL 62701", Field(form, "rfOrigin").StrFieldValue);
			// Route runs again: the origin is now exact, so only the destination is ambiguous.
			Do(form, "menuItemRoute_Click");
			Assert.Equal("toLine1", Ps(form).MultiplesReason);
			UI.Get<RenderedListControl>(form, "rlMultiples").MoveDown();
			Do(form, "menuItemOK_Click");
			Assert.Equal("500 Oak Ave, Springfield, IL 62704", Field(form, "rfDestination").StrFieldValue);
			// After both choices the form is back on Directions, and one more Route reaches
			// RouteViewer.
			Assert.Equal(MapRouteForm.ViewTypes.Directions, form.ViewType);
			Do(form, "menuItemRoute_Click");
			Assert.Equal(MapRouteForm.ViewTypes.RouteViewer, form.ViewType);
			Leave(form);
		}

		[Fact]
		public void GivesDrivingDirections()
		{
			MapRouteForm form = Open();
			Route(form, "100 Main St Springfield", "1 Capitol Ave");
			Assert.Equal(MapRouteForm.ViewTypes.RouteViewer, form.ViewType);
			MapsProxyServer ps = Ps(form);
			// Each leg's icon comes from its private GetImageType and is compared by its text.
			List<string> icons = ps.RouteResult.Legs.ConvertAll(l => UI.Call(l, "GetImageType").ToString());
			Assert.Equal(new[] { "East", "Left", "Default" }, icons);
			MapsRouteViewControl viewer = UI.Get<MapsRouteViewControl>(form, "ctrlRouteViewer");
			string text = viewer.DirectionsText;
			// Each leg is an instruction line, then a tab-indented line of distance and time, and
			// each ends with CRLF.
			Assert.StartsWith("Head east on Main St\r\n\t1.1 mi, 3 min\r\n", text);
			Assert.Contains("Turn left onto 9th St\r\n\t0.6 mi, 2 min\r\n", text);
			// The total ends the text with no line break. Its figures match the two legs shown:
			// 1.1 + 0.6 = 1.7 mi and 3 + 2 = 5 min.
			Assert.EndsWith("Total: 1.7 mi, 5 min", text);
			// The viewer scrolls over the legs, the total line and the route image below them.
			Assert.NotNull(ps.RouteImage);
			// Three bold lines are a lower bound for the text above the image. A panel sized only
			// for the image fails this check.
			Assert.True(UI.Get<Panel>(viewer, "hiddenPanel").Height > ps.RouteImage.Height + 3 * Constants.FontBoldHeight);
			Leave(form);
		}

		[Fact]
		public void ZoomsAndPans()
		{
			MapRouteForm form = Open();
			MapIt(form, "100 Main St Riverton");
			MapsProxyServer ps = Ps(form);
			// A fresh map starts at zoom 2, and zooming out raises the number.
			Assert.Equal(2, ps.Zoom);
			Do(form, "menuItemZoomout_Click");
			Assert.Equal(3, ps.Zoom);
			// Each zoom step doubles the radius: zoom 3 gives 0.016, and three steps in give 0.016
			// / 2³ = 0.002 at zoom 0. Both are compared to six decimals.
			Assert.Equal(0.016, ps.Radius, 6);
			for (int i = 0; i < 3; i++)
				Do(form, "menuItemZoomin_Click");
			Assert.Equal(0, ps.Zoom);
			Assert.Equal(0.002, ps.Radius, 6);

			// At either end no request is sent.
			UI.Call(form, "menuItemZoomin_Click", form, EventArgs.Empty);
			Assert.False(Busy(form));
			ps.Zoom = 10;
			UI.Call(form, "menuItemZoomout_Click", form, EventArgs.Empty);
			Assert.False(Busy(form));
			// Zoom goes back to 0 so the pans below work on the closest view.
			ps.Zoom = 0;

			// The view moves one radius (a quarter of the picture's width) each way: the marked
			// address moves the other way on the picture.
			PointF start = Mark(ps.MapImage);
			Do(form, "menuItemMoveNorth_Click");
			// North pushes the mark more than 50 pixels down, and South brings it back to the
			// start, compared to whole pixels.
			Assert.True(Mark(ps.MapImage).Y > start.Y + 50);
			Do(form, "menuItemMoveSouth_Click");
			Assert.Equal(start.Y, Mark(ps.MapImage).Y, 0);
			Do(form, "menuItemMoveEast_Click");
			// East moves the mark exactly 60 pixels left, compared to whole pixels, and West
			// returns it.
			Assert.Equal(start.X - 60, Mark(ps.MapImage).X, 0);
			Do(form, "menuItemMoveWest_Click");
			Assert.Equal(start.X, Mark(ps.MapImage).X, 0);
			// After the pans the viewer shows the proxy's current image, not the one from before.
			Assert.Same(ps.MapImage, UI.Get<ImageViewerControl>(form, "ctrlMapControl").Image);
			Leave(form);
		}

		[Fact]
		public void ShowsTheMapFullScreen()
		{
			MapRouteForm form = Open();
			MapIt(form, "Riverton");
			Image shown = null;
			// Every dialog is cancelled, but the image of the full-screen viewer is kept first so
			// it can be compared.
			UI.Answer(f =>
			{
				ImageViewerForm viewer = f as ImageViewerForm;
				if (viewer != null)
					shown = viewer.Image;
				return DialogResult.Cancel;
			});
			UI.Call(form, "menuItemFullScreen_Click", form, EventArgs.Empty);
			Assert.NotNull(shown);
			Assert.Same(Ps(form).MapImage, shown);
			// Once the full-screen dialog closes, the form's menu is its imageMenu.
			Assert.Same(UI.Get<MainMenu>(form, "imageMenu"), form.Menu);
			Leave(form);
		}

		[Fact]
		public void RoutesToAndFromHereAndMapsTheRouteEnds()
		{
			MapRouteForm form = Open();
			MapIt(form, "Riverton");
			// Directions To copies the mapped location text, unresolved, into the destination and
			// opens Directions.
			UI.Call(form, "menuItemDirectionsTo_Click", form, EventArgs.Empty);
			Assert.Equal(MapRouteForm.ViewTypes.Directions, form.ViewType);
			Assert.Equal("Riverton", Field(form, "rfDestination").StrFieldValue);
			UI.Call(form, "menuItemMapDirections_Click", form, EventArgs.Empty);
			// The destination keeps its value while another place is mapped; Directions From then
			// fills the origin with that place's text.
			MapIt(form, "Capitol");
			UI.Call(form, "menuItemDirectionsFrom_Click", form, EventArgs.Empty);
			Assert.Equal("Capitol", Field(form, "rfOrigin").StrFieldValue);
			Do(form, "menuItemRoute_Click");
			Assert.Equal(MapRouteForm.ViewTypes.RouteViewer, form.ViewType);

			// Origin and destination are each mapped with a new request from the route view, and
			// Back returns to the route view, not to Maps.
			Do(form, "menuItemMapOrigin_Click");
			Assert.Equal(MapRouteForm.ViewTypes.MapViewer, form.ViewType);
			// The origin, typed as "Capitol", maps to its full street.
			Assert.Equal("1 Capitol Ave", Found(form, "_mapAddress").Street);
			UI.Call(form, "menuItemBack_Click", form, EventArgs.Empty);
			Assert.Equal(MapRouteForm.ViewTypes.RouteViewer, form.ViewType);
			Do(form, "menuItemMapDest_Click");
			Assert.Equal("Riverton", Found(form, "_mapAddress").City);
			Leave(form);
		}

		[Fact]
		public void EMailsTheMapAndTheDirections()
		{
			// Two accounts make the form ask which account to send from.
			Device.Accounts("Work", "Home");
			MapRouteForm form = Open();
			MapIt(form, "Riverton");
			UI.Answer(f =>
			{
				// Every dialog gets OK. The accounts list is moved to its second entry, and the
				// mail form gets a recipient.
				if (f is OutlookAccountsForm)
					UI.Get<RenderedListControl>(f, "rlEMailAccounts").MoveDown();
				OutlookEMailForm mail = f as OutlookEMailForm;
				if (mail != null)
					mail.rfTo.StrFieldValue = "pat@example.com";
				return DialogResult.OK;
			});
			UI.Call(form, "menuItemEmailImage_Click", form, EventArgs.Empty);
			// Device.Last splits the last outbox record into fields. Fields 1 to 4 are type,
			// account, recipient and subject, 5 is the attachment path and 6 the body.
			string[] sent = Device.Last("outbox.txt");
			Assert.Equal(new[] { "EMAIL", "Home", "pat@example.com", string.Format(Strings.MappingSubjectFormat, SharedStrings.AppName) },
				new[] { sent[1], sent[2], sent[3], sent[4] });
			Assert.Contains("Riverton", sent[6]);
			Assert.True(File.Exists(sent[5]));
			// The attachment is the saved map, compared by size, and it is deleted afterwards.
			using (Bitmap attached = new Bitmap(sent[5]))
				Assert.Equal(Ps(form).MapImage.Size, attached.Size);
			File.Delete(sent[5]);

			// One account is taken without asking.
			Device.Accounts("Work");
			Route(form, "Riverton", "Capitol");
			UI.Call(form, "menuItemEmailRoute_Click", form, EventArgs.Empty);
			sent = Device.Last("outbox.txt");
			Assert.Equal("Work", sent[2]);
			Assert.Contains("Driving directions from Riverton, US to Capitol, US", sent[6]);
			// The body carries CR, LF and tab as escaped text, so the check looks for backslash
			// sequences, not control characters.
			Assert.Contains("Head west on IL-54\\r\\n\\t5.5 mi, 7 min", sent[6]);
			Assert.True(File.Exists(sent[5]));
			File.Delete(sent[5]);
			Leave(form);
		}

		[Fact]
		public void TakesAnAddressFromTheAddressBook()
		{
			// Jane has both addresses (home is taken), Rick's company only a business one.
			Directory.CreateDirectory(Device.Dir);
			// Each contact is one tab-separated line. The first holds two addresses; the second
			// has a company and only the later address.
			File.WriteAllText(Path.Combine(Device.Dir, "contacts.txt"),
				"Jane\tDoe\t\t\t100 Oak Ave\tSpringfield\tIL\t62702\t\t1 Capitol Ave\tSpringfield\tIL\t62704\t\n" +
				"Rick\tRoe\tAcme\t\t\t\t\t\t\t900 Main St\tSpringfield\tIL\t62703\t\n");
			MapRouteForm form = Open();
			int pick = 0;
			// Each list dialog the book opens gets its ListBox set to pick, which changes between
			// the two selections.
			UI.Answer(f =>
			{
				foreach (Control c in f.Controls)
					if (c is ListBox)
						((ListBox)c).SelectedIndex = pick;
				return DialogResult.OK;
			});
			// AddressBook is the list text the form itself offers; raising the selection handler
			// with it opens the contact picker.
			string book = UI.Get<string>(form, "AddressBook");
			UI.Call(form, "rfLocation_RenderedListItemSelected", Field(form, "rfLocation"), new RenderedListEventArgs(book, 0));
			// The chosen address is written as street, city and state, then ", " and the ZIP.
			Assert.Equal("100 Oak Ave Springfield IL, 62702", Field(form, "rfLocation").StrFieldValue);

			UI.Call(form, "menuItemMapDirections_Click", form, EventArgs.Empty);
			pick = 1;
			UI.Call(form, "rfDestination_RenderedListItemSelected", Field(form, "rfDestination"), new RenderedListEventArgs(book, 0));
			Assert.Equal("900 Main St Springfield IL, 62703", Field(form, "rfDestination").StrFieldValue);
			// The origin is copied from the location, so the route runs between the two book
			// addresses.
			Field(form, "rfOrigin").StrFieldValue = Field(form, "rfLocation").StrFieldValue;
			Do(form, "menuItemRoute_Click");
			Assert.Equal(MapRouteForm.ViewTypes.RouteViewer, form.ViewType);
			Leave(form);
		}

		[Fact]
		public void RecallsRecentResultsAndEntries()
		{
			MapRouteForm form = Open();
			MapIt(form, "1 Capitol Ave");
			Image map = Ps(form).MapImage;
			UI.Call(form, "menuItemBack_Click", form, EventArgs.Empty);
			// Last Results shows the kept map without a request. Busy stays false and the same
			// image instance returns.
			UI.Call(form, "menuItemLastResults_Click", form, EventArgs.Empty);
			Assert.False(Busy(form));
			Assert.Equal(MapRouteForm.ViewTypes.MapViewer, form.ViewType);
			Assert.Same(map, UI.Get<ImageViewerControl>(form, "ctrlMapControl").Image);
			UI.Call(form, "menuItemBack_Click", form, EventArgs.Empty);

			RenderedField location = Field(form, "rfLocation");
			// Clear Entries empties the location, and Last Entries brings back the last mapped
			// text.
			UI.Call(form, "menuItemClearEntries_Click", form, EventArgs.Empty);
			Assert.Equal("", location.StrFieldValue);
			UI.Call(form, "menuItemLastEntries_Click", form, EventArgs.Empty);
			Assert.Equal("1 Capitol Ave", location.StrFieldValue);
			List<string> history = new List<string>();
			// History lists are loaded by key into the list passed by ref.
			RenderedFieldCache.Instance.LoadHistory("maphistory", ref history);
			Assert.Contains("1 Capitol Ave", history);
			UI.Call(form, "menuItemClearHistory_Click", form, EventArgs.Empty);
			history.Clear();
			RenderedFieldCache.Instance.LoadHistory("maphistory", ref history);
			Assert.DoesNotContain("1 Capitol Ave", history);
			// A history longer than the count is cut back to it, the oldest entries first.
			RenderedFieldCache fresh = (RenderedFieldCache)Activator.CreateInstance(typeof(RenderedFieldCache), true);
			foreach (string entry in new string[] { "1 Main St", "2 Main St", "3 Main St" })
				fresh.AppendHistory("maphistory", entry, 6);
			// A count of 2 keeps only the newest entries, newest first: 1, 2 and 3 plus 4 leaves 4
			// and 3. The append's return value must be true here.
			Assert.True(fresh.AppendHistory("maphistory", "4 Main St", 2));
			fresh.LoadHistory("maphistory", ref history);
			Assert.Equal(new string[] { "4 Main St", "3 Main St" }, history);

			// Leaving saves the last result; the next start shows it from the cache.
			string cache = CacheFileTool.CalcCacheFileName("maps");
			// The time taken one second back allows for coarse file times when checking that the
			// cache was written after leaving.
			DateTime left = DateTime.Now.AddSeconds(-1);
			Leave(form);
			Assert.True(UI.Pump(() => File.Exists(cache) && File.GetLastWriteTime(cache) > left));
			// A half-second pause comes before a new form reads the cache.
			UI.Pump(() => false, 500);
			form = Open();
			UI.Call(form, "menuItemLastResults_Click", form, EventArgs.Empty);
			Assert.Equal(MapRouteForm.ViewTypes.MapViewer, form.ViewType);
			Assert.Equal("1 Capitol Ave", Found(form, "_mapAddress").Street);
			// The image comes back from the file as a new object, so only its size is compared.
			Assert.Equal(map.Size, UI.Get<ImageViewerControl>(form, "ctrlMapControl").Image.Size);
			Leave(form);
		}

		[Fact]
		public void SwitchesTabsGoesBackAndReachesTheSharedScreens()
		{
			MapRouteForm form = Open();
			SimpleSelector tabs = UI.Get<SimpleSelector>(form, "MapRteSelector");
			UI.Call(form, "menuItemMapDirections_Click", form, EventArgs.Empty);
			Assert.Equal(MapRouteForm.ViewTypes.Directions, form.ViewType);
			// Directions is index 1 of the tab selector, and selecting index 0 returns to Maps.
			Assert.Equal(1, tabs.GetSelectedIndex());
			UI.Call(form, "MapRteSelector_SelectorItemSelected", tabs, 0);
			Assert.Equal(MapRouteForm.ViewTypes.Maps, form.ViewType);
			MapIt(form, "Riverton");
			UI.Call(form, "menuItemBack_Click", form, EventArgs.Empty);
			// Back from a map returns to Maps and leaves the form open.
			Assert.Equal(MapRouteForm.ViewTypes.Maps, form.ViewType);
			Assert.False(form.IsDisposed);

			UI.Answer(f =>
			{
				HtmlForm page = f as HtmlForm;
				if (page != null)
					UI.Seen.Add(page.URL);
				return DialogResult.Cancel;
			});
			// Before the first daily update the premium channels are not yet held.
			PremiumSettings.Instance.Items.Clear();
			foreach (string menu in new[] { "menuItemSettings_Click", "menuItemAbout_Click", "menuItemPurchase_Click", "menuItemHelp_Click" })
				UI.Call(form, menu, form, EventArgs.Empty);
			// Settings, About and Purchase are seen by their form names, while Help opens an HTML
			// page ending in search.htm.
			Assert.Contains(UI.Seen, s => s.EndsWith("|ExpressSettingsForm"));
			Assert.Contains(UI.Seen, s => s.EndsWith("|AboutForm"));
			Assert.Contains(UI.Seen, s => s.EndsWith("|SyrafenPurchaseForm"));
			Assert.Contains(UI.Seen, s => s.EndsWith("/search.htm"));
			// Unpaid: the purchase item stays.
			Assert.Contains(UI.Get<MenuItem>(form, "menuItemPurchase"), UI.Get<MenuItem>(form, "menuItem2").MenuItems.Cast<MenuItem>());
			Leave(form);
		}

		[Fact]
		public void StartsOnAnAddressFromItsCommandLine()
		{
			// Program.Open is non-public and static, so it is found by reflection and invoked with
			// a form and an argument array.
			MethodInfo start = typeof(MapRouteForm).Assembly.GetType("Maps.Program").GetMethod("Open", BindingFlags.NonPublic | BindingFlags.Static);
			List<string> seen = new List<string>();
			// Once the form is up and its request done, note what it shows and close it.
			Func<Func<MapRouteForm, string>, Func<Form, DialogResult>> watch = note => f =>
			{
				MapRouteForm form = f as MapRouteForm;
				if (form == null)
					return DialogResult.Cancel;
				Timer timer = new Timer();
				timer.Interval = 100;
				timer.Tick += delegate
				{
					if (Busy(form))
						return;
					timer.Dispose();
					seen.Add(form.ViewType + " " + note(form));
					form.Close();
				};
				timer.Start();
				return DialogResult.None;
			};

			UI.Answer(watch(f => Found(f, "_mapAddress").City + " " + Found(f, "_mapAddress").State));
			// The place and country arguments map the place in that country; the seen entry shows
			// MB.
			start.Invoke(null, new object[] { new MapRouteForm(), new[] { "Riverton", "CA" } });
			UI.Answer(watch(f => Field(f, "rfOrigin").StrFieldValue + "|" + Field(f, "rfDestination").StrFieldValue));
			// "-route" with one address opens Directions, with that address as destination and an
			// empty origin.
			start.Invoke(null, new object[] { new MapRouteForm(), new[] { "-route", "1 Capitol Ave" } });

			// MapAll shows a map fetched elsewhere, ready to zoom from its centre.
			MapsProxyServer ps = new MapsProxyServer();
			ps.SearchType = MapsProxyServer.SearchTypes.Address;
			ps.MapFreeform = "1 Capitol Ave";
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			MapAllData data = new MapAllData { MapImage = ps.MapImage, Latitude = ps.Latitude, Longitude = ps.Longitude, Radius = ps.Radius, Zoom = ps.Zoom };
			UI.Answer(watch(f =>
			{
				bool given = UI.Get<ImageViewerControl>(f, "ctrlMapControl").Image == data.MapImage;
				// Zooming out from the given data sends a new request, so zoom goes from 2 to 3
				// and the image is replaced.
				Do(f, "menuItemZoomout_Click");
				return given + " " + Ps(f).Zoom + " " + (Ps(f).MapImage != data.MapImage);
			}));
			new MapRouteForm().MapAll(data);

			Assert.Equal(new[] { "MapViewer Riverton MB", "Directions |1 Capitol Ave", "MapViewer True 3 True" }, seen);
		}

		[Fact]
		public void AnExpiredTrialKeepsMapsClosed()
		{
			// Sets an expired trial for MAPS; the finally resets the licence so later tests in the
			// collection can launch.
			Suite.Licence("Trial", -1);
			try
			{
				UI.Answer(f => DialogResult.Cancel);
				MapRouteForm form = new MapRouteForm();
				// MapAddress returns None without ever showing the form, and the trial form
				// appears instead.
				Assert.Equal(BaseForm.CommonViewType.None, form.MapAddress("Riverton", "US"));
				Assert.Contains(UI.Seen, s => s.EndsWith("|TrialForm"));
				Assert.DoesNotContain(UI.Seen, s => s.EndsWith("|MapRouteForm"));
				Assert.False(form.Visible);
			}
			finally
			{
				Suite.Licence(null, 0);
			}
		}

		[Fact]
		public void SharesTheDirections()
		{
			Device.Accounts("Work");
			MapRouteForm form = Open();
			Route(form, "100 Main St Springfield", "1 Capitol Ave");
			Assert.Equal(MapRouteForm.ViewTypes.RouteViewer, form.ViewType);
			MenuItem share = null;
			// The Share item is found by its text in the second top-level menu.
			foreach (MenuItem item in form.Menu.MenuItems[1].MenuItems)
				if (item.Text == SharedStrings.Share)
					share = item;
			Assert.NotNull(share);

			// No to the text message sends an e-mail of the route.
			UI.Answer(f =>
			{
				OutlookEMailForm mail = f as OutlookEMailForm;
				if (mail == null)
					return DialogResult.No;
				mail.rfTo.StrFieldValue = "sam@example.com";
				return DialogResult.OK;
			});
			share.PerformClick();
			string[] sent = Device.Last("outbox.txt");
			// With one account no account question is asked, and the subject is fixed text.
			Assert.Equal(new[] { "Work", "sam@example.com", "Pocket Express Driving Directions" }, new[] { sent[2], sent[3], sent[4] });
			Assert.Contains("Head east on Main St", sent[6]);
			Leave(form);
		}
	}
}
