using System;
using System.Windows.Forms;
using RalleNix.Controls;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace LibraryExample
{
	/// <summary>
	/// Example of the RalleNix library. It starts as the suite's programs do; its Open menu then
	/// shows the library's screens and controls that no program opens: the home-screen offer
	/// (ShellPluginForm), the security code help (WhatsThis), the per-plugin settings
	/// (DraroDorPluginsControl) and the news categories as a strip of icons (CategoriesControl).
	/// </summary>
	class Program : BaseForm
	{
		[STAThread]
		static void Main(string[] args)
		{
			Utility.InitializeApplication(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
			Utility.CommonService = new CommonService();

			// InitializeExpress loads the settings; below 0 the set-up was cancelled or failed.
			if (Utility.InitializeExpress(false) >= 0)
			{
				Application.Run(new Program());
			}

			TaskManager.Stop();
			LogManager.getLogManager().Stop();
		}

		Program()
		{
			Text = "RalleNix";
			ClientSize = new System.Drawing.Size(240, 294);
			Controls.Add(new Label { Text = "Open a screen of the library from the Open menu.", Dock = DockStyle.Fill });
			Menu = new MainMenu();
			MenuItem open = Menu.MenuItems.Add("Open");
			open.MenuItems.Add("Home screen offer", delegate
			{
				// The choices are kept, as the settings screen keeps its own on OK.
				if (new ShellPluginForm().ShowDialog() == DialogResult.OK)
					ExpressSettings.SaveToCache();
			});
			open.MenuItems.Add("What's this?", delegate { new WhatsThis().ShowDialog(); });
			open.MenuItems.Add("Plugins", delegate
			{
				DraroDorPluginsControl plugins = new DraroDorPluginsControl();
				new Host(plugins).ShowDialog();
				plugins.EndEditMode();
				ExpressSettings.SaveToCache();
			});
			open.MenuItems.Add("Categories", delegate { new Host(Categories()).ShowDialog(); });
			Menu.MenuItems.Add(SharedStrings.Exit, delegate { Close(); });
		}

		/// <summary>
		/// The news categories the user chose, as icons; choosing one names it.
		/// </summary>
		static CategoriesControl Categories()
		{
			CategoriesControl strip = new CategoriesControl();
			foreach (CategoryItem item in NewsSettings.Instance.GetSelectedItems())
			{
				NewsItemsCategory category = new NewsItemsCategory(item.CategoryID);
				category.CategoryTitle = item.CategoryTitle;
				strip.AddItem(category);
			}
			strip.CategorySelected += delegate (object sender, object category)
			{
				MessageBox.Show(((ISupportCategoriesControl)category).CategoryTitle, SharedStrings.AppName);
			};
			return strip;
		}
	}

	/// <summary>
	/// A screen holding one control, which gets the arrow and Enter keys as the library's screens
	/// pass them on. Done closes it.
	/// </summary>
	class Host : BaseForm
	{
		public Host(Control control)
		{
			ClientSize = new System.Drawing.Size(240, 294);
			Menu = new MainMenu();
			Menu.MenuItems.Add(SharedStrings.Done, delegate { Close(); });
			KeyPreview = true;
			control.Dock = DockStyle.Fill;
			Controls.Add(control);
			ActiveControl = (ISupportTabbing)control;
			KeyDown += delegate (object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Up) ActiveControl.MoveUp();
				else if (e.KeyCode == Keys.Down) ActiveControl.MoveDown();
				else if (e.KeyCode == Keys.Left) ActiveControl.MoveLeft(false);
				else if (e.KeyCode == Keys.Right) ActiveControl.MoveRight(false);
				else if (e.KeyCode == Keys.Enter) ActiveControl.Action();
				else ActiveControl.HandleKey(e);
			};
		}
	}
}
