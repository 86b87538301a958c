/*
 * Shows settings for one registered plugin at a time inside a RenderedControl: a plugin chooser,
 * its grid slot and cache place, an update checkbox, assembly info and an install button. The
 * constructor fills these from plugin 0 and wires three callbacks. Opening a combo fills its list
 * in the activate callback, and leaving the grid or cache combo writes the choice to
 * ExpressSettings in the deactivate callback. rfPlugins.IntFieldValue acts as the current plugin
 * index for every callback, and choosing another plugin refreshes the other fields' values. The
 * ISupportTabbing members forward to rcGeneral.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Data;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;

namespace RalleNix.Forms
{
	class DraroDorPluginsControl : System.Windows.Forms.UserControl, ISupportTabbing
	{
		#region Member Variables
		/// <summary>
		/// The first nine entries map to the first nine ChannelOrder positions; the last, "Hide",
		/// at index 9, is what DraroDorLocation returns for an alias without a slot.
		/// </summary>
		private string[] GridLocations = new string[]{"Row 1 Column 1", "Row 1 Column 2", "Row 1 Column 3",
														 "Row 2 Column 1", "Row 2 Column 2", "Row 2 Column 3",
														 "Row 3 Column 1", "Row 3 Column 2", "Row 3 Column 3", "Hide"};
		/// <summary>
		/// Index 0 stands for DeviceCache true and index 1 for false, throughout this class.
		/// </summary>
		private string[] CacheLocations = new string[]{"Device", "Storage Card"};
		private RalleNix.Controls.DataEntry.RenderedControl rcGeneral = new RalleNix.Controls.DataEntry.RenderedControl();
		private RalleNix.Controls.DataEntry.RenderedComboBox rfPlugins;
		private RalleNix.Controls.DataEntry.RenderedComboBox rfGridLoc;
		private RalleNix.Controls.DataEntry.RenderedComboBox rfCacheLoc;
		private RalleNix.Controls.DataEntry.RenderedButton rfInstall;
		private RalleNix.Controls.DataEntry.RenderedStaticImage rfImage;
		private RalleNix.Controls.DataEntry.RenderedCheckBox rfUpdateAll;
		private RalleNix.Controls.DataEntry.RenderedStatic rfInfo;
		private System.ComponentModel.IContainer components = null;
		#endregion Member Variables
		#region Constructors [public DraroDorPluginsControl()]
		public DraroDorPluginsControl()
		{
			InitializeComponent();

			Image icon = null;
			string strPlugin = string.Empty;
			string strTitle = String.Empty;
			string strGrid = String.Empty;
			string strCache = string.Empty;
			string strInfo = String.Empty;
			bool bIsInstalled = true;
			int bUpdate = 0;
			int nCache = -1;
			int nGrid = -1;

			RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(0);
			// Without a plugin at index 0 the combos start with index -1 and empty text, and the
			// install state defaults to installed.
			if (plugin != null)
			{
				nCache = (plugin.DeviceCache==true ? 0 : 1);
				nGrid = DraroDorLocation(plugin.Alias);
				icon = plugin.SmallImage;
				strPlugin = plugin.Shortdesc;
				strTitle = plugin.Longdesc1 + " " + plugin.Longdesc2;
				strGrid = (string)GridLocations.GetValue(nGrid);
				strCache = (string)CacheLocations.GetValue(nCache);
				strInfo = plugin.AssemblyFullName;
				bUpdate = (plugin.Update == true ? 1 : 0);
				bIsInstalled = plugin.IsInstalled;
			}

			StringFormat sf = new StringFormat();
			rfGridLoc = new RenderedComboBox("gridloc", strGrid, nGrid, "Grid:");
			rfCacheLoc = new RenderedComboBox("cacheloc", strCache, nCache, "Cache:");
			rfPlugins = new RenderedComboBox("plugins", strPlugin, 0, String.Empty);
			rfInstall = new RenderedButton("install", "Install", Configuration.ScaleX(60), 
				RenderedButton.ButtonAlignment.Default, 0);
			rfInfo = new RenderedStatic(strInfo, sf, false, Color.Black);
			rfUpdateAll = new RenderedCheckBox("updateall", "Include with UpdateAll", RenderedButton.ButtonAlignment.Default, bUpdate);
			rfImage = new RenderedStaticImage(strTitle, sf, Constants.FontNormal, Color.Black, icon);

			// Ideally, letter height (M), padding top/bottom, and icon height would be the same, for centering of text items
			rfInstall.Height = Constants.FontNormalHeight + 4;

			// Only one of the two has Hidden cleared here, the info line for an installed plugin
			// and the install button otherwise; the other keeps whatever its constructor set.
			if (bIsInstalled)
				rfInfo.Hidden = false;
			else
				rfInstall.Hidden = false;

			// The items are added in display order, so this sequence is the form's layout and tab
			// order.
			rcGeneral.AddStatic(rfImage);
			rcGeneral.AddField(rfPlugins);
			rcGeneral.AddField(rfGridLoc);
			rcGeneral.AddField(rfCacheLoc);
			rcGeneral.AddButton(rfUpdateAll);
			rcGeneral.AddHalfLine();
			rcGeneral.AddStatic(rfInfo);
			rcGeneral.AddButton(rfInstall);

			// Function pointer callbacks
			rcGeneral.CustomFormActivateItem += new CustomFormActivateItem(rcGeneral_CustomFormActivateItem);
			rcGeneral.CustomFormDeactivateItem += new CustomFormDeactivateItem(rcGeneral_CustomFormDeactivateItem);
			rcGeneral.CustomFormButtonClicked += new CustomFormButtonClicked(rcGeneral_CustomFormButtonClicked);

			// Docking
			rcGeneral.Dock = DockStyle.Fill;

			// Control Placement
			rcGeneral.Visible = true;
			Controls.Add(rcGeneral);
		}
		#endregion Constructors [public DraroDorPluginsControl()]
		#region Private Functions
		/// <summary>
		/// Returns the alias's position in ChannelOrder, or the "Hide" index when absent. If
		/// ChannelOrder has more than nine entries, a match past the grid slots also returns the
		/// "Hide" index.
		/// </summary>
		private int DraroDorLocation(string desc)
		{
			// parse list of locations
			string[] sList = ExpressSettings.ChannelOrder.Split(new char[]{','});
			// For ChannelOrder "a,b,c", "c" gives 2 and "z" gives 9; only indices 0 to 8 are
			// compared, so a match at index 9 or beyond also yields 9.
			for (int i = 0; i <= sList.GetUpperBound(0) && i < GridLocations.GetUpperBound(0); ++i)
			{
				if (sList[i].Equals(desc))
					return i;
			}
			return GridLocations.GetUpperBound(0);
		}
		public void EndEditMode()
		{
			rcGeneral.EndEditMode();
		}
		#endregion Private Functions
		#region Custom Functions
		private void rcGeneral_CustomFormButtonClicked(object sender, CustomFormEventArgs e)
		{
			if (e.Item.Name == "updateall")
			{
				// Writes the checkbox state, 1 meaning checked, to the plugin that the chooser
				// currently points at.
				RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(rfPlugins.IntFieldValue);
				plugin.Update = (rfUpdateAll.IntFieldValue == 1 ? true : false);
			}
			else if (e.Item.Name == "install")
			{
			}
		}
		/// <summary>
		/// Each combo's items are filled only when it is opened, and its selection is derived from
		/// the current plugin.
		/// </summary>
		private void rcGeneral_CustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			if (e.Item.Name == "plugins")
			{
				ExpressComboBox cb = e.EditableControl as ExpressComboBox;

				int count = ExpressSettings.Instance.GetPluginCount();
				for (int i = 0; i < count; ++i)
				{
					RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(i);
					cb.Items.Add(plugin);
				}
				// The handler is attached before SelectedIndex is set, so a selection change made
				// here reaches plugin_SelectedIndexChanged.
				cb.SelectedIndexChanged += new EventHandler(plugin_SelectedIndexChanged);
				cb.SelectedIndex = rfPlugins.IntFieldValue;
			}
			else if (e.Item.Name == "gridloc")
			{
				ExpressComboBox cb = e.EditableControl as ExpressComboBox;
				for (int i = 0; i <= GridLocations.GetUpperBound(0); ++i)
					cb.Items.Add(GridLocations[i]);
				RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(rfPlugins.IntFieldValue);
				cb.SelectedIndex = DraroDorLocation(plugin.Alias);
			}
			else if (e.Item.Name == "cacheloc")
			{
				ExpressComboBox cb = e.EditableControl as ExpressComboBox;
				for (int i = 0; i <= CacheLocations.GetUpperBound(0); ++i)
					cb.Items.Add(CacheLocations[i]);
				RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(rfPlugins.IntFieldValue);
				cb.SelectedIndex = (plugin.DeviceCache == true ? 0 : 1);
			}
		}
		private void rcGeneral_CustomFormDeactivateItem(object sender, CustomFormEventArgs e)
		{
			// The grid choice is stored by swapping two aliases in ChannelOrder: for "a,b,c",
			// alias "c" and chosen slot 0 give "c,b,a". An alias not found leaves the order as it
			// was.
			if (e.Item.Name == "gridloc")
			{
				ExpressComboBox cb = e.EditableControl as ExpressComboBox;
				RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(rfPlugins.IntFieldValue);

				// parse list of locations
				string[] sList = ExpressSettings.ChannelOrder.Split(new char[]{','});

				// move plugins alias to its place in the list
				string strDest = sList[cb.SelectedIndex];
				for (int i = 0; i <= sList.GetUpperBound(0); ++i)
				{
					if (sList[i].Equals(plugin.Alias))
					{
						sList[i] = strDest;
						sList[cb.SelectedIndex] = plugin.Alias;
						break;
					}
				}

				// construct new string
				string strNew = String.Empty;
				// Rejoins the entries with commas between them and none at either end.
				for (int i = 0; i <= sList.GetUpperBound(0); ++i)
				{
					if (strNew != String.Empty)
						strNew += ",";
					strNew += sList[i];
				}

				// Persist it
				ExpressSettings.ChannelOrder = strNew;
			}
			else if (e.Item.Name == "cacheloc")
			{
				ExpressComboBox cb = e.EditableControl as ExpressComboBox;
				RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(rfPlugins.IntFieldValue);
				// Maps the selection back the same way: index 0 means a device cache, any other
				// index means not.
				plugin.DeviceCache = (cb.SelectedIndex == 0);
			}
		}
		/// <summary>
		/// Updates the stored values of the other rendered fields, not their editors, and then
		/// invalidates so the next paint shows the newly chosen plugin.
		/// </summary>
		private void plugin_SelectedIndexChanged(object sender, EventArgs e)
		{
			ExpressComboBox cb = sender as ExpressComboBox;
			RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(cb.SelectedIndex);
			if (plugin.IsInstalled)
				rfInstall.Hidden = true;
			else
				rfInstall.Hidden = false;
			rfImage.IconImage = plugin.SmallImage;
			rfImage.StrText = plugin.Longdesc1 + " " + plugin.Longdesc2;
			rfGridLoc.StrFieldValue = (string)GridLocations.GetValue(DraroDorLocation(plugin.Alias));
			rfCacheLoc.StrFieldValue = (string)CacheLocations.GetValue(plugin.DeviceCache==true ? 0 : 1);
			rfUpdateAll.IntFieldValue = (plugin.Update == true ? 1 : 0);
			rfInfo.StrText = plugin.AssemblyFullName;
			rcGeneral.Invalidate();
		}
		#endregion Custom Functions
		#region Overrides [protected override void Dispose(bool disposing)]
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Overrides [protected override void Dispose(bool disposing)]
		#region Generated Stuff

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Inherit;
		}

		#endregion

		#endregion Generated Stuff
		#region Interface ISupportTabbing Members
		public bool MoveDown()
		{
			return rcGeneral.MoveDown();
		}
		public bool MoveUp()
		{
			return rcGeneral.MoveUp();
		}
		public bool MoveLeft(bool bRocker)
		{
			return rcGeneral.MoveLeft(bRocker);
		}
		public bool MoveRight(bool bRocker)
		{
			return rcGeneral.MoveRight(bRocker);
		}
		public bool Action()
		{
			return rcGeneral.Action();
		}
		public bool SetFocus()
		{
			return rcGeneral.SetFocus();
		}
		public bool LoseFocus()
		{
			return rcGeneral.LoseFocus();
		}
		public bool HandleKey(KeyEventArgs e)
		{
			return rcGeneral.HandleKey(e);
		}
		#endregion // Interface ISupportTabbing Members
	}
}
