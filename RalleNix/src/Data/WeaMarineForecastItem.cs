/*
 * Holds one marine forecast period for a location as plain strings, and turns coded day values
 * into display names through SharedStrings. Copy, Serialize and Deserialize all move the same
 * private fields. Serialize and Deserialize must handle them in exactly the same order, because
 * the binary stream carries no field names. ProvideSmsMessage and ProvideEmailBody build shareable
 * text from the properties, with UsesMetric choosing the unit words. The public Location field
 * sits outside that set: it is neither copied nor serialized, so callers set it before asking for
 * share text.
 */
using System;
using System.Text;

using RalleNix.Interfaces;

namespace RalleNix.Data
{
	public class WeaMarineForecastItem : ISerializable, ISupportShareContent
	{
		/// <summary>
		/// Copy and Serialize both skip this field, so a copied or reloaded item starts with an
		/// empty Location until the caller assigns one.
		/// </summary>
		public string Location = string.Empty;

		/// <summary>
		/// Holds either a segment code "0" to "3", which DaySegment and DaySegmentAbbr turn into
		/// names, or any other text, which both return unchanged.
		/// </summary>
		private string day_segment = string.Empty;
		/// <summary>
		/// Holds either a weekday code "0" to "6", counted from Sunday, or free text such as a full
		/// day name, which the getters pass through or shorten.
		/// </summary>
		private string day_of_week = string.Empty;
		private string wind_desc = string.Empty;
		private string sea_state = string.Empty;
		private string wave_desc = string.Empty;
		private string surf_desc = string.Empty;
		private string wind_speed = string.Empty;			
		private string wind_dir_abbr = string.Empty;
		private string wave_height = string.Empty;
		private string mean_wave_dir_abbr = string.Empty;
		private string mean_wave_period = string.Empty;
		private string wind_wave_dir_abbr = string.Empty;
		private string wind_wave_period = string.Empty;
		private string peak_wave_dir_abbr = string.Empty;		
		private string peak_wave_period = string.Empty;
		/// <summary>
		/// Stored without a unit mark, because the SeaSurfaceTemp getter adds the degree sign on
		/// every read.
		/// </summary>
		private string sea_surface_temp = string.Empty;
		/// <summary>
		/// Picks "kph" and metric wave units over "mph" and "feet" in the share text, and is
		/// serialized as the last value of the record.
		/// </summary>
		private bool uses_metric = false;
		private string wave_icon = string.Empty;
		private string wind_icon = string.Empty;

		
		public bool UsesMetric
		{
			get { return uses_metric; }
			set { uses_metric = value; }
		}
		
		public string DaySegment
		{
			get 
			{ 
				// Known codes map to localized names; anything else, including an empty string, is
				// returned as stored. For example, "2" gives SharedStrings.Evening and "Dusk"
				// gives "Dusk".
				switch( day_segment )
				{
				case "0":
					return SharedStrings.Morning;
				case "1":
					return SharedStrings.Afternoon;
				case "2":
					return SharedStrings.Evening;
				case "3":
					return SharedStrings.Night;
				default:
					return day_segment;
				}
			}
			set { day_segment = value; }
		}

		/// <summary>
		/// Read-only view of the same day_segment field, so it changes whenever DaySegment is set.
		/// </summary>
		public string DaySegmentAbbr
		{
			get
			{
				switch( day_segment )
				{
				case "0":
					return SharedStrings.MorningAbbr;
				case "1":
					return SharedStrings.AfternoonAbbr;
				case "2":
					return SharedStrings.EveningAbbr;
				case "3":
					return SharedStrings.NightAbbr;
				default:
					return day_segment;
				}
			}
		}

		public string DayOfWeek
		{
			get 
			{
				switch( day_of_week )
				{
				case "0":
					return SharedStrings.Sunday;
				case "1":
					return SharedStrings.Monday;
				case "2":
					return SharedStrings.Tuesday;
				case "3":
					return SharedStrings.Wednesday;
				case "4":
					return SharedStrings.Thursday;
				case "5":
					return SharedStrings.Friday;
				case "6":
					return SharedStrings.Saturday;
				default:
					return day_of_week;
				}
			}
			set { day_of_week = value; }
		}

