/*
 * Lists every alias in ExpressSettings.ChannelOrder as a checkable row, in that order, labelled
 * with the plugin's short description or its alias when that is empty, and checked when the plugin
 * is set to update. ApplyChanges writes each row's check back to the plugin found by the row text,
 * skipping rows with no match, so it must be called for the edits to take effect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Controls;
using System.ComponentModel;
namespace RalleNix.Forms
{
	class ExpressSettingsChannels : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel1;
		public RalleNix.Controls.RenderedListControl rlChannels;
		protected RalleNix.Handler_Support.SimpleCheckBoxControlHandler handler = new RalleNix.Handler_Support.SimpleCheckBoxControlHandler();
		public ExpressSettingsChannels()
		{
			InitializeComponent();

			string[] sList = ExpressSettings.ChannelOrder.Split(new char[]{','});
			foreach(string strAlias in sList)
			{
				RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(strAlias);
				string str = plugin.Shortdesc;
				if (str.Equals(String.Empty))
					str = plugin.Alias;
				int index = handler.AddString(str);
				handler.SetItemChecked(index, plugin.Update);
			}

			label1.Font = Constants.FontBold;
			label1.Height = Constants.FontBoldHeight + Configuration.ScaleY(4);

			rlChannels.SupportRenderedListHandler = handler;
		}
		/// <summary>
		/// Lookup is by display text, so a row whose text matches no plugin description keeps that
		/// plugin's old setting.
		/// </summary>
		public void ApplyChanges()
		{
			// parse list of updatable plugins
			int count = handler.GetNumItems();
			for (int i = 0; i < count; ++i)
			{
				string str = handler.GetItemText(i);
				RegisteredPlugin plugin = ExpressSettings.Instance.GetPluginFromDesc(str);
				if (plugin != null)
					plugin.Update = handler.IsChecked(i);
			}
		}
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
		#region Designer Stuf []
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.rlChannels = new RalleNix.Controls.RenderedListControl();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(241, 16);
			this.label1.Text = "Update which Channels?";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.rlChannels);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Name = "panel1";
			// 
			// rlChannels
			// 
			this.rlChannels.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rlChannels.Name = "rlChannels";
			this.rlChannels.TabIndex = 1;
			// 
			// ExpressSettingsChannels
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Name = "ExpressSettingsChannels";
			this.Size = new System.Drawing.Size(241, 246);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Designer Stuf []
		/// <summary>
		/// Replaces the designer's fixed heading text with the shared localized string.
		/// </summary>
		public void LocalizeControl()
		{
			label1.Text = SharedStrings.UpdateWhichChannels;
		}
	}
}
