/*
 * Runs the maps and directions screens in one form, with SetViewType showing or hiding child
 * controls so they act as separate screens: address entry for a map, origin and destination entry
 * for a route, a map viewer, a route viewer, and a list for choosing among several matches. A
 * request copies the entry fields into the MapsProxyServer held in ps, adds a
 * ProxyServerProgressControl, and waits for one of three completion handlers, which remove that
 * control and switch view based on what ps then holds. The vType setter pushes the view being left
 * onto CallStack, and MapRouteForm_Closing pops it, so closing a viewer or list acts as Back.
 * While ProxyControl is non-null a request is in flight, and most commands do nothing. Callers
 * enter through MapAddress, MapAll or RouteAddress, which set flags that MapRouteForm_Load reads
 * to choose the first view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using RalleNix;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Handler_Support;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.util.logging;
using Maps.Controls;
using Maps.Data;

namespace Maps.Forms
{
	public class MapRouteForm : BaseForm, IMappingServiceForm
	{
		#region Members

		/// <summary>
		/// Command bar item IDs. CommandBar_CommandBarItemClicked switches on them, and SetViewType
		/// decides which of them each view's bar gets.
		/// </summary>
		private const int CMDBAR_DRARODOR = 1;
		private const int CMDBAR_MAP = 2;
		private const int CMDBAR_ROUTE = 3;
		private const int CMDBAR_RECENT = 4;
		private const int CMDBAR_CLEAR = 5;
		private const int CMDBAR_BACK = 6;
		private const int CMDBAR_ZOOMIN = 7;
		private const int CMDBAR_ZOOMOUT = 8;
		private const int CMDBAR_FULLSCREEN = 9;
		private const int CMDBAR_ORIGIN = 11;
		private const int CMDBAR_DESTINATION = 12;

		protected static Logger logger = RalleNix.util.logging.LogManager.getLogManager().getLogger("Maps");

		/// <summary>
		/// Labels added to every address field's drop-down. The selection handlers compare the
		/// chosen item with these same strings using Equals, so the menu entry and the check always
		/// match.
		/// </summary>
		private string AddressBook = Strings.AddressBookElipsis;
		private string Search = Strings.SearchElipsis;
		/// <summary>
		/// The view on screen. SetViewType writes it last, but the DraroDor and Extras paths assign
		/// it directly just before Close, which bypasses both CallStack and any redraw.
		/// </summary>
		public ViewTypes ViewType = ViewTypes.NONE;
		/// <summary>
		/// Views to go back to. Only the vType setter pushes, and it pushes the view being left.
		/// MapRouteForm_Closing pops one when a viewer or list view is closed, and
		/// MapRouteForm_Load empties it at each showing.
		/// </summary>
		private Stack<ViewTypes> CallStack = new Stack<ViewTypes>();

		/// <summary>
		/// Holds each request's inputs and the last response (map image, route result, multiple
		/// matches). SaveControlValues copies the entry fields into it, and it is saved to and
		/// loaded from its cache.
		/// </summary>
		private MapsProxyServer ps = new MapsProxyServer();

		private IContainer components;
		private MainMenu mainMenu;
		private MenuItem menuItemMap;
		private MenuItem menuItem2;
		private MenuItem menuItemMapDirections;
		private MenuItem menuItem4;
		private MenuItem menuItemMapLastResults;
		private MenuItem menuItemMapLastEnties;
		private MenuItem menuItemMapClearEntries;
		private MenuItem menuItemMapClearHistory;
		private MenuItem menuItem9;
		private MenuItem menuItemMapDraroDor;
		private MenuItem menuItemMapSettings;
		private MenuItem menuItemMapAbout;
		private MenuItem menuItemMapHelp;
		private MainMenu imageMenu;
		private MenuItem menuItemFullScreen;
		private MenuItem menuItem3;
		private MenuItem menuItemBack;
		private MenuItem menuItem1;
		private MenuItem menuItemMoveNorth;
		private MenuItem menuItemMoveSouth;
		private MenuItem menuItemMoveEast;
		private MenuItem menuItemMoveWest;
		private MenuItem menuItem14;
		private MenuItem menuItemZoomin;
		private MenuItem menuItemZoomout;
		private MenuItem menuItem8;
		private MenuItem menuItemDirectionsTo;
		private MenuItem menuItemDirectionsFrom;
		private MenuItem menuItem11;
		private MenuItem menuItemEmailImage;
		private MenuItem menuItem6;
		private MenuItem menuItemDraroDor3;
		private MainMenu rteViewMenu;
		private MenuItem menuItemEmail;
		private MenuItem menuItem5;
		private MenuItem menuItemMapOrigin;
		private MenuItem menuItemMapDest;
		private MenuItem menuItemShare;
		private MenuItem menuItemPurchase;
		private MainMenu mainMenuMultiples;
		private MenuItem menuItemOK;
		private MenuItem menuItemCancel;
		private RalleNix.Controls.RenderedListControl rlMultiples;
		private RalleNix.Controls.RenderedListControl rlAd;
		private RalleNix.Controls.TuxedoCommandBar CommandBar;
		private RalleNix.Controls.VerticalTickerControl AdsBanner;
		private SimpleSelector MapRteSelector;

		private RenderedControl rcMapping;
		private RenderedControl rcDirections;

		private ImageViewerControl ctrlMapControl;
		private MapsRouteViewControl ctrlRouteViewer;

		private RenderedFieldList rfLocation;
		private RenderedField rfCtryField;
		private RenderedFieldList rfOrigin;
		private RenderedFieldList rfDestination;
		private RenderedField rfOrigCtryField;
		private RenderedField rfDestCtryField;

		/// <summary>
		/// Set on the first Activated, after the common service has been told the form is ready.
		/// Closing reports the close to the service only when this is set.
		/// </summary>
		protected bool bChannelReady = false;
		/// <summary>
		/// Launch flags set by MapAddress, RouteAddress and MapAll before ShowDialog.
		/// MapRouteForm_Load tests them in this order, so the first one that is set decides the
		/// opening view.
		/// </summary>
		private bool _MapAddress = false;
		private bool _RouteAddress = false;
		private bool _MapAll = false;

		/// <summary>
		/// Backs rlMultiples. It is filled from ps.Multiples when a request comes back with several
		/// matches, and read by menuItemOK_Click.
		/// </summary>
		private DefaultListHandler rlMultiplesHandler = null;
		private BaseAdHandler adHandler = null;

		/// <summary>
		/// Controls that OnRenderedListPrepareForm can hide to make room for a drop-down. They are
		/// recorded in HiddenControls so that ProcessHiddenControls can show them again.
		/// </summary>
		private enum DisabledControl
		{
			CommandBar = 0,
			AdList = 1,
			Selector = 2
		}

		/// <summary>
		/// Only Maps, Directions, MapViewer, RouteViewer and Multiples have a layout in
		/// SetViewType. DraroDor and Extras mark a close that hands control back to the caller
		/// through ReturnType. NONE is the starting value and also the empty-stack marker in
		/// Closing.
		/// </summary>
		public enum ViewTypes
		{
			Maps = 0,
			Directions = 1,
			MapViewer = 2,
			RouteViewer = 3,
			DraroDor = 4,
			Extras = 5,
			Multiples = 6,
			NONE = 7
		}

		/// <summary>
		/// Parameterless delegate, used so that Invoke can call Instance_AdsRefreshed() on the
		/// form's thread.
		/// </summary>
		private delegate void Task();

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#region InitializeComponent

		/// <summary>
		/// Builds the four main menus and every child control. Menu texts are empty here and filled
		/// in by LocalizeForm. Every child starts hidden and only SetViewType makes it visible, so
		/// a new view control needs a case there and an entry in HideAll.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemMap = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemPurchase = new System.Windows.Forms.MenuItem();
			this.menuItemMapDirections = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemMapLastResults = new System.Windows.Forms.MenuItem();
			this.menuItemMapLastEnties = new System.Windows.Forms.MenuItem();
			this.menuItemMapClearEntries = new System.Windows.Forms.MenuItem();
			this.menuItemMapClearHistory = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItemMapDraroDor = new System.Windows.Forms.MenuItem();
			this.menuItemMapSettings = new System.Windows.Forms.MenuItem();
			this.menuItemMapAbout = new System.Windows.Forms.MenuItem();
			this.menuItemMapHelp = new System.Windows.Forms.MenuItem();
			this.imageMenu = new System.Windows.Forms.MainMenu();
			this.menuItemFullScreen = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemBack = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemMoveNorth = new System.Windows.Forms.MenuItem();
			this.menuItemMoveSouth = new System.Windows.Forms.MenuItem();
			this.menuItemMoveEast = new System.Windows.Forms.MenuItem();
			this.menuItemMoveWest = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItemZoomin = new System.Windows.Forms.MenuItem();
			this.menuItemZoomout = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItemDirectionsTo = new System.Windows.Forms.MenuItem();
			this.menuItemDirectionsFrom = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItemEmailImage = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemDraroDor3 = new System.Windows.Forms.MenuItem();
			this.rteViewMenu = new System.Windows.Forms.MainMenu();
			this.menuItemEmail = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemMapOrigin = new System.Windows.Forms.MenuItem();
			this.menuItemMapDest = new System.Windows.Forms.MenuItem();
			this.menuItemShare = new System.Windows.Forms.MenuItem();
			this.mainMenuMultiples = new System.Windows.Forms.MainMenu();
			this.menuItemOK = new System.Windows.Forms.MenuItem();
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.rlAd = new RalleNix.Controls.RenderedListControl();
			this.rlMultiples = new RalleNix.Controls.RenderedListControl();
			this.CommandBar = new RalleNix.Controls.TuxedoCommandBar();
			this.AdsBanner = new RalleNix.Controls.VerticalTickerControl();
			this.MapRteSelector = new RalleNix.Controls.SimpleSelector();
			this.rcMapping = new RalleNix.Controls.DataEntry.RenderedControl();
			this.rcDirections = new RalleNix.Controls.DataEntry.RenderedControl();
			this.ctrlMapControl = new Maps.Controls.ImageViewerControl();
			this.ctrlRouteViewer = new Maps.Controls.MapsRouteViewControl();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemMap);
			this.mainMenu.MenuItems.Add(this.menuItem2);
			// 
			// menuItemMap
			// 
			this.menuItemMap.Text = "";
			this.menuItemMap.Click += new System.EventHandler(this.menuItemLHK_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuItemPurchase);
			this.menuItem2.MenuItems.Add(this.menuItemMapDirections);
			this.menuItem2.MenuItems.Add(this.menuItem4);
			this.menuItem2.MenuItems.Add(this.menuItemMapLastResults);
			this.menuItem2.MenuItems.Add(this.menuItemMapLastEnties);
			this.menuItem2.MenuItems.Add(this.menuItemMapClearEntries);
			this.menuItem2.MenuItems.Add(this.menuItemMapClearHistory);
			this.menuItem2.MenuItems.Add(this.menuItem9);
			this.menuItem2.MenuItems.Add(this.menuItemMapDraroDor);
			this.menuItem2.MenuItems.Add(this.menuItemMapSettings);
			this.menuItem2.MenuItems.Add(this.menuItemMapAbout);
			this.menuItem2.MenuItems.Add(this.menuItemMapHelp);
			this.menuItem2.Text = "";
			// 
			// menuItemPurchase
			// 
			this.menuItemPurchase.Text = "";
			this.menuItemPurchase.Click += new System.EventHandler(this.menuItemPurchase_Click);
			// 
			// menuItemMapDirections
			// 
			this.menuItemMapDirections.Text = "";
			this.menuItemMapDirections.Click += new System.EventHandler(this.menuItemMapDirections_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "-";
			// 
			// menuItemMapLastResults
			// 
			this.menuItemMapLastResults.Text = "";
			this.menuItemMapLastResults.Click += new System.EventHandler(this.menuItemLastResults_Click);
			// 
			// menuItemMapLastEnties
			// 
			this.menuItemMapLastEnties.Text = "";
			this.menuItemMapLastEnties.Click += new System.EventHandler(this.menuItemLastEntries_Click);
			// 
			// menuItemMapClearEntries
			// 
			this.menuItemMapClearEntries.Text = "";
			this.menuItemMapClearEntries.Click += new System.EventHandler(this.menuItemClearEntries_Click);
			// 
			// menuItemMapClearHistory
			// 
			this.menuItemMapClearHistory.Text = "";
			this.menuItemMapClearHistory.Click += new System.EventHandler(this.menuItemClearHistory_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Text = "-";
			// 
			// menuItemMapDraroDor
			// 
			this.menuItemMapDraroDor.Text = "";
			this.menuItemMapDraroDor.Click += new System.EventHandler(this.menuItemDraroDor_Click);
			// 
			// menuItemMapSettings
			// 
			this.menuItemMapSettings.Text = "";
			this.menuItemMapSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
			// 
			// menuItemMapAbout
			// 
			this.menuItemMapAbout.Text = "";
			this.menuItemMapAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// menuItemMapHelp
			// 
			this.menuItemMapHelp.Text = "";
			this.menuItemMapHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
			// 
			// imageMenu
			// 
			this.imageMenu.MenuItems.Add(this.menuItemFullScreen);
			this.imageMenu.MenuItems.Add(this.menuItem3);
			// 
			// menuItemFullScreen
			// 
			this.menuItemFullScreen.Text = "";
			this.menuItemFullScreen.Click += new System.EventHandler(this.menuItemFullScreen_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.MenuItems.Add(this.menuItemBack);
			this.menuItem3.MenuItems.Add(this.menuItem1);
			this.menuItem3.MenuItems.Add(this.menuItem14);
			this.menuItem3.MenuItems.Add(this.menuItemZoomin);
			this.menuItem3.MenuItems.Add(this.menuItemZoomout);
			this.menuItem3.MenuItems.Add(this.menuItem8);
			this.menuItem3.MenuItems.Add(this.menuItemDirectionsTo);
			this.menuItem3.MenuItems.Add(this.menuItemDirectionsFrom);
			this.menuItem3.MenuItems.Add(this.menuItem11);
			this.menuItem3.MenuItems.Add(this.menuItemEmailImage);
			this.menuItem3.MenuItems.Add(this.menuItem6);
			this.menuItem3.MenuItems.Add(this.menuItemDraroDor3);
			this.menuItem3.Text = "";
			// 
			// menuItemBack
			// 
			this.menuItemBack.Text = "";
			this.menuItemBack.Click += new System.EventHandler(this.menuItemBack_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuItemMoveNorth);
			this.menuItem1.MenuItems.Add(this.menuItemMoveSouth);
			this.menuItem1.MenuItems.Add(this.menuItemMoveEast);
			this.menuItem1.MenuItems.Add(this.menuItemMoveWest);
			this.menuItem1.Text = "";
			// 
			// menuItemMoveNorth
			// 
			this.menuItemMoveNorth.Text = "";
			this.menuItemMoveNorth.Click += new System.EventHandler(this.menuItemMoveNorth_Click);
			// 
			// menuItemMoveSouth
			// 
			this.menuItemMoveSouth.Text = "";
			this.menuItemMoveSouth.Click += new System.EventHandler(this.menuItemMoveSouth_Click);
			// 
			// menuItemMoveEast
			// 
			this.menuItemMoveEast.Text = "";
			this.menuItemMoveEast.Click += new System.EventHandler(this.menuItemMoveEast_Click);
			// 
			// menuItemMoveWest
			// 
			this.menuItemMoveWest.Text = "";
			this.menuItemMoveWest.Click += new System.EventHandler(this.menuItemMoveWest_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Text = "-";
			// 
			// menuItemZoomin
			// 
			this.menuItemZoomin.Text = "";
			this.menuItemZoomin.Click += new System.EventHandler(this.menuItemZoomin_Click);
			// 
			// menuItemZoomout
			// 
			this.menuItemZoomout.Text = "";
			this.menuItemZoomout.Click += new System.EventHandler(this.menuItemZoomout_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "-";
			// 
			// menuItemDirectionsTo
			// 
			this.menuItemDirectionsTo.Text = "";
			this.menuItemDirectionsTo.Click += new System.EventHandler(this.menuItemDirectionsTo_Click);
			// 
			// menuItemDirectionsFrom
			// 
			this.menuItemDirectionsFrom.Text = "";
			this.menuItemDirectionsFrom.Click += new System.EventHandler(this.menuItemDirectionsFrom_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Text = "-";
			// 
			// menuItemEmailImage
			// 
			this.menuItemEmailImage.Text = "";
			this.menuItemEmailImage.Click += new System.EventHandler(this.menuItemEmailImage_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// menuItemDraroDor3
			// 
			this.menuItemDraroDor3.Text = "";
			this.menuItemDraroDor3.Click += new System.EventHandler(this.menuItemDraroDor_Click);
			// 
			// rteViewMenu
			// 
			this.rteViewMenu.MenuItems.Add(this.menuItemEmail);
			this.rteViewMenu.MenuItems.Add(this.menuItem5);
			// 
			// menuItemEmail
			// 
			this.menuItemEmail.Text = "";
			this.menuItemEmail.Click += new System.EventHandler(this.menuItemEmailRoute_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.MenuItems.Add(this.menuItemMapOrigin);
			this.menuItem5.MenuItems.Add(this.menuItemMapDest);
			this.menuItem5.MenuItems.Add(this.menuItemShare);
			this.menuItem5.Text = "";
			// 
			// menuItemMapOrigin
			// 
			this.menuItemMapOrigin.Text = "";
			this.menuItemMapOrigin.Click += new System.EventHandler(this.menuItemMapOrigin_Click);
			// 
			// menuItemMapDest
			// 
			this.menuItemMapDest.Text = "";
			this.menuItemMapDest.Click += new System.EventHandler(this.menuItemMapDest_Click);
			// 
			// menuItemShare
			// 
			this.menuItemShare.Text = "";
			this.menuItemShare.Click += new System.EventHandler(this.menuShare_Click);
			// 
			// mainMenuMultiples
			// 
			this.mainMenuMultiples.MenuItems.Add(this.menuItemOK);
			this.mainMenuMultiples.MenuItems.Add(this.menuItemCancel);
			// 
			// menuItemOK
			// 
			this.menuItemOK.Text = "OK";
			this.menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);
			// 
			// menuItemCancel
			// 
			this.menuItemCancel.Text = "Cancel";
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
			// 
			// rlAd
			// 
			this.rlAd.Dock = System.Windows.Forms.DockStyle.Top;
			this.rlAd.Location = new System.Drawing.Point(0, 150);
			this.rlAd.Name = "rlAd";
			this.rlAd.Size = new System.Drawing.Size(227, 150);
			this.rlAd.TabIndex = 13;
			this.rlAd.Visible = false;
			// 
			// rlMultiples
			// 
			this.rlMultiples.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rlMultiples.Location = new System.Drawing.Point(0, 323);
			this.rlMultiples.Name = "rlMultiples";
			this.rlMultiples.Size = new System.Drawing.Size(227, 0);
			this.rlMultiples.TabIndex = 14;
			this.rlMultiples.Visible = false;
			// 
			// CommandBar
			// 
			this.CommandBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.CommandBar.Location = new System.Drawing.Point(0, 323);
			this.CommandBar.Name = "CommandBar";
			this.CommandBar.Size = new System.Drawing.Size(227, 200);
			this.CommandBar.TabIndex = 4;
			this.CommandBar.Visible = false;
			// 
			// AdsBanner
			// 
			this.AdsBanner.Dock = System.Windows.Forms.DockStyle.Top;
			this.AdsBanner.Location = new System.Drawing.Point(0, 0);
			this.AdsBanner.Name = "AdsBanner";
			this.AdsBanner.Size = new System.Drawing.Size(227, 150);
			this.AdsBanner.TabIndex = 7;
			this.AdsBanner.Visible = false;
			// 
			// MapRteSelector
			// 
			this.MapRteSelector.Dock = System.Windows.Forms.DockStyle.Top;
			this.MapRteSelector.Location = new System.Drawing.Point(0, 300);
			this.MapRteSelector.Name = "MapRteSelector";
			this.MapRteSelector.Size = new System.Drawing.Size(227, 23);
			this.MapRteSelector.TabIndex = 8;
			this.MapRteSelector.Visible = false;
			// 
			// rcMapping
			// 
			this.rcMapping.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rcMapping.Location = new System.Drawing.Point(0, 323);
			this.rcMapping.Name = "rcMapping";
			this.rcMapping.Size = new System.Drawing.Size(227, 0);
			this.rcMapping.TabIndex = 9;
			this.rcMapping.Visible = false;
			// 
			// rcDirections
			// 
			this.rcDirections.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rcDirections.Location = new System.Drawing.Point(0, 323);
			this.rcDirections.Name = "rcDirections";
			this.rcDirections.Size = new System.Drawing.Size(227, 0);
			this.rcDirections.TabIndex = 10;
			this.rcDirections.Visible = false;
			// 
			// ctrlMapControl
			// 
			this.ctrlMapControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctrlMapControl.Location = new System.Drawing.Point(0, 323);
			this.ctrlMapControl.Name = "ctrlMapControl";
			this.ctrlMapControl.Size = new System.Drawing.Size(227, 0);
			this.ctrlMapControl.TabIndex = 11;
			this.ctrlMapControl.Visible = false;
			// 
			// ctrlRouteViewer
			// 
			this.ctrlRouteViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctrlRouteViewer.Location = new System.Drawing.Point(0, 323);
			this.ctrlRouteViewer.Name = "ctrlRouteViewer";
			this.ctrlRouteViewer.Size = new System.Drawing.Size(227, 0);
			this.ctrlRouteViewer.TabIndex = 12;
			this.ctrlRouteViewer.Visible = false;
			// 
			// MapRouteForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.rlMultiples);
			this.Controls.Add(this.ctrlMapControl);
			this.Controls.Add(this.rcDirections);
			this.Controls.Add(this.rcMapping);
			this.Controls.Add(this.ctrlRouteViewer);
			this.Controls.Add(this.MapRteSelector);
			this.Controls.Add(this.rlAd);
			this.Controls.Add(this.AdsBanner);
			this.Controls.Add(this.CommandBar);
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimizeBox = false;
			this.Name = "MapRouteForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.MapRouteForm_Activated);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MapRouteForm_KeyDown);
			this.Load += new System.EventHandler(this.MapRouteForm_Load);
			this.Deactivate += new System.EventHandler(this.MapRouteForm_Deactivate);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MapRouteForm_Closing);
			this.ResumeLayout(false);
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// A different value pushes the current view before switching; the same value only redraws.
		/// Example: on Maps, vType = MapViewer pushes Maps; closing from MapViewer then pops Maps
		/// and shows it again.
		/// </summary>
		public ViewTypes vType
		{
			set
			{
				if (ViewType != value)
					CallStack.Push(ViewType);

				SetViewType(value);
			}
		}

		/// <summary>
		/// Only DraroDor and Extras are reported; every other view returns None.
		/// </summary>
		public override BaseForm.CommonViewType ReturnType
		{
			get
			{
				CommonViewType sta = CommonViewType.None;

				switch (ViewType)
				{
					case ViewTypes.DraroDor:
						sta = CommonViewType.DraroDor;
						break;
					case ViewTypes.Extras:
						sta = CommonViewType.Extras;
						break;
				}

				return sta;
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Wires the form once. It sets up the menus, the ad ticker, the tab selector, the match
		/// list and the ad list. It then builds two entry panels, rcMapping with one location and
		/// rcDirections with origin and destination, each paired with a country combo, and finally
		/// the command bar.
		/// </summary>
		public MapRouteForm()
		{
			InitializeComponent();

			LocalizeForm();

			HelpURL = "search.htm";

			Utility.ManagePurchaseMenuItem(menuItemPurchase, "MAPS");

			AdsBanner.EventTickerClicked += new EventTickerClicked(AdsBanner_EventTickerClicked);
			AdsBanner.EventTickerChanged += new EventTickerChanged(AdsBanner_EventTickerChanged);
			AdsBanner.Size = new Size(240, VerticalTickerControl.TickerHeight);

			MapRteSelector.SupportSimpleSelector = new TypeASimpleSelectorHandler();
			MapRteSelector.SelectorItemSelected += new SelectorItemSelected(MapRteSelector_SelectorItemSelected);
			MapRteSelector.Height = Configuration.ScaleY(MapRteSelector.Height);

			// Index 0 is Mapping and index 1 is Directions. MapRteSelector_SelectorItemSelected
			// and OnRenderedListPrepareForm both rely on this order.
			MapRteSelector.AddItem(Strings.Mapping);
			MapRteSelector.AddItem(Strings.Directions);

			rlMultiplesHandler = new DefaultListHandler();
			rlMultiplesHandler.ItemSize = Constants.FontNormalHeight;
			rlMultiples.SupportRenderedListHandler = rlMultiplesHandler;
			rlMultiples.ListItemSelected += new ListItemSelected(rlMultiples_ListItemSelected);

			// rlAd is sized to the height the ad handler reports, and Instance_AdsRefreshed
			// repeats this when a new ad arrives.
			adHandler = new BaseAdHandler(AdvertisingCache.GetNextMapsAd());
			rlAd.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			rlAd.SupportRenderedListHandler = adHandler;
			rlAd.Height = adHandler.GetTotalHeight();

			RenderedStatic rs;
			StringFormat fmt;

			fmt = new StringFormat();
			fmt.Alignment = StringAlignment.Near;
			fmt.LineAlignment = StringAlignment.Near;

			// Mapping fields
			if (Configuration.SupportsPortraitOrientation)
			{
				// With portrait support the caption is a separate static line above the field;
				// otherwise it is the field's own label. Origin and destination below follow the
				// same pattern.
				rfLocation = new RenderedFieldList("maphistory", String.Empty, 0, String.Empty);
				rs = new RenderedStatic(Strings.Location + ":", fmt, true, Color.Black);
				rcMapping.AddStatic(rs);
			}
			else
			{
				rfLocation = new RenderedFieldList("maphistory", String.Empty, 0, Strings.Location + ":");
			}

			rcMapping.AddField(rfLocation);

			// The names "map_ctry", "rte_orig_ctry" and "rte_dest_ctry" are what
			// OnCustomFormActivateItem matches to fill each combo when it opens.
			rfCtryField = new RenderedComboBox("map_ctry", String.Empty, -1, "");
			rcMapping.AddField(rfCtryField);

			if (Configuration.IsPortraitScreen)
			{
				rcMapping.AddBlankLine();
			}

			fmt = new StringFormat();
			fmt.Alignment = StringAlignment.Center;
			fmt.LineAlignment = StringAlignment.Center;

			// These five static lines are created once and added to both panels, so rcMapping and
			// rcDirections hold the same objects.
			RenderedStatic rsLine1 = new RenderedStatic(Strings.SampleStatic1, fmt, true, Color.Blue);
			RenderedStatic rsLine2 = new RenderedStatic(Strings.SampleStatic2, fmt, true, Color.Blue);
			RenderedStatic rsLine3 = new RenderedStatic(Strings.SampleStatic3, fmt, true, Color.Blue);
			RenderedStatic rsLine4 = new RenderedStatic(Strings.SampleStatic4, fmt, true, Color.Blue);
			RenderedStatic rsLine5 = new RenderedStatic(Strings.SampleStatic5, fmt, true, Color.Blue);

			rcMapping.AddStatic(rsLine1);
			rcMapping.AddStatic(rsLine2);
			rcMapping.AddStatic(rsLine3);
			rcMapping.AddStatic(rsLine4);
			rcMapping.AddStatic(rsLine5);

			if (Screen.PrimaryScreen.Bounds.Height <= 240)
			{
				RenderedField rf = new RenderedField("readonly0", String.Empty, -1, String.Empty);
				rcMapping.AddField(rf);
				rf.ReadOnly = true;
			}

			// Both panels share the activate and focus handlers. The activate handler tells fields
			// apart by their name, not by the sender.
			rcMapping.CustomFormActivateItem += new CustomFormActivateItem(OnCustomFormActivateItem);
			rcMapping.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);

			// PrepareForm runs before a drop-down is shown, so OnRenderedListPrepareForm can hide
			// other controls first. The selection handler then restores them.
			rfLocation.RenderedListItemSelected += new RenderedListItemSelected(rfLocation_RenderedListItemSelected);
			rfLocation.RenderedListPrepareForm += new RenderedListPrepareForm(OnRenderedListPrepareForm);
			rfLocation.AddMenuItem(AddressBook);
			rfLocation.AddMenuItem(Search);

			fmt = new StringFormat();
			fmt.Alignment = StringAlignment.Near;
			fmt.LineAlignment = StringAlignment.Near;

			rfOrigCtryField = new RenderedComboBox("rte_orig_ctry", String.Empty, -1, "");
			rfDestCtryField = new RenderedComboBox("rte_dest_ctry", String.Empty, -1, "");

			if (Configuration.SupportsPortraitOrientation)
			{
				rfOrigin = new RenderedFieldList("maphistory", String.Empty, 0, String.Empty);
				rs = new RenderedStatic(Strings.Origin + ":", fmt, true, Color.Black);
				rcDirections.AddStatic(rs);
			}
			else
			{
				rfOrigin = new RenderedFieldList("maphistory", String.Empty, 0, Strings.Origin + ":");
			}

			rcDirections.AddField(rfOrigin);
			rcDirections.AddField(rfOrigCtryField);
			rcDirections.AddHalfLine();

			if (Configuration.SupportsPortraitOrientation)
			{
				rfDestination = new RenderedFieldList("maphistory", String.Empty, 0, String.Empty);
				rs = new RenderedStatic(Strings.Destination + ":", fmt, true, Color.Black);
				rcDirections.AddStatic(rs);
			}
			else
			{
				rfDestination = new RenderedFieldList("maphistory", String.Empty, 0, Strings.Destination + ":");
			}

			rcDirections.AddField(rfDestination);
			rcDirections.AddField(rfDestCtryField);

			if (Configuration.IsPortraitScreen)
			{
				rcDirections.AddHalfLine();
			}

			fmt = new StringFormat();
			fmt.Alignment = StringAlignment.Center;
			fmt.LineAlignment = StringAlignment.Center;

			rcDirections.AddStatic(rsLine1);
			rcDirections.AddStatic(rsLine2);
			rcDirections.AddStatic(rsLine3);
			rcDirections.AddStatic(rsLine4);
			rcDirections.AddStatic(rsLine5);

			if (Screen.PrimaryScreen.Bounds.Height <= 240)
			{
				RenderedField rf = new RenderedField("readonly1", String.Empty, -1, String.Empty);
				rcDirections.AddField(rf);
				rf.ReadOnly = true;
			}

			rcDirections.CustomFormActivateItem += new CustomFormActivateItem(OnCustomFormActivateItem);
			rcDirections.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);

			rfOrigin.RenderedListItemSelected += new RenderedListItemSelected(rfOrigin_RenderedListItemSelected);
			rfOrigin.RenderedListPrepareForm += new RenderedListPrepareForm(OnRenderedListPrepareForm);
			rfOrigin.AddMenuItem(AddressBook);
			rfOrigin.AddMenuItem(Search);

			rfDestination.RenderedListItemSelected += new RenderedListItemSelected(rfDestination_RenderedListItemSelected);
			rfDestination.RenderedListPrepareForm += new RenderedListPrepareForm(OnRenderedListPrepareForm);
			rfDestination.AddMenuItem(AddressBook);
			rfDestination.AddMenuItem(Search);

			CommandBar.CommandBarItemClicked += new CommandBarItemClicked(CommandBar_CommandBarItemClicked);

			this.InitializeTitleBarCommandBar(this.CommandBar, Strings.ExpressMaps);
		}

		#endregion

		#region private void LocalizeForm()

		/// <summary>
		/// Sets every menu caption from the current locale, from the constructor and again on
		/// LocaleChanged. SetViewType relabels menuItemMap and menuItemMapDirections in Directions,
		/// so the locale handler calls SetViewType afterwards to put those back for the current
		/// view.
		/// </summary>
		private void LocalizeForm()
		{
			menuItemPurchase.Text = SharedStrings.Purchase;
			menuItemMap.Text = SharedStrings.Map;
			menuItem2.Text = SharedStrings.Menu;
			menuItemMapDirections.Text = Strings.Directions;
			menuItemMapLastResults.Text = SharedStrings.LastResults;
			menuItemMapLastEnties.Text = SharedStrings.LastEntries;
			menuItemMapClearEntries.Text = SharedStrings.ClearEntries;
			menuItemMapClearHistory.Text = SharedStrings.ClearHistory;
			menuItemMapDraroDor.Text = SharedStrings.DraroDor;
			menuItemMapSettings.Text = SharedStrings.ExpressSettings;
			menuItemMapAbout.Text = SharedStrings.AboutExpress;
			menuItemMapHelp.Text = SharedStrings.Help;
			menuItemFullScreen.Text = Strings.FullScreen;
			menuItem3.Text = SharedStrings.Menu;
			menuItemBack.Text = SharedStrings.Back;
			menuItem1.Text = Strings.Move;
			menuItemMoveNorth.Text = Strings.North;
			menuItemMoveSouth.Text = Strings.South;
			menuItemMoveEast.Text = Strings.East;
			menuItemMoveWest.Text = Strings.West;
			menuItemZoomin.Text = Strings.ZoomIn;
			menuItemZoomout.Text = Strings.ZoomOut;
			menuItemDirectionsTo.Text = SharedStrings.DirectionsTo;
			menuItemDirectionsFrom.Text = SharedStrings.DirectionsFrom;
			menuItemEmailImage.Text = SharedStrings.EMail;
			menuItemDraroDor3.Text = SharedStrings.DraroDor;
			menuItemEmail.Text = SharedStrings.EMail;
			menuItem5.Text = SharedStrings.Menu;
			menuItemMapOrigin.Text = Strings.MapOrigin;
			menuItemMapDest.Text = Strings.MapDestination;
			menuItemShare.Text = SharedStrings.Share;
		}

		#endregion

		#region private void Instance_AdsRefreshed(object sender)

		/// <summary>
		/// Handler for the ad-refresh event. Invoke runs the parameterless overload on the thread
		/// that owns the form, where its controls may be changed.
		/// </summary>
		void Instance_AdsRefreshed(object sender)
		{
			logger.info("Maps.Instance_AdsRefreshed");
			Invoke(new Task(this.Instance_AdsRefreshed));
		}

		#endregion

		#region private void Instance_AdsRefreshed()

		/// <summary>
		/// Resizes rlAd to the new ad and redraws it only when it has height. It then re-applies
		/// the current view, so rlAd's visibility and the impression count follow the new ad, and
		/// reloads the banner.
		/// </summary>
		private void Instance_AdsRefreshed()
		{
			adHandler.RefreshAd();

			rlAd.Height = adHandler.GetTotalHeight();

			if (rlAd.Height > 0)
				rlAd.Invalidate();

			SetViewType(ViewType);

			UpdateAdBanner(true);
		}

		#endregion

		#region private void BaseStrings_LocaleChanged()

		/// <summary>
		/// Rebuilding the view also recreates the command bar items from Strings, so their labels
		/// switch language along with the menus.
		/// </summary>
		private void BaseStrings_LocaleChanged()
		{
			logger.info("Maps.BaseStrings_LocaleChanged");

			LocalizeForm();
			SetViewType(ViewType);
		}

		#endregion

		#region public override bool CanLaunch()

		public override bool CanLaunch()
		{
			return ChannelManagement.CanLaunch("MAPS");
		}

		#endregion

		#region private void MapRouteForm_Load(object sender, EventArgs e)

		/// <summary>
		/// Picks the opening view from the launch flags, then subscribes to ad and locale changes;
		/// Closing removes both subscriptions when the close goes through. A map search started
		/// here sets no view of its own, so the SetViewType(type) at the end decides what shows
		/// while it runs.
		/// </summary>
		private void MapRouteForm_Load(object sender, EventArgs e)
		{
			UpdateAdBanner(true);

			// Each showing starts with an empty back stack, so closing the first view closes the
			// form.
			CallStack.Clear();

			Cursor.Current = Cursors.Default;

			ViewTypes type = ViewTypes.Maps;

			if (_MapAddress)
			{
				// _MapAddress is set only together with a non-empty location, so the search starts
				// at once. The view is MapViewer whether it returns an image or several matches.
				menuItemMap_Click(this, null);
				type = ViewTypes.MapViewer;
			}
			else if (_RouteAddress)
			{
				MapRteSelector.SelectIndex(1);

				// When RouteAddress filled only the origin, selection index 1 is set on
				// rcDirections; when a destination was given, the selection is left alone.
				if (rfDestination.StrFieldValue == String.Empty)
					rcDirections.SelectedNdx = 1;

				type = ViewTypes.Directions;
			}
			else if (_MapAll)
			{
				// MapAll already loaded the image and the coordinates, so the viewer opens without
				// a request.
				type = ViewTypes.MapViewer;
			}
			else
			{
				// Plain launch: a country is cleared when its address is empty, every empty
				// country then gets the default from SetDefaultCountry, and ps reloads cached
				// results. MapAddress and RouteAddress call ResetParameters instead and skip this
				// load.
				if (rfLocation.StrFieldValue == String.Empty)
				{
					rfCtryField.StrFieldValue = String.Empty;
				}

				if (rfOrigin.StrFieldValue == String.Empty)
				{
					rfOrigCtryField.StrFieldValue = String.Empty;
				}

				if (rfDestination.StrFieldValue == String.Empty)
				{
					rfDestCtryField.StrFieldValue = String.Empty;
				}

				if (rfCtryField.StrFieldValue.Equals(String.Empty))
				{
					SetDefaultCountry(rfCtryField, String.Empty);
				}

				if (rfOrigCtryField.StrFieldValue.Equals(String.Empty))
				{
					SetDefaultCountry(rfOrigCtryField, String.Empty);
				}

				if (rfDestCtryField.StrFieldValue.Equals(String.Empty))
				{
					SetDefaultCountry(rfDestCtryField, String.Empty);
				}

				ps.LoadFromCache();
			}

			SetViewType(type);

			ChannelManagement.TrackAction("MAPS", "OPEN_CHANNEL");

			// Removed again in Closing when the close is not cancelled; otherwise these event
			// sources would keep a reference to this form and go on calling it.
			AdvertisingCache.Instance.AdsRefreshed += new AdsRefreshed(Instance_AdsRefreshed);
			BaseStrings.LocaleChanged += new LocaleChanged(BaseStrings_LocaleChanged);

			Utility.AddMenuHack(this);
		}

		#endregion

		#region private void MapRouteForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)

		/// <summary>
		/// A close request is handled in one of two ways. In Maps, Directions, DraroDor and Extras
		/// the form really closes unless a request is still running. In the viewer and list views
		/// it acts as Back: the previous view is popped off the stack and shown again, and the
		/// close is cancelled. Only an empty stack, or a popped DraroDor, lets the close go through
		/// from those views. Caches, history and the ad and locale unsubscriptions run only when
		/// the close is not cancelled.
		/// </summary>
		private void MapRouteForm_Closing(object sender, CancelEventArgs e)
		{
			// If the form performed a view change that should push a view type on the stack
			// we need to know about it and pop the stack in order to be able to revert
			// back to the previous view type
			ViewTypes type = ViewTypes.NONE;

			switch (ViewType)
			{
				case ViewTypes.Maps:
				case ViewTypes.Directions:
				case ViewTypes.DraroDor:
				case ViewTypes.Extras:
					// Don't allow the close if a Proxy is active.
					if (ProxyControl != null)
						e.Cancel = true;

					break;
				default:
					// Example: on Maps a search returns several matches, so vType pushes Maps and
					// shows Multiples. Cancel calls Close, which pops Maps, shows it and cancels
					// the close. With nothing stacked, type stays NONE and the form closes.
					if (CallStack.Count > 0)
						type = CallStack.Pop();

					// Should always be the case but...
					if (type != ViewTypes.DraroDor && type != ViewTypes.NONE)
					{
						SetViewType(type);
						e.Cancel = true;
					}

					break;
			}

			if (!e.Cancel)
			{
				// The service hears about the close only if Activated told it the form was ready.
				IProvideCommonService iService = Utility.CommonService;

				if (iService != null)
				{
					if (this.bChannelReady)
						iService.ChannelFormClosing(this);
				}

				AdvertisingCache.Instance.AdsRefreshed -= new AdsRefreshed(Instance_AdsRefreshed);
				BaseStrings.LocaleChanged -= new LocaleChanged(BaseStrings_LocaleChanged);
				// The caches are saved only on a real close. ps.SaveToCache pairs with the
				// ps.LoadFromCache done by a plain launch.
				ChannelManagement.SaveToCache();
				AdvertisingCache.SaveToCache();
				RenderedFieldCache.SaveToCache();

				rcDirections.SaveControlValues();
				rcMapping.SaveControlValues();
				ps.SaveToCache();
			}
		}

		#endregion

		#region private void MapRouteForm_KeyDown(object sender, KeyEventArgs e)

		/// <summary>
		/// Moves focus with the arrow keys through the stacked controls, top to bottom: AdsBanner,
		/// rlAd, MapRteSelector, the view's main control, CommandBar. Each arrow first asks the
		/// active control to move inside itself, and focus jumps to a visible neighbour only when
		/// it reports no move. Left mirrors Up and Right mirrors Down. KeyPreview lets the form see
		/// the keys before the focused control.
		/// </summary>
		private void MapRouteForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				bool bMoved = this.ActiveControl.MoveUp();

				if (!bMoved)
				{
					// Going up from the command bar lands on whichever main control is visible.
					// SetViewType shows at most one of them, so the order of these checks does not
					// matter.
					if (this.ActiveControl == CommandBar)
					{
						if (rcMapping.Visible)
							this.ActiveControl = rcMapping;
						else if (rcDirections.Visible)
							this.ActiveControl = rcDirections;
						else if (ctrlMapControl.Visible)
							this.ActiveControl = ctrlMapControl;
						else if (ctrlRouteViewer.Visible)
							this.ActiveControl = ctrlRouteViewer;
						else if (rlMultiples.Visible)
							this.ActiveControl = rlMultiples;
					}
					else if (this.ActiveControl == rcMapping)
					{
						this.ActiveControl = MapRteSelector;
					}
					else if (this.ActiveControl == rcDirections)
					{
						this.ActiveControl = MapRteSelector;
					}
					else if (this.ActiveControl == MapRteSelector)
					{
						// Up from the selector goes to the ad list when shown, else to the banner;
						// when neither is visible, focus stays where it is.
						if (rlAd.Visible)
							this.ActiveControl = rlAd;
						else if (AdsBanner.Visible)
							this.ActiveControl = AdsBanner;
					}
					else if (this.ActiveControl == rlMultiples)
					{
						// The match list has no selector above it, because Multiples hides the
						// selector, so up goes straight to the ads.
						if (rlAd.Visible)
							this.ActiveControl = rlAd;
						else if (AdsBanner.Visible)
							this.ActiveControl = AdsBanner;
					}
					else if (this.ActiveControl == rlAd)
					{
						if (AdsBanner.Visible)
							this.ActiveControl = AdsBanner;
					}
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				bool bMoved = this.ActiveControl.MoveDown();

				if (!bMoved)
				{
					if (this.ActiveControl == AdsBanner)
					{
						if (rlAd.Visible)
							this.ActiveControl = rlAd;
						else if (MapRteSelector.Visible)
							this.ActiveControl = MapRteSelector;
					}
					else if (this.ActiveControl == rlAd)
					{
						// Down from the ad list reaches the selector in Maps and Directions, or
						// the match list in Multiples, where the selector is hidden.
						if (MapRteSelector.Visible)
							this.ActiveControl = MapRteSelector;
						else if (rlMultiples.Visible)
							this.ActiveControl = rlMultiples;
					}
					else if (this.ActiveControl == MapRteSelector)
					{
						if (rcMapping.Visible)
							this.ActiveControl = rcMapping;
						else if (rcDirections.Visible)
							this.ActiveControl = rcDirections;
					}
					else
					{
						// Any other control drops to the command bar when that is visible; on the
						// command bar itself, focus does not change.
						if (CommandBar.Visible)
							this.ActiveControl = CommandBar;
					}
				}
			}
			else if (e.KeyCode == Keys.Left)
			{
				bool bMoved = this.ActiveControl.MoveLeft(false);

				if (!bMoved)
				{
					if (this.ActiveControl == CommandBar)
					{
						if (rcMapping.Visible)
							this.ActiveControl = rcMapping;
						else if (rcDirections.Visible)
							this.ActiveControl = rcDirections;
						else if (ctrlMapControl.Visible)
							this.ActiveControl = ctrlMapControl;
						else if (ctrlRouteViewer.Visible)
							this.ActiveControl = ctrlRouteViewer;
						else if (rlMultiples.Visible)
							this.ActiveControl = rlMultiples;
					}
					else if (this.ActiveControl == rcMapping)
					{
						this.ActiveControl = MapRteSelector;
					}
					else if (this.ActiveControl == rcDirections)
					{
						this.ActiveControl = MapRteSelector;
					}
					else if (this.ActiveControl == MapRteSelector)
					{
						if (rlAd.Visible)
							this.ActiveControl = rlAd;
						else if (AdsBanner.Visible)
							this.ActiveControl = AdsBanner;
					}
					else if (this.ActiveControl == rlMultiples)
					{
						if (rlAd.Visible)
							this.ActiveControl = rlAd;
						else if (AdsBanner.Visible)
							this.ActiveControl = AdsBanner;
					}
					else if (this.ActiveControl == rlAd)
					{
						if (AdsBanner.Visible)
							this.ActiveControl = AdsBanner;
					}
				}
			}
			else if (e.KeyCode == Keys.Right)
			{
				bool bMoved = this.ActiveControl.MoveRight(false);

				if (!bMoved)
				{
					if (this.ActiveControl == AdsBanner)
					{
						if (rlAd.Visible)
							this.ActiveControl = rlAd;
						else if (MapRteSelector.Visible)
							this.ActiveControl = MapRteSelector;
					}
					else if (this.ActiveControl == rlAd)
					{
						if (MapRteSelector.Visible)
							this.ActiveControl = MapRteSelector;
						else if (rlMultiples.Visible)
							this.ActiveControl = rlMultiples;
					}
					else if (this.ActiveControl == MapRteSelector)
					{
						if (rcMapping.Visible)
							this.ActiveControl = rcMapping;
						else if (rcDirections.Visible)
							this.ActiveControl = rcDirections;
					}
					else
					{
						if (CommandBar.Visible)
							this.ActiveControl = CommandBar;
					}
				}
			}
			else if (e.KeyCode == Keys.Return)
			{
				// Return goes to the active control's Action; every other key goes to its
				// HandleKey.
				this.ActiveControl.Action();
			}
			else
			{
				this.ActiveControl.HandleKey(e);
			}
		}

		#endregion

		#region private void MapRouteForm_Activated(object sender, EventArgs e)

		/// <summary>
		/// IsAppActive follows every activation. The readiness call to the common service happens
		/// only once per form, guarded by bChannelReady.
		/// </summary>
		private void MapRouteForm_Activated(object sender, EventArgs e)
		{
			Configuration.IsAppActive = true;

			if (!bChannelReady)
			{
				this.bChannelReady = true;

				IProvideCommonService iService = Utility.CommonService;

				if (iService != null)
					iService.ChannelFormReady("MAPS", this);
			}
		}

		#endregion

		#region private void MapRouteForm_Deactivate(object sender, EventArgs e)

		/// <summary>
		/// Only a rendered panel holding focus is taken out of edit mode here; other focused
		/// controls are left as they are.
		/// </summary>
		private void MapRouteForm_Deactivate(object sender, EventArgs e)
		{
			Configuration.IsAppActive = false;

			RenderedControl rc = this.ActiveControl as RenderedControl;

			if (rc != null)
				rc.EndEditMode();
		}

		#endregion

		#region external control methods

		/// <summary>
		/// ShowDialog blocks until the form closes, so the return value reflects how it was left:
		/// DraroDor or Extras, otherwise None. An empty location leaves the field as it is and opens
		/// the Maps view instead of searching.
		/// </summary>
		public BaseForm.CommonViewType MapAddress(String location, String cc)
		{
			// If launching isn't allowed, the form is never shown and ReturnType reports the
			// current ViewType, which is None for a form not yet used.
			if (ChannelManagement.CanLaunch("MAPS"))
			{
				if (location != String.Empty)
				{
					rfLocation.StrFieldValue = location;
					_MapAddress = true;
				}

				// The country is set even for an empty location; an empty cc falls back to the
				// default country.
				SetDefaultCountry(rfCtryField, cc);
				ps.ResetParameters();
				this.ShowDialog();
			}

			return ReturnType;
		}

		/// <summary>
		/// Copies a ready-made map into the viewer and into ps. The map point and the current point
		/// are set to the same coordinates, so later panning and zooming start from there. No
		/// request is sent; MapRouteForm_Load opens MapViewer directly.
		/// </summary>
		public BaseForm.CommonViewType MapAll(MapAllData data)
		{
			if (ChannelManagement.CanLaunch("MAPS"))
			{
				ctrlMapControl.Image = data.MapImage;
				ps.MapLatitude = data.Latitude;
				ps.MapLongitude = data.Longitude;
				ps.MapImage = data.MapImage;
				ps.MapAppID = data.ID;
				ps.Latitude = data.Latitude;
				ps.Longitude = data.Longitude;
				ps.Radius = data.Radius;
				ps.Zoom = data.Zoom;

				_MapAll = true;

				this.ShowDialog();
			}

			return ReturnType;
		}

		/// <summary>
		/// isDest decides which end receives the location; the other end is emptied and its country
		/// reset to the default. Example: isDest true, location L, cc "CA" gives an empty origin
		/// with the default country and destination L with CA. An empty location leaves both ends
		/// as they were, but the form still opens on Directions.
		/// </summary>
		public BaseForm.CommonViewType RouteAddress(String location, String cc, bool isDest)
		{
			if (ChannelManagement.CanLaunch("MAPS"))
			{
				if (location != String.Empty)
				{
					if (isDest)
					{
						rfOrigin.StrFieldValue = String.Empty;
						SetDefaultCountry(rfOrigCtryField, String.Empty);

						rfDestination.StrFieldValue = location;
						SetDefaultCountry(rfDestCtryField, cc);
					}
					else
					{
						rfOrigin.StrFieldValue = location;
						SetDefaultCountry(rfOrigCtryField, cc);

						rfDestination.StrFieldValue = String.Empty;
						SetDefaultCountry(rfDestCtryField, String.Empty);
					}
				}

				_RouteAddress = true;
				ps.ResetParameters();
				this.ShowDialog();
			}

			return ReturnType;
		}
		
		#endregion

		#region private void ProcessHiddenControls()

		/// <summary>
		/// Controls hidden to fit an open drop-down, in the order they were hidden.
		/// </summary>
		private List<DisabledControl> HiddenControls = new List<DisabledControl>();

		/// <summary>
		/// Shows every recorded control again and empties the list. The address selection handlers
		/// call this first, so the layout comes back whether or not an item was picked.
		/// </summary>
		private void ProcessHiddenControls()
		{
			foreach (DisabledControl dc in HiddenControls)
			{
				switch (dc)
				{
					case DisabledControl.AdList:
						rlAd.Visible = true;
						break;
					case DisabledControl.CommandBar:
						CommandBar.Visible = true;
						break;
					case DisabledControl.Selector:
						MapRteSelector.Visible = true;
						break;
				}
			}

			HiddenControls.Clear();
		}

		#endregion

		#region protected void SetViewType(ViewTypes type)

		/// <summary>
		/// Rebuilds a view's layout from scratch. HideAll hides every child and empties the command
		/// bar, then the case shows that view's controls, sets its menu and adds its bar items.
		/// CallStack is not touched here, so callers use vType when Back must return, and call this
		/// directly to redraw or switch tabs. DraroDor, Extras and NONE leave everything hidden
		/// except the banner.
		/// </summary>
		protected void SetViewType(ViewTypes type)
		{
			this.HideAll();

			// The banner is shown whenever it has messages, whatever the view.
			AdsBanner.Visible = AdsBanner.MessagesExist;
			
			switch (type)
			{
				case ViewTypes.Maps:
					this.SetMainMenu(mainMenu);
					menuItemMap.Text = SharedStrings.Map;
					menuItemMapDirections.Text = Strings.Directions;

					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.DraroDor, CMDBAR_DRARODOR));
					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Map, CMDBAR_MAP));
					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Recent, CMDBAR_RECENT));
					CommandBar.AddItem(new TuxedoCommandBarItem(Strings.Clear, CMDBAR_CLEAR));

					// The bar's items are added even when the toolbar setting hides it, so
					// menuItemSettings_Click can show a complete bar just by toggling visibility.
					CommandBar.Visible = ExpressSettings.ShowToolbar;

					this.ActiveControl = rcMapping;
					// Each time an entry view or the match list is shown counts one ad impression,
					// redraws after a request included.
					adHandler.CountAdImpression();
					rlAd.Visible = adHandler.ShowAd();
					MapRteSelector.Visible = true;
					rcMapping.Visible = true;
					break;
				case ViewTypes.Directions:
					this.SetMainMenu(mainMenu);
					// Directions reuses the Maps menu with new labels: the first item runs a route
					// through menuItemLHK_Click, and the directions item switches back to Mapping.
					menuItemMap.Text = Strings.Route;
					menuItemMapDirections.Text = Strings.Mapping;

					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.DraroDor, CMDBAR_DRARODOR));
					CommandBar.AddItem(new TuxedoCommandBarItem(Strings.Route, CMDBAR_ROUTE));
					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Recent, CMDBAR_RECENT));
					CommandBar.AddItem(new TuxedoCommandBarItem(Strings.Clear, CMDBAR_CLEAR));

					CommandBar.Visible = ExpressSettings.ShowToolbar;

					this.ActiveControl = rcDirections;
					adHandler.CountAdImpression();
					rlAd.Visible = adHandler.ShowAd();
					MapRteSelector.Visible = true;
					rcDirections.Visible = true;
					break;
				case ViewTypes.MapViewer:
					this.SetMainMenu(imageMenu);

					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
					CommandBar.AddItem(new TuxedoCommandBarItem(Strings.ZoomInPlus, CMDBAR_ZOOMIN));
					CommandBar.AddItem(new TuxedoCommandBarItem(Strings.ZoomOutMinus, CMDBAR_ZOOMOUT));
					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Full, CMDBAR_FULLSCREEN));

					CommandBar.Visible = ExpressSettings.ShowToolbar;

					this.ActiveControl = ctrlMapControl;
					ctrlMapControl.Visible = true;
					break;
				case ViewTypes.RouteViewer:
					this.SetMainMenu(rteViewMenu);

					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
					CommandBar.AddItem(new TuxedoCommandBarItem(Strings.Origin, CMDBAR_ORIGIN));
					CommandBar.AddItem(new TuxedoCommandBarItem(Strings.Dest, CMDBAR_DESTINATION));
					CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.DraroDor, CMDBAR_DRARODOR));

					CommandBar.Visible = ExpressSettings.ShowToolbar;

					this.ActiveControl = ctrlRouteViewer;
					ctrlRouteViewer.Visible = true;
					break;
				case ViewTypes.Multiples:
					this.SetMainMenu(mainMenuMultiples);
					this.ActiveControl = rlMultiples;
					adHandler.CountAdImpression();
					rlAd.Visible = adHandler.ShowAd();
					rlMultiples.Visible = true;
					break;
			}

			// Set even for views without a layout, so ViewType always holds the last value passed
			// in.
			this.ViewType = type;
		}

		#endregion

		#region protected void SaveControlValues(bool bSaveMap, bool bSaveDirections)

		/// <summary>
		/// Copies the entry fields into ps for the next request. Free text is copied as typed, and
		/// each country is converted from its shown name to its abbreviation by GetCountryCode.
		/// Each address value is also added to its field's history.
		/// </summary>
		protected void SaveControlValues(bool bSaveMap, bool bSaveDirections)
		{
			if (bSaveMap)
			{
				rcMapping.SaveControlValues();
				ps.MapFreeform = rfLocation.StrFieldValue;
				ps.MapCountry = GetCountryCode(rfCtryField.StrFieldValue);
				rfLocation.AppendHistory(6);
			}

			if (bSaveDirections)
			{
				rcDirections.SaveControlValues();
				ps.OrigFreeform = rfOrigin.StrFieldValue;
				ps.OrigCountry = GetCountryCode(rfOrigCtryField.StrFieldValue);
				rfOrigin.AppendHistory(6);
				ps.DestFreeform = rfDestination.StrFieldValue;
				ps.DestCountry = GetCountryCode(rfDestCtryField.StrFieldValue);
				rfDestination.AppendHistory(6);
			}
		}

		#endregion

		#region protected void SendPanImageRequest()

		/// <summary>
		/// Sends a coordinate request after a move. The progress control is docked at the bottom,
		/// the current view is redrawn beside it, and ProxyControl_LatLongProxyRequestCompleted
		/// handles the reply. This path passes the form to the progress control, while the other
		/// requests pass null.
		/// </summary>
		protected void SendPanImageRequest()
		{
			ps.SearchType = MapsProxyServer.SearchTypes.LatLong;

			this.HideAll();
			ProxyControl = new ProxyServerProgressControl(this, ps);

			if (ProxyControl != null)
			{
				ProxyControl.ProxyRequestCompleted += ProxyControl_LatLongProxyRequestCompleted;
				ProxyControl.Dock = DockStyle.Bottom;
				this.Controls.Add(ProxyControl);
			}

			SetViewType(ViewType);
		}

		#endregion

		#region protected void UpdateAdBanner(bool bShow)

		/// <summary>
		/// Reloads the banner from the ad cache. The ticker shows only when there is more than one
		/// banner ad: three ads are loaded, started and shown when bShow is true, while one ad
		/// hides the banner. With banner ads off in settings, nothing here runs.
		/// </summary>
		protected void UpdateAdBanner(bool bShow)
		{
			if (ExpressSettings.ShowBannerAds)
			{
				List<ISupportGetTickerText> strList = new List<ISupportGetTickerText>();
				AdvertisingItem item = new AdvertisingItem();

				// Resetting first makes GetNextBannerAd start from the first ad, and the loop ends
				// at the null after the last.
				AdvertisingCache.ResetBannerAds();

				while ((item = AdvertisingCache.GetNextBannerAd()) != null)
				{
					strList.Add(item);
				}

				if (strList.Count > 1)
				{
					AdsBanner.LoadMessageList(strList, true);
					AdsBanner.Start();
					AdsBanner.Visible = bShow;
				}
				else
				{
					AdsBanner.Visible = false;
				}
			}
		}

		#endregion

		#region private void UpdateRenderedFieldFromContacts(ref RenderedFieldList renderedField)

		/// <summary>
		/// Lets the user pick a contact and writes one of its addresses into the given field as a
		/// single line. Street, city and state are joined by spaces and the postal code follows a
		/// comma, with empty parts skipped. Example: street S, empty city, state T, postal P gives
		/// "S T, P". A cancelled pick or an all-empty address leaves the field unchanged.
		/// </summary>
		private void UpdateRenderedFieldFromContacts(ref RenderedFieldList renderedField)
		{
			bool UseBusinessAddress;
			Contact contact = GetContact(out UseBusinessAddress);
			if (contact != null)
			{
				StringBuilder sb = new StringBuilder();
				if (UseBusinessAddress)
				{
					if (contact.BusinessAddressStreet != String.Empty)
						sb.Append(contact.BusinessAddressStreet);
					if (contact.BusinessAddressCity != String.Empty)
					{
						if (sb.Length != 0) sb.Append(" ");
						sb.Append(contact.BusinessAddressCity);
					}
					if (contact.BusinessAddressState != String.Empty)
					{
						if (sb.Length != 0) sb.Append(" ");
						sb.Append(contact.BusinessAddressState);
					}
					if (contact.BusinessAddressPostalCode != String.Empty)
					{
						if (sb.Length != 0) sb.Append(", ");
						sb.Append(contact.BusinessAddressPostalCode);
					}
				}
				else
				{
					if (contact.HomeAddressStreet != String.Empty)
						sb.Append(contact.HomeAddressStreet);
					if (contact.HomeAddressCity != String.Empty)
					{
						if (sb.Length != 0) sb.Append(" ");
						sb.Append(contact.HomeAddressCity);
					}
					if (contact.HomeAddressState != String.Empty)
					{
						if (sb.Length != 0) sb.Append(" ");
						sb.Append(contact.HomeAddressState);
					}
					if (contact.HomeAddressPostalCode != String.Empty)
					{
						if (sb.Length != 0) sb.Append(", ");
						sb.Append(contact.HomeAddressPostalCode);
					}
				}

				if (sb.ToString() != String.Empty)
					renderedField.StrFieldValue = sb.ToString();
			}
		}

		#endregion

		#region private void PopulateCountryCombo(ExpressComboBox cb, int ndxSel)

		/// <summary>
		/// Fills the combo editor with the North American country list and selects the field's
		/// stored index. A control that is not an ExpressComboBox arrives as null from the as-cast
		/// and is ignored.
		/// </summary>
		private void PopulateCountryCombo(ExpressComboBox cb, int ndxSel)
		{
			if (cb != null)
			{
				foreach (CountryCode cc in Utility.NACountryCodes)
					cb.Items.Add(cc);

				cb.SelectedIndex = ndxSel;
			}
		}

		#endregion

		#region private String GetCountryCode(String country)

		/// <summary>
		/// Reverse of SetDefaultCountry: a linear search for the shown name that returns its
		/// abbreviation, or an empty string when the name is not in the list.
		/// </summary>
		private String GetCountryCode(String country)
		{
			String code = String.Empty;

			for (int i = 0; i < Utility.NACountryCodes.Count; i++)
			{
				CountryCode cc = Utility.NACountryCodes[i];

				if (cc.Country.Equals(country))
				{
					code = cc.Abbreviation;
					break;
				}
			}

			return code;
		}

		#endregion

		#region private void SetDefaultCountry(RenderedField rf, String code)

		/// <summary>
		/// Sets a country field from an abbreviation, storing both the shown name and its index in
		/// NACountryCodes. An empty code means the settings country if that is CA or US, otherwise
		/// US; a settings country of FR gives US. A code not in the list leaves the field as it
		/// was. code must not be null, because code.Equals would throw.
		/// </summary>
		private void SetDefaultCountry(RenderedField rf, String code)
		{
			if (code.Equals(String.Empty))
			{
				if (ExpressSettings.CountryCode.Equals("CA") || ExpressSettings.CountryCode.Equals("US"))
					code = ExpressSettings.CountryCode;
				else
					code = "US";
			}

			for (int i = 0; i < Utility.NACountryCodes.Count; i++)
			{
				CountryCode cc = Utility.NACountryCodes[i];

				if (cc.Abbreviation.Equals(code))
				{
					rf.StrFieldValue = cc.Country;
					rf.IntFieldValue = i;
					break;
				}
			}

		}

		#endregion

		#region private Contact GetContact(out bool UseBusinessAddress)

		/// <summary>
		/// Shows the contact chooser and returns the pick, or null for anything but OK. The home
		/// address wins: business is chosen only when every home part is empty and at least one
		/// business part is not. When both are empty, it reports home.
		/// </summary>
		private Contact GetContact(out bool UseBusinessAddress)
		{
			Contact contact = null;
			UseBusinessAddress = false;

			ChooseContactDialog ccd = new ChooseContactDialog();
			ccd.Title = Strings.SelectContact;
			DialogResult result = ccd.ShowDialog();
			if (result == DialogResult.OK)
			{
				contact = ccd.SelectedContact;

				if (contact != null)
				{
					bool bBusiness = contact.BusinessAddressStreet.Length > 0
									|| contact.BusinessAddressCity.Length > 0
									|| contact.BusinessAddressState.Length > 0
									|| contact.BusinessAddressPostalCode.Length > 0;

					bool bHome = contact.HomeAddressStreet.Length > 0
									|| contact.HomeAddressCity.Length > 0
									|| contact.HomeAddressState.Length > 0
									|| contact.HomeAddressPostalCode.Length > 0;

					if (!bHome)
					{
						if (bBusiness)
						{
							UseBusinessAddress = true;
						}
					}
				}
			}

			return contact;
		}

		#endregion

		#region private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)

		/// <summary>
		/// Moves focus to the bar, so arrow keys continue from there, then routes the item ID to
		/// the same handler as the matching menu item, passing a null EventArgs.
		/// </summary>
		private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)
		{
			if (this.ActiveControl != CommandBar)
				this.ActiveControl = CommandBar;

			switch (e.Item.ID)
			{
				case CMDBAR_DRARODOR:
					menuItemDraroDor_Click(this, null);
					break;
				case CMDBAR_MAP:
					menuItemMap_Click(this, null);
					break;
				case CMDBAR_ROUTE:
					menuItemRoute_Click(this, null);
					break;
				case CMDBAR_ORIGIN:
					menuItemMapOrigin_Click(this, null);
					break;
				case CMDBAR_DESTINATION:
					menuItemMapDest_Click(this, null);
					break;
				case CMDBAR_ZOOMIN:
					menuItemZoomin_Click(this, null);
					break;
				case CMDBAR_ZOOMOUT:
					menuItemZoomout_Click(this, null);
					break;
				case CMDBAR_FULLSCREEN:
					menuItemFullScreen_Click(this, null);
					break;
				case CMDBAR_BACK:
					menuItemBack_Click(this, null);
					break;
				case CMDBAR_RECENT:
					menuItemLastResults_Click(this, null);
					break;
				case CMDBAR_CLEAR:
					menuItemClearEntries_Click(this, null);
					break;
			}
		}

		#endregion

		#region private void ProxyControl_MapProxyRequestCompleted(object sender)

		/// <summary>
		/// Finishes an address search. A failed response redraws the old view, several matches fill
		/// the Multiples list, and an image goes to the viewer. Both switches use vType so Back
		/// returns to the entry view. When MapViewer is already showing, it is only redrawn and
		/// nothing is pushed.
		/// </summary>
		private void ProxyControl_MapProxyRequestCompleted(object sender)
		{
			this.HideAll();

			// Reset the control now that the results have
			// been posted. If we don't do this the proxy
			// control does not go away.
			this.Controls.Remove(ProxyControl);
			ProxyControl.Dispose();
			// With ProxyControl null again, menu commands and Closing stop treating a request as
			// running.
			ProxyControl = null;

			Cursor.Current = Cursors.Default;

			// The checks below read what ps holds once ProcessResponse has run.
			if (!ps.ProcessResponse())
			{
				SetViewType(ViewType);
				return;
			}

			if (ps.Multiples.Count > 0)
			{
				rlMultiplesHandler.Clear();
				for (int i = 0; i < ps.Multiples.Count; i++)
					rlMultiplesHandler.AddItem(ps.Multiples[i]);

				// vType pushes the view that started the search, so OK or Cancel on the list
				// returns to it.
				vType = ViewTypes.Multiples;
			}
			else if (ps.MapImage != null)
			{
				ctrlMapControl.Image = ps.MapImage;

				if (ViewType != ViewTypes.MapViewer)
				{
					vType = ViewTypes.MapViewer;
				}
				else
				{
					SetViewType(ViewType);
				}

				Utility.AddMenuHack(this);
			}
			else
			{
				SetViewType(ViewType);
			}
		}

		#endregion

		#region private void ProxyControl_LatLongProxyRequestCompleted(object sender)

		/// <summary>
		/// Finishes a pan or zoom. Only failure and a new image are handled, the same way as in the
		/// address search; a response without an image redraws the current view.
		/// </summary>
		private void ProxyControl_LatLongProxyRequestCompleted(object sender)
		{
			this.HideAll();

			// Reset the control now that the results have
			// been posted. If we don't do this the proxy
			// control does not go away.
			this.Controls.Remove(ProxyControl);
			ProxyControl.Dispose();
			ProxyControl = null;

			if (!ps.ProcessResponse())
			{
				SetViewType(ViewType);
			}
			else if (ps.MapImage != null)
			{
				ctrlMapControl.Image = ps.MapImage;

				if (ViewType != ViewTypes.MapViewer)
				{
					vType = ViewTypes.MapViewer;
				}
				else
				{
					SetViewType(ViewType);
				}

				Utility.AddMenuHack(this);
			}
			else
			{
				SetViewType(ViewType);
			}
		}

		#endregion

		#region private void ProxyControl_RouteProxyRequestCompleted(object sender)

		/// <summary>
		/// Finishes a route request. Several matches for either end go to the Multiples list. A
		/// result with at least one leg goes to the route viewer, which reads it from ps. A result
		/// with no legs only redraws the entry view.
		/// </summary>
		private void ProxyControl_RouteProxyRequestCompleted(object sender)
		{
			this.HideAll();

			// Reset the control now that the results have
			// been posted. If we don't do this the proxy
			// control does not go away.
			this.Controls.Remove(ProxyControl);
			ProxyControl.Dispose();
			ProxyControl = null;

			Cursor.Current = Cursors.Default;

			if (!ps.ProcessResponse())
			{
				SetViewType(ViewType);
			}
			else if (ps.Multiples.Count > 0)
			{
				rlMultiplesHandler.Clear();
				for (int i = 0; i < ps.Multiples.Count; i++)
					rlMultiplesHandler.AddItem(ps.Multiples[i]);

				vType = ViewTypes.Multiples;
			}
			else if (ps.RouteResult.Legs.Count > 0)
			{
				ctrlRouteViewer.MapsProxy = ps;

				if (ViewType != ViewTypes.RouteViewer)
				{
					vType = ViewTypes.RouteViewer;
				}
				else
				{
					SetViewType(ViewType);
				}

				Utility.AddMenuHack(this);
			}
			else
			{
				SetViewType(ViewType);
			}
		}

		#endregion

		#region private void AdsBanner_EventTickerClicked(object sender, object key)

		/// <summary>
		/// Runs the clicked ad's action. If the action asks to close, ViewType becomes Extras,
		/// which Closing treats as a real close and ReturnType passes to the caller. Otherwise the
		/// form is activated again.
		/// </summary>
		private void AdsBanner_EventTickerClicked(object sender, object key)
		{
			AdvertisingItem ai = key as AdvertisingItem;
			if (ai != null)
			{
				bool close;
				ai.Action(out close);

				if (close)
				{
					this.ViewType = ViewTypes.Extras;
					this.Close();
				}
				else
				{
					this.Activate();
				}
			}
		}

		#endregion

		#region private void AdsBanner_EventTickerChanged(object sender, object key)

		/// <summary>
		/// Counts an impression each time the ticker moves on to an advertising item.
		/// </summary>
		private void AdsBanner_EventTickerChanged(object sender, object key)
		{
			AdvertisingItem ai = key as AdvertisingItem;
			if (ai != null)
				ai.Impression();
		}

		#endregion

		#region private void MapRteSelector_SelectorItemSelected(object sender, int newIndex)

		/// <summary>
		/// Tab switches call SetViewType directly, so moving between Mapping (0) and Directions (1)
		/// never adds to CallStack.
		/// </summary>
		private void MapRteSelector_SelectorItemSelected(object sender, int newIndex)
		{
			switch (newIndex)
			{
				case 0:
					SetViewType(ViewTypes.Maps);
					break;
				case 1:
					SetViewType(ViewTypes.Directions);
					break;
			}
		}

		#endregion

		#region private void rlMultiples_ListItemSelected(object sender, RenderedListEventArgs e)

		/// <summary>
		/// Writes the chosen match into the field named by ps.MultiplesReason and closes the list,
		/// which Closing turns into a return to the stacked view. For a location launched through
		/// MapAddress the search then runs again with the chosen text. Example: MapAddress opens
		/// MapViewer, matches push MapViewer, and the pick pops back to MapViewer and searches
		/// again.
		/// </summary>
		private void rlMultiples_ListItemSelected(object sender, RenderedListEventArgs e)
		{
			String str = e.Item as String;

			bool bRun = false;

			if (str != null)
			{
				// An unknown reason still closes the list but changes no field.
				switch (ps.MultiplesReason)
				{
					case "addr1":
						if (_MapAddress)
							bRun = true;

						rfLocation.StrFieldValue = str;

						break;
					case "frLine1":
						rfOrigin.StrFieldValue = str;
						break;
					case "toLine1":
						rfDestination.StrFieldValue = str;
						break;
				}

				this.Close();
			}

			if (bRun)
				menuItemMap_Click(this, null);
		}

		#endregion

		#region private void OnCustomFormActivateItem(object sender, CustomFormEventArgs e)

		/// <summary>
		/// Runs when a field's editor opens. Only the three country combos are filled, each at its
		/// own field's stored index.
		/// </summary>
		private void OnCustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			switch (e.Item.Name)
			{
				case "map_ctry":
					PopulateCountryCombo(e.EditableControl as ExpressComboBox, rfCtryField.IntFieldValue);
					break;
				case "rte_orig_ctry":
					PopulateCountryCombo(e.EditableControl as ExpressComboBox, rfOrigCtryField.IntFieldValue);
					break;
				case "rte_dest_ctry":
					PopulateCountryCombo(e.EditableControl as ExpressComboBox, rfDestCtryField.IntFieldValue);
					break;
			}
		}

		#endregion

		#region private void OnCustomFormChangeFocus(object sender, CustomFormChangeFocusArgs e)

		/// <summary>
		/// Focus moves to the control the panel names, and every visible view control is repainted.
		/// </summary>
		private void OnCustomFormChangeFocus(object sender, CustomFormChangeFocusArgs e)
		{
			this.ActiveControl = e.Item;
			InvalidateAll();
		}

		#endregion

		#region private void HideAll()

		/// <summary>
		/// Hides all view controls and empties the command bar. AdsBanner and any progress control
		/// are left as they are, and SetViewType depends on the bar being empty before it adds the
		/// new view's items.
		/// </summary>
		private void HideAll()
		{
			rlMultiples.Visible = false;
			rlAd.Visible = false;
			rcMapping.Visible = false;
			rcDirections.Visible = false;
			ctrlRouteViewer.Visible = false;
			ctrlMapControl.Visible = false;
			MapRteSelector.Visible = false;
			CommandBar.Visible = false;
			CommandBar.Clear();
		}

		#endregion

		#region private void InvalidateAll()

		private void InvalidateAll()
		{
			if (rcDirections.Visible)
				rcDirections.Invalidate();

			if (rcMapping.Visible)
				rcMapping.Invalidate();

			if (MapRteSelector.Visible)
				MapRteSelector.Invalidate();

			if (ctrlRouteViewer.Visible)
				ctrlRouteViewer.Invalidate();

			if (ctrlMapControl.Visible)
				ctrlMapControl.Invalidate();

			if (rlMultiples.Visible)
				rlMultiples.Invalidate();
		}

		#endregion

		#region private void OnRenderedListPrepareForm(object sender, RenderedListPrepareFormEventArgs e)

		/// <summary>
		/// Hides controls until the drop-down fits, in this order: the ad list, the command bar,
		/// the selector. The active panel's height plus each freed height is compared with the
		/// drop-down height, and each hidden control is recorded. Example: drop-down 200, panel
		/// 120, ad list 60, bar 40 gives 180, then 220, and the loop stops with the selector still
		/// shown. Screens 320 high return at once.
		/// </summary>
		private void OnRenderedListPrepareForm(object sender, RenderedListPrepareFormEventArgs e)
		{
			// The bigger screen has no issue with the controls
			if (Screen.PrimaryScreen.Bounds.Height == 320)
				return;

			int control_height = e.control.Height;

			// The selector index picks the panel to measure: 0 is Mapping, anything else is
			// Directions.
			int other_height = MapRteSelector.GetSelectedIndex() == 0 ? rcMapping.Height : rcDirections.Height;

			while (control_height > other_height)
			{
				if (rlAd.Visible)
				{
					this.HiddenControls.Add(DisabledControl.AdList);
					other_height += rlAd.Height;
					rlAd.Visible = false;
				}
				else if (CommandBar.Visible)
				{
					this.HiddenControls.Add(DisabledControl.CommandBar);
					other_height += CommandBar.Height;
					CommandBar.Visible = false;
				}
				else if (MapRteSelector.Visible)
				{
					this.HiddenControls.Add(DisabledControl.Selector);
					other_height += MapRteSelector.Height;
					MapRteSelector.Visible = false;
				}
				else
				{
					break;
				}
			}
		}

		#endregion

		#region private void rfLocation_RenderedListItemSelected(object sender, RenderedListEventArgs e)

		/// <summary>
		/// Any controls hidden to fit the drop-down are restored first, even when no item was
		/// picked. If the search navigated elsewhere, the form closes with DraroDor.
		/// </summary>
		private void rfLocation_RenderedListItemSelected(object sender, RenderedListEventArgs e)
		{
			ProcessHiddenControls();

			if (e.Item == null)
				return;

			// Only the AddressBook and Search entries are handled here; any other item leaves the
			// field to the list itself.
			if (e.Item.Equals(AddressBook))
			{
				UpdateRenderedFieldFromContacts(ref rfLocation);
				rcMapping.Invalidate();
			}
			else if (e.Item.Equals(Search))
			{
				IProvideCommonService iService = Utility.CommonService;

				if (iService != null)
				{
					String Address = String.Empty;
					// Address is an out value; when it comes back empty, the field keeps its
					// current text.
					bool bNavigated = iService.Search(this, out Address);

					if (bNavigated)
					{
						ViewType = ViewTypes.DraroDor;
						this.Close();
					}
					else if (!Address.Equals(String.Empty))
					{
						rfLocation.StrFieldValue = Address;
						rcMapping.Invalidate();
					}
				}
			}
		}

		#endregion

		#region private void rfOrigin_RenderedListItemSelected(object sender, RenderedListEventArgs e)

		/// <summary>
		/// Same flow as rfLocation_RenderedListItemSelected, for the origin field and the
		/// directions panel.
		/// </summary>
		private void rfOrigin_RenderedListItemSelected(object sender, RenderedListEventArgs e)
		{
			ProcessHiddenControls();

			if (e.Item == null)
				return;

			if (e.Item.Equals(AddressBook))
			{
				UpdateRenderedFieldFromContacts(ref rfOrigin);
				rcDirections.Invalidate();
			}
			else if (e.Item.Equals(Search))
			{
				IProvideCommonService iService = Utility.CommonService;

				if (iService != null)
				{
					String Address = String.Empty;
					bool bNavigated = iService.Search(this, out Address);

					if (bNavigated)
					{
						ViewType = ViewTypes.DraroDor;
						this.Close();
					}
					else if (!Address.Equals(String.Empty))
					{
						rfOrigin.StrFieldValue = Address;
						rcDirections.Invalidate();
					}
				}
			}
		}

		#endregion

		#region private void rfDestination_RenderedListItemSelected(object sender, RenderedListEventArgs e)

		/// <summary>
		/// Same flow as rfLocation_RenderedListItemSelected, for the destination field and the
		/// directions panel.
		/// </summary>
		private void rfDestination_RenderedListItemSelected(object sender, RenderedListEventArgs e)
		{
			ProcessHiddenControls();

			if (e.Item == null)
				return;

			if (e.Item.Equals(AddressBook))
			{
				UpdateRenderedFieldFromContacts(ref rfDestination);
				rcDirections.Invalidate();
			}
			else if (e.Item.Equals(Search))
			{
				IProvideCommonService iService = Utility.CommonService;

				if (iService != null)
				{
					String Address = String.Empty;
					bool bNavigated = iService.Search(this, out Address);

					if (bNavigated)
					{
						ViewType = ViewTypes.DraroDor;
						this.Close();
					}
					else if (!Address.Equals(String.Empty))
					{
						rfDestination.StrFieldValue = Address;
						rcDirections.Invalidate();
					}
				}
			}
		}
		#endregion

		#region private void menuItemMapDirections_Click(object sender, EventArgs e)

		/// <summary>
		/// Switches between the two entry views and keeps the tab selector in step. vType pushes
		/// the view being left, although Closing from an entry view closes the form instead of
		/// popping.
		/// </summary>
		private void menuItemMapDirections_Click(object sender, EventArgs e)
		{
			switch (ViewType)
			{
				case ViewTypes.Maps:
					// Change screens to directions
					MapRteSelector.SelectIndex(1);
					vType = ViewTypes.Directions;
					break;
				case ViewTypes.Directions:
					MapRteSelector.SelectIndex(0);
					vType = ViewTypes.Maps;
					break;
			}
		}

		#endregion

		#region private void menuItemDraroDor_Click(object sender, EventArgs e)

		/// <summary>
		/// Ignored while a request runs. Otherwise ViewType is set directly, bypassing the stack,
		/// so Closing really closes and ReturnType reports DraroDor.
		/// </summary>
		private void menuItemDraroDor_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			ViewType = ViewTypes.DraroDor;
			this.Close();
		}

		#endregion

		#region private void menuItemSettings_Click(object sender, EventArgs e)

		/// <summary>
		/// After the settings form, the bar follows the toolbar setting; its items are already
		/// there from SetViewType.
		/// </summary>
		private void menuItemSettings_Click(object sender, EventArgs e)
		{
			Helper.ShowFenbenixSettingsForm(this);
			CommandBar.Visible = RalleNix.Data.ExpressSettings.ShowToolbar;
		}

		#endregion

		#region private void menuItemAbout_Click(object sender, EventArgs e)

		private void menuItemAbout_Click(object sender, EventArgs e)
		{
			Helper.ShowFenbenixAboutForm(this);
		}

		#endregion

		#region private void menuItemHelp_Click(object sender, EventArgs e)

		private void menuItemHelp_Click(object sender, EventArgs e)
		{
			Utility.ShowHelp("search.htm");
		}

		#endregion

		#region private void menuItemBack_Click(object sender, EventArgs e)

		/// <summary>
		/// Back is a close request: Closing pops to the previous view, or closes the form when
		/// nothing is stacked.
		/// </summary>
		private void menuItemBack_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		#endregion

		#region private void menuItemLHK_Click(object sender, EventArgs e)

		/// <summary>
		/// Handler of the first main-menu item, which SetViewType labels Map or Route. It runs a
		/// map search in Maps and a route request in Directions, and does nothing in other views.
		/// </summary>
		private void menuItemLHK_Click(object sender, EventArgs e)
		{
			switch (ViewType)
			{
				case ViewTypes.Maps:
					menuItemMap_Click(sender, e);
					break;
				case ViewTypes.Directions:
					menuItemRoute_Click(sender, e);
					break;
			}
		}

		#endregion

		#region private void menuItemMap_Click(object sender, EventArgs e)

		/// <summary>
		/// Starts an address search from rcMapping. Fields are saved into ps first so the empty
		/// check and the request see the typed text. An empty location shows an error and nothing
		/// is sent. Otherwise the progress control is added, the view is redrawn beside it, and
		/// ProxyControl_MapProxyRequestCompleted takes over.
		/// </summary>
		private void menuItemMap_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			// Persist the results to the service
			SaveControlValues(true, false);

			if (ps.MapFreeform.Length == 0)
			{
				MessageBox.Show(Strings.ErrorMsg);
				return;
			}

			ps.SearchType = MapsProxyServer.SearchTypes.Address;
			ps.ResetParameters();

			this.HideAll();
			ProxyControl = new ProxyServerProgressControl(null, ps);

			if (ProxyControl != null)
			{
				ProxyControl.ProxyRequestCompleted += ProxyControl_MapProxyRequestCompleted;
				ProxyControl.Dock = DockStyle.Bottom;
				this.Controls.Add(ProxyControl);
			}

			SetViewType(ViewType);
		}

		#endregion

		#region private void menuItemRoute_Click(object sender, EventArgs e)

		/// <summary>
		/// Like menuItemMap_Click for rcDirections; both origin and destination must be non-empty
		/// before anything is sent.
		/// </summary>
		private void menuItemRoute_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			// Persist the results to the service
			SaveControlValues(false, true);

			if (ps.OrigFreeform.Length == 0 || ps.DestFreeform.Length == 0)
			{
				MessageBox.Show(Strings.ErrorMsg);
				return;
			}

			ps.SearchType = MapsProxyServer.SearchTypes.Route;

			this.HideAll();

			ProxyControl = new ProxyServerProgressControl(null, ps);

			if (ProxyControl != null)
			{
				ProxyControl.ProxyRequestCompleted += ProxyControl_RouteProxyRequestCompleted;
				ProxyControl.Dock = DockStyle.Bottom;
				this.Controls.Add(ProxyControl);
			}

			SetViewType(ViewType);
		}

		#endregion

		#region private void menuItemFullScreen_Click(object sender, EventArgs e)

		/// <summary>
		/// The command bar and menu are removed while the full-screen dialog is open, then restored
		/// from the current settings. The menu comes back first, so that showing the bar docks it
		/// within the client area the menu leaves.
		/// </summary>
		private void menuItemFullScreen_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			CommandBar.Visible = false;
			this.Menu = null;
			ImageViewerForm ivf = new ImageViewerForm(this);
			ivf.Image = ps.MapImage;
			ivf.ShowDialog();
			this.Activate();
			this.Menu = imageMenu;
			CommandBar.Visible = ExpressSettings.ShowToolbar;
		}

		#endregion

		#region private void menuItemMoveNorth_Click(object sender, EventArgs e)

		/// <summary>
		/// Each move changes one coordinate of ps by ps.Radius and requests a new image. Nothing
		/// happens before a map image exists or while a request runs.
		/// </summary>
		private void menuItemMoveNorth_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			if (ps.MapImage != null)
			{
				ps.Longitude += ps.Radius;

				SendPanImageRequest();
			}
		}

		#endregion

		#region private void menuItemMoveSouth_Click(object sender, EventArgs e)

		/// <summary>
		/// Reverse of menuItemMoveNorth_Click: it subtracts the same Radius from the same
		/// coordinate.
		/// </summary>
		private void menuItemMoveSouth_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			if (ps.MapImage != null)
			{
				ps.Longitude -= ps.Radius;

				SendPanImageRequest();
			}
		}

		#endregion

		#region private void menuItemMoveEast_Click(object sender, EventArgs e)

		/// <summary>
		/// Changes the other coordinate; menuItemMoveWest_Click applies the reverse change.
		/// </summary>
		private void menuItemMoveEast_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			if (ps.MapImage != null)
			{
				ps.Latitude += ps.Radius;

				SendPanImageRequest();
			}
		}

		#endregion

		#region private void menuItemMoveWest_Click(object sender, EventArgs e)

		private void menuItemMoveWest_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			if (ps.MapImage != null)
			{
				ps.Latitude -= ps.Radius;

				SendPanImageRequest();
			}
		}

		#endregion
		
		#region private void menuItemZoomin_Click(object sender, EventArgs e)

		/// <summary>
		/// These two handlers keep Zoom between 0 and 10: zooming in lowers it and stops at 0,
		/// zooming out raises it and stops at 10. Example: Zoom 1, zoom in gives 0, and a second
		/// zoom in does nothing.
		/// </summary>
		private void menuItemZoomin_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			if (ps.MapImage != null && ps.Zoom > 0)
			{
				ps.Zoom--;
				ps.SearchType = MapsProxyServer.SearchTypes.LatLong;

				this.HideAll();
				ProxyControl = new ProxyServerProgressControl(null, ps);

				if (ProxyControl != null)
				{
					ProxyControl.ProxyRequestCompleted += ProxyControl_LatLongProxyRequestCompleted;
					ProxyControl.Dock = DockStyle.Bottom;
					this.Controls.Add(ProxyControl);
				}

				SetViewType(ViewType);
			}
		}

		#endregion

		#region private void menuItemZoomout_Click(object sender, EventArgs e)

		private void menuItemZoomout_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			if (ps.MapImage != null && ps.Zoom < 10)
			{
				ps.Zoom++;
				ps.SearchType = MapsProxyServer.SearchTypes.LatLong;

				this.HideAll();
				ProxyControl = new ProxyServerProgressControl(null, ps);

				if (ProxyControl != null)
				{
					ProxyControl.ProxyRequestCompleted += ProxyControl_LatLongProxyRequestCompleted;
					ProxyControl.Dock = DockStyle.Bottom;
					this.Controls.Add(ProxyControl);
				}

				SetViewType(ViewType);
			}
		}

		#endregion

		#region private void menuItemDirectionsTo_Click(object sender, EventArgs e)

		/// <summary>
		/// Copies the mapped location into the destination and opens Directions; from MapViewer,
		/// vType pushes MapViewer.
		/// </summary>
		private void menuItemDirectionsTo_Click(object sender, EventArgs e)
		{
			MapRteSelector.SelectIndex(1);
			rfDestination.StrFieldValue = rfLocation.StrFieldValue;
			vType = ViewTypes.Directions;
		}

		#endregion

		#region private void menuItemDirectionsFrom_Click(object sender, EventArgs e)

		private void menuItemDirectionsFrom_Click(object sender, EventArgs e)
		{
			MapRteSelector.SelectIndex(1);
			rfOrigin.StrFieldValue = rfLocation.StrFieldValue;
			vType = ViewTypes.Directions;
		}

		#endregion

		#region private void menuItemEmailImage_Click(object sender, EventArgs e)

		/// <summary>
		/// With no account the user is told and nothing is sent. With one account it is used
		/// without asking; with several the user picks one, and Cancel stops. The body names the
		/// last search's text and country, and the map image is attached.
		/// </summary>
		private void menuItemEmailImage_Click(object sender, EventArgs e)
		{
			List<OutlookAccount> lMailAccounts = Utility.GetEMailAccounts();

			if (lMailAccounts.Count == 0)
			{
				MessageBox.Show(SharedStrings.NoActiveEmailAcctsMsg, SharedStrings.AppName);
				return;
			}

			String sSelAcctName = String.Empty;

			if (lMailAccounts.Count == 1)
			{
				sSelAcctName = lMailAccounts[0].Name;
			}
			else
			{
				OutlookAccountsForm frmAcct = new OutlookAccountsForm();

				if (frmAcct.ShowDialog() != DialogResult.OK)
				{
					this.Activate();
					return;
				}

				sSelAcctName = frmAcct.AccountName;
				this.Activate();
			}

			OutlookEMailForm frmEMail = new OutlookEMailForm(Strings.EmailMapLocation);

			if (frmEMail.ShowDialog() == DialogResult.OK)
			{
				String addrTo = frmEMail.rfTo.StrFieldValue;
				String subject = String.Format(Strings.MappingSubjectFormat, SharedStrings.AppName);
				String body = String.Format(Strings.MappingBodyFormat, ps.MapFreeform, ps.MapCountry);

				Utility.EMail(sSelAcctName, addrTo, subject, body, ps.MapImage);
			}

			this.Activate();
		}

		#endregion

		#region private void menuItemEmailRoute_Click(object sender, EventArgs e)

		/// <summary>
		/// Chooses the account as menuItemEmailImage_Click does, but a cancelled choice leaves the
		/// name empty and the check below skips sending. The literal \r and \n pairs in the body
		/// format become real line breaks before the route viewer's directions text is appended.
		/// </summary>
		private void menuItemEmailRoute_Click(object sender, EventArgs e)
		{
			List<OutlookAccount> lMailAccounts = Utility.GetEMailAccounts();

			if (lMailAccounts.Count == 0)
			{
				MessageBox.Show(SharedStrings.NoActiveEmailAcctsMsg, SharedStrings.AppName);
				return;
			}

			String sSelAcctName = String.Empty;

			if (lMailAccounts.Count == 1)
			{
				sSelAcctName = lMailAccounts[0].Name;
			}
			else
			{
				OutlookAccountsForm frmAcct = new OutlookAccountsForm();

				if (frmAcct.ShowDialog() == DialogResult.OK)
				{
					sSelAcctName = frmAcct.AccountName;
				}

				this.Activate();
			}

			if (sSelAcctName != String.Empty)
			{
				OutlookEMailForm frmEMail = new OutlookEMailForm(Strings.EmailDrivingDirections);

				if (frmEMail.ShowDialog() == DialogResult.OK)
				{
					String addrTo = frmEMail.rfTo.StrFieldValue;
					String subject = String.Format(Strings.DirectionsSubjectFormat, SharedStrings.AppName);
					String body = String.Format(Strings.DirectionsBodyFormat, ps.OrigFreeform, ps.OrigCountry, ps.DestFreeform, ps.DestCountry);
					body = body.Replace("\\r", "\r");
					body = body.Replace("\\n", "\n");
					body += ctrlRouteViewer.DirectionsText;

					Utility.EMail(sSelAcctName, addrTo, subject, body, ps.RouteImage);
				}

				this.Activate();
			}
		}

		#endregion

		#region private void menuItemMapOrigin_Click(object sender, System.EventArgs e)

		/// <summary>
		/// Maps the route's origin: the origin text and country are copied into the Mapping fields
		/// and a map search runs. From RouteViewer, the completion handler's vType pushes
		/// RouteViewer, so Back from the map returns to the route.
		/// </summary>
		private void menuItemMapOrigin_Click(object sender, System.EventArgs e)
		{
			if (ProxyControl != null)
				return;

			rcDirections.EndEditMode();

			rfLocation.StrFieldValue = rfOrigin.StrFieldValue;
			rfCtryField.StrFieldValue = rfOrigCtryField.StrFieldValue;
			ps.ResetParameters();

			menuItemMap_Click(this, null);
		}

		#endregion

		#region private void menuItemMapDest_Click(object sender, System.EventArgs e)

		/// <summary>
		/// Same as menuItemMapOrigin_Click, using the destination and its country.
		/// </summary>
		private void menuItemMapDest_Click(object sender, System.EventArgs e)
		{
			if (ProxyControl != null)
				return;

			rcDirections.EndEditMode();

			rfLocation.StrFieldValue = rfDestination.StrFieldValue;
			rfCtryField.StrFieldValue = rfDestCtryField.StrFieldValue;
			ps.ResetParameters();

			menuItemMap_Click(this, null);
		}

		#endregion

		#region private void menuItemLastResults_Click(object sender, EventArgs e)

		/// <summary>
		/// Shows results already held in ps without a new request. In Directions, a route fetched
		/// in units other than the current default is requested again instead of shown.
		/// </summary>
		private void menuItemLastResults_Click(object sender, EventArgs e)
		{
			switch (ViewType)
			{
				case ViewTypes.Maps:
					if (ps.MapImage != null)
					{
						ctrlMapControl.Image = ps.MapImage;
						vType = ViewTypes.MapViewer;
					}
					
					break;
				case ViewTypes.Directions:
					if (ps.RouteResult.Legs.Count > 0)
					{
						if (!ExpressSettings.DefaultUnits.Equals(ps.RouteResult.Units))
						{
							menuItemRoute_Click(this, null);
						}
						else
						{
							ctrlRouteViewer.MapsProxy = ps;
							vType = ViewTypes.RouteViewer;
						}
					}

					break;
			}
		}

		#endregion

		#region private void menuItemLastEntries_Click(object sender, EventArgs e)

		/// <summary>
		/// Only the two entry views respond; each reloads its own panel's fields.
		/// </summary>
		private void menuItemLastEntries_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			switch (ViewType)
			{
				case ViewTypes.Directions:
					rcDirections.RefreshAllFields();
					break;
				case ViewTypes.Maps:
					rcMapping.RefreshAllFields();
					break;
			}
		}

		#endregion

		#region private void menuItemClearEntries_Click(object sender, EventArgs e)

		/// <summary>
		/// Empties the address text of the current entry view; the country fields keep their
		/// values.
		/// </summary>
		private void menuItemClearEntries_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			switch (ViewType)
			{
				case ViewTypes.Directions:
					rcDirections.EndEditMode();
					rfOrigin.StrFieldValue = String.Empty;
					rfDestination.StrFieldValue = String.Empty;
					rcDirections.Invalidate();
					break;
				case ViewTypes.Maps:
					rcMapping.EndEditMode();
					rfLocation.StrFieldValue = String.Empty;
					rcMapping.Invalidate();
					break;
			}
		}

		#endregion

		#region private void menuItemClearHistory_Click(object sender, EventArgs e)

		/// <summary>
		/// Clears the drop-down history of the current view's address fields, both ends in
		/// Directions.
		/// </summary>
		private void menuItemClearHistory_Click(object sender, EventArgs e)
		{
			if (ProxyControl != null)
				return;

			switch (ViewType)
			{
				case ViewTypes.Directions:
					rfOrigin.ClearHistory();
					rfDestination.ClearHistory();
					break;
				case ViewTypes.Maps:
					rfLocation.ClearHistory();
					break;
			}
		}

		#endregion

		/// <summary>
		/// The purchase item is checked again after the purchase form closes, with the same call
		/// the constructor makes.
		/// </summary>
		private void menuItemPurchase_Click(object sender, System.EventArgs e)
		{
			Helper.ShowFenbenixPurchaseForm(this, "MAPS");
			Utility.ManagePurchaseMenuItem(menuItemPurchase, "MAPS");
		}

		#region private void menuItemOK_Click(object sender, EventArgs e)

		/// <summary>
		/// Same as picking a row in the list, but the search is not run again. With no selected
		/// string nothing happens and the list stays open.
		/// </summary>
		private void menuItemOK_Click(object sender, EventArgs e)
		{
			String str = rlMultiplesHandler.GetSelectedItem() as String;

			if (str != null)
			{
				switch (ps.MultiplesReason)
				{
					case "addr1":
						rfLocation.StrFieldValue = str;
						break;
					case "frLine1":
						rfOrigin.StrFieldValue = str;
						break;
					case "toLine1":
						rfDestination.StrFieldValue = str;
						break;
				}

				this.Close();
			}
		}

		#endregion

		#region private void menuItemCancel_Click(object sender, EventArgs e)

		/// <summary>
		/// Close returns to the view stacked before the list and changes no field.
		/// </summary>
		private void menuItemCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		#endregion

		#region private void menuShare_Click(object sender, System.EventArgs e)

		/// <summary>
		/// Shares the directions on view: the route result is the content (ISupportShareContent).
		/// </summary>
		private void menuShare_Click(object sender, System.EventArgs e)
		{
			// Nothing is shared when no common service is available.
			IProvideCommonService iService = Utility.CommonService;

			if (iService != null)
			{
				Object shareObj = ps.RouteResult;

				iService.ShareContent(this, ShareContext.Maps, shareObj);
			}
		}

		#endregion
	}
}
