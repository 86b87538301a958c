/*
 * Builds a settings screen from NewsSettings.Instance: a static heading, one check box per
 * category, then a story-count combo and a story-type combo. The combos start with only their
 * current text and index; their choice lists are filled each time one opens for editing. The Done
 * and Cancel menus only set DialogResult, and the Closing handler ends any open edit before it
 * applies the fields on OK. With KeyPreview on, the form's KeyDown handler passes arrow keys and
 * Enter to the active control.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Miscellaneous;
using News.Data;

namespace News.Forms
{
    /// <summary>
    /// Edits NewsSettings: the categories shown, the stories per category, summary or full text.
    /// Done writes the changes back and marks the settings dirty; Cancel leaves them untouched.
    /// </summary>
    public class NewsSettingsForm : BaseForm
    {
        /// <summary>
        /// The story counts NewsSettings accepts, in list order.
        /// </summary>
        private static readonly int[] StoryCounts = new int[] { 3, 5, 10 };

        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private MenuItem menuDone;
        private MenuItem menuCancel;
        private TitleBar titleBar1;
        private RenderedControl rcForm;

        /// <summary>
        /// One check box per category, in NewsSettings order; the field name is the CategoryID.
        /// </summary>
        private List<RenderedCheckBox> rfCategories = new List<RenderedCheckBox>();
        private RenderedComboBox rfNumStories;
        private RenderedComboBox rfStoryType;

        public NewsSettingsForm()
        {
            InitializeComponent();
            LocalizeForm();

            NewsSettings settings = NewsSettings.Instance;
            rcForm.CacheEnabled = false;
            rcForm.AddStatic(Strings.Categories, true, Color.Blue);
            foreach (CategoryItem item in settings.GetAllItems())
            {
                // The initial value is 1 for a visible category and 0 for a hidden one;
                // ApplyChanges reads it back with IsChecked.
                RenderedCheckBox rfCategory = new RenderedCheckBox(item.CategoryID, item.CategoryTitle, RenderedButton.ButtonAlignment.Left, item.Visible ? 1 : 0);
                rfCategories.Add(rfCategory);
                rcForm.AddButton(rfCategory);
            }
            rcForm.AddHalfLine();

            // The shown text is the count itself and the index is its place in StoryCounts, so 5
            // gives index 1 and 10 gives 2, while a count such as 7 still shows "7" but gets index
            // -1.
            rfNumStories = new RenderedComboBox("numstories", settings.NumStories.ToString(), Array.IndexOf(StoryCounts, settings.NumStories), Strings.StoriesPerCategory + ":");
            // Index 0 means summary and 1 full text, the same order in which the choices are added
            // when the combo opens.
            rfStoryType = new RenderedComboBox("storytype", settings.SummaryOnly ? Strings.Summary : Strings.FullText, settings.SummaryOnly ? 0 : 1, Strings.StoryType + ":");
            rcForm.AddField(rfNumStories);
            rcForm.AddField(rfStoryType);

            rcForm.CustomFormActivateItem += new CustomFormActivateItem(rcForm_CustomFormActivateItem);
            rcForm.LocalizeControl();

            // The title bar is one tall-font line high plus 2 scaled pixels.
            titleBar1.Height = Constants.FontTallHeight + Configuration.ScaleY(2);
            InitializeTitleBarCommandBar(null, Strings.NewsSettings);

            // The key handler sends arrows and Enter to ActiveControl, so the rendered form has to
            // be active from the start.
            ActiveControl = rcForm;
        }

        private void LocalizeForm()
        {
            titleBar1.Title = Strings.NewsSettings;
            menuDone.Text = SharedStrings.Done;
            menuCancel.Text = SharedStrings.Cancel;
        }

        /// <summary>
        /// Fills a combo's choices when it opens for editing.
        /// </summary>
        private void rcForm_CustomFormActivateItem(object sender, CustomFormEventArgs e)
        {
            ExpressComboBox erc = e.EditableControl as ExpressComboBox;
            if (erc == null)
                return;

            switch (e.Item.Name)
            {
                case "numstories":
                    // Adding the choices in StoryCounts order keeps the combo index equal to the
                    // StoryCounts index that ApplyChanges reads: picking "10" gives index 2, which
                    // becomes 10.
                    foreach (int count in StoryCounts)
                        erc.Items.Add(count.ToString());
                    erc.SelectedIndex = rfNumStories.IntFieldValue;
                    break;
                case "storytype":
                    // Summary must come first, because ApplyChanges treats index 0 as summary
                    // only.
                    erc.Items.Add(Strings.Summary);
                    erc.Items.Add(Strings.FullText);
                    erc.SelectedIndex = rfStoryType.IntFieldValue;
                    break;
            }
        }

        /// <summary>
        /// Writes the fields back into NewsSettings. A story count NewsSettings got from elsewhere
        /// and not in the list (index -1) is kept until another count is chosen.
        /// </summary>
        private void ApplyChanges()
        {
            NewsSettings settings = NewsSettings.Instance;
            foreach (RenderedCheckBox rfCategory in rfCategories)
            {
                // A check box whose category is no longer in NewsSettings finds nothing and is
                // skipped.
                CategoryItem item = settings.GetCategory(rfCategory.Name);
                if (item != null)
                    item.Visible = rfCategory.IsChecked();
            }

            if (rfNumStories.IntFieldValue >= 0 && rfNumStories.IntFieldValue < StoryCounts.Length)
                settings.NumStories = StoryCounts[rfNumStories.IntFieldValue];
            // Any index other than 0 means full text.
            settings.SummaryOnly = rfStoryType.IntFieldValue == 0;

            // This is called on every OK, whether or not a value changed.
            settings.SetDirty();
        }

        private void menuDone_Click(object sender, EventArgs e)
        {
            // When the form is shown as a dialog, setting DialogResult closes it and raises
            // Closing, where the fields are applied.
            DialogResult = DialogResult.OK;
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        public override void CloseEx()
        {
            // Closing by this route always counts as Cancel, so no change is written.
            DialogResult = DialogResult.Cancel;
            base.CloseEx();
        }

        private void NewsSettingsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Ends an open combo first, so its choice is in the field.
            rcForm.EndEditMode();
            // On Cancel the controls are dropped and NewsSettings keeps its old values.
            if (DialogResult == DialogResult.OK)
                ApplyChanges();
        }

        private void NewsSettingsForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Each key is checked on its own; KeyPreview lets the form see the key before the
            // rendered control does.
            if (e.KeyCode == Keys.Up) ActiveControl.MoveUp();
            if (e.KeyCode == Keys.Down) ActiveControl.MoveDown();
            if (e.KeyCode == Keys.Left) ActiveControl.MoveLeft(false);
            if (e.KeyCode == Keys.Right) ActiveControl.MoveRight(false);
            if (e.KeyCode == Keys.Enter) ActiveControl.Action();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuDone = new System.Windows.Forms.MenuItem();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.rcForm = new RalleNix.Controls.DataEntry.RenderedControl();
            this.titleBar1 = new RalleNix.Controls.TitleBar();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuDone);
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            // 
            // menuDone
            // 
            this.menuDone.Click += new System.EventHandler(this.menuDone_Click);
            // 
            // menuCancel
            // 
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // rcForm
            // 
            this.rcForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcForm.Location = new System.Drawing.Point(0, 24);
            this.rcForm.Name = "rcForm";
            this.rcForm.Size = new System.Drawing.Size(240, 270);
            this.rcForm.TabIndex = 1;
            // 
            // titleBar1
            // 
            this.titleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleBar1.Location = new System.Drawing.Point(0, 0);
            this.titleBar1.Name = "titleBar1";
            this.titleBar1.Size = new System.Drawing.Size(240, 24);
            this.titleBar1.TabIndex = 0;
            // 
            // NewsSettingsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.rcForm);
            this.Controls.Add(this.titleBar1);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "NewsSettingsForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.NewsSettingsForm_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NewsSettingsForm_KeyDown);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
