/*
 * Holds one ski resort report as strings, plus a flag that switches snow depth units between
 * centimetres and inches. Copy duplicates every private field. Serialize and Deserialize write and
 * read those fields in one fixed order that differs from the declaration order, so both methods
 * must change together. ProvideSmsMessage and ProvideEmailBody show only the sections whose values
 * are non-empty, and apply the same depth unit to new snow and base depth. The public Location
 * field is neither copied nor serialized and only appears in the share text header.
 */
using System.Text;

using RalleNix.Interfaces;

namespace RalleNix.Data
{
	public class WeaSkiReportItem : ISerializable, ISupportShareContent
	{
		/// <summary>
		/// Not part of Copy or the serialized record, so a copied or reloaded report has an empty
		/// Location until a caller sets it.
		/// </summary>
		public string Location = string.Empty;
		private string resort_code = string.Empty;
		private string name = string.Empty;
		private string state_cc = string.Empty;
		private string new_snow_min = string.Empty;
		private string new_snow_max = string.Empty;
		private string surface_condition = string.Empty;
		private string base_min = string.Empty;
		private string base_max = string.Empty;
		private string nbr_lifts_open = string.Empty;
		private string nbr_trails_open = string.Empty;
		private string skiable_acres = string.Empty;
		private string skiable_miles = string.Empty;
		private string percent_open = string.Empty;
		private string hours = string.Empty;
		private string operating_status = string.Empty;
		private string projected_operations = string.Empty;
		private string snow_comments = string.Empty;
		private string comments = string.Empty;
		private string snow_making = string.Empty;
		private string night_skiing = string.Empty;
		private string grooming = string.Empty;
		private string cross_country = string.Empty;
		private string snowboarding = string.Empty;
		/// <summary>
		/// Chooses "cm" or an inch mark for the snow depth ranges in both share texts, and is
		/// stored as the final value of the serialized record.
		/// </summary>
		private bool uses_metric = false;

