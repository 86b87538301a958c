using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using RalleNix.Forms;

namespace Tests
{
	/// <summary>
	/// Test helper: runs a program's own Main (Launcher.exe Program.exe seconds [arguments]) and
	/// reports its first screen. Once the program has run for the given seconds, every open form is
	/// printed as "type|caption" and closed the way its own Close/Back does (CloseEx), so Main runs on
	/// to its end (TaskManager and log stopped).
	/// </summary>
	static class Launcher
	{
		[STAThread]
		static void Main(string[] args)
		{
			Assembly program = Assembly.LoadFrom(args[0]);
			bool printed = false;
			Timer timer = new Timer();
			timer.Interval = int.Parse(args[1]) * 1000;
			timer.Tick += delegate
			{
				timer.Interval = 500;
				List<Form> open = new List<Form>();
				foreach (Form f in Application.OpenForms)
					open.Add(f);
				foreach (Form f in open)
				{
					if (!printed)
						Console.WriteLine(f.GetType().FullName + "|" + f.Text);
					if (f is BaseForm)
						((BaseForm)f).CloseEx();
					else
						f.DialogResult = DialogResult.Cancel;
				}
				printed = true;
			};
			timer.Start();
			string[] rest = new string[args.Length - 2];
			Array.Copy(args, 2, rest, 0, rest.Length);
			program.EntryPoint.Invoke(null, new object[] { rest });
		}
	}
}
