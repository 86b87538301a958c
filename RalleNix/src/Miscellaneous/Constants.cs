/*
 * Holds values shared across the program: fixed strings, a date format, help page names, static
 * settings that other code may assign, and drawing resources. Fonts, brushes, pens, the scroll bar
 * width and the text heights are created on first read. Each is cached in a protected or private
 * static field, where a sentinel of null, -1 or 0 means not yet made. Later reads return the same
 * object, so every caller shares one GDI object, and disposing it would affect every other user.
 * Brushes and pens built from the Color fields take whatever color those fields hold at the moment
 * of first access.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RalleNix.Miscellaneous
{
	public class Constants
	{
		// Web site constants re: EULA
		public const string EULA_URL = "http://express.dranerel.example/eula/eula.html";

		// Used in "About" pages and wherever else we refer to the product name, which may change
		// for channel partner-specific versions, so it's nice to have a common reference
		public const string AppName = "Pocket Express"; 
		public const string AppNameShort = "Express";

		/// <summary>
		/// Custom format with a 24-hour clock and zero-padded fields, so a time of 1:05:09 PM is
		/// written 13:05:09; the date part runs year, month, day.
		/// </summary>
		public const string DateTimeParseFormat = "yyyy-MM-dd HH:mm:ss";

		// Supercall constants

		public static string CurrentVersion = "4.26";
		/// <summary>
		/// SupercallURLElement's documentation names this as the product id written ahead of each
		/// parameter key.
		/// </summary>
		public static string Ref_Id = "ex_lanravo";
        public static string SN = "2";
		public static int DisplayPremiumInfo =  0;
		public static int SupportTestFlag =  0;

        public static int AutoUpdateStagger = 30;

		// Home bubbles constants
		public const string strHomeNews = "{8783A169-A7C9-426d-8EC6-F189A2026714}";
		public const string strHomeStocks = "{12FD7EDF-E232-4bd2-A036-72D525B11522}";
		public const string strHomeWeather = "{B3332592-A7F3-41cc-991C-753AF8247882}";
		/// <summary>
		/// Parsed from the string constants above when the class is first initialized, so each Guid
		/// always matches its string form, and editing a string changes the Guid too.
		/// </summary>
		public static System.Guid guidHomeNews = new System.Guid(strHomeNews);
		public static System.Guid guidHomeStocks = new System.Guid(strHomeStocks);
		public static System.Guid guidHomeWeather = new System.Guid(strHomeWeather);

		/// <summary>
		/// These start as empty strings rather than null, so concatenating them before they are
		/// assigned adds nothing and does not throw.
		/// </summary>
		public static string AppendURL = string.Empty;
		public static string ContentServer = string.Empty;

		// Memory 
		public static bool TraceMemory = false;

		/// <summary>
		/// Base of the Windows range for application-defined messages; private message ids can be
		/// built as offsets from it.
		/// </summary>
		public const int WM_USER = 0x0400;

		// Help location and help pages
		public const string HelpLocation = @"http://www.dranerel.example/downloads/express/help/426/wm/us/<LANG>/";
		/// <summary>
		/// Page file names meant to follow HelpLocation. Several topics share one page: InboxHelp
		/// and DraroDorHelp name the same file, and so do the three search entries.
		/// </summary>
		public const string DraroDorHelp = @"DraroDor-Extras.htm";
		public const string InboxHelp = @"DraroDor-Extras.htm";
		public const string NewsHelp = @"news.htm";
		public const string SportsHelp = @"sports.htm";
		public const string WeatherHelp = @"weather.htm";
		public const string MoneyHelp = @"stocks.htm";
		public const string HollywoodHelp = @"entertain.htm";
		public const string Four11Help = @"search.htm";
		public const string DictionaryHelp = @"search.htm";
		public const string MapsHelp = @"search.htm";
		public const string TravelHelp = @"travel.htm";
		public const string CatalogHelp = @"catalog.htm";

		#region Constants Empty Fields
		/// <summary>
		/// Color fields are static but not readonly. A SolidBrush or Pen stores its color when
		/// created, so a change here after first use does not reach a brush or pen that already
		/// exists.
		/// </summary>
		public static Color ColorInactiveShading = Color.LightGray;
		// SELECTED COLOR CONSTANTS
		public static Color ColorShading = Color.Khaki;

		// Text separator line color
		public static Color ColorSeparatorLine = Color.LightGray;

		// Text box background color for the text box used on Palma for
		// all of the Pocket Express control fields.
		// We "simulate" focus on the Palma platform for these text boxes by drawing the background of the Text box in this
		// color only when we know ew have focus. The color is consistent with the File Explorer
		// in the Palma platform
		// In the case of file explorer, there is no simulation, since the Grid will get focus.
		public static Color ColorPalmControlFocus = Color.FromArgb(42, 105, 205);


		// Font SIZE CONSTANTS
		protected static float normalSize { get { if (_normalSize == -1) _normalSize = 8; return _normalSize; } }
		/// <summary>
		/// The first read picks 7 on Pocket PC and 6.5 otherwise. That choice then stays fixed for
		/// the run, even if Configuration reports a different platform later.
		/// </summary>
		protected static float smallSize {get {if (_smallSize== -1)
			{
			  if (Configuration.IsPocketPC)
				_smallSize = 7;
			  else
				_smallSize = 6.5f;
			} // Palma 6.5, PPC=7
			return _smallSize;
		}}
		protected static float tallSize { get { if (_tallSize == -1) _tallSize = 12; return _tallSize; } }

		// initializers for fonts
		protected static float _normalSize = -1;
		/// <summary>
		/// A value of -1 marks a size not chosen yet; the getters above replace it on first read.
		/// </summary>
		protected static float _smallSize = -1;
		protected static float _tallSize = -1;

		// GDI CONSTANTS
		public static int CXVSCROLL {get {
			// SM_CXVSCROLL is the system width of a vertical scroll bar in pixels. It is asked for
			// once and then cached, with -1 meaning not yet read.
			if (_cxvscroll == -1) _cxvscroll = Utility.GetSystemMetrics((int)Utility.SystemMetrics.SM_CXVSCROLL);
			return _cxvscroll;}}
		protected static int _cxvscroll = -1;

		// FONT CONSTANTS
		public static Font FontBold
		{
			// Every font here is Arial and is built once from the size getters, so the first font
			// read also fixes the size choice. Styles combine with the | operator, as in the next
			// two fonts.
			get { if (_FontBold==null)
					  _FontBold = new Font("Arial", normalSize, FontStyle.Bold); 
				return _FontBold; }
		}
		protected static Font _FontBold = null;

		public static Font FontBoldItalic
		{
			get { if (_FontBoldItalic==null)
					  _FontBoldItalic = new Font("Arial", normalSize, FontStyle.Bold | FontStyle.Italic); 
				return _FontBoldItalic; }
		}
		 protected static Font _FontBoldItalic = null;

		public static Font FontBoldUnderline
		{
			get { if (_FontBoldUnderline==null)
					  _FontBoldUnderline = new Font("Arial", normalSize, FontStyle.Bold | FontStyle.Underline); 
				return _FontBoldUnderline; }
		}
		 protected static Font _FontBoldUnderline = null;

		public static Font FontNormal
		{
			get { if (_FontNormal==null)
					_FontNormal = new Font("Arial", normalSize, FontStyle.Regular); 
				return _FontNormal; }
		}
		 protected static Font _FontNormal = null;

		public static Font FontNormalUnderline
		{
			get { if (_FontNormalUnderline==null)
					_FontNormalUnderline = new Font("Arial", normalSize, FontStyle.Underline); 
				return _FontNormalUnderline; }
		}
		 protected static Font _FontNormalUnderline = null;

		public static Font FontNormalEdit
		{
			// Same face, size and style as FontNormal, but a separate cached instance, so the two
			// are distinct objects that look alike.
			get { if (_FontNormalEdit==null)
					_FontNormalEdit = new Font("Arial", normalSize, FontStyle.Regular); 
				return _FontNormalEdit; }
		}
		 protected static Font _FontNormalEdit = null;

		public static Font FontSmall
		{
			// Uses smallSize, so the result depends on the platform check: 7 points on Pocket PC,
			// 6.5 otherwise.
			get { if (_FontSmall==null)
					_FontSmall = new Font("Arial", smallSize, FontStyle.Regular); 
				return _FontSmall; }
		}
		 protected static Font _FontSmall = null;

		public static Font FontSmallBold
		{
			get { if (_FontSmallBold==null)
					_FontSmallBold = new Font("Arial", smallSize, FontStyle.Bold); 
				return _FontSmallBold; }
		}
		 protected static Font _FontSmallBold = null;

		public static Font FontItalic
		{
			get { if (_FontItalic==null)
					_FontItalic = new Font("Arial", normalSize, FontStyle.Italic); 
				return _FontItalic; }
		}
		 protected static Font _FontItalic = null;

		public static Font FontTallBold
		{
			get { if (_FontTallBold==null)
					_FontTallBold = new Font("Arial", tallSize, FontStyle.Bold); 
				return _FontTallBold; }
		}
		 protected static Font _FontTallBold = null;

		public static Font FontTallNormal
		{
			get { if (_FontTallNormal==null)
					_FontTallNormal = new Font("Arial", tallSize, FontStyle.Regular); 
				return _FontTallNormal; }
		}
		 protected static Font _FontTallNormal = null;


		// BRUSH CONSTANTS
		public static SolidBrush BlackBrush
		{
			// Brushes follow the same lazy pattern: null until first read, then one shared
			// SolidBrush for the rest of the run.
			get { if (_BlackBrush==null)
					_BlackBrush = new SolidBrush(Color.Black); 
				return _BlackBrush; }
		}
		 protected static SolidBrush _BlackBrush = null;

		public static SolidBrush WhiteBrush
		{
			get { if (_WhiteBrush==null)
					_WhiteBrush = new SolidBrush(Color.White); 
				return _WhiteBrush; }
		}
		 protected static SolidBrush _WhiteBrush = null;

		public static SolidBrush RedBrush
		{
			get { if (_RedBrush==null)
					_RedBrush = new SolidBrush(Color.Red); 
				return _RedBrush; }
		}
		 protected static SolidBrush _RedBrush = null;

		public static SolidBrush BlueBrush
		{
			get { if (_BlueBrush==null)
					_BlueBrush = new SolidBrush(Color.Blue); 
				return _BlueBrush; }
		}
		 protected static SolidBrush _BlueBrush = null;

		public static SolidBrush GreenBrush
		{
			get { if (_GreenBrush==null)
					_GreenBrush = new SolidBrush(Color.Green); 
				return _GreenBrush; }
		}
		 protected static SolidBrush _GreenBrush = null;

		public static SolidBrush DkGreenBrush
		{
			get { if (_DkGreenBrush==null)
					_DkGreenBrush = new SolidBrush(Color.DarkGreen); 
				return _DkGreenBrush; }
		}
		 protected static SolidBrush _DkGreenBrush = null;
		
		public static SolidBrush DkBlueBrush
		{
			get { if (_DkBlueBrush==null)
					_DkBlueBrush = new SolidBrush(Color.DarkBlue); 
				return _DkBlueBrush; }
		}
		 protected static SolidBrush _DkBlueBrush = null;

		public static SolidBrush GrayBrush
		{
			// The 192,192,192 value is lighter than Color.Gray, which is 128,128,128 and is what
			// GrayPen below uses, so this brush and that pen differ in shade.
			get { if (_GrayBrush==null)
					_GrayBrush = new SolidBrush(Color.FromArgb(192, 192, 192)); 
				return _GrayBrush; }
		}
		 protected static SolidBrush _GrayBrush = null;
		
		public static SolidBrush ShadingBrush
		{
			// Takes ColorShading as it stands at first read; later edits to ColorShading are not
			// seen by this brush.
			get { if (_ShadingBrush==null)
					_ShadingBrush = new SolidBrush(ColorShading); 
				return _ShadingBrush; }
		}
		 protected static SolidBrush _ShadingBrush = null;

		public static SolidBrush InactiveShadingBrush
		{
			get { if (_InactiveShadingBrush==null)
					_InactiveShadingBrush = new SolidBrush(ColorInactiveShading); 
				return _InactiveShadingBrush; }
		}
		 protected static SolidBrush _InactiveShadingBrush = null;
		
		// PEN CONSTANTS
		public static Pen SeparatorLinePen
		{
			// Pens built from a color alone have a width of one unit; the shading and separator
			// pens copy their Color field at first read.
			get { if (_SeparatorLinePen==null)
					_SeparatorLinePen = new Pen(ColorSeparatorLine); 
				return _SeparatorLinePen; }
		}
		 protected static Pen _SeparatorLinePen = null;

		public static Pen ShadingPen
		{
			get { if (_ShadingPen==null)
					_ShadingPen = new Pen(ColorShading); 
				return _ShadingPen; }
		}
		 protected static Pen _ShadingPen = null;

		public static Pen BlackPen
		{
			get { if (_BlackPen==null)
					_BlackPen = new Pen(Color.Black); 
				return _BlackPen; }
		}
		 protected static Pen _BlackPen = null;

		public static Pen WhitePen
		{
			get { if (_WhitePen==null)
					_WhitePen = new Pen(Color.White); 
				return _WhitePen; }
		}
		 protected static Pen _WhitePen = null;

		public static Pen GrayPen
		{
			get { if (_GrayPen==null)
					_GrayPen = new Pen(Color.Gray); 
				return _GrayPen; }
		}
		 protected static Pen _GrayPen = null;

		public static Pen DkBluePen
		{
			get { if (_DkBluePen==null)
					_DkBluePen = new Pen(Color.DarkBlue); 
				return _DkBluePen; }
		}
		 protected static Pen _DkBluePen = null;

		public static int FontBoldHeight
		{
			// Measures the sample text Aj, whose tall A and descending j cover the full line
			// height, and truncates the result: a height of 13.8 becomes 13. Zero means not
			// measured yet, so a result that truncates to 0 would be measured again on every read.
			get { if (_FontBoldHeight == 0)
				{
					// A Control is created only to obtain a Graphics for measuring; both are
					// disposed right after, while the measured font stays cached.
					Control cnt = new Control();
					Graphics g = cnt.CreateGraphics();
					_FontBoldHeight = (int) g.MeasureString("Aj", Constants.FontBold).Height;
					g.Dispose();
					cnt.Dispose();
				}
				return _FontBoldHeight; }
		}
		private static int _FontBoldHeight = 0;

		public static int FontNormalHeight
		{
			// Same measurement as FontBoldHeight, using FontNormal.
			get { if (_FontNormalHeight == 0)
				{
					Control cnt = new Control();
					Graphics g = cnt.CreateGraphics();
					_FontNormalHeight = (int) g.MeasureString("Aj", Constants.FontNormal).Height;
					g.Dispose();
					cnt.Dispose();
				}
				return _FontNormalHeight; }
		}
		private static int _FontNormalHeight = 0;

		public static int FontTallHeight
		{
			// Same measurement, using FontTallNormal at the tall size of 12.
			get { if (_FontTallHeight == 0)
				{
					Control cnt = new Control();
					Graphics g = cnt.CreateGraphics();
					_FontTallHeight = (int) g.MeasureString("Aj", Constants.FontTallNormal).Height;
					g.Dispose();
					cnt.Dispose();
				}
				return _FontTallHeight; }
		}
		private static int _FontTallHeight = 0;

		public static int FontSmallHeight
		{
			get { if (_FontSmallHeight == 0)
				{
					Control cnt = new Control();
					Graphics g = cnt.CreateGraphics();
					// Uses FontSmall, so this height follows the platform-dependent small size.
					_FontSmallHeight = (int) g.MeasureString("Aj", Constants.FontSmall).Height;
					g.Dispose();
					cnt.Dispose();
				}
				return _FontSmallHeight; }
		}
		private static int _FontSmallHeight = 0;
		#endregion
	}
}
