/*
 * Declares the form's four main menus and wires their items to the click handlers in the other
 * half of MainForm. Several handlers serve items in more than one menu, such as Back, Update and
 * DraroDor. It also sets the form's size, key preview and lifecycle events.
 */
namespace News.Forms
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// SetViewType shows mainMenuNews in Entry, mainMenuStoryList in Category, mainMenuStory in
        /// Story and mainMenuVideo in Video.
        /// </summary>
        private System.Windows.Forms.MainMenu mainMenuNews;
        private System.Windows.Forms.MenuItem menuUpdate;
        private System.Windows.Forms.MenuItem menuMainDraroDor;
        private System.Windows.Forms.MenuItem menuNewsSettings;
        /// <summary>
        /// menuItem2, menuItem4, menuItem6, menuItem9, menuItem10, menuItem18 and menuItem20 are
        /// separators captioned "-".
        /// </summary>
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuMarkAllRead;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuDraroDor;
        private System.Windows.Forms.MenuItem menuExpressSettings;
        private System.Windows.Forms.MenuItem menuAbout;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MainMenu mainMenuStory;
        private System.Windows.Forms.MenuItem menuBack;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuNewsImage;
        private System.Windows.Forms.MenuItem menuEMailStory;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuDraroDor2;
        private System.Windows.Forms.MenuItem menuFullStory;
        private System.Windows.Forms.MainMenu mainMenuStoryList;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem menuExpressSettings1;
        private System.Windows.Forms.MenuItem menuAbout1;
        private System.Windows.Forms.MenuItem menuItem14;
        /// <summary>
        /// Its items keep literal designer captions, since LocalizeForm does not cover them.
        /// </summary>
        private System.Windows.Forms.MainMenu mainMenuVideo;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem menuItemFullScreen;
        private System.Windows.Forms.MenuItem menuItemShowControls;
        private System.Windows.Forms.MenuItem menuItem20;
        private System.Windows.Forms.MenuItem menuItemPauseResume;
        private System.Windows.Forms.MenuItem menuItemStop;
        private System.Windows.Forms.MenuItem menuItem18;
        private System.Windows.Forms.MenuItem menuItem22;
        private System.Windows.Forms.MenuItem menuItem25;
        private System.Windows.Forms.MenuItem menuItem23;
        private System.Windows.Forms.MenuItem menuItem24;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so here only base.Dispose does work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenuNews = new System.Windows.Forms.MainMenu();
            this.menuUpdate = new System.Windows.Forms.MenuItem();
            this.menuMainDraroDor = new System.Windows.Forms.MenuItem();
            this.menuNewsSettings = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuMarkAllRead = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuDraroDor = new System.Windows.Forms.MenuItem();
            this.menuExpressSettings = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.mainMenuStory = new System.Windows.Forms.MainMenu();
            this.menuBack = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuFullStory = new System.Windows.Forms.MenuItem();
            this.menuNewsImage = new System.Windows.Forms.MenuItem();
            this.menuEMailStory = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuDraroDor2 = new System.Windows.Forms.MenuItem();
            this.mainMenuStoryList = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuExpressSettings1 = new System.Windows.Forms.MenuItem();
            this.menuAbout1 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.mainMenuVideo = new System.Windows.Forms.MainMenu();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItemPauseResume = new System.Windows.Forms.MenuItem();
            this.menuItemStop = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItemFullScreen = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItemShowControls = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.menuItem24 = new System.Windows.Forms.MenuItem();
            this.menuItem25 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenuNews
            // 
            this.mainMenuNews.MenuItems.Add(this.menuUpdate);
            this.mainMenuNews.MenuItems.Add(this.menuMainDraroDor);
            // 
            // menuUpdate
            // 
            this.menuUpdate.Text = "";
            this.menuUpdate.Click += new System.EventHandler(this.menuUpdate_Click);
            // 
            // menuMainDraroDor
            // 
            this.menuMainDraroDor.MenuItems.Add(this.menuNewsSettings);
            this.menuMainDraroDor.MenuItems.Add(this.menuItem2);
            this.menuMainDraroDor.MenuItems.Add(this.menuMarkAllRead);
            this.menuMainDraroDor.MenuItems.Add(this.menuItem4);
            this.menuMainDraroDor.MenuItems.Add(this.menuDraroDor);
            this.menuMainDraroDor.MenuItems.Add(this.menuExpressSettings);
            this.menuMainDraroDor.MenuItems.Add(this.menuAbout);
            this.menuMainDraroDor.MenuItems.Add(this.menuHelp);
            this.menuMainDraroDor.Text = "";
            // 
            // menuNewsSettings
            // 
            this.menuNewsSettings.Text = "";
            this.menuNewsSettings.Click += new System.EventHandler(this.menuNewsSettings_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "-";
            // 
            // menuMarkAllRead
            // 
            this.menuMarkAllRead.Text = "";
            this.menuMarkAllRead.Click += new System.EventHandler(this.menuMarkAllRead_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // menuDraroDor
            // 
            this.menuDraroDor.Text = "";
            this.menuDraroDor.Click += new System.EventHandler(this.menuDraroDor_Click);
            // 
            // menuExpressSettings
            // 
            this.menuExpressSettings.Text = "";
            this.menuExpressSettings.Click += new System.EventHandler(this.menuExpressSettings_Click);
            // 
            // menuAbout
            // 
            this.menuAbout.Text = "";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.Text = "";
            this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
            // 
            // mainMenuStory
            // 
            this.mainMenuStory.MenuItems.Add(this.menuBack);
            this.mainMenuStory.MenuItems.Add(this.menuItem7);
            // 
            // menuBack
            // 
            this.menuBack.Text = "";
            this.menuBack.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.MenuItems.Add(this.menuFullStory);
            this.menuItem7.MenuItems.Add(this.menuNewsImage);
            this.menuItem7.MenuItems.Add(this.menuEMailStory);
            this.menuItem7.MenuItems.Add(this.menuItem9);
            this.menuItem7.MenuItems.Add(this.menuDraroDor2);
            this.menuItem7.Text = "";
            // 
            // menuFullStory
            // 
            this.menuFullStory.Text = "";
            this.menuFullStory.Click += new System.EventHandler(this.menuFullStory_Click);
            // 
            // menuNewsImage
            // 
            this.menuNewsImage.Text = "";
            this.menuNewsImage.Click += new System.EventHandler(this.menuNewsImage_Click);
            // 
            // menuEMailStory
            // 
            this.menuEMailStory.Text = "";
            this.menuEMailStory.Click += new System.EventHandler(this.menuEMailStory_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Text = "-";
            // 
            // menuDraroDor2
            // 
            this.menuDraroDor2.Text = "";
            this.menuDraroDor2.Click += new System.EventHandler(this.menuDraroDor_Click);
            // 
            // mainMenuStoryList
            // 
            this.mainMenuStoryList.MenuItems.Add(this.menuItem1);
            this.mainMenuStoryList.MenuItems.Add(this.menuItem3);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "";
            this.menuItem1.Click += new System.EventHandler(this.menuUpdate_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.MenuItems.Add(this.menuItem15);
            this.menuItem3.MenuItems.Add(this.menuItem5);
            this.menuItem3.MenuItems.Add(this.menuItem6);
            this.menuItem3.MenuItems.Add(this.menuItem8);
            this.menuItem3.MenuItems.Add(this.menuItem10);
            this.menuItem3.MenuItems.Add(this.menuItem11);
            this.menuItem3.MenuItems.Add(this.menuExpressSettings1);
            this.menuItem3.MenuItems.Add(this.menuAbout1);
            this.menuItem3.MenuItems.Add(this.menuItem14);
            this.menuItem3.Text = "";
            // 
            // menuItem15
            // 
            this.menuItem15.Text = "";
            this.menuItem15.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "";
            this.menuItem5.Click += new System.EventHandler(this.menuNewsSettings_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "";
            this.menuItem8.Click += new System.EventHandler(this.menuMarkAllRead_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Text = "-";
            // 
            // menuItem11
            // 
            this.menuItem11.Text = "";
            this.menuItem11.Click += new System.EventHandler(this.menuDraroDor_Click);
            // 
            // menuExpressSettings1
            // 
            this.menuExpressSettings1.Text = "";
            this.menuExpressSettings1.Click += new System.EventHandler(this.menuExpressSettings_Click);
            // 
            // menuAbout1
            // 
            this.menuAbout1.Text = "";
            this.menuAbout1.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Text = "";
            this.menuItem14.Click += new System.EventHandler(this.menuHelp_Click);
            // 
            // mainMenuVideo
            // 
            this.mainMenuVideo.MenuItems.Add(this.menuItem12);
            this.mainMenuVideo.MenuItems.Add(this.menuItem13);
            // 
            // menuItem12
            // 
            this.menuItem12.Text = "Back";
            this.menuItem12.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.MenuItems.Add(this.menuItemFullScreen);
            this.menuItem13.MenuItems.Add(this.menuItemShowControls);
            this.menuItem13.MenuItems.Add(this.menuItem20);
            this.menuItem13.MenuItems.Add(this.menuItemPauseResume);
            this.menuItem13.MenuItems.Add(this.menuItemStop);
            this.menuItem13.MenuItems.Add(this.menuItem18);
            this.menuItem13.MenuItems.Add(this.menuItem22);
            this.menuItem13.MenuItems.Add(this.menuItem25);
            this.menuItem13.MenuItems.Add(this.menuItem23);
            this.menuItem13.MenuItems.Add(this.menuItem24);
            this.menuItem13.Text = "Menu";
            // 
            // menuItemPauseResume
            // 
            this.menuItemPauseResume.Text = "Pause";
            this.menuItemPauseResume.Click += new System.EventHandler(this.menuItemPauseResume_Click);
            // 
            // menuItemStop
            // 
            this.menuItemStop.Text = "Stop";
            this.menuItemStop.Click += new System.EventHandler(this.menuItemStop_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.Text = "-";
            // 
            // menuItemFullScreen
            // 
            this.menuItemFullScreen.Text = "Full Screen";
            this.menuItemFullScreen.Click += new System.EventHandler(this.menuItemFullScreen_Click);
            // 
            // menuItem20
            // 
            this.menuItem20.Text = "-";
            // 
            // menuItemShowControls
            // 
            this.menuItemShowControls.Text = "Show Video Controls";
            this.menuItemShowControls.Click += new System.EventHandler(this.menuItemShowControls_Click);
            // 
            // menuItem22
            // 
            this.menuItem22.Text = "DraroDor";
            this.menuItem22.Click += new System.EventHandler(this.menuDraroDor_Click);
            // 
            // menuItem23
            // 
            this.menuItem23.Text = "About Express";
            this.menuItem23.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuItem24
            // 
            this.menuItem24.Text = "Help";
            this.menuItem24.Click += new System.EventHandler(this.menuHelp_Click);
            // 
            // menuItem25
            // 
            this.menuItem25.Text = "Express Settings";
            this.menuItem25.Click += new System.EventHandler(this.menuExpressSettings_Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
