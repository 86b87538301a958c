using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AutoUpdate;
using Microsoft.CSharp;
using Microsoft.Win32;
using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// AutoUpdate's jobs against the content-server stand-in: deferring on a device that cannot
	/// update, every enabled channel in one batch, the next run scheduled first, the watchdog, and a
	/// running program of the suite closed first. Program's own methods are called by reflection;
	/// Main, which stops the task manager and the log, runs as its own process in a copy of bin/
	/// (same registry and display as the tests) whose properties.dat names the server.
	/// </summary>
	[Collection("Suite")]
	public class AutoUpdateTests
	{
		static readonly Type Program = typeof(ExpressRunningForm).Assembly.GetType("AutoUpdate.Program");

		static object Call(string method, params object[] args)
		{
			return Program.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
		}

		/// <summary>
		/// Around one item of a batch: notes whether it parsed its reply and stopped right at its
		/// own closing tag, where the next item's reply starts.
		/// </summary>
		class InStep : ISupportSupercall
		{
			public readonly ISupportSupercall Item;
			public bool Parsed, AtEnd;

			public InStep(ISupportSupercall item) { Item = item; }
			public string GetDesc() { return Item.GetDesc(); }
			public string GetCommand() { return Item.GetCommand(); }
			public void ConstructURL(int id, StringBuilder sbURL) { Item.ConstructURL(id, sbURL); }

			public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
			{
				Parsed = Item.ProcessResponse(dataStream, psBase);
				string end = "</" + GetCommand() + ">";
				byte[] next = new byte[end.Length];
				long at = dataStream.Position;
				dataStream.Read(next, 0, next.Length);
				dataStream.Position = at;
				AtEnd = Encoding.ASCII.GetString(next) == end;
				return Parsed;
			}
		}

		/// <summary>
		/// The batch of the Update-all step: each enabled channel adds its items (Program's
		/// ScheduleUpdate_*), then Program.HandleProcess sends it and lets each item parse its part.
		/// Gives the items in batch order.
		/// </summary>
		static List<InStep> UpdateAll()
		{
			SupercallProxyServer ps = new SupercallProxyServer();
			ps.AutoUpdate = true;
			foreach (string channel in new string[] { "News", "Weather", "Money", "Showbiz", "Travel", "Sports" })
				Call("ScheduleUpdate_" + channel, ps);
			List<InStep> items = new List<InStep>();
			for (int i = 0; i < ps.Items.Count; i++)
				items.Add((InStep)(ps.Items[i] = new InStep(ps.Items[i])));
			Call("HandleProcess", ps);
			foreach (InStep item in items)
				Assert.True(item.Parsed && item.AtEnd, item.GetDesc() + " out of step");
			return items;
		}

		static bool Has<T>(List<InStep> items)
		{
			return items.Exists(i => i.Item is T);
		}

		/// <summary>A request that checks whether the daily (and monthly) account calls are due.</summary>
		static void DueCalls()
		{
			SupercallProxyServer ps = new SupercallProxyServer();
			ps.AutoUpdate = true;
			ps.Silent = true;
			ps.Items.Add(new SupercallTravelNews());
			ps.Process();
			Assert.True(ps.ProcessResponse());
		}

		/// <summary>A copy of bin/ whose properties.dat names the server at the port, with its own device folder and log.</summary>
		static string Copy(int port)
		{
			string dir = Path.Combine(Path.GetTempPath(), "autoupdate-" + Guid.NewGuid().ToString("N"));
			foreach (string path in Directory.GetFiles(Suite.Bin, "*", SearchOption.AllDirectories))
			{
				string to = dir + path.Substring(Suite.Bin.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(path, to);
			}
			File.WriteAllText(Path.Combine(dir, "properties.dat"), "contentserver=http://127.0.0.1:" + port + "\n");
			if (Directory.Exists(Path.Combine(dir, "device")))
				Directory.Delete(Path.Combine(dir, "device"), true);
			File.Delete(Path.Combine(dir, "express.log"));
			return dir;
		}

		/// <summary>Starts mono on the program in the copy; settings are NAME=value pairs for its environment.</summary>
		static Process Start(string dir, string program, params string[] settings)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", program);
			psi.WorkingDirectory = dir;
			psi.UseShellExecute = false;
			psi.RedirectStandardInput = true;
			psi.EnvironmentVariables["WM_DEVICE_DIR"] = Path.Combine(dir, "device");
			foreach (string s in settings)
				psi.EnvironmentVariables[s.Split('=')[0]] = s.Split('=')[1];
			return Process.Start(psi);
		}

		/// <summary>The run the CeRunAppAtTime stand-in was last asked for in the copy; MinValue when none.</summary>
		static DateTime RunAt(string dir)
		{
			string file = Path.Combine(dir, "device", "runat.txt");
			DateTime at = DateTime.MinValue;
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
					if (!line.StartsWith("#"))
						at = DateTime.Parse(line.Split('\t')[0]);
			return at;
		}

		static string Registered(string key, string name)
		{
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
				return k == null ? null : (string)k.GetValue(name);
		}

		/// <summary>
		/// A server stand-in that takes each request and never answers, so the update hangs; no
		/// program of the suite is listed as running, so a run goes straight to its update.
		/// </summary>
		static TcpListener Hung()
		{
			TcpListener hung = new TcpListener(IPAddress.Loopback, 0);
			hung.Start();
			Registry.LocalMachine.DeleteSubKeyTree(CommonService.REG_RUNNING, false);
			return hung;
		}

		static bool Until(Func<bool> done, int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!done() && DateTime.Now < end)
				Thread.Sleep(100);
			return done();
		}

		[Theory]
		[InlineData("WM_STATUS_RADIOOFF=1 WM_STATUS_NETWORKS=0", 30)]
		[InlineData("WM_STATUS_BATTERY=21", 360)]
		[InlineData("WM_STATUS_CALL=1", 5)]
		public void DefersWhenTheDeviceCannotUpdate(string state, int minutes)
		{
			string dir = Copy(Suite.Port);
			DateTime start = DateTime.Now.AddSeconds(-1);
			using (Process run = Start(dir, "AutoUpdate.exe", state.Split(' ')))
				Assert.True(run.WaitForExit(60000) && run.ExitCode == 0);

			DateTime next = RunAt(dir);
			Assert.InRange(next, start.AddMinutes(minutes), DateTime.Now.AddMinutes(minutes));
			Assert.Equal(next, DateTime.Parse(Registered(Utility.REG_WIRELESSEXPRESS, "NextAutoUpdate")));
			string log = File.ReadAllText(Path.Combine(dir, "express.log"));
			Assert.Contains("Try again in " + minutes + " minutes.", log);
			Assert.DoesNotContain("express30_sc.php", log);
		}

		[Fact]
		public void UpdateAllSendsOneBatchThatEveryChannelCaches()
		{
			// The account made through the client's own set-up: its preferences name a weather
			// place, the news categories and a team.
			UI.Answer(f =>
			{
				if (f.GetType().Name == "NewAccountForm")
					UI.Call(f, "menuOK_Click", null, EventArgs.Empty);
				return DialogResult.None;
			});
			Assert.Equal(1, Utility.InitializeExpress(true));
			// AutoUpdate starts from the settings the set-up saved.
			Assert.True(File.Exists(CacheFileTool.CalcPreferencesFileName("news")) && File.Exists(CacheFileTool.CalcCacheFileName("weather")));
			NewsSettings.Unload();
			WeatherCache.Unload();
			SportsSettings.Unload();
			ExpressSettings.DailyLastUpdated = DateTime.MinValue;
			DateTime start = DateTime.Now.AddSeconds(-1);

			List<InStep> items = UpdateAll();

			// The daily and monthly account calls ran first.
			Assert.Contains(AlertSettings.Instance.Items, a => a.ID == "A1");
			Assert.Equal(4, TravelSettings.Instance.Currencies.Count);
			Assert.True(ExpressSettings.MonthlyLastUpdated >= start);
			// Every enabled channel is in the one batch; stock quotes and showtimes need a licence.
			Assert.True(Has<SupercallNews>(items) && Has<SupercallWeather>(items) && Has<SupercallMoneyIndicies>(items));
			Assert.True(Has<SupercallAstrology>(items) && Has<SupercallTravelNews>(items) && Has<SuperCallSportsNASCAREvents>(items));
			Assert.False(Has<SupercallMoneyStocks>(items) || Has<SupercallShowbizMovies>(items));
			Assert.False(Has<SupercallSportsNbaStandings>(items));

			Assert.Equal(2, NewsItemsCache.Instance.TotalItems("TOP"));
			Assert.True(NewsSettings.Instance.IsCategoryEnabled("TECHNOLOGY") && !NewsSettings.Instance.IsCategoryEnabled("INTL"));
			Assert.True(WeatherCache.Instance.Items.Find(p => p.PostalCode == "62701").CacheAvailable);
			Assert.Equal(".DJI", MoneySettings.Instance.Indicies[0].Symbol);
			Assert.Contains(AstrologySettings.Instance.Items, a => a.Name.StartsWith("Aries"));
			Assert.Equal("Chicago", SportsCache.Instance.GetMLBTeam("16").City);
			Assert.NotEmpty(MLBConferenceStandings.Instance.ConferenceStandings);
			Assert.Equal(5, SportsCache.Instance.MLBTeamSchedules.Schedules["16"].Count);
			Assert.NotEmpty(SportsCache.Instance.MLBWeeklyLite.PreviousDays);
			Assert.NotEmpty(SportsCache.Instance.NASCAREvents.Events);
			// The sports preferences announce as many categories as they list.
			List<string> sports = ChannelManagement.GetChannelPreferences("SPORTS");
			Assert.Equal("categories:=" + sports.FindAll(p => p.StartsWith("cat:=")).Count, sports.Find(p => p.StartsWith("categories:=")));

			Call("SaveToCache");
			foreach (string file in new string[] { "newsitems", "weather", "money", "sports_MLB", "sports_AUTO", "astrology", "travel" })
				Assert.True(File.GetLastWriteTime(Utility.MakeLocalFilename("cache\\" + file + ".data")) >= start, file);
		}

		[Fact]
		public void NextRunIsScheduledBeforeUpdating()
		{
			TcpListener hung = Hung();
			string dir = Copy(((IPEndPoint)hung.LocalEndpoint).Port);
			DateTime start = DateTime.Now.AddSeconds(-1);
			Process run = Start(dir, "AutoUpdate.exe");
			try
			{
				// The update waits for its first reply, and its next run is set already.
				Assert.True(Until(() => hung.Pending(), 30000));
				DateTime next = RunAt(dir);
				Assert.InRange(next, start, start.AddHours(24.5));
				Assert.Equal(next, DateTime.Parse(Registered(Utility.REG_WIRELESSEXPRESS, "NextAutoUpdate")));
			}
			finally
			{
				if (!run.HasExited)
					run.Kill();
				hung.Stop();
			}
		}

		/// <summary>
		/// Runs AutoUpdate's Main and, on a line from its input, has Main's own watchdog fire as its
		/// 15 minutes would.
		/// </summary>
		const string WatchdogDriver = @"
