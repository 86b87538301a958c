/*
 * Shows a modal page for accepting new terms or choosing a wireless carrier, and stores the answer
 * in ExpressSettings. CheckUpgrade decides which page is needed and opens the form; Load builds
 * both pages and SetViewType shows one of them. The OK and Exit menus only set DialogResult, and
 * the Closing handler does the work. After the terms are accepted it saves the version and, if a
 * carrier is still missing, cancels the close and switches the same dialog to the carrier page. On
 * the carrier page it will not close with OK until a carrier is chosen.
 */
#region References
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.Controls.DataEntry;
using RalleNix.util.logging;
using RalleNix.Controls;
using RalleNix.Miscellaneous;
#endregion

namespace RalleNix.Forms
{
    partial class UpgradeForm : BaseForm
    {
        public enum ViewTypes { NONE, TermsAndConditions, Carrier };
        private ViewTypes ViewType = ViewTypes.TermsAndConditions;

        public UpgradeForm (ViewTypes vt)
        {
            InitializeComponent();
            LocalizeForm();
            // Only stored here; Load passes it to SetViewType, so the page is applied once the
            // form loads.
            ViewType = vt;
        }

        private void LocalizeForm()
        {
            // The OK menu starts as the agreement label; SetViewType replaces it with OK when the
            // carrier page is shown.
            this.menuOK.Text = SharedStrings.IAgree;
            this.menuItemExit.Text = SharedStrings.Exit;
        }

        private void TermsConditionsForm_Load(object sender, EventArgs e)
        {
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;

            // page 1
            rcTermsAndConditions.AddStatic(new RenderedStatic(SharedStrings.TermsStatic1, sf, true, Color.Black));
            rcTermsAndConditions.AddBlankLine();
            rcTermsAndConditions.AddLinkLabel(new RenderedLinkLabel(SharedStrings.TermsAndConditions, sf, false, Color.Blue));
            rcTermsAndConditions.AddBlankLine();
            rcTermsAndConditions.AddStatic(new RenderedStatic(SharedStrings.TermsStatic2, sf, true, Color.Black));
            rcTermsAndConditions.AddStatic(new RenderedStatic(SharedStrings.TermsAndConditions + "?", sf, true, Color.Black));

            rcTermsAndConditions.CustomFormButtonClicked += new CustomFormButtonClicked(rcTermsAndConditions_CustomFormButtonClicked);

            // page 2
            rfCarrier = new RenderedComboBox("carrier", "", -1, SharedStrings.SelectCarrier + ":");
            // The field name "carrier" is the name rcCarrier_CustomFormActivateItem switches on to
            // fill the list.
            rcCarrier.AddField(rfCarrier);
            rcCarrier.CustomFormActivateItem += new CustomFormActivateItem(rcCarrier_CustomFormActivateItem);

            SetViewType(ViewType);
        }

        private void SetActiveControlByViewType()
        {
            switch (ViewType)
            {
                case ViewTypes.TermsAndConditions :
                    ActiveControl = rcTermsAndConditions;
                    break;

                case ViewTypes.Carrier :
                    ActiveControl = rcCarrier;
                    break;
            }
        }

        private void SetViewType(ViewTypes vt)
        {
            // Both pages fill the same docked area, so both are hidden first and only the chosen
            // one is shown; NONE leaves both hidden.
            rcTermsAndConditions.Visible = false;
            rcCarrier.Visible = false;
            ViewType = vt;
            
            switch (vt)
            {
                case ViewTypes.TermsAndConditions:
                    ActiveControl = rcTermsAndConditions;
                    rcTermsAndConditions.Visible = true;
                    break;

                case ViewTypes.Carrier:
                    ActiveControl = rcCarrier;
                    rcCarrier.Visible = true;
                    this.menuOK.Text= SharedStrings.OK;
                    break;
            }
        }

        void rcCarrier_CustomFormActivateItem(object sender, CustomFormEventArgs e)
        {
            ExpressComboBox comboBox = null;

            // Fills the combo with the fixed carrier list when the "carrier" field is activated;
            // items with other names are left alone.
            switch (e.Item.Name)
            {
                case "carrier" :
                    comboBox = e.EditableControl as ExpressComboBox;
                    if (comboBox != null)
                    {
                        comboBox.Items.Add(SharedStrings.Alltel);
                        comboBox.Items.Add(SharedStrings.ATTWireless);
                        comboBox.Items.Add(SharedStrings.ATTCingular);
                        comboBox.Items.Add(SharedStrings.Earthlink);
                        comboBox.Items.Add(SharedStrings.Nextel);
                        comboBox.Items.Add(SharedStrings.RogersWireless);
                        comboBox.Items.Add(SharedStrings.Sprint);
                        comboBox.Items.Add(SharedStrings.TMobile);
                        comboBox.Items.Add(SharedStrings.Verizon);
                        comboBox.Items.Add(SharedStrings.VirginMobile);
                        comboBox.Items.Add(SharedStrings.Other);
                    }
                    break;

                default :
                    break;
            }
        }