		public string DayOfWeekAbbr
		{
			get
			{
				switch( day_of_week )
				{
				case "0":
					return SharedStrings.SundayAbbr;
				case "1":
					return SharedStrings.MondayAbbr;
				case "2":
					return SharedStrings.TuesdayAbbr;
				case "3":
					return SharedStrings.WednesdayAbbr;
				case "4":
					return SharedStrings.ThursdayAbbr;
				case "5":
					return SharedStrings.FridayAbbr;
				case "6":
					return SharedStrings.SaturdayAbbr;
				// A value that is not a code is shortened by removing suffixes. The order matters:
				// "Wednesday" loses "nesday" to become "Wed" and "Saturday" loses "urday" to
				// become "Sat". If "day" were removed first, "Wednesday" would become "Wednes".
				// "Thursday" becomes "Thurs", and text without these suffixes comes back
				// unchanged.
				default:
					{
						string abbr = day_of_week;
						abbr = abbr.Replace( "nesday", "" );
						abbr = abbr.Replace( "urday", "" );
						abbr = abbr.Replace( "day", "" );
						return abbr;
					}
				}
			}
		}

		public string WindDescription
		{
			get { return wind_desc; }
			set { wind_desc = value; }
		}

		public string SeaState
		{
			get { return sea_state; }
			set { sea_state = value; }
		}

		public string WaveDescription
		{
			get { return wave_desc; }
			set { wave_desc = value; }
		}

		public string SurfDescription
		{
			get { return surf_desc; }
			set { surf_desc = value; }
		}		

		public string WindSpeed
		{
			get { return wind_speed; }
			set { wind_speed = value; }
		}

		public string WindDirection
		{
			get { return wind_dir_abbr; }
			set { wind_dir_abbr = value; }
		}

		public string WaveHeight
		{
			get { return wave_height; }
			set { wave_height = value; }
		}

		public string MeanWaveDirection
		{
			get { return mean_wave_dir_abbr; }
			set { mean_wave_dir_abbr = value; }
		}

		public string MeanWavePeriod
		{
			get { return mean_wave_period; }
			set { mean_wave_period = value; }
		}

		public string WindWaveDirection
		{
			get { return wind_wave_dir_abbr; }
			set { wind_wave_dir_abbr = value; }
		}

		public string WindWavePeriod
		{
			get { return wind_wave_period; }
			set { wind_wave_period = value; }
		}

		public string PeakWaveDirection
		{
			get { return peak_wave_dir_abbr; }
			set { peak_wave_dir_abbr = value; }
		}

		public string PeakWavePeriod
		{
			get { return peak_wave_period; }
			set { peak_wave_period = value; }
		}

		public string SeaSurfaceTemp
		{
			// The degree sign is appended even when the value is empty, so an unset temperature
			// reads as just "°". Feeding this getter back into the setter would store the sign and
			// print it twice.
			get { return sea_surface_temp + '\u00B0'; }
			set { sea_surface_temp = value; }
		}

		public string WaveImage
		{
			get { return wave_icon; }
			set { wave_icon = value; }
		}

		public string WindImage
		{
			get { return wind_icon; }
			set { wind_icon = value; }
		}

		public WeaMarineForecastItem()
		{
		}

		/// <summary>
		/// Delegates to Copy, so a null item throws as soon as Copy reads its fields.
		/// </summary>
		public WeaMarineForecastItem( WeaMarineForecastItem item )
		{
			Copy( item );
		}

