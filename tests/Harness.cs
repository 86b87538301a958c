using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using RalleNix.Controls;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Shared by the tests that reach the server: the content-server stand-in in-process on a free
	/// port, the library set up the way the programs' starts do it, and an account made through the
	/// client's own account request. The device stand-ins keep their files in bin/device. The
	/// server keeps its accounts where ./run's server does, so bin/ can be run after the tests.
	/// </summary>
	public class Suite : IDisposable
	{
		public static ContentServer.Server Server;
		public static int Port;
		public static string Bin = Path.GetDirectoryName(typeof(Utility).Assembly.Location);

		public Suite()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			Port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Server = new ContentServer.Server();
			Server.Start(Port, Path.Combine(Bin, "..", "stubs", "server", "data"), Path.Combine(Bin, "contentserver-state"));

			// Each run starts from a device with nothing cached.
			foreach (string dir in new string[] { "cache", "prefs" })
				if (Directory.Exists(Path.Combine(Bin, dir)))
					Directory.Delete(Path.Combine(Bin, dir), true);
			Utility.InitializeApplication(240, 320);
			Configuration.InitializeProperties(new Dictionary<string, string> { { "contentserver", "http://127.0.0.1:" + Port } });
			Utility.CommonService = new CommonService();

			// The account the set-up screen would make: ZIP and carrier, then the account request.
			ExpressSettings.LoadFromCache();
			ExpressSettings.Phone = Configuration.PhoneNumber;
			ExpressSettings.ZIP = "10001";
			ExpressSettings.ConvertCarrierToID(SharedStrings.Verizon);
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.Add(new SupercallAccountCreation());
			ps.Items.Add(new SupercallChannelStatus());
			ps.Process(false);
			Assert.True(ps.Success && ps.ProcessResponse());
			ExpressSettings.TermsVersion = Constants.CurrentVersion;
			ExpressSettings.LoadDeviceUid();
			ExpressSettings.SaveToCache();
		}

		/// <summary>
		/// Sets Maps' licence on the server (null: none, expiring in days) and has the client learn
		/// it as the account batch does; the channel's stored dates are cleared first.
		/// </summary>
		public static ChannelItem Licence(string status, double days)
		{
			Suite.Server.SetChannelStatus("MAPS", status, DateTime.Now.AddDays(days));
			ChannelItem maps = ChannelManagement.Instance.GetChannel("MAPS");
			maps.TrialExpiration = maps.PurchaseExpiration = 0;
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.Add(new SupercallChannelStatus());
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			return maps;
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}

	[CollectionDefinition("Suite")]
	public class SuiteCollection : ICollectionFixture<Suite>
	{
	}

	/// <summary>
	/// The files the device stand-ins keep in bin/device: e-mail accounts, and what was dialled,
	/// sent or scheduled.
	/// </summary>
	public static class Device
	{
		public static readonly string Dir = Path.Combine(Suite.Bin, "device");

		/// <summary>The e-mail accounts on the device, each with SMTP transport.</summary>
		public static void Accounts(params string[] names)
		{
			Directory.CreateDirectory(Dir);
			File.WriteAllText(Path.Combine(Dir, "accounts.txt"), names.Length == 0 ? "" : string.Join("\tSMTP\n", names) + "\tSMTP\n");
		}

		/// <summary>The whole file, empty when there is none.</summary>
		public static string Text(string file)
		{
			string path = Path.Combine(Dir, file);
			return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
		}

		/// <summary>The fields of the file's last line (outbox.txt: time, kind, account, to, subject, attachments, body).</summary>
		public static string[] Last(string file)
		{
			string[] lines = Text(file).TrimEnd().Split('\n');
			return lines[lines.Length - 1].Split('\t');
		}
	}

	/// <summary>
	/// Drives forms on the test's thread: pumps the message loop, calls a form's own handlers and
	/// answers the modal dialogs the code opens (a message box shows as its text).
	/// </summary>
	public static class UI
	{
		/// <summary>Every modal dialog seen since the last Reset: its caption and text.</summary>
		public static List<string> Seen = new List<string>();
		static Func<Form, DialogResult> answer;
		static List<Form> handled = new List<Form>();
		static Timer timer;

		/// <summary>
		/// From now on each new modal dialog is recorded and handed to the answer, which may work the
		/// dialog and returns the result it closes with (None leaves it open).
		/// </summary>
		public static void Answer(Func<Form, DialogResult> how)
		{
			answer = how;
			Seen.Clear();
			// A new timer each time: it ticks on the thread that makes it, the test's own.
			if (timer != null)
				timer.Dispose();
			timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate { Look(); };
			timer.Start();
		}

		static void Look()
		{
			foreach (Form f in new List<Form>(OpenForms()))
			{
				if (!f.Modal || !f.Visible || handled.Contains(f))
					continue;
				handled.Add(f);
				Seen.Add(Describe(f));
				DialogResult r = answer(f);
				if (r != DialogResult.None)
					f.DialogResult = r;
			}
		}

		public static IEnumerable<Form> OpenForms()
		{
			foreach (Form f in Application.OpenForms)
				yield return f;
		}

		public static string Describe(Form f)
		{
			FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return f.Text + "|" + (text != null ? text.GetValue(f) : f.GetType().Name);
		}

		/// <summary>Runs the message loop until the condition holds or the time is up.</summary>
		public static bool Pump(Func<bool> until, int ms = 20000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!until())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return true;
		}

		/// <summary>Clicks the command bar button with that ID, which must be offered.</summary>
		public static void Press(Form form, int id)
		{
			TuxedoCommandBar bar = Get<TuxedoCommandBar>(form, "CommandBar");
			for (int i = 0; i < bar.Count; i++)
			{
				if (bar.GetItem(i).ID == id)
				{
					bar.OnCommandBarItemClicked(new TuxedoCommandBarEventArgs(bar.GetItem(i)));
					return;
				}
			}
			throw new ArgumentException("no button " + id);
		}

		public static bool Offered(Form form, int id)
		{
			TuxedoCommandBar bar = Get<TuxedoCommandBar>(form, "CommandBar");
			for (int i = 0; i < bar.Count; i++)
				if (bar.GetItem(i).ID == id)
					return true;
			return false;
		}

		/// <summary>Calls a method of the object's class or its bases, public or not.</summary>
		public static object Call(object target, string method, params object[] args)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m != null)
					return m.Invoke(target, args);
			}
			throw new MissingMethodException(target.GetType().Name, method);
		}

		/// <summary>Reads a field or property of the object's class or its bases, public or not.</summary>
		public static T Get<T>(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(name, all);
				if (f != null)
					return (T)f.GetValue(target);
				PropertyInfo p = t.GetProperty(name, all);
				if (p != null)
					return (T)p.GetValue(target, null);
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}
	}
}