        public static bool CheckUpgrade ()
        {
            ViewTypes vt = ViewTypes.NONE;

            // Only the part before the first dot is compared: stored "2.1" against current "2.3"
            // shows nothing, while "1.9" against "2.0" shows the terms page. Because of the else,
            // the carrier check runs only when the versions are equal.
            if (ExpressSettings.TermsVersion != Constants.CurrentVersion)
            {
                string[] terms = ExpressSettings.TermsVersion.Split('.');
                string[] current = Constants.CurrentVersion.Split('.');

                if (terms[0] != current[0])
                    vt = ViewTypes.TermsAndConditions;
            }
            else if ((ExpressSettings.CarrierID == string.Empty) && !ExpressSettings.IsWiFiAccount)
            {
                vt = ViewTypes.Carrier;
            }

            // True means the caller may go on: no page was needed, the user pressed OK, or showing
            // the form threw, which is logged and leaves true. Exit gives false.
            bool retVal = true;

            if (vt != ViewTypes.NONE)
            {
                try
                {
                    UpgradeForm termsForm = new UpgradeForm(vt);
                    retVal = (termsForm.ShowDialog() == DialogResult.OK);
                }
                catch (Exception ex)
                {
                    Logger.global.log(Level.SEVERE, "{0}", ex.Message);
                }
            }

            return retVal;
        }

        private void menuOK_Click(object sender, EventArgs e)
        {
            // Account conversion runs only for on-demand loading, only from the terms page, and
            // before the dialog closes.
            if (ExpressSettings.LoadOndemand && this.ViewType == ViewTypes.TermsAndConditions)
            {
                Cursor.Current = Cursors.WaitCursor;

                // conversion process
                RalleNix.Server.AccountConversion ac = new RalleNix.Server.AccountConversion();
                ac.Process(false);
            }

            // Setting DialogResult on the modal form starts closing, and UpgradeForm_Closing
            // decides whether it really closes.
            this.DialogResult = DialogResult.OK;
        }

        private void menuItemExit_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        void rcTermsAndConditions_CustomFormButtonClicked(object sender, CustomFormEventArgs e)
        {
            Miscellaneous.Utility.ShowEULA();
        }

        private void TermsConditionsForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so keys reach this handler first. Arrow keys move
            // within the active page and then also go to HandleKey; Return runs Action instead and
            // skips HandleKey.
            if (e.KeyCode == Keys.Up)
                ActiveControl.MoveUp();
            
            if (e.KeyCode == Keys.Down)
                ActiveControl.MoveDown();

            if (e.KeyCode == Keys.Left)
                ActiveControl.MoveLeft(false);
                
            if (e.KeyCode == Keys.Right)
                ActiveControl.MoveRight(false);

            if (e.KeyCode == Keys.Return)
            {
                ActiveControl.Action();
                return;
            }

            ActiveControl.HandleKey(e);
        }

        private void UpgradeForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                if ((this.ViewType == ViewTypes.TermsAndConditions))
                {
                    // The terms are saved before the carrier check, so they stay accepted even if
                    // the user later leaves the carrier page with Exit.
                    ExpressSettings.TermsVersion = Constants.CurrentVersion;
                    ExpressSettings.SaveToCache();

                    if (!ExpressSettings.IsWiFiAccount && ExpressSettings.CarrierID == string.Empty)
                    {
                        // Cancelling keeps the dialog open and reuses it for the carrier page; the
                        // next OK arrives here again with ViewType Carrier.
                        e.Cancel = true;
                        SetViewType(ViewTypes.Carrier);
                    }
                }
                else if (this.ViewType == ViewTypes.Carrier)
                {
                    // Ends any open edit in rcCarrier before rfCarrier's value is checked.
                    this.rcCarrier.EndEditMode();

                    if (rfCarrier.StrFieldValue == string.Empty)
                    {
                        MessageBox.Show(SharedStrings.CarrierRequiredMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                        // The close is cancelled, so the user stays on the carrier page until a
                        // carrier is picked or Exit is used.
                        e.Cancel = true;
                    }
                    else
                    {
                        ExpressSettings.ConvertCarrierToID(rfCarrier.StrFieldValue);
                        ExpressSettings.SaveToCache();
                    }
                }
            }
        }
    }
}