		public string ResortCode 
		{
			get { return resort_code; }
			set { resort_code = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string State_CC
		{
			get { return state_cc; }
			set { state_cc = value; }
		}

		public string NewSnowMinimum
		{
			get { return new_snow_min; }
			set { new_snow_min = value; }
		}

		public string NewSnowMaximum
		{
			get { return new_snow_max; }
			set { new_snow_max = value; }
		}

		public string SurfaceCondition
		{
			get { return surface_condition; }
			set { surface_condition = value; }
		}

		public string BaseMinimum
		{
			get { return base_min; }
			set { base_min = value; }
		}

		public string BaseMaximum
		{
			get { return base_max; }
			set { base_max = value; }
		}

		public string NumberOfOpenLifts
		{
			get { return nbr_lifts_open; }
			set { nbr_lifts_open = value; }
		}

		public string NumberOfOpenTrails
		{
			get { return nbr_trails_open; }
			set { nbr_trails_open = value; }
		}
		
		public string SkiableAcres
		{
			get { return skiable_acres; }
			set { skiable_acres = value; }
		}

		public string SkiableMiles
		{
			get { return skiable_miles; }
			set { skiable_miles = value; }
		}

		public string PercentOpen
		{
			get { return percent_open; }
			set { percent_open = value; }
		}

		public string Hours
		{
			get { return hours; }
			set { hours = value; }
		}

		public string OperatingStatus
		{
			get { return operating_status; }
			set { operating_status = value; }
		}

		public string ProjectedOperations
		{
			get { return projected_operations; }
			set { projected_operations = value; }
		}

		public string SnowComments
		{
			get { return snow_comments; }
			set { snow_comments = value; }
		}

		public string Comments
		{
			get { return comments; }
			set { comments = value; }
		}

		public string SnowMaking
		{
			get { return snow_making; }
			set { snow_making = value; }
		}

		public string NightSkiing
		{
			get { return night_skiing; }
			set { night_skiing = value; }
		}

		public string Grooming
		{
			get { return grooming; }
			set { grooming = value; }
		}

		public string CrossCountry
		{
			get { return cross_country; }
			set { cross_country = value; }
		}

		public string SnowBoarding
		{
			get { return snowboarding; }
			set { snowboarding = value; }
		}

		public bool UsesMetric
		{
			get { return uses_metric; }
			set { uses_metric = value; }
		}

		public WeaSkiReportItem()
		{
		}

		/// <summary>
		/// Delegates to Copy, so passing null throws when Copy reads the source fields.
		/// </summary>
		public WeaSkiReportItem( WeaSkiReportItem item )
		{
			Copy( item );
		}

		/// <summary>
		/// Assigns all twenty-four private fields from the source report, leaving this report's
		/// Location unchanged.
		/// </summary>
		public void Copy( WeaSkiReportItem item )
		{
			resort_code = item.resort_code;
			name = item.name;
			state_cc = item.state_cc;
			new_snow_min = item.new_snow_min;
			new_snow_max = item.new_snow_max;
			surface_condition = item.surface_condition;
			base_min = item.base_min;
			base_max = item.base_max;
			nbr_lifts_open = item.nbr_lifts_open;
			nbr_trails_open = item.nbr_trails_open;
			skiable_acres = item.skiable_acres;
			skiable_miles = item.skiable_miles;
			percent_open = item.percent_open;
			hours = item.hours;
			operating_status = item.operating_status;
			projected_operations = item.projected_operations;
			snow_comments = item.snow_comments;
			comments = item.comments;
			snow_making = item.snow_making;
			night_skiing = item.night_skiing;
			grooming = item.grooming;
			cross_country = item.cross_country;
			snowboarding = item.snowboarding;
			uses_metric = item.uses_metric;
		}
		#region ISerializable Members
		/// <summary>
		/// After projected_operations, this writes snow_making through snowboarding and only then
		/// snow_comments and comments, which is not the declaration order. Deserialize follows the
		/// same order, and a null string field makes BinaryWriter.Write throw.
		/// </summary>
		bool ISerializable.Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write( this.resort_code ); 
			writer.Write( this.name );
			writer.Write( this.state_cc );
			writer.Write( this.new_snow_min );
			writer.Write( this.new_snow_max );
			writer.Write( this.surface_condition );
			writer.Write( this.base_min );
			writer.Write( this.base_max );
			writer.Write( this.nbr_lifts_open );
			writer.Write( this.nbr_trails_open );
			writer.Write( this.skiable_acres );
			writer.Write( this.skiable_miles );
			writer.Write( this.percent_open );
			writer.Write( this.hours );
			writer.Write( this.operating_status );
			writer.Write( this.projected_operations );
			writer.Write( this.snow_making );
			writer.Write( this.night_skiing );
			writer.Write( this.grooming );
			writer.Write( this.cross_country );
			writer.Write( this.snowboarding );
			writer.Write( this.snow_comments );
			writer.Write( this.comments );
			writer.Write(this.uses_metric );
			return( true );
		}

		/// <summary>
		/// Must read in exactly the order Serialize writes, or later values land in the wrong
		/// fields. On any exception it logs a warning and returns false, and fields already read
		/// keep their new values.
		/// </summary>
		bool ISerializable.Deserialize(System.IO.BinaryReader reader, string version)
		{
			try
			{
				this.resort_code = reader.ReadString();
				this.name = reader.ReadString();
				this.state_cc = reader.ReadString();
				this.new_snow_min = reader.ReadString();
				this.new_snow_max = reader.ReadString();
				this.surface_condition = reader.ReadString();
				this.base_min = reader.ReadString(); 
				this.base_max = reader.ReadString();
				this.nbr_lifts_open = reader.ReadString();
				this.nbr_trails_open = reader.ReadString();
				this.skiable_acres = reader.ReadString();
				this.skiable_miles = reader.ReadString();
				this.percent_open = reader.ReadString();
				this.hours = reader.ReadString();
				this.operating_status = reader.ReadString();
				this.projected_operations = reader.ReadString();
				this.snow_making = reader.ReadString();
				this.night_skiing = reader.ReadString();
				this.grooming = reader.ReadString();
				this.cross_country = reader.ReadString();
				this.snowboarding = reader.ReadString();
				this.snow_comments = reader.ReadString();
				this.comments = reader.ReadString();
				this.uses_metric = reader.ReadBoolean();
			}
			catch
			{
				RalleNix.util.logging.Logger.global.warning( "WeaSkiReportItem.Deserialize exception" );
				return( false );
			}
			return( true );
		}
		#endregion

		#region ISupportShareContent Members
		/// <summary>
		/// A depth range prints with the unit after each end. For example, with a minimum of "2", a
		/// maximum of "6" and imperial units, the text is `2" - 6"`, and with metric units it is
		/// "2cm - 6cm".
		/// </summary>
		public string ProvideSmsMessage()
		{
			string units = ( UsesMetric == true ? "cm" : "\"" );

			StringBuilder sb = new StringBuilder();
			sb.Append( "<Name> has sent you a Pocket Express Ski Report for " );
			sb.Append( this.Location );

			// New Snow
			if ( this.NewSnowMinimum.Length > 0 || this.NewSnowMaximum.Length > 0 )
			{
				// The range is shown when either end is non-empty, so with only a maximum of "6"
				// in metric the text reads "cm - 6cm". This first section has no leading space, so
				// it follows the Location text directly.
				sb.Append( "New Snow: " );
				sb.Append( string.Format( "{0}{1} - {2}{3}", NewSnowMinimum, units, NewSnowMaximum, units ) );
			}
			// Surface Conditions
			if ( this.SurfaceCondition.Length > 0 )
			{
				// Every later section starts with a space to separate it from the previous text,
				// because the SMS adds no other separators.
				sb.Append( " Surface Conditions: " );
				sb.Append( this.SurfaceCondition );
			}

			// Base Depth
			if ( this.BaseMinimum.Length > 0 || this.BaseMaximum.Length > 0 )
			{
				// Uses the same units and either-end rule as the new snow range.
				sb.Append( " Base Depth: " );
				sb.Append( string.Format( "{0}{1} - {2}{3}", BaseMinimum, units, BaseMaximum, units ) );
			}
			// Number of Lifts Open
			if ( this.NumberOfOpenLifts.Length > 0 )
			{
				sb.Append( " # of Lifts Open: " );
				sb.Append( this.NumberOfOpenLifts );
			}
			// Number of Trails Open
			if ( this.NumberOfOpenTrails.Length > 0 )
			{
				sb.Append( " # of Trails Open: " );
				sb.Append( this.NumberOfOpenTrails );
			}
			// Grooming
			if ( this.Grooming.Length > 0 )
			{
				sb.Append( " Grooming: " );
				sb.Append( this.Grooming );
			}
			// Skiable Acres
			if ( this.SkiableAcres.Length > 0 )
			{
				sb.Append( " Skiable Acres: " );
				sb.Append( this.SkiableAcres );
			}
			// Percentage Open
			if ( this.PercentOpen.Length > 0 )
			{
				sb.Append( " % Open: " );
				sb.Append( this.PercentOpen );
			}
			// Hours
			if ( this.Hours.Length > 0 )
			{
				// Sections are added in a fixed order regardless of which ones are present. Fields
				// such as comments, snow making and operating status never appear in the SMS.
				sb.Append( " Hours of Operation: " );
				sb.Append( this.Hours );
			}
			// Snow Comments
			if ( this.SnowComments.Length > 0 )
			{
				sb.Append( " Snow Comments: " );
				sb.Append( this.SnowComments );
			}

			// The "<Message>" token and the SMS tag line end every message, even when no section
			// was added.
			sb.Append( " - <Message>" );
			sb.Append( SharedStrings.SMSTagLine );

			return sb.ToString();
		}

		public string ProvideEmailSubject()
		{
			return "Pocket Express Ski Report";
		}

		/// <summary>
		/// Builds the same sections as the SMS, in the same order and under the same non-empty
		/// tests, but ends each section with a newline instead of starting it with a space.
		/// </summary>
		public string ProvideEmailBody()
		{
			string units = ( UsesMetric == true ? "cm" : "\"" );

			StringBuilder sb = new StringBuilder();
			sb.Append( "<Name> has sent you a Pocket Express Ski Report for " );
			sb.Append( this.Location );
			sb.Append( "\n\n\n" );
			// The "<Message>" token is followed by no separator, so the first section present
			// starts on the same line as the token.
			sb.Append( "<Message>" );

			// New Snow
			if ( this.NewSnowMinimum.Length > 0 || this.NewSnowMaximum.Length > 0 )
			{
				sb.Append( "New Snow: " );
				// Produces the same range format as the SMS, with a depth unit after each end.
				sb.Append( string.Format( "{0}{1} - {2}{3}", NewSnowMinimum, units, NewSnowMaximum, units ) );
				sb.Append( "\n" );
			}
			// Surface Conditions
			if ( this.SurfaceCondition.Length > 0 )
			{
				sb.Append( "Surface Conditions: " );
				sb.Append( this.SurfaceCondition );
				sb.Append( "\n" );
			}
			// Base Depth
			if ( this.BaseMinimum.Length > 0 || this.BaseMaximum.Length > 0 )
			{
				sb.Append( "Base Depth: " );
				sb.Append( string.Format( "{0}{1} - {2}{3}", BaseMinimum, units, BaseMaximum, units ) );
				sb.Append( "\n" );
			}
			// Number of Lifts Open
			if ( this.NumberOfOpenLifts.Length > 0 )
			{
				sb.Append( "# of Lifts Open: " );
				sb.Append( this.NumberOfOpenLifts );
				sb.Append( "\n" );
			}
			// Number of Trails Open
			if ( this.NumberOfOpenTrails.Length > 0 )
			{
				sb.Append( "# of Trails Open: " );
				sb.Append( this.NumberOfOpenTrails );
				sb.Append( "\n" );
			}
			// Grooming
			if ( this.Grooming.Length > 0 )
			{
				sb.Append( "Grooming: " );
				sb.Append( this.Grooming );
				sb.Append( "\n" );
			}
			// Skiable Acres
			if ( this.SkiableAcres.Length > 0 )
			{
				sb.Append( "Skiable Acres: " );
				sb.Append( this.SkiableAcres );
				sb.Append( "\n" );
			}
			// Percentage Open
			if ( this.PercentOpen.Length > 0 )
			{
				sb.Append( "% Open: " );
				sb.Append( this.PercentOpen );
				sb.Append( "\n" );
			}
			// Hours
			if ( this.Hours.Length > 0 )
			{
				sb.Append( "Hours of Operation: " );
				sb.Append( this.Hours );
				sb.Append( "\n" );
			}
			// Snow Comments
			if ( this.SnowComments.Length > 0 )
			{
				// Unlike the other email labels, this one starts with a space, so the snow
				// comments line begins with a space.
				sb.Append( " Snow Comments: " );
				sb.Append( this.SnowComments );
				sb.Append( "\n" );
			}

			// The tag line is appended after the last section's newline, so it begins on a new
			// line whenever at least one section was added.
			sb.Append( SharedStrings.EmailTagLine );

			return sb.ToString();
		}

		#endregion
	}
}
