using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// One request a page of the content-server stand-in, sent and read by the client's own classes,
	/// then the server's rules the jobs rest on: unknown accounts, licences and trials.
	/// </summary>
	[Collection("Suite")]
	public class ServerPageTests
	{
		[Fact]
		public void AccountBatchFillsAlertsPremiumChannelsAndRates()
		{
			AlertSettings.Instance.Items.Clear();
			PremiumSettings.Instance.Items.Clear();
			TravelSettings.Instance.Currencies.Clear();
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.Add(new SupercallAlerts());
			ps.Items.Add(new SupercallUpgradeStatus());
			ps.Items.Add(new SupercallChannelStatus());
			ps.Items.Add(new SupercallPremiumPurchaseInfo());
			ps.Items.Add(new SupercallSystemData(false));
			ps.Process(false);
			Assert.True(ps.ProcessResponse());

			// The expired alert A3 is not sent; A2 never expires.
			Assert.Equal("A1 A2", string.Join(" ", AlertSettings.Instance.Items.ConvertAll(a => a.ID).ToArray()));
			Assert.Equal(AlertItem.AlertUrlType.Product, AlertSettings.Instance.Items[1].UrlType);
			Assert.False(AlertSettings.Instance.Items[1].IsExpired());
			// This version is the newest: no upgrade is offered.
			Assert.False(ExpressSettings.UpgradeRequired || ExpressSettings.UpgradeOptional || ExpressSettings.UpgradeCritical);
			// Only the priced channel is for sale, and the last section (the rates) was still read in step.
			PremiumItem maps = Assert.Single(PremiumSettings.Instance.Items);
			Assert.Equal("PRM-MAPS 4.99", maps.ID + " " + maps.Price);
			Assert.Equal(4, TravelSettings.Instance.Currencies.Count);
		}

		[Fact]
		public void ContentBatchKeepsEachItemInStep()
		{
			SupercallProxyServer ps = new SupercallProxyServer();
			NewsSettings.Instance.UpdateAll(ps);
			LocationItem place = new LocationItem();
			place.PostalCode = "62561";
			place.Country = "US";
			ps.Items.Add(new SupercallWeather(place));
			ps.Process(false);
			Assert.True(ps.ProcessResponse());

			NewsItem story = NewsItemsCache.Instance.GetItemsForCategory("TOP").Find(n => n.Number == "1001");
			Assert.Equal("City council approves new park", story.Title);
			Assert.Equal('Y', story.HasImage);
			// The weather follows the news in the batch and still finds its own reply.
			Assert.True(place.CacheAvailable);
			Assert.Equal("Riverton IL", place.City + " " + place.State);
		}

		[Fact]
		public void NewsPageGivesTheFullStoryAndItsPicture()
		{
			NewsItem item = new NewsItem();
			item.Number = "1001";
			NewsProxyServer ps = new NewsProxyServer();
			ps.FullStoryItem = item;
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			Assert.False(item.Summary);
			Assert.Contains("Work is planned to begin in the spring", item.Story);

			ImageCache.Empty();
			ps.ImageItem = item;
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			Assert.Equal("Council members at the vote|City Hall Press", item.ImageCaption + "|" + item.ImageCredit);
			// Sized as asked: the screen less 30 pixels.
			Assert.Equal(new Size(240, 290), ImageCache.GetImage("1001").Size);
		}

		[Fact]
		public void CallNowListArrives()
		{
			// The first use of the cache starts its own refresh; that one is let finish first.
			CallNowCache cache = CallNowCache.Instance;
			UI.Pump(() => !UI.Get<bool>(cache, "bUpdatingNow"));
			cache.Items.Clear();
			ProxyServerBase ps = CallNowCache.CreateUpdateRequest();
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			Assert.Contains(cache.Items, i => i.Action == CallNowItem.ActionType.Phone);
			Assert.Contains(cache.Items, i => i.Action == CallNowItem.ActionType.Info && i.Detail.ShortDesc.Length > 0);
		}

		[Fact]
		public void MapsPageFindsAnAddressWithItsPositionAndMap()
		{
			MapsProxyServer ps = new MapsProxyServer();
			ps.SearchType = MapsProxyServer.SearchTypes.Address;
			ps.MapFreeform = "200 Elm St";
			ps.Process(false);
			Assert.True(ps.ProcessResponse());

			Assert.Equal("Springfield 62703", UI.Get<MapAddressItem>(ps, "_mapAddress").City + " " + UI.Get<MapAddressItem>(ps, "_mapAddress").Zip);
			// X and Y as the client pans them: X east-west (the longitude), Y north-south.
			Assert.Equal(-89.64, ps.Latitude, 4);
			Assert.Equal(39.792, ps.Longitude, 4);
			Assert.Equal(Screen.PrimaryScreen.Bounds.Size, ps.MapImage.Size);
		}

		[Fact]
		public void AdvertisingPageSendsTheLiveAdsOnlyWhenNewer()
		{
			AdvertisingCache ads = AdvertisingCache.Instance;
			UI.Pump(() => !UI.Get<bool>(ads, "bUpdatingNow"));
			ads.LastUpdated = DateTime.MinValue;
			ads.UpdateNow();

			Assert.Null(ads.FindAd("AD4"));
			Assert.NotNull(ads.FindAd("AD1").Image);
			AdvertisingItem info = ads.FindAd("AD3");
			Assert.Equal("Acme spring sale", info.ShortDesc);
			Assert.NotNull(info.InfoImage);
			Assert.Equal(File.GetLastWriteTime(Path.Combine(Suite.Server.DataDir, "ads.txt")).ToString("s"), ads.LastUpdated.ToString("s"));

			// Up to date: the server sends none, and the client keeps what it has.
			ads.UpdateNow();
			Assert.NotNull(ads.FindAd("AD3"));
		}

		[Fact]
		public void CatalogPageGivesTheCatalogAProductPictureAndAFreeFile()
		{
			ProxyServerBase ps = CatalogSettings.CreateUpdateRequest();
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			Assert.Equal("Games Tools Premium Channels", string.Join(" ", CatalogSettings.Instance.Categories.ConvertAll(c => c.Description).ToArray()));
			CatalogItem puzzles = CatalogSettings.Instance.GetItemByID("P100");
			Assert.Equal("Puzzle Pack 2.99", puzzles.Name + " " + puzzles.Price);
			Assert.NotNull(puzzles.Icon);

			ps = puzzles.CreateImageRequest();
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			Assert.NotNull(puzzles.Image);

			// express30_free.php: the free product's file, written where the caller asks.
			string file = Path.Combine(Path.GetTempPath(), "free-" + Guid.NewGuid().ToString("N"));
			ps = CatalogSettings.Instance.GetItemByID("P200").CreateFreeDownloadRequest(file);
			ps.Process();
			Assert.True(ps.ProcessResponse());
			Assert.StartsWith("Free download P200: Unit Converter", File.ReadAllText(file));
			File.Delete(file);
		}

		[Fact]
		public void UnknownAccountIsRefusedAndTheRequestCancelled()
		{
			string phone = ExpressSettings.Phone;
			ExpressSettings.Phone = "5559990000";
			try
			{
				// A content item hands the refusal to HandleInvalidLogin, which cancels the request.
				LocationItem place = new LocationItem();
				place.PostalCode = "62701";
				place.Country = "US";
				SupercallProxyServer ps = new SupercallProxyServer();
				ps.Silent = true;
				ps.Items.Add(new SupercallWeather(place));
				ps.Process(false);
				Assert.False(ps.ProcessResponse());
				Assert.True(ps.IsCancelled());
				Assert.False(place.CacheAvailable);

				// The account batch answers with an error section; a single page with an error token.
				ps = new SupercallProxyServer(true);
				ps.Items.Add(new SupercallChannelStatus());
				ps.Process(false);
				Assert.False(ps.ProcessResponse());
				NewsProxyServer news = new NewsProxyServer();
				news.NoErrorMsg = true;
				NewsItem story = new NewsItem();
				story.Number = "1001";
				news.FullStoryItem = story;
				news.Process(false);
				Assert.False(news.ProcessResponse());
				Assert.Contains("this login (5559990000) is not a valid", ProxyServerBase.LastError);
			}
			finally
			{
				ExpressSettings.Phone = phone;
			}
		}

		[Fact]
		public void LicenceIsOnlyWhatTheServerGrantsAndATrialIsRefused()
		{
			ChannelItem maps = ChannelManagement.Instance.GetChannel("MAPS");
			try
			{
				maps.TrialExpiration = maps.PurchaseExpiration = 0;
				ChannelStatus();
				Assert.Equal(0, maps.TrialExpiration + maps.PurchaseExpiration);

				Suite.Server.SetChannelStatus("MAPS", "Trial", DateTime.Today.AddDays(5));
				ChannelStatus();
				Assert.Equal(DateTime.Today.AddDays(5), new DateTime(maps.TrialExpiration));
				Assert.Equal(0, maps.PurchaseExpiration);

				// Starting a trial: the server refuses, the client says so and records none.
				UI.Answer(f => DialogResult.OK);
				SupercallProxyServer ps = new SupercallProxyServer(true);
				ps.Items.Add(new SupercallTrialActivation("NEWS"));
				ps.Process(false);
				Assert.False(ps.ProcessResponse());
				Assert.Contains("|A trial of NEWS cannot be activated on this server.", UI.Seen);
				Assert.Equal(0, ChannelManagement.Instance.GetChannel("NEWS").TrialExpiration);
			}
			finally
			{
				Suite.Server.SetChannelStatus("MAPS", null, DateTime.MinValue);
				maps.TrialExpiration = 0;
			}
		}

		static void ChannelStatus()
		{
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.Add(new SupercallChannelStatus());
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
		}
	}
}
