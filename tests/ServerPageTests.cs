using System;
using System.IO;
using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The content-server stand-in's rules the jobs rest on, sent and read by the client's own
	/// classes: unknown accounts, licences and trials, and what the daily batch and the ads leave out.
	/// </summary>
	[Collection("Suite")]
	public class ServerPageTests
	{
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
				// The daily batch: no licence, only the priced channel for sale, no upgrade from the
				// newest version, and the expired alert A3 left out (A2 never expires).
				maps.TrialExpiration = maps.PurchaseExpiration = 0;
				AlertSettings.Instance.Items.Clear();
				ChannelStatus(new SupercallAlerts(), new SupercallUpgradeStatus(), new SupercallPremiumPurchaseInfo());
				Assert.Equal(0, maps.TrialExpiration + maps.PurchaseExpiration);
				Assert.Equal("A1 A2", string.Join(" ", AlertSettings.Instance.Items.ConvertAll(a => a.ID).ToArray()));
				Assert.False(ExpressSettings.UpgradeRequired || ExpressSettings.UpgradeOptional || ExpressSettings.UpgradeCritical);
				Assert.Equal("PRM-MAPS", Assert.Single(PremiumSettings.Instance.Items).ID);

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

		[Fact]
		public void AdsComeOnlyToAClientOlderThanTheServersAndAnUpToDateOneKeepsItsOwn()
		{
			AdvertisingCache ads = AdvertisingCache.Instance;
			UI.Pump(() => !UI.Get<bool>(ads, "bUpdatingNow"));
			ads.LastUpdated = DateTime.MinValue;
			ads.UpdateNow();
			Assert.Equal(File.GetLastWriteTime(Path.Combine(Suite.Server.DataDir, "ads.txt")).ToString("s"), ads.LastUpdated.ToString("s"));
			AdvertisingItem held = ads.FindAd("AD3");
			ads.UpdateNow();
			Assert.Same(held, ads.FindAd("AD3"));
		}

		/// <summary>The account batch's channel status, after the other items given.</summary>
		static void ChannelStatus(params ISupportSupercall[] before)
		{
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.AddRange(before);
			ps.Items.Add(new SupercallChannelStatus());
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
		}
	}
}
