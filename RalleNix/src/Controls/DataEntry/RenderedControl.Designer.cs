using System;
using System.Windows.Forms;
using System.Drawing;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace RalleNix.Controls.DataEntry
{
    public delegate void CustomFormActivateItem(object sender, CustomFormEventArgs e);
    public delegate void CustomFormDeactivateItem(object sender, CustomFormEventArgs e);
    public delegate void CustomFormButtonClicked(object sender, CustomFormEventArgs e);

    public partial class RenderedControl : UserControl, Interfaces.ISupportTabbing
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (memGraphics != null)
            {
                memGraphics.Dispose();
                memGraphics = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;
        private Panel hiddenPanel=null;

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.hiddenPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // hiddenPanel
            // 
            this.hiddenPanel.Location = new System.Drawing.Point(16, 17);
            this.hiddenPanel.Name = "hiddenPanel";
            this.hiddenPanel.Size = new System.Drawing.Size(100, 100);
            // 
            // RenderedControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.hiddenPanel);
            this.Name = "RenderedControl";
            this.ResumeLayout(false);

        }

        #endregion

        #region device customization

        public event CustomFormActivateItem CustomFormActivateItem;
        public event CustomFormDeactivateItem CustomFormDeactivateItem;
        public event CustomFormButtonClicked CustomFormButtonClicked;
        public event CustomFormChangeFocus CustomFormChangeFocus;
        public event CustomFormClickedNC CustomFormClickedNC;

        #region events
        // Define the OnCustomFormActivateItem method to raise the event.
        protected virtual void OnCustomFormActivateItem(CustomFormEventArgs e)
        {
            try
            {
                if (CustomFormActivateItem != null)
                    CustomFormActivateItem(this, e);
            }
            catch (Exception ex)
            {
                Logger.global.warning(ex.Message);
            }
        }
        protected virtual void OnCustomFormDeactivateItem(CustomFormEventArgs e)
        {
            try
            {
                if (CustomFormDeactivateItem != null)
                    CustomFormDeactivateItem(this, e);
            }
            catch (Exception ex)
            {
                Logger.global.warning(ex.Message);
            }
        }
        protected virtual void OnCustomFormButtonClicked(CustomFormEventArgs e)
        {
            try
            {
                if (CustomFormButtonClicked != null)
                    CustomFormButtonClicked(this, e);
            }
            catch (Exception ex)
            {
                Logger.global.warning(ex.Message);
            }
        }
        protected virtual void OnCustomFormChangeFocus(CustomFormChangeFocusArgs e)
        {
            try
            {
                if (CustomFormChangeFocus != null)
                    CustomFormChangeFocus(this, e);
            }
            catch (Exception ex)
            {
                Logger.global.warning(ex.Message);
            }
        }
        protected virtual void OnCustomFormClickedNC()
        {
            try
            {
                if (CustomFormClickedNC != null)
                    CustomFormClickedNC(this);
            }
            catch (Exception ex)
            {
                Logger.global.warning(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
