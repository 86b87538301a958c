/*
 * Exposes localized UI text for the Maps project through static read-only properties. Each
 * property looks up a fixed key on one shared instance of this class, which is built on first use.
 * Building it sets the resource project and loads resources for the language in
 * ExpressSettings.Language. Callers never create or initialize anything themselves; the first
 * property read does that.
 */
using System;
using System.Text;
using RalleNix;

namespace Maps.Data
{
	public class Strings : RalleNix.Data.BaseStrings
	{
		#region Constructors
		/// <summary>
		/// Holds the single shared instance; it stays null until the Instance getter first runs.
		/// </summary>
		static Strings _Instance;
		static Strings Instance
		{
			// The instance is created lazily on first access and then reused, so the language is
			// read only once, when it is built.
			get
			{
				if (_Instance == null)
					_Instance = new Strings();
				return _Instance;
			}
		}

		/// <summary>
		/// The constructor is private, so the Instance getter is the only way to create the object.
		/// </summary>
		Strings()
		{
			// The project name is assigned before LoadResources is called in the next statement.
			resourceProject = "Maps";
			LoadResources(RalleNix.Data.ExpressSettings.Language);
		}
		#endregion
		#region Fields

		/// <summary>
		/// Every property calls GetString each time it is read, and this class keeps no copy of the
		/// result. Keys are not contiguous, because S5, S19 and S43 to S45 are skipped, so a new
		/// property must use the exact key present in the resources.
		/// </summary>
		public static String AddressBookElipsis { get { return Instance.GetString( "S1" ); } }
		public static String SearchElipsis { get { return Instance.GetString( "S2" ); } }
		public static String Mapping { get { return Instance.GetString( "S3" ); } }
		public static String Directions { get { return Instance.GetString( "S4" ); } }
		public static String ExpressMaps { get { return Instance.GetString( "S6" ); } }
		public static String Destination { get { return Instance.GetString( "S7" ); } }
		public static String Origin { get { return Instance.GetString( "S8" ); } }
		public static String Location { get { return Instance.GetString( "S9" ); } }
		public static String SampleStatic1 { get { return Instance.GetString( "S10" ); } }
		public static String SampleStatic2 { get { return Instance.GetString( "S11" ); } }
		public static String SampleStatic3 { get { return Instance.GetString( "S12" ); } }
		public static String SampleStatic4 { get { return Instance.GetString( "S13" ); } }
		public static String SampleStatic5 { get { return Instance.GetString( "S14" ); } }
		public static String Clear { get { return Instance.GetString( "S15" ); } }
		public static String Route { get { return Instance.GetString( "S16" ); } }
		public static String ZoomInPlus { get { return Instance.GetString( "S17" ); } }
		public static String ZoomOutMinus { get { return Instance.GetString( "S18" ); } }
		public static String Dest { get { return Instance.GetString( "S20" ); } }
		public static String SelectContact { get { return Instance.GetString( "S21" ); } }
		public static String ErrorMsg { get { return Instance.GetString( "S22" ); } }
		public static String MappingSubjectFormat { get { return Instance.GetString( "S23" ); } }
		public static String MappingBodyFormat { get { return Instance.GetString( "S24" ); } }
		public static String DirectionsSubjectFormat { get { return Instance.GetString( "S25" ); } }
		public static String DirectionsBodyFormat { get { return Instance.GetString( "S26" ); } }
		public static String MapOrigin { get { return Instance.GetString( "S27" ); } }
		public static String MapDestination { get { return Instance.GetString( "S28" ); } }
		public static String FullScreen { get { return Instance.GetString( "S29" ); } }
		public static String Move { get { return Instance.GetString( "S30" ); } }
		public static String North { get { return Instance.GetString( "S31" ); } }
		public static String South { get { return Instance.GetString( "S32" ); } }
		public static String East { get { return Instance.GetString( "S33" ); } }
		public static String West { get { return Instance.GetString( "S34" ); } }
		public static String ZoomIn { get { return Instance.GetString( "S35" ); } }
		public static String ZoomOut { get { return Instance.GetString( "S36" ); } }
		/// <summary>
		/// The six route format properties map in order to keys S37 through S42: the three _EN
		/// variants first, then the three _M variants.
		/// </summary>
		public static String MapsRouteFormat1_EN { get { return Instance.GetString( "S37" ); } }
		public static String MapsRouteFormat2_EN { get { return Instance.GetString( "S38" ); } }
		public static String MapsRouteFormat3_EN { get { return Instance.GetString( "S39" ); } }
		public static String MapsRouteFormat1_M { get { return Instance.GetString( "S40" ); } }
		public static String MapsRouteFormat2_M { get { return Instance.GetString( "S41" ); } }
		public static String MapsRouteFormat3_M { get { return Instance.GetString( "S42" ); } }
		public static String ErrorMsg2 { get { return Instance.GetString( "S46" ); } }
		public static String EmailMapLocation { get { return Instance.GetString( "S47" ); } }
		public static String EmailDrivingDirections { get { return Instance.GetString( "S48" ); } }
		#endregion
	}
}
