/*
 * Three plain data holders keep weather values as strings: one forecast period, one watch or alert
 * message, and one set of current conditions. Each class writes its fields to a BinaryWriter and
 * reads them back from a BinaryReader in one fixed order, so the two methods of a class must
 * change together. The forecast and current-conditions classes also build SMS and email text,
 * leaving out most values whose field holds "*" and taking degree-marked values from their
 * getters. The public Location field sits outside the serialized state and outside the copy logic
 * in all three classes, so whoever builds or restores an object must set it separately.
 */
using System;
using System.Text;
using System.IO;

using Microsoft.WindowsMobile.Status;

using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Data
{
    /// <summary>
    /// Stores one forecast period as raw strings, so "*" or an empty string can stand for a missing
    /// value, plus a metric flag and an integer image value.
    /// </summary>
    public class WeaForecastItem : ISerializable, ISupportShareContent
    {
        #region Constructors

        public WeaForecastItem()
        {
        }

        /// <summary>
        /// Delegates to Copy so both ways of duplicating an item copy the same field set; the new
        /// item does not get the source's Location.
        /// </summary>
        public WeaForecastItem(WeaForecastItem item)
        {
            this.Copy(item);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies each serialized field by assignment, but not Location. Strings are immutable, so
        /// later changes to item cannot reach this copy. A null item throws NullReferenceException
        /// on the first read.
        /// </summary>
        public void Copy(WeaForecastItem item)
        {
            this.date_MMDDYY = item.date_MMDDYY;
            this.day_of_week = item.day_of_week;
            this.day_segment = item.day_segment;
            this.forecast_desc = item.forecast_desc;
            this.high_temp = item.high_temp;
            this.low_temp = item.low_temp;
            this.humidity = item.humidity;
            this.comfort = item.comfort; 
            this.wind_speed = item.wind_speed;
            this.wind_dir_abbr = item.wind_dir_abbr;
            this.dew_point = item.dew_point;
            this.visibility = item.visibility;
            this.uv_index = item.uv_index;
            this.uv_desc = item.uv_desc;
            this.rainfall = item.rainfall;
            this.snowfall = item.snowfall;
            this.precip_prob = item.precip_prob;
            this.uses_metric = item.uses_metric;
            this.image = item.image; 
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a one-line summary from the degree-marked getters. For example, high "72", low
        /// "55", imperial units and description "Sunny" give "High 72° and low 55° F. Sunny".
        /// Values are not checked for "*", which would show as "*°".
        /// </summary>
        public string FormattedDesc
        {
            get
            {
                string desc = String.Format("High {0} and low {1} {2}. {3}",
                    HighTemp,
                    LowTemp,
                    uses_metric ? "C" : "F",
                    forecast_desc); 

                return desc;
            }
        }

        /// <summary>
        /// Only chooses the unit labels (C/F, kph/mph, km/mi, cm/in) that the text builders append;
        /// no stored number is ever converted.
        /// </summary>
        public bool UsesMetric
        {
            get { return uses_metric; }
            set { uses_metric = value; }
        }

        public string Date
        {
            get { return date_MMDDYY; }
            set { date_MMDDYY = value; }
        }

        /// <summary>
        /// Maps the digit codes "0" through "6" to day names from SharedStrings, with "0" as
        /// Sunday. Any other value, such as a day name already spelled out, is returned as stored.
        /// </summary>
        public string DayOfWeek
        {
            get
            {
                switch (day_of_week)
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
                }

                return day_of_week;
            }
            set { day_of_week = value; }
        }

        /// <summary>
        /// Read-only short form of the day. Digit codes map like DayOfWeek, and anything else has
        /// its day suffix stripped below.
        /// </summary>
        public string DayOfWeekAbbr
        {
            get
            {
                switch (day_of_week)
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
                }

                // Fallback for a spelled-out day, and the order of the replacements matters.
                // "Wednesday" loses "nesday" and becomes "Wed", and "Saturday" loses "urday" and
                // becomes "Sat". If "day" were removed first, these would give "Wednes" and
                // "Satur". Other names only lose "day", so "Thursday" gives "Thurs". A null
                // day_of_week throws here.
                String day = day_of_week;

                day = day.Replace("nesday", "");
                day = day.Replace("urday", "");
                day = day.Replace("day", "");

                return day;
            }
        }

        /// <summary>
        /// Maps segment codes "0" to "3" to the morning, afternoon, evening and night strings; any
        /// other value passes through unchanged.
        /// </summary>
        public string DaySegment
        {
            get
            {
                switch (day_segment)
                {
                case "0":
                    return SharedStrings.Morning;
                case "1":
                    return SharedStrings.Afternoon;
                case "2":
                    return SharedStrings.Evening;
                case "3":
                    return SharedStrings.Night;
                }

                return day_segment;
            }
            set { day_segment = value; }
        }

        /// <summary>
        /// Abbreviated counterpart of DaySegment, with the same code table and the same
        /// pass-through but no setter.
        /// </summary>
        public string DaySegmentAbbr
        {
            get
            {
                switch (day_segment)
                {
                case "0":
                    return SharedStrings.MorningAbbr;
                case "1":
                    return SharedStrings.AfternoonAbbr;
                case "2":
                    return SharedStrings.EveningAbbr;
                case "3":
                    return SharedStrings.NightAbbr;
                }

                return day_segment;
            }
        }

        public string Description
        {
            get { return forecast_desc; }
            set { forecast_desc = value; }
        }

        /// <summary>
        /// Adding the char '°' to the string concatenates, so "72" reads back as "72°" and an empty
        /// value as "°". The setter stores its value as given, so passing the getter's result back
        /// in would give a doubled sign on the next read.
        /// </summary>
        public string HighTemp
        {
            get { return high_temp + '°'; }
            set { high_temp = value; }
        }

        public string LowTemp
        {
            get { return low_temp + '°'; }
            set { low_temp = value; }
        }

        public string Humidity
        {
            get { return humidity; }
            set { humidity = value; }
        }

        /// <summary>
        /// Unlike HighTemp and LowTemp, this getter leaves the "*" marker bare, so an unavailable
        /// comfort value reads "*" rather than "*°".
        /// </summary>
        public string Comfort
        {
            get
            {
                if (comfort != "*")
                    return comfort + '°';

                return comfort;
            }
            set { comfort = value; }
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

        /// <summary>
        /// Same "*" rule as Comfort: "12" reads "12°" and "*" reads "*".
        /// </summary>
        public string DewPoint
        {
            get
            {
                if (dew_point != "*")
                    return dew_point + '°';

                return dew_point;
            }
            set { dew_point = value; }
        }

        public string Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        public string UV_Index
        {
            get { return uv_index; }
            set { uv_index = value; }
        }

        public string UV_Description
        {
            get { return uv_desc; }
            set { uv_desc = value; }
        }

        public string Rainfall
        {
            get { return rainfall; }
            set { rainfall = value; }
        }

        public string Snowfall
        {
            get { return snowfall; }
            set { snowfall = value; }
        }

        public string Precip_Probability
        {
            get { return precip_prob; }
            set { precip_prob = value; }
        }

        /// <summary>
        /// The field starts at -1 and is copied and serialized along with the string fields.
        /// </summary>
        public int Image
        {
            get { return image; }
            set { image = value; }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes the fields in a fixed order that Deserialize reads back one for one: seventeen
        /// strings, then the metric flag, then the image number. BinaryWriter.Write(string) throws
        /// on null, so a setter given null makes this method throw. Location is not written.
        /// </summary>
        bool ISerializable.Serialize(BinaryWriter writer)
        {
            writer.Write(date_MMDDYY);
            writer.Write(day_of_week);
            writer.Write(day_segment);
            writer.Write(forecast_desc);
            writer.Write(high_temp);
            writer.Write(low_temp);
            writer.Write(humidity);
            writer.Write(comfort);
            writer.Write(wind_speed);
            writer.Write(wind_dir_abbr);
            writer.Write(dew_point);
            writer.Write(visibility);
            writer.Write(uv_index);
            writer.Write(uv_desc);
            writer.Write(rainfall);
            writer.Write(snowfall);
            writer.Write(precip_prob);
            writer.Write(uses_metric);
            writer.Write(image);

            return true;
        }

        /// <summary>
        /// Reads in exactly the order Serialize writes. Adding, removing or reordering a field in
        /// one method but not the other shifts every later read, and data written before such a
        /// change will not read back correctly.
        /// </summary>
        bool ISerializable.Deserialize(BinaryReader reader, string version)
        {
            try
            {
                date_MMDDYY = reader.ReadString();
                day_of_week = reader.ReadString();
                day_segment = reader.ReadString();
                forecast_desc = reader.ReadString();
                high_temp = reader.ReadString();
                low_temp = reader.ReadString();
                humidity = reader.ReadString();
                comfort = reader.ReadString();
                wind_speed = reader.ReadString();
                wind_dir_abbr = reader.ReadString();
                dew_point = reader.ReadString();
                visibility = reader.ReadString();
                uv_index = reader.ReadString();
                uv_desc = reader.ReadString();
                rainfall = reader.ReadString();
                snowfall = reader.ReadString();
                precip_prob = reader.ReadString();
                uses_metric = reader.ReadBoolean();
                image = reader.ReadInt32();
            }
            catch
            {
                // Any read failure, such as a stream that ends early, is logged and reported as
                // false. Fields read before the failure keep their new values, so the caller must
                // decide whether to keep the object.
                Logger.global.warning("WeaForecastItem.Deserialize exception");

                return false; // something weird and unexpected happened, throw away the results
            }

            return true;
        }

        #endregion
        #region ISupportShareContent
        /// <summary>
        /// Builds a single-line share message from the literal "&lt;Name&gt;" and "&lt;Message&gt;"
        /// tokens, the Location field and the description, followed by each labelled value whose
        /// field is not "*". Temperatures, comfort and dew point come from the getters, so they
        /// carry the degree sign before the unit letter, as in " High: 72° F".
        /// </summary>
        public string ProvideSmsMessage()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<Name> has sent you a Pocket Express Weather Forecast for ");
            builder.Append(Location); // city, state
            builder.Append(" ");
            builder.Append(forecast_desc);

            // The check uses the raw field, because the HighTemp getter would turn "*" into "*°"
            // and the test would never match.
            if (high_temp != "*")
            {
                builder.Append(" High: ");
                builder.Append(HighTemp);
                builder.Append(uses_metric ? " C" : " F");
            }
            if (low_temp != "*")
            {
                builder.Append(" Low: ");
                builder.Append(LowTemp);
                builder.Append(uses_metric ? " C" : " F");
            }
            if (humidity != "*")
            {
                builder.Append(" Humidity: ");
                builder.Append(humidity);
                builder.Append("% ");
            }
            if (comfort != "*")
            {
                builder.Append(" Comfort: ");
                builder.Append(Comfort);
                builder.Append(uses_metric ? " C" : " F");
            }
            if (dew_point != "*")
            {
                builder.Append(" Dew Point: ");
                builder.Append(DewPoint);
                builder.Append(uses_metric ? " C" : " F");
            }
            // Speed, unit and direction are appended in sequence. For example, speed "10" and
            // direction "NW" in imperial units give " Wind: 10 mphNW".
            if (wind_speed != "*")
            {
                builder.Append(" Wind: ");
                builder.Append(wind_speed);
                builder.Append(UsesMetric ? " kph" : " mph");
                builder.Append(wind_dir_abbr);
            }
            if (uv_index != "*")
            {
                builder.Append(" UV Index: ");
                builder.Append(uv_index);
                builder.Append(" ");
                builder.Append(uv_desc);
            }
            // This block tests for an empty precipitation probability rather than for "*".
            // Rainfall and snowfall are appended back to back before a single unit. For example,
            // rainfall "0.5", snowfall "", probability "40" and imperial units give "
            // Precipitation: 0.5 in 40".
            if (precip_prob.Length > 0)
            {
                builder.Append(" Precipitation: ");
                if (rainfall.Length > 0)
                    builder.Append(rainfall);
                if (snowfall.Length > 0)
                    builder.Append(snowfall);
                builder.Append(uses_metric ? " cm " : " in ");
                builder.Append(precip_prob);
            }
            if (visibility != "*")
            {
                builder.Append(" Visibility: ");
                builder.Append(visibility);
                builder.Append(uses_metric ? " km" : " mi");
            }

            // Both tokens are left in the text as literal strings; the closing tag line comes from
            // SharedStrings.
            builder.Append(" - <Message>");
            builder.Append(SharedStrings.SMSTagLine);

            return builder.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Weather Forecast"; 
        }

        /// <summary>
        /// Uses the same fields, the same "*" and empty-string tests and the same order as
        /// ProvideSmsMessage. Here each value ends its own line, the "&lt;Message&gt;" token
        /// follows a triple line break, and the email tag line replaces the SMS one.
        /// </summary>
        public string ProvideEmailBody()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<Name> has sent you a Pocket Express Weather Forecast for ");
            builder.Append(Location); // city, state
            builder.Append("\n\n\n");
            builder.Append("<Message>");
            builder.Append(forecast_desc);
            builder.Append("\n");

            if (high_temp != "*")
            {
                builder.Append(" High: ");
                builder.Append(HighTemp);
                builder.Append(uses_metric ? " C" : " F");
                builder.Append("\n");
            }
            if (low_temp != "*")
            {
                builder.Append(" Low: ");
                builder.Append(LowTemp);
                builder.Append(uses_metric ? " C" : " F");
                builder.Append("\n");
            }
            if (humidity != "*")
            {
                builder.Append(" Humidity: ");
                builder.Append(humidity);
                builder.Append("% ");
                builder.Append("\n");
            }
            if (comfort != "*")
            {
                builder.Append(" Comfort: ");
                builder.Append(Comfort);
                builder.Append(uses_metric ? " C" : " F");
                builder.Append("\n");
            }
            if (dew_point != "*")
            {
                builder.Append(" Dew Point: ");
                builder.Append(DewPoint);
                builder.Append(uses_metric ? " C" : " F");
                builder.Append("\n");
            }
            if (wind_speed != "*")
            {
                builder.Append(" Wind: ");
                builder.Append(wind_speed);
                builder.Append(UsesMetric ? " kph" : " mph");
                builder.Append(wind_dir_abbr);
                builder.Append("\n");
            }
            if (uv_index != "*")
            {
                builder.Append(" UV Index: ");
                builder.Append(uv_index);
                builder.Append(" ");
                builder.Append(uv_desc);
                builder.Append("\n");
            }
            if (precip_prob.Length > 0)
            {
                builder.Append(" Precipitation: ");
                if (rainfall.Length > 0)
                    builder.Append(rainfall);
                if (snowfall.Length > 0)
                    builder.Append(snowfall);
                builder.Append(uses_metric ? " cm " : " in ");
                builder.Append(precip_prob);
                builder.Append("\n");
            }
            if (visibility != "*")
            {
                builder.Append("Visibility: ");
                builder.Append(visibility);
                builder.Append(uses_metric ? " km" : " mi");
                builder.Append("\n");
            }

            builder.Append("\n");
            builder.Append(SharedStrings.EmailTagLine);

            return builder.ToString();
        }
        #endregion

        #region Private Data Members
        /// <summary>
        /// With these defaults, an item nothing has set serializes as imperial units, empty strings
        /// and image -1.
        /// </summary>
        private bool uses_metric = false;

        /// <summary>
        /// Public, and outside Copy, Serialize and Deserialize; only the share builders read it, as
        /// the place name.
        /// </summary>
        public string Location = "";

        private string date_MMDDYY = "";
        private string day_of_week = "";
        private string day_segment = "";
        private string forecast_desc = "";
        private string high_temp = "";
        private string low_temp = "";
        private string humidity = "";
        private string comfort = ""; 
        private string wind_speed = "";
        private string wind_dir_abbr = "";
        private string dew_point = "";
        private string visibility = "";
        private string uv_index = "";
        private string uv_desc = "";
        private string rainfall = "";
        private string snowfall = "";
        private string precip_prob = "";
        private int image = -1;

        #endregion
    }

    /// <summary>
    /// Represents a weather watch item
    /// </summary>
    public class WeaWatchItem : ISerializable, ISupportShareContent
    {
        #region Constructors

        public WeaWatchItem()
        {
        }

        /// <summary>
        /// Copies the five text fields but not Location. A null item throws on the first read.
        /// </summary>
        public WeaWatchItem(WeaWatchItem item)
        {
            this.title = item.title;
            this.issuing_office = item.issuing_office;
            this.local_issue_time = item.local_issue_time;
            this.local_expir_time = item.local_expir_time;
            this.alert_desc = item.alert_desc;
        }

        #endregion

        #region Properties
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string IssuingOffice
        {
            get { return issuing_office; }
            set { issuing_office = value; }
        }

        public string IssueTime
        {
            get { return local_issue_time; }
            set { local_issue_time = value; }
        }

        public string ExpirationTime
        {
            get { return local_expir_time; }
            set { local_expir_time = value; }
        }

        public string Description
        {
            get { return alert_desc; }
            set { alert_desc = value; }
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Not serialized or copied; only the share builders read it.
        /// </summary>
        public string Location = "";

        private string title = "";
        private string issuing_office = "";
        private string local_issue_time = "";
        private string local_expir_time = "";
        private string alert_desc = "";
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes five strings in the fixed order that Deserialize mirrors. A null field makes
        /// BinaryWriter.Write throw.
        /// </summary>
        bool ISerializable.Serialize(BinaryWriter writer)
        {
            writer.Write(title);
            writer.Write(issuing_office);
            writer.Write(local_issue_time);
            writer.Write(local_expir_time);
            writer.Write(alert_desc);

            return true;
        }

        bool ISerializable.Deserialize(BinaryReader reader, string version)
        {
            try
            {
                title = reader.ReadString();
                issuing_office = reader.ReadString();
                local_issue_time = reader.ReadString();
                local_expir_time = reader.ReadString();
                alert_desc = reader.ReadString();

            }
            catch
            {
                // On any read failure the warning is logged and false is returned. Fields read
                // before the failure stay overwritten.
                Logger.global.warning("WeaWatchItem.Deserialize exception");

                return false; // something weird and unexpected happened, throw away the results
            }
            return true;
        }

        #endregion

        #region ISupportShareContent Members
        /// <summary>
        /// The SMS carries only the Location and the literal tokens; the title, times and
        /// description are left out.
        /// </summary>
        public string ProvideSmsMessage()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<Name> has sent you a Pocket Express Weather Message for ");
            builder.Append(Location); // city, state
            builder.Append(" - <Message>");
            builder.Append(SharedStrings.SMSTagLine);

            return builder.ToString(); 
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Weather Message"; 
        }

        /// <summary>
        /// The email adds the issue time, the expiry time and the description after the
        /// "&lt;Message&gt;" token, each followed by a blank line. The title and issuing office are
        /// not included.
        /// </summary>
        public string ProvideEmailBody()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<Name> has sent you a Pocket Express Weather Message for ");
            builder.Append(Location); // city, state
            builder.Append("\n\n\n");
            builder.Append("<Message>");
            builder.Append("Issued: ");
            builder.Append(local_issue_time);
            builder.Append("\n\n");
            builder.Append("Expires: ");
            builder.Append(local_expir_time);
            builder.Append("\n\n");
            builder.Append(alert_desc);
            builder.Append("\n\n");
            builder.Append(SharedStrings.EmailTagLine); 

            return builder.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Holds current conditions for one place as strings. It uses the same serialization and
    /// sharing pattern as the forecast item, with a different field set that includes pressure and
    /// its tendency text.
    /// </summary>
    public class WeaCurrentLocation : ISerializable, ISupportShareContent
    {
        #region Constructors

        public WeaCurrentLocation()
        {
        }

        public WeaCurrentLocation(WeaCurrentLocation loc)
        {
            Copy(loc); 
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Copies all thirteen serialized fields, but not the public Location field.
        /// </summary>
        public void Copy(WeaCurrentLocation loc)
        {
            this.location_name = loc.location_name;
            this.cur_weather_desc = loc.cur_weather_desc;
            this.temperature = loc.temperature;
            this.humidity = loc.humidity;
            this.comfort_level = loc.comfort_level;
            this.wind_speed = loc.wind_speed;
            this.wind_dir_abbr = loc.wind_dir_abbr;
            this.baro_pressure = loc.baro_pressure;
            this.baro_tendency_abbr = loc.baro_tendency_abbr;
            this.dew_point = loc.dew_point;
            this.visibility = loc.visibility;
            this.uses_metric = loc.uses_metric;
            this.image = loc.image;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Temperature already ends in '°'. For example, temperature "72", imperial units,
        /// description "Sunny", speed "10" and direction "NW" give "72° deg F. Sunny Wind: 10 mph
        /// NW". No value is checked for "*".
        /// </summary>
        public string FormattedDesc
        {
            get
            {
                string desc = String.Format("{0} deg {1}. {2} Wind: {3} {4} {5}",
                    Temperature,
                    uses_metric ? "C" : "F",
                    cur_weather_desc,
                    wind_speed, uses_metric ? "kph" : "mph", wind_dir_abbr );

                return desc;
            }
        }

        public bool UsesMetric
        {
            get { return uses_metric; }
            set { uses_metric = value; }
        }

        /// <summary>
        /// This class's text builders use location_name as the place name, not the public Location
        /// field.
        /// </summary>
        public string Name
        {
            get { return location_name; }
            set { location_name = value; }
        }

        public string Description
        {
            get { return cur_weather_desc; }
            set { cur_weather_desc = value; }
        }

        /// <summary>
        /// Always appends '°', even to "*". ComfortLevel and DewPoint leave "*" bare.
        /// </summary>
        public string Temperature
        {
            get { return temperature + '°'; }
            set { temperature = value; }
        }

        public string ComfortLevel
        {
            get
            {
                if (comfort_level != "*")
                    return comfort_level + '°';

                return comfort_level;
            }
            set { comfort_level = value; }
        }

        public string Humidity
        {
            get { return humidity; }
            set { humidity = value; }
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

        public string BarometricPressure
        {
            get { return baro_pressure; }
            set { baro_pressure = value; }
        }

        public string BarometricTendency
        {
            get { return baro_tendency_abbr; }
            set { baro_tendency_abbr = value; }
        }

        public string DewPoint
        {
            get
            {
                if (dew_point != "*")
                    return dew_point + '°';

                return dew_point;
            }
            set { dew_point = value; }
        }

        public string Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        public int Image
        {
            get { return image; }
            set { image = value; }
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Public field kept outside Copy and serialization; this class's share text uses
        /// location_name instead.
        /// </summary>
        public string Location = "";

        private string location_name = "";
        private string cur_weather_desc = "";
        private string temperature = "";
        private string humidity = "";
        private string comfort_level = "";
        private string wind_speed = "";
        private string wind_dir_abbr = "";
        private string baro_pressure = "";
        private string baro_tendency_abbr = "";
        private string dew_point = "";
        private string visibility = ""; 
        private bool uses_metric = false;
        private int image = -1;

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes eleven strings, then the metric flag, then the image number. Deserialize must
        /// read them in this exact order, and a null string field makes the write throw.
        /// </summary>
        bool ISerializable.Serialize(BinaryWriter writer)
        {
            writer.Write(location_name);
            writer.Write(cur_weather_desc);
            writer.Write(temperature);
            writer.Write(humidity);
            writer.Write(comfort_level);
            writer.Write(wind_speed);
            writer.Write(wind_dir_abbr);
            writer.Write(baro_pressure);
            writer.Write(baro_tendency_abbr);
            writer.Write(dew_point); 
            writer.Write(visibility);
            writer.Write(uses_metric);
            writer.Write(image);
            
            return true;
        }

        /// <summary>
        /// Mirrors Serialize field for field, so any change to one method must be matched in the
        /// other.
        /// </summary>
        bool ISerializable.Deserialize(BinaryReader reader, string version)
        {
            try
            {
                location_name = reader.ReadString();
                cur_weather_desc = reader.ReadString();
                temperature = reader.ReadString();
                humidity = reader.ReadString();
                comfort_level = reader.ReadString();
                wind_speed = reader.ReadString();
                wind_dir_abbr = reader.ReadString();
                baro_pressure = reader.ReadString();
                baro_tendency_abbr = reader.ReadString();
                dew_point = reader.ReadString();
                visibility = reader.ReadString();
                uses_metric = reader.ReadBoolean();
                image = reader.ReadInt32();
            }
            catch
            {
                // A read failure is logged and reported as false, and fields already read keep
                // their new values.
                Logger.global.warning("WeaCurrentLocation.Deserialize exception");

                return false; // something weird and unexpected happened, throw away the results
            }
            return true;
        }
        #endregion


        #region ISupportShareContent
        /// <summary>
        /// Follows the forecast SMS pattern: literal tokens, location_name and the description,
        /// then each value not equal to "*". Values come from the degree-marked getters, each
        /// followed by its unit letter.
        /// </summary>
        public string ProvideSmsMessage()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<Name> has sent you a Pocket Express Weather Forecast for ");
            builder.Append(location_name); // city, state
            builder.Append(" ");
            builder.Append(cur_weather_desc);

            // Tests the raw field, because the Temperature getter turns "*" into "*°".
            if (temperature != "*")
            {
                builder.Append(" Temp: ");
                builder.Append(Temperature);
                builder.Append(uses_metric ? " C" : " F");
            }
            if (humidity != "*")
            {
                builder.Append(" Humidity: ");
                builder.Append(humidity);
                builder.Append("% ");
            }
            if (comfort_level != "*")
            {
                builder.Append(" Comfort: ");
                builder.Append(ComfortLevel);
                builder.Append(uses_metric ? " C" : " F");
            }
            if (wind_speed != "*")
            {
                builder.Append(" Wind: ");
                builder.Append(wind_speed);
                builder.Append(UsesMetric ? " kph" : " mph");
                builder.Append(wind_dir_abbr);
            }
            if (dew_point != "*")
            {
                builder.Append(" Dew Point: ");
                builder.Append(DewPoint);
                builder.Append(uses_metric ? " C" : " F");
            }
            if (visibility != "*")
            {
                builder.Append(" Visibility: ");
                builder.Append(visibility);
                builder.Append(uses_metric ? " km" : " mi");
            }
            // The unit is cm or in depending on the metric flag, and the tendency text is appended
            // straight after the unit.
            if (baro_pressure != "*")
            {
                builder.Append(" Pressure: ");
                builder.Append(baro_pressure);
                builder.Append(uses_metric ? " cm" : " in");
                builder.Append(baro_tendency_abbr);
            }

            builder.Append(" - <Message>");
            builder.Append(SharedStrings.SMSTagLine); 

            return builder.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Weather Forecast"; 
        }

        /// <summary>
        /// Email version of the same fields in the same order, each followed by a blank line. Here
        /// the wind unit is padded with spaces on both sides, so speed "10" and direction "NW" give
        /// " Wind: 10 mph NW".
        /// </summary>
        public string ProvideEmailBody()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("<Name> has sent you a Pocket Express Weather Forecast for ");
            builder.Append(location_name); // city, state
            builder.Append("\n\n\n");
            builder.Append("<Message>");
            builder.Append(cur_weather_desc);
            builder.Append("\n\n");

            if (temperature != "*")
            {
                builder.Append(" Temp: ");
                builder.Append(Temperature);
                builder.Append(uses_metric ? " C" : " F");
                builder.Append("\n\n");
            }
            if (humidity != "*")
            {
                builder.Append(" Humidity: ");
                builder.Append(humidity);
                builder.Append("%");
                builder.Append("\n\n");
            }
            if (comfort_level != "*")
            {
                builder.Append(" Comfort: ");
                builder.Append(ComfortLevel);
                builder.Append(uses_metric ? " C" : " F");
                builder.Append("\n\n");
            }
            if (wind_speed != "*")
            {
                builder.Append(" Wind: ");
                builder.Append(wind_speed);
                builder.Append(UsesMetric ? " kph " : " mph ");
                builder.Append(wind_dir_abbr);
                builder.Append("\n\n");
            }
            if (dew_point != "*")
            {
                builder.Append(" Dew Point: ");
                builder.Append(DewPoint);
                builder.Append(uses_metric ? " C" : " F");
                builder.Append("\n\n");
            }
            if (visibility != "*")
            {
                builder.Append(" Visibility: ");
                builder.Append(visibility);
                builder.Append(uses_metric ? " km" : " mi");
                builder.Append("\n\n");
            }
            if (baro_pressure != "*")
            {
                builder.Append(" Pressure: ");
                builder.Append(baro_pressure);
                builder.Append(uses_metric ? " cm" : " in");
                builder.Append(baro_tendency_abbr);
                builder.Append("\n\n");
            }

            // No extra line break is added before the tag line, because the description and each
            // value block already end with a blank line.
            builder.Append(SharedStrings.EmailTagLine);

            return builder.ToString();
        }
        #endregion
    }
}
