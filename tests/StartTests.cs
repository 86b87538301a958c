using System;
using System.Diagnostics;
using System.IO;
using RalleNix.Data;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each program's own start, run as its own process on the seeded account, opens its first screen
	/// and ends cleanly when that screen is closed.
	/// </summary>
	[Collection("Suite")]
	public class StartTests
	{
		/// <summary>
		/// Runs the program through the launcher in a copy of bin/ whose properties.dat points at the
		/// test's server; gives the forms open after a few seconds, one "type|caption" a line. The
		/// named caches must have been written by the time the program has ended.
		/// </summary>
		static string Start(string program, params string[] saved)
		{
			string dir = Path.Combine(Path.GetTempPath(), "start-" + program + "-" + Guid.NewGuid().ToString("N"));
			foreach (string path in Directory.GetFiles(Suite.Bin, "*", SearchOption.AllDirectories))
			{
				string to = dir + path.Substring(Suite.Bin.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(path, to);
			}
			foreach (string cache in saved)
				File.Delete(Path.Combine(dir, "cache", cache + ".data"));
			File.WriteAllText(Path.Combine(dir, "properties.dat"), "contentserver=http://127.0.0.1:" + Suite.Port + "\n");

			ProcessStartInfo psi = new ProcessStartInfo("mono", "Launcher.exe " + program + ".exe 8");
			psi.WorkingDirectory = dir;
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
			try
			{
				using (Process p = Process.Start(psi))
				{
					System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
					if (!p.WaitForExit(60000))
						p.Kill();
					Assert.True(p.HasExited && p.ExitCode == 0, program + " did not end by itself: " + output.Result);
					Assert.DoesNotContain("SEVERE", File.ReadAllText(Path.Combine(dir, "express.log")));
					foreach (string cache in saved)
						Assert.True(File.Exists(Path.Combine(dir, "cache", cache + ".data")), program + " did not save " + cache);
					return output.Result;
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		static void RefreshChannelStatus()
		{
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.Add(new SupercallChannelStatus());
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			ChannelManagement.SaveToCache();
		}

		[Fact]
		public void AssistOpensTheCallNowList()
		{
			Assert.StartsWith("Assist.Forms.MainForm|", Start("Assist"));
		}

		[Fact]
		public void NewsOpensTheCategoryList()
		{
			Assert.StartsWith("News.Forms.MainForm|", Start("News"));
		}

		[Fact]
		public void MapsOpensBehindItsTrialCheck()
		{
			// The trial reaches the account's channel status the way the daily update brings it.
			Suite.Server.SetChannelStatus("MAPS", "Trial", DateTime.Today.AddDays(10));
			try
			{
				RefreshChannelStatus();
				// The location fields' last entries are saved as Maps ends.
				Assert.StartsWith("Maps.Forms.MapRouteForm|", Start("Maps", "controlscache"));
			}
			finally
			{
				Suite.Server.SetChannelStatus("MAPS", null, DateTime.MinValue);
				RefreshChannelStatus();
			}
		}
	}
}