		/// <summary>
		/// Copies the backing fields directly rather than going through the properties. This keeps
		/// the coded day values as codes and avoids the degree sign that the SeaSurfaceTemp getter
		/// adds.
		/// </summary>
		public void Copy( WeaMarineForecastItem item )
		{
			day_segment = item.day_segment;
			day_of_week = item.day_of_week;
			wind_desc = item.wind_desc;
			sea_state = item.sea_state;
			wave_desc = item.wave_desc;
			surf_desc = item.surf_desc;
			wind_speed = item.wind_speed;
			wind_dir_abbr = item.wind_dir_abbr;
			wave_height = item.wave_height;
			mean_wave_dir_abbr = item.mean_wave_dir_abbr;
			mean_wave_period = item.mean_wave_period;
			wind_wave_dir_abbr = item.wind_wave_dir_abbr;
			wind_wave_period = item.wind_wave_period;
			peak_wave_dir_abbr = item.peak_wave_dir_abbr;
			peak_wave_period = item.peak_wave_period;
			sea_surface_temp = item.sea_surface_temp;
			uses_metric = item.uses_metric;
			wave_icon = item.wave_icon;
			wind_icon = item.wind_icon;
		}

		#region ISerializable Members

		/// <summary>
		/// Fixes the record layout: sixteen length-prefixed strings, then the two icon names, then
		/// the metric flag. BinaryWriter.Write throws on a null string, so a property set to null
		/// makes this call throw instead of returning.
		/// </summary>
		bool ISerializable.Serialize( System.IO.BinaryWriter writer )
		{
			writer.Write( this.day_segment );
			writer.Write( this.day_of_week );
			writer.Write( this.wind_desc );
			writer.Write( this.sea_state );
			writer.Write( this.wave_desc );
			writer.Write( this.surf_desc );
			writer.Write( this.wind_speed );
			writer.Write( this.wind_dir_abbr );
			writer.Write( this.wave_height );
			writer.Write( this.mean_wave_dir_abbr );
			writer.Write( this.mean_wave_period );
			writer.Write( this.wind_wave_dir_abbr );
			writer.Write( this.wind_wave_period );
			writer.Write( this.peak_wave_dir_abbr );
			writer.Write( this.peak_wave_period );
			writer.Write( this.sea_surface_temp );
			writer.Write(this.wave_icon);
			writer.Write(this.wind_icon);
			writer.Write(uses_metric);
			return( true );
		}

		/// <summary>
		/// Reads the values back in exactly the order Serialize writes them. On any exception it
		/// logs and returns false, and fields read before the failure keep their newly read values.
		/// </summary>
		bool ISerializable.Deserialize( System.IO.BinaryReader reader, string version )
		{
			try
			{
				this.day_segment = reader.ReadString();
				this.day_of_week = reader.ReadString();
				this.wind_desc = reader.ReadString();
				this.sea_state = reader.ReadString();
				this.wave_desc = reader.ReadString();
				this.surf_desc = reader.ReadString();
				this.wind_speed = reader.ReadString();
				this.wind_dir_abbr = reader.ReadString();
				this.wave_height = reader.ReadString();
				this.mean_wave_dir_abbr = reader.ReadString();
				this.mean_wave_period = reader.ReadString();
				this.wind_wave_dir_abbr = reader.ReadString();
				this.wind_wave_period = reader.ReadString();
				this.peak_wave_dir_abbr = reader.ReadString();
				this.peak_wave_period = reader.ReadString();
				this.sea_surface_temp = reader.ReadString();
				this.wave_icon = reader.ReadString();
				this.wind_icon = reader.ReadString();
				this.uses_metric = reader.ReadBoolean();
			}
			catch
			{
				RalleNix.util.logging.Logger.global.warning( "WeaMarineForecastItem.Deserialize exception" );
				return( false );
			}
			return( true );
		}
		#endregion
		
		#region ISupportShareContent Members

		/// <summary>
		/// Builds a single line of comma-separated sections. It appends the stored day_of_week and
		/// day_segment fields directly, not the DayOfWeek and DaySegment display names.
		/// </summary>
		public string ProvideSmsMessage()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append( "<Name> has sent you a Pocket Express Marine Forecast for " );
			sb.Append( this.Location );
			sb.Append( day_of_week );
			sb.Append( " " );
			sb.Append( day_segment );
			sb.Append( ", " );
			sb.Append( WindDescription );
			sb.Append( ", " );

