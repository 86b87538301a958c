/*
 * Holds flight search data: FlightItem for a trip with its list of FlightLeg segments, FlightLeg
 * for one segment with a FlightStatus field that starts null, and AirportItem for a name and code
 * pair. String fields start as String.Empty and DateTime fields as DateTime.MinValue. FlightItem
 * builds SMS and email share text from its carrier, flight number, localized date and time strings
 * and FormatDuration. FlightStatus implements the same share interface but returns empty text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalleNix.Interfaces;

namespace RalleNix.Data
{
    public class AirportItem
    {
        public string Name = String.Empty;
        public string Code = String.Empty;
    }

    public class FlightItem: ISupportShareContent
    {
        public string AirportCodes = String.Empty;
        public DateTime DepartureDateTime = DateTime.MinValue;
        public string DepartureDateLoc = String.Empty;
        public string DepartureTimeLoc = String.Empty;
        public DateTime ArrivalDateTime = DateTime.MinValue;
        public string ArrivalDateLoc = String.Empty;
        public string ArrivalTimeLoc = String.Empty;
        public TimeSpan Duration = TimeSpan.MinValue;
        public string CarrierName = String.Empty;
        public string CarrierCode = String.Empty;
        public string FlightNumber = String.Empty;
        public string StopCount = String.Empty;
        public List<FlightLeg> Legs = new List<FlightLeg>();

        /// <summary>
        /// Days are folded into hours: 1 day 2 h 5 min gives "26h 5 min", 3 h 0 min gives "3h 0
        /// min", and 45 min gives "45 min". Seconds are dropped.
        /// </summary>
        public static string FormatDuration(TimeSpan ts)
        {
            if (ts.Days > 0)
            {
                return (String.Format("{0}h {1} min", ((ts.Days * 24) + ts.Hours), ts.Minutes));
            }
            else if (ts.Hours > 0)
            {
                return (String.Format("{0}h {1} min", ts.Hours, ts.Minutes));
            }

            return (String.Format("{0} min", ts.Minutes));
        }


        #region ISupportShareContent Members

        /// <summary>
        /// Builds one line from the heading text, carrier and number, the departure and arrival
        /// date-time pairs and the formatted duration, then adds " - &lt;Message&gt;" and the SMS
        /// tag line. The &lt;Name&gt; and &lt;Message&gt; tokens stay in the text as written.
        /// </summary>
        public string ProvideSmsMessage()
        {
            //	Pocket Express Flight Informtion: US Airways #1709, 
            //		Flight Date: Mon Feb 14, 7:45p - Sat Feb 19, 9:50a Total Flight Time: 4d 0h 5 min 
            //		Vancouver - Sacramento 
            //
            //		Mobile Edition of GoWhere service

            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you Pocket Express Flight Informtion: ");
            sb.Append(CarrierName);
            sb.Append(" #");
            sb.Append(FlightNumber);
            sb.Append(", ");
            sb.Append(DepartureDateLoc);
            sb.Append(", ");
            sb.Append(DepartureTimeLoc);
            sb.Append(" - ");
            sb.Append(ArrivalDateLoc);
            sb.Append(", ");
            sb.Append(ArrivalTimeLoc);
            sb.Append(" Total Flight Time: ");
            sb.Append(FlightItem.FormatDuration(Duration));

            sb.Append(" - <Message>");
            sb.Append(SharedStrings.SMSTagLine);

            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Flight Informtion";
        }

        /// <summary>
        /// The heading and the &lt;Message&gt; token run straight into the carrier line. The date
        /// range and the duration then go on their own lines, followed by a blank line and the
        /// email tag line.
        /// </summary>
        public string ProvideEmailBody()
        {
            //	Pocket Express Flight Informtion:
            //
            //		US Airways #1709, 
            //		Flight Date: Mon Feb 14, 7:45p - Sat Feb 19, 9:50a 
            //		Total Flight Time: 4d 0h 5 min 
            //		Vancouver - Sacramento
            //
            //	Mobile Edition of GoWhere service. 

            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Flight Informtion:");
            sb.Append("<Message>");
            sb.Append(CarrierName);
            sb.Append(" #");
            sb.Append(FlightNumber);
            sb.Append("\n");
            sb.Append("Flight Date: ");
            sb.Append(DepartureDateLoc);
            sb.Append(", ");
            sb.Append(DepartureTimeLoc);
            sb.Append(" - ");
            sb.Append(ArrivalDateLoc);
            sb.Append(", ");
            sb.Append(ArrivalTimeLoc);
            sb.Append("\n");
            sb.Append("Total Flight Time: ");
            sb.Append(FlightItem.FormatDuration(Duration));
            sb.Append("\n\n");

            sb.Append(SharedStrings.EmailTagLine);

            return sb.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Per-segment data with the same kind of localized date and time strings as FlightItem; Status
    /// is not assigned here and stays null until set.
    /// </summary>
    public class FlightLeg
    {
        public FlightStatus Status;
        public DateTime Date = DateTime.MinValue;
        public string DateLoc = String.Empty;
        public string TimeLoc = String.Empty;
        public string CarrierCode = String.Empty;
        public string FlightNumber = String.Empty;
        public string DepartureAirportCode = String.Empty;
        public string ArrivalAirportCode = String.Empty;
        public string CarrierName = String.Empty;
        public DateTime DepartureDateTime = DateTime.MinValue;
        public string DepartureDateLoc = String.Empty;
        public string DepartureTimeLoc = String.Empty;
        public string DepartureCity = String.Empty;
        public DateTime ArrivalDateTime = DateTime.MinValue;
        public string ArrivalDateLoc = String.Empty;
        public string ArrivalTimeLoc = String.Empty;
        public string ArrivalCity = String.Empty;
        public TimeSpan Duration = TimeSpan.MinValue;
        public string EquipmentType = String.Empty;
    }

    /// <summary>
    /// The departure and arrival sides each hold scheduled and actual times as a DateTime plus
    /// localized date and time strings, along with status and detail code and message pairs.
    /// </summary>
    public class FlightStatus : ISupportShareContent
    {
        public string Equipment = String.Empty;

        public string DepartTerminal = String.Empty;
        public string DepartGate = String.Empty;
        public DateTime DepartScheduled = DateTime.MinValue;
        public string DepartScheduledDateLoc = String.Empty;
        public string DepartScheduledTimeLoc = String.Empty;
        public DateTime DepartActual = DateTime.MinValue;
        public string DepartActualDateLoc = String.Empty;
        public string DepartActualTimeLoc = String.Empty;
        public string DepartStatusCode = String.Empty;
        public string DepartStatusMsg = String.Empty;
        public string DepartDetailCode = String.Empty;
        public string DepartDetailMsg = String.Empty;

        public string ArrivalTerminal = String.Empty;
        public string ArrivalGate = String.Empty;
        public DateTime ArrivalScheduled = DateTime.MinValue;
        public string ArrivalScheduledDateLoc = String.Empty;
        public string ArrivalScheduledTimeLoc = String.Empty;
        public DateTime ArrivalActual = DateTime.MinValue;
        public string ArrivalActualDateLoc = String.Empty;
        public string ArrivalActualTimeLoc = String.Empty;
        public string ArrivalStatusCode = String.Empty;
        public string ArrivalStatusMsg = String.Empty;

        public string ArrivalDetailCode = String.Empty;
        public string ArrivalDetailMsg = String.Empty;

        public string BaggageClaim = String.Empty;



        #region ISupportShareContent Members

        /// <summary>
        /// Each share method returns an empty string, because nothing is appended to the builder.
        /// </summary>
        public string ProvideSmsMessage()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return String.Empty;
        }

        public string ProvideEmailBody()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }

        #endregion
    }
}
