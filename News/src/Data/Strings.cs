using System;
using System.Text;
using RalleNix;

namespace News.Data
{
	/// <summary>
	/// The News string table. Every property goes through one shared instance, so the resources
	/// are loaded once, on the first property read from anywhere.
	/// </summary>
	public class Strings : RalleNix.Data.BaseStrings
	{
		#region Constructors
		static Strings _Instance;
		/// <summary>
		/// Built on first use and then kept, with the language ExpressSettings.Language had then.
		/// </summary>
		static Strings Instance
		{
			get
			{
				if (_Instance == null)
					_Instance = new Strings();
				return _Instance;
			}
		}

		/// <summary>
		/// Private, so Instance is the only place an object of this class is created.
		/// </summary>
		Strings()
		{
			// Set before LoadResources, which reads strings\News.[language].txt.
			resourceProject = "News";
			LoadResources(RalleNix.Data.ExpressSettings.Language);
		}
		#endregion
		#region Fields

		/// <summary>
		/// The key string, not the property name, selects the text.
		/// </summary>
		public static String ExpressNews { get { return Instance.GetString( "S1" ); } }
		public static String NewsSettings { get { return Instance.GetString( "S2" ); } }
		public static String UpdateNowMsg { get { return Instance.GetString( "S3" ); } }
		public static String PleaseUpdate { get { return Instance.GetString( "S4" ); } }
		public static String UpdateFormat { get { return Instance.GetString( "S5" ); } }
		public static String Categories { get { return Instance.GetString( "S6" ); } }
		public static String StoriesPerCategory { get { return Instance.GetString( "S7" ); } }
		public static String Summary { get { return Instance.GetString( "S8" ); } }
		public static String FullText { get { return Instance.GetString( "S9" ); } }
		public static String StoryType { get { return Instance.GetString( "S10" ); } }
		#endregion
	}
}