			sb.Append( "Wind: " );
			sb.Append( WindSpeed );
			// UsesMetric picks the wind speed unit, and the unit is placed between the speed and
			// the direction text.
			sb.Append( UsesMetric ? " kph " : " mph " );		
			sb.Append( WindDirection );
			sb.Append( ", " );

			sb.Append( "Sea: " );
			sb.Append( SeaState );
			sb.Append( " with " );
			sb.Append( WaveDescription );
			sb.Append( ", " );

			sb.Append( "Surf: " );
			sb.Append( SurfDescription );
			sb.Append( ", " );

			sb.Append( "Wave Height: " );
			sb.Append( WaveHeight );
			sb.Append( UsesMetric ? " meteres" : " feet" );
			sb.Append( ", " );
			
			sb.Append( "Mean Wave: " );
			sb.Append( MeanWaveDirection );
			sb.Append( " / " );
			sb.Append( MeanWavePeriod );
			sb.Append( " sec, " );

			sb.Append( "Wind Wave: " );
			sb.Append( WindWaveDirection );
			sb.Append( " / " );
			sb.Append( WindWavePeriod );
			sb.Append( " sec, " );

			sb.Append( "Peak Wave: " );
			sb.Append( PeakWaveDirection );
			sb.Append( " / " );
			sb.Append( PeakWavePeriod );
			sb.Append( " sec" );

			// The literal "<Message>" token is part of the returned text, followed directly by the
			// shared SMS tag line.
			sb.Append( " - <Message>" );
			sb.Append( SharedStrings.SMSTagLine );

			return sb.ToString();
		}

		public string ProvideEmailSubject()
		{
			return "Pocket Express Marine Forecast";
		}

		/// <summary>
		/// Carries the same sections as the SMS text, separated by blank lines instead of commas,
		/// with the "&lt;Message&gt;" token placed right after the header.
		/// </summary>
		public string ProvideEmailBody()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( "<Name> has sent you a Pocket Express Marine Forecast for " );
			sb.Append( this.Location );
			sb.Append( "\n\n\n" );
			sb.Append( "<Message>" );
			
			sb.Append( day_of_week );
			sb.Append( "\n\n" );
			sb.Append( day_segment );
			sb.Append( "\n\n" );
			sb.Append( WindDescription );
			sb.Append( "\n\n" );

			sb.Append( "Wind: " );
			sb.Append( WindSpeed );
			sb.Append( UsesMetric ? " kph " : " mph " ); 
			sb.Append( WindDirection );
			sb.Append( "\n\n" );

			sb.Append( "Sea: " );
			sb.Append( SeaState ); 
			sb.Append( " with " );
			sb.Append( WaveDescription );
			sb.Append( "\n\n" );

			sb.Append( "Surf: " );
			sb.Append( SurfDescription );
			sb.Append( "\n\n" );

			sb.Append( "Wave Height: " );
			sb.Append( WaveHeight );
			sb.Append( UsesMetric ? " meteres" : " feet" );
			sb.Append( "\n\n" );
			
			sb.Append( "Mean Wave: " );
			sb.Append( MeanWaveDirection );
			sb.Append( " / " );
			sb.Append( MeanWavePeriod );
			sb.Append( " sec" );
			sb.Append( "\n\n" );

			sb.Append( "Wind Wave: " );
			sb.Append( WindWaveDirection ); 
			sb.Append( " / " );
			sb.Append( WindWavePeriod );
			sb.Append( " sec" );
			sb.Append( "\n\n" );

			sb.Append( "Peak Wave: " );
			sb.Append( PeakWaveDirection );
			sb.Append( " / " );
			sb.Append( PeakWavePeriod );
			sb.Append( " sec" );
			sb.Append( "\n\n" );

			// The email ends with the shared tag line, placed after the blank lines that follow
			// the last section.
			sb.Append( SharedStrings.EmailTagLine );

			return sb.ToString();
		}
		#endregion
	}
}