using System;
using System.Reflection;
using System.Threading;
static class Driver
{
	static void Main()
	{
		Type program = Assembly.LoadFrom(""AutoUpdate.exe"").GetType(""AutoUpdate.Program"");
		new Thread(delegate () { program.GetMethod(""Main"", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] }); }).Start();
		Console.ReadLine();
		((Timer)program.GetField(""TimeOut"", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Change(0, Timeout.Infinite);
		Thread.Sleep(Timeout.Infinite);
	}
}";

		[Fact]
		public void WatchdogEndsAHungRun()
		{
			TcpListener hung = Hung();
			string dir = Copy(((IPEndPoint)hung.LocalEndpoint).Port);
			CompilerParameters build = new CompilerParameters(new string[] { "System.dll" }, Path.Combine(dir, "Driver.exe"));
			build.GenerateExecutable = true;
			Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(build, WatchdogDriver).Errors);
			Process run = Start(dir, "Driver.exe");
			try
			{
				Assert.True(Until(() => hung.Pending(), 30000));
				Thread.Sleep(1000);
				Assert.False(run.HasExited);
				run.StandardInput.WriteLine();
				// KillProcess ends the process; Main never returns, and the driver alone would not end.
				Assert.True(run.WaitForExit(10000));
				Assert.NotEqual(0, run.ExitCode);
			}
			finally
			{
				if (!run.HasExited)
					run.Kill();
				hung.Stop();
			}
		}

		[Fact]
		public void RunningProgramIsClosedFirstOrTheUpdateWaits()
		{
			Registry.LocalMachine.DeleteSubKeyTree(CommonService.REG_RUNNING, false);
			Assist.Forms.MainForm assist = new Assist.Forms.MainForm();
			assist.Show();
			// Its first activation, which the device's shell gives it, lists it as running.
			UI.Call(assist, "CallNowForm_Activated", assist, EventArgs.Empty);
			Assert.Equal(assist.Handle.ToString(), Registered(CommonService.REG_RUNNING, "ASSIST"));

			// Cancel: no update now, the program stays.
			UI.Answer(f =>
			{
				if (f is ExpressRunningForm)
					UI.Call(f, "menuItem2_Click", f, EventArgs.Empty);
				return DialogResult.None;
			});
			Assert.False((bool)Call("CloseRunningPrograms"));
			Assert.Contains("Auto-Updates|ExpressRunningForm", UI.Seen);
			Assert.True(assist.Visible);

			// AutoUpdate's own run: the countdown runs out, the program is closed, then the update.
			string dir = Copy(Suite.Port);
			using (Process run = Start(dir, "AutoUpdate.exe"))
			{
				Assert.True(UI.Pump(() => assist.IsDisposed, 60000));
				Assert.True(run.WaitForExit(60000) && run.ExitCode == 0);
			}
			Assert.Null(Registered(CommonService.REG_RUNNING, "ASSIST"));
			Assert.Contains("express30_sc.php", File.ReadAllText(Path.Combine(dir, "express.log")));
		}

		[Fact]
		public void DailyCallBringsTheCurrencyRates()
		{
			// Due: the daily account call, which asks for the currency rates alone (the monthly one
			// asks for every system table).
			ExpressSettings.DailyLastUpdated = DateTime.Now.AddDays(-2);
			ExpressSettings.MonthlyLastUpdated = DateTime.Now.AddDays(-1);
			TravelSettings.Instance.Currencies.Clear();
			DueCalls();

			Assert.Equal("USD EUR CAD JPY", string.Join(" ", TravelSettings.Instance.Currencies.ConvertAll(c => c.Key).ToArray()));
			Assert.Equal(0.92f, TravelSettings.Instance.Currencies[1].Rate);
			Assert.Equal("Euro", TravelSettings.Instance.Currencies[1].Name);
		}

		[Fact]
		public void LicencesAndUpdateSwitchesDecideTheBatch()
		{
			Suite.Server.SetChannelStatus("MONEY", "Trial", DateTime.Today.AddDays(10));
			Suite.Server.SetChannelStatus("MOVIES", "Trial", DateTime.Today.AddDays(10));
			RegisteredPlugin weather = ExpressSettings.Instance.GetPlugin("WEATHER");
			try
			{
				ChannelManagement.UpdateChannelPreferences("MONEY", new List<string> { "sym:=IBM" });
				ChannelManagement.UpdateChannelPreferences("MOVIES", new List<string> { "id:=T100", "name:=Capitol Cinema", "zip:=62701" });
				// The daily call brings the licences the next update goes by.
				ExpressSettings.DailyLastUpdated = DateTime.MinValue;
				DueCalls();
				weather.Update = false;

				List<InStep> items = UpdateAll();

				Assert.True(Has<SupercallMoneyStocks>(items) && Has<SupercallShowbizMovies>(items) && Has<SupercallShowbizBoxOffice>(items));
				// Quotes come back in the order of the symbols asked for, each to its own stock.
				Assert.Equal("IBM MSFT", string.Join(" ", MoneySettings.Instance.Items.ConvertAll(s => s.Symbol).ToArray()));
				Assert.True(MoneySettings.Instance.Items.TrueForAll(s => s.Trade > 0));
				Assert.NotEmpty(ShowbizSettings.Instance.Movies);
				Assert.NotEmpty(ShowbizSettings.Instance.BoxOfficeItems);
				// A channel not set to update is left out.
				Assert.False(Has<SupercallWeather>(items));
			}
			finally
			{
				weather.Update = true;
				Suite.Server.SetChannelStatus("MONEY", null, DateTime.MinValue);
				Suite.Server.SetChannelStatus("MOVIES", null, DateTime.MinValue);
				ExpressSettings.DailyLastUpdated = DateTime.MinValue;
				DueCalls();
			}
		}

		[Fact]
		public void NextRunFollowsTheUpdateSettings()
		{
			ExpressSettings.AutoUpdateTypes type = ExpressSettings.AutoUpdateType;
			TimeSpan begin = ExpressSettings.BeginTime;
			AutoUpdateCustom[] custom = ExpressSettings.CustomAutoUpdates;
			try
			{
				DateTime now = DateTime.Now;
				// Every 4 hours from the begin time: the first tick from now on, staggered by up to 30 minutes.
				ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Every4Hours;
				foreach (int hours in new int[] { 1, -1 })
				{
					ExpressSettings.BeginTime = now.AddHours(hours).TimeOfDay;
					Assert.True(Utility.CalcNextAutoUpdateTime(false));
					Assert.InRange(Next() - now.AddHours(hours < 0 ? 3 : 1), TimeSpan.FromMinutes(-31), TimeSpan.FromMinutes(31));
				}
				// Custom: the earliest of the listed times still to come, each on its weekday.
				ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Custom;
				ExpressSettings.CustomAutoUpdates = new AutoUpdateCustom[3];
				int slot = 0;
				foreach (int hours in new int[] { -2, 23, 5 })
				{
					AutoUpdateCustom at = ExpressSettings.CustomAutoUpdates[slot++] = new AutoUpdateCustom();
					at.DayOfWeek[(int)now.AddHours(hours).DayOfWeek] = true;
					at.StartTime = now.AddHours(hours).TimeOfDay;
				}
				Assert.True(Utility.CalcNextAutoUpdateTime(false));
				Assert.InRange(Next() - now.AddHours(5), TimeSpan.FromMinutes(-31), TimeSpan.FromMinutes(31));
				// No automatic update: no run is set.
				ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.None;
				Assert.False(Utility.CalcNextAutoUpdateTime(true));
				Assert.Equal(DateTime.MinValue, Next());
			}
			finally
			{
				ExpressSettings.AutoUpdateType = type;
				ExpressSettings.BeginTime = begin;
				ExpressSettings.CustomAutoUpdates = custom;
			}
		}

		static DateTime Next()
		{
			return DateTime.Parse(Registered(Utility.REG_WIRELESSEXPRESS, "NextAutoUpdate"));
		}
	}
}
