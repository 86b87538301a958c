/*
 * Shows a full-screen form holding one localized label of security code help text and a Done menu
 * item that closes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalleNix.Forms
{
	internal class WhatsThis : BaseForm
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemDone;
		private System.Windows.Forms.Label label1;

		public WhatsThis()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent because it sets text on controls that method creates.
			LocalizeForm();
		}

		private void LocalizeForm()
		{
			menuItemDone.Text = Data.SharedStrings.Done;
			label1.Text = Data.SharedStrings.SecurityCodeText;
		}

		private void menuItemDone_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		#region Windows Form Designer generated code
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


		/// <summary>
		/// The label's position and size go through Configuration.ScaleX and ScaleY, while the
		/// form's client size is set as fixed numbers.
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemDone = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemDone);
			// 
			// menuItemDone
			// 
			this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(Miscellaneous.Configuration.ScaleX(16), Miscellaneous.Configuration.ScaleY(61));
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(Miscellaneous.Configuration.ScaleX(190), Miscellaneous.Configuration.ScaleY(195));
			// 
			// WhatsThis
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.label1);
			this.Location = new System.Drawing.Point(0, 0);
			this.Menu = this.mainMenu1;
			this.Name = "WhatsThis";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
