/*
 * A common base for the application's screens. Each instance adds itself to a shared static list
 * when it is built and removes itself when it closes, so CloseAllForms can reach every open
 * BaseForm. Setting a form's title also retitles its owner, and the owner's first title is put
 * back when this form closes. The class also keeps a named property bag and a stored main menu
 * that is shown only while no proxy progress control is set. Further helpers send F1 to a help
 * page, register the window with a native library for sensor events, and add an entry to a
 * registry ignore list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;
using RalleNix.Server;
using RalleNix.Handler_Support;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using RalleNix.Interfaces;
using RalleNix.Controls;
using System.Runtime.InteropServices;

namespace RalleNix.Forms
{    
    public class BaseForm : Form
    {
        /// <summary>
        /// The later names are aliases that share values with the first three. For example, MAIN
        /// and ViewOne both equal DraroDor, so comparing against either one matches the default
        /// ReturnType.
        /// </summary>
        public enum CommonViewType { Default, DraroDor, Extras, None = Default, ViewOne = DraroDor, MAIN = DraroDor, BROWSER = Extras };
        public virtual CommonViewType ReturnType { get { return CommonViewType.DraroDor; } }
        protected ISupportTabbing activeControl;
        /// <summary>
        /// Before storing the new control, the setter calls LoseFocus on the old one and then
        /// SetFocus on the new one. Only one handler is treated as focused at a time.
        /// </summary>
        protected ISupportTabbing ActiveControl
        {
            get { return activeControl; }
            set
            {
                if (activeControl != null)
                {
                    activeControl.LoseFocus();
                }

                activeControl = value;
                activeControl.SetFocus();
            }
        }
        /// <summary>
        /// The title depends on the screen orientation: the longer name is used on landscape
        /// screens and the shorter one otherwise.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                string sAppName = String.Empty;
                if (Configuration.IsLandscapeScreen)
                    sAppName = "Dranerel® Pocket Express®";
                else
                    sAppName = "Pocket Express®";
                return sAppName;
            }
        }

        protected Dictionary<string, object> Properties = new Dictionary<string, object>();
        protected ProxyServerProgressControl ProxyControl = null;
        protected RalleNix.Controls.TuxedoCommandBar CmdBar = null;
        protected MainMenu _curMenu;

        public MainMenu CurrentMenu { get { return _curMenu; } }
        
        // help url for F1 key
        protected string HelpURL = "DraroDor-Extras.htm";
        // on entering this form, this is the text of the First Owner Form
        private string OwnerText = string.Empty;
        /// <summary>
        /// Shared by every BaseForm in the process. The constructor adds each form, and the Closed
        /// handler removes it.
        /// </summary>
        static private List<BaseForm> forms = new List<BaseForm>();

        public BaseForm()
        {
            forms.Add(this);
            // Every screen is placed where its Location says (0, 0), as the device does.
            this.StartPosition = FormStartPosition.Manual;
            this.HelpRequested += new HelpEventHandler(BaseForm_HelpRequested);            
            this.Closed += new EventHandler(BaseForm_Closed);
        }

        /// <summary>
        /// The arrow keys go on to the key handlers, as on the device, instead of moving the focus
        /// between controls first.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right)
            {
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnResize(EventArgs e)
        {
            // Every resize sets the current title and command bar again, so the bar's height is
            // restored after the layout changes.
            this.InitializeTitleBarCommandBar(this.CmdBar, this.Text);
        }

        private void BaseForm_HelpRequested(object sender, HelpEventArgs e)
        {
            Utility.ShowHelp(this.HelpURL);
        }

        protected void InitializeTitleBarCommandBar(RalleNix.Controls.TuxedoCommandBar commandBar)
        {
            this.InitializeTitleBarCommandBar(commandBar, ApplicationName);
        }

        /// <summary>
        /// The command bar is stored in CmdBar, so OnResize can apply it again later. A null bar is
        /// accepted and only clears CmdBar.
        /// </summary>
        protected void InitializeTitleBarCommandBar(RalleNix.Controls.TuxedoCommandBar commandBar, string sFormTitle)
        {
            if (sFormTitle != this.Text)
                this.Text = sFormTitle;

            this.WindowState = FormWindowState.Normal;   // Needed on PPC2002 to avoid the huge taskbar

            CmdBar = commandBar;
            if (CmdBar != null)
            {
                // Only a wrong height makes the bar reset, and then its width is also set to a
                // fixed 240.
                if (CmdBar.Size.Height != RalleNix.Controls.TuxedoCommandBar.CommandBarHeight)
                    CmdBar.Size = new Size(240, RalleNix.Controls.TuxedoCommandBar.CommandBarHeight);
            }
        }

        /// <summary>
        /// With an owner present, the owner gets the same title. The owner is detached while the
        /// base Text is set and then attached again.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                if( this.Owner != null )
                {
                    // The owner's title is saved only once, so after several changes the Closed
                    // handler still restores the owner's title from before the first change.
                    if( this.OwnerText == string.Empty )
                        this.OwnerText = this.Owner.Text;
                    this.Owner.Text = value;
                    Form tmp = this.Owner;
                    this.Owner = null;
                    base.Text = value;
                    this.Owner = tmp;
                }
                else
                {
                    base.Text = value;
                }
            }
        }
        /// <summary>
        /// Takes this form out of the shared list, so CloseAllForms does not close it a second
        /// time.
        /// </summary>
        private void BaseForm_Closed(object sender, EventArgs e)
        {
            if (forms.Contains(this))
            {
                forms.Remove(this);
            }


            // An empty OwnerText means this form never changed the owner's title, so the owner is
            // left as it is.
            if (this.Owner != null && this.OwnerText != string.Empty)
            {
                this.Owner.Text = this.OwnerText;
            }
        }

        public virtual void CloseEx()
        {
            this.Close();
        }

        /// <summary>
        /// Walks the list from the end because closing a form removes it from the list. Walking
        /// forward would skip the entries that move down into the freed slots.
        /// </summary>
        public virtual void CloseAllForms()
        {
            for (int i = forms.Count - 1; i >= 0; i--)
            {
                forms[i].CloseEx();
                // Lets pending messages, such as the Closed events, be processed before the next
                // form is closed.
                Application.DoEvents();
            }
        }
        
        public virtual bool CanLaunch()
        {
            return true;
        }
        
        /// <summary>
        /// The menu is always remembered. It is applied at once only when no proxy control is
        /// present; otherwise RestoreMainMenu applies it later.
        /// </summary>
        public virtual void SetMainMenu(MainMenu menu)
        {
            _curMenu = menu;

            if (ProxyControl == null)
                this.Menu = menu;
        }

        public virtual void RestoreMainMenu()
        {
            this.Menu = _curMenu;
        }

        /// <summary>
        /// Assigning through the indexer overwrites an existing name instead of throwing on a
        /// duplicate key.
        /// </summary>
        public virtual void SetFormProperty(string propName, object propValue)
        {
            Properties[propName] = propValue;
        }

        public virtual void SetFormProperty(FormProperty property)
        {
            Properties[property.Name] = property.Value;
        }

        /// <summary>
        /// Passes this window's handle to the native library. Any failure is logged as severe and
        /// not rethrown, so the form still opens.
        /// </summary>
        public void RegisterForSensorEvents()
        {
            // DLLs are not loadeable on desktop env.
            try
            {
                InitializeHelperDLL(this.Handle);
            }
            catch (Exception x)
            {
                Logger.global.severe(x.Message);
            }
        }

        // Make sure you call this or you'll want reboot
        public void UnregisterForSensorEvents()
        {
            // DLLs are not loadeable on desktop env.
            try
            {
                CleanupHelperDLL();
            }
            catch (Exception x)
            {
                Logger.global.severe(x.Message);
            }
        }


        [DllImport("NaiHelper.dll", SetLastError = false)]
        static extern void InitializeHelperDLL(IntPtr handle);
        [DllImport("NaiHelper.dll", SetLastError = false)]
        static extern void CleanupHelperDLL();

        /// <summary>
        /// Adds "_DraroDor.exe" to the first empty IgnoreApp slot, numbered from 1, unless some
        /// existing entry already contains that name.
        /// </summary>
        public void DisableTouchFlowMouseEvents()
        {
            RegistryKey localKey = Registry.LocalMachine;
            RegistryKey oemSubKey = localKey.OpenSubKey(@"Software\OEM\TFLOSettings", true);
            if (oemSubKey != null)
            {
                RegistryKey subKey = oemSubKey.CreateSubKey("TFLOIgnoreAPPs");
                if (subKey != null)
                {
                    bool bContinue = true;

                    // The loop ends only when a slot is written or a matching entry is found. For
                    // example, if IgnoreApp1 and IgnoreApp2 hold other names and IgnoreApp3 is
                    // missing, the name is written to IgnoreApp3.
                    for (int index = 1; bContinue; ++index)
                    {
                        string key = string.Format("IgnoreApp{0}", index);

                        // A missing value comes back as the empty default, so it counts as a free
                        // slot.
                        String existingValue = (String)subKey.GetValue(key, string.Empty);

                        if (existingValue == string.Empty)
                        {
                            subKey.SetValue(key, "_DraroDor.exe");
                            bContinue = false;
                        }
                        else if (existingValue.IndexOf("_DraroDor.exe") != -1)
                        {
                            bContinue = false;
                        }
                    }
                    subKey.Close();
                }
                oemSubKey.Close();
            }
        }
    }
}
