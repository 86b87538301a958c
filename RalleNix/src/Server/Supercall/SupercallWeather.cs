/*
 * Builds a weather or ski-report request from a saved LocationItem and parses the tilde-delimited
 * token response into a copy of it. ConstructURL interleaves four
 * SupercallProxyServer.SupercallURLElement calls with the ConstructP1–P4 values, which depend on
 * the location type and DefaultUnits. ProcessResponse copies origItem into item, clears the copy's
 * cache and passes the stream to UnpackSkiReport or UnpackWeatherForecast, which calls the
 * seven-day, two-day, alert and marine readers. All readers take tokens in strict sequence through
 * psBase.ParseToken and write into the shared item field, so they work only after ProcessResponse
 * has created it. The copy replaces origItem's data only when CacheAvailable is true.
 */
using System;
using System.Drawing;
using System.Text;
using System.IO;

using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Server.Supercall
{
    public class SupercallWeather : ISupportSupercall
    {
        /// <summary>
        /// Copied into psBase.delimiter at the start of ProcessResponse, before any token is read,
        /// so ParseToken splits this response on "~".
        /// </summary>
        protected string Delimiter = "~";
        /// <summary>
        /// Prefix for the command string, giving "WEA_w_wf" or "WEA_w_ski", and passed to every URL
        /// element written in ConstructURL.
        /// </summary>
        protected string ProductID = "WEA";
        /// <summary>
        /// Working copy that every Unpack method writes into. It stays null until ProcessResponse
        /// sees a "start" token, so calling an Unpack method earlier throws a
        /// NullReferenceException.
        /// </summary>
        protected LocationItem item;
        /// <summary>
        /// The request as supplied. The Construct methods read it, and it is overwritten from item
        /// only after a parse that leaves item.CacheAvailable true.
        /// </summary>
        protected LocationItem origItem;

        /// <summary>
        /// Keeps only the reference. item is left null until a response arrives.
        /// </summary>
        public SupercallWeather(LocationItem item)
        {
            origItem = item;
        }

        /// <summary>
        /// Reads the location block, then up to five optional sections. Each section opens with a
        /// marker such as "w_cf" (data follows) or "no-w_cf" (absent). Either way the token after
        /// the section is read and tested against the next marker. Sections are recognised only in
        /// this order. If a marker arrives out of sequence, it and every later section fail their
        /// checks and stay unread.
        /// </summary>
        protected void UnpackWeatherForecast(Stream dataStream, ProxyServerBase psBase)
        {
            // Get the next <token> and check for error condition.
            string token = psBase.ParseToken(dataStream);
            // When ParseLBSTranslation returns false, the method stops here. item then keeps the
            // cache that ProcessResponse cleared, and no location fields are set.
            if (!psBase.ParseLBSTranslation(ref token)) return;

            // Do we have multiple location matches, indicated the the token string starts with
            // "mismatches-n" where n is the number of matches?
            if (token.StartsWith("mismatches-"))
            {
                // "mismatches-" is 11 characters, so for "mismatches-2" Substring(11) yields "2"
                // and two candidate groups are read.
                int mismatches = Utility.ParseInteger(token.Substring(11));
                StringBuilder strBuff = new StringBuilder("CITY NOT FOUND.\n");

                // Each candidate takes four tokens: a result marker that is read and dropped, then
                // city, state and postal code. They form a line such as "Springfield, IL, 62701\n"
                // below the heading.
                for (int i = 0; i < mismatches; ++i)
                {
                    // mismatch result
                    psBase.ParseToken(dataStream);
                    // city, state, postal code
                    strBuff.Append(psBase.ParseToken(dataStream));
                    strBuff.Append(", ");
                    strBuff.Append(psBase.ParseToken(dataStream));
                    strBuff.Append(", ");
                    strBuff.Append(psBase.ParseToken(dataStream));
                    strBuff.Append("\n");
                }

                // LastError is static on ProxyServerBase, so the message outlives this call. The
                // method returns without setting any item fields or reading further sections.
                ProxyServerBase.LastError = strBuff.ToString();
                return;
            }

            // Extract Auto Locate LocationItems
            item.City = token;
            // City, state, postal code and country are positional. They overwrite the values
            // copied from origItem, so the caller gets the location the server resolved.
            item.State = psBase.ParseToken(dataStream);
            item.PostalCode = psBase.ParseToken(dataStream);
            item.Country = psBase.ParseToken(dataStream);

            // Get the next <TOKEN> and determine if there's another result set to extract
            token = psBase.ParseToken(dataStream);

            // 7-Day Weather Summary Result
            if (token.Equals("w_cf") || token.Equals("no-w_cf"))
            {
                // The reader consumes the section's tokens before the next marker is read. A
                // reader that reads too many or too few tokens shifts every later marker check.
                if (token.Equals("w_cf")) { this.UnpackSevenDayForecast(dataStream, psBase); }
                // The next marker is needed even when the section was "no-w_cf", because the
                // following checks test this token.
                token = psBase.ParseToken(dataStream);
            }

            // 2-Day Detailed Weather Summary Result - Day & Night
            if (token.Equals("w_df") || token.Equals("no-w_df"))
            {
                // The two-day reader writes to DetailItemsCache, while the seven-day and marine
                // readers both write to ForecastItemsCache.
                if (token.Equals("w_df")) { this.UnpactTwoDayDetailed(dataStream, psBase); }
                token = psBase.ParseToken(dataStream);
            }

            // Weather Alerts
            if (token.Equals("w_ww") || token.Equals("no-w_ww"))
            {
                // Watches and warnings are both stored as WeaWatchItem entries in WatchItemsCache.
                if (token.Equals("w_ww")) { this.UnpackWeatherAlerts(dataStream, psBase); }
                token = psBase.ParseToken(dataStream);
            }

            // Marine Detailed Weather Summary
            if (token.Equals("w_dm") || token.Equals("no-w_dm"))
            {
                // Marine data goes to ForecastItemsCache alongside any seven-day items already
                // added from the same response.
                if (token.Equals("w_dm")) { this.UnpackMarineForecast(dataStream, psBase); }
                token = psBase.ParseToken(dataStream);
            }

            // Radar Image Availablity
            if (token.Equals("w_ria") || token.Equals("no-w_ria"))
            {
                // Reset first, so "no-w_ria", or "w_ria" followed by anything other than
                // "image-available", leaves radar marked unavailable.
                item.RadarImageAvailable = false;
                if (token.Equals("w_ria"))
                {
                    // Only the present form "w_ria" carries an extra status token. "no-w_ria" goes
                    // straight to the next marker.
                    token = psBase.ParseToken(dataStream);
                    if (token.Equals("image-available"))
                        item.RadarImageAvailable = true;
                }
                // Reads the token tested against the radar-file marker below. Nothing is read
                // after that check, so any trailing tokens stay in the stream.
                token = psBase.ParseToken(dataStream);
            }

            // Animated GIF Radar File Name
            if (token.Equals("w_radar") || token.Equals("no-w_radar"))
            {
                // we don't use this currently
            }
        }

        /// <summary>
        /// Reads an optional "watch" block and then tests one more token for a "warning" block.
        /// Both blocks share one layout: a count, then six tokens per entry. If the first token is
        /// not "watch", the watch loop is skipped and the very next token is compared with
        /// "warning".
        /// </summary>
        protected void UnpackWeatherAlerts(Stream dataStream, ProxyServerBase psBase)
        {
            // [w_ww-watch-3]
            // 1 [[1-1-14]-[1-1-14]]    1 = TEST
            // 2 [watch-12-2]           12 = FENBENIX Express
            // 3 [issuing office]       2 = Watch number
            // 4 [(4/22/2011 09:11)]    Time issued
            // 5 []                     Expiration (empty for watch)
            // (vvv                     Description
            // testing watch alert
            // 3)

            string token = psBase.ParseToken(dataStream);

            // Watch
            if (token.Equals("watch"))
            {
                // The entry count comes from Utility.ParseInteger. A count of 0 reads no entries
                // and goes straight to the warning check.
                int watchResults = Utility.ParseInteger(psBase.ParseToken(dataStream));
                for (int i = 0; i < watchResults; ++i)
                {
                    WeaWatchItem watchItem = new WeaWatchItem();

                    // The first token of each entry is read and discarded. The five that follow
                    // fill the item in this fixed order.
                    token = psBase.ParseToken(dataStream);
                    watchItem.Title = psBase.ParseToken(dataStream);
                    watchItem.IssuingOffice = psBase.ParseToken(dataStream);
                    watchItem.IssueTime = psBase.ParseToken(dataStream);
                    watchItem.ExpirationTime = psBase.ParseToken(dataStream);
                    watchItem.Description = psBase.ParseToken(dataStream);
                    item.AddItem(watchItem, LocationItem.CacheTypeEnum.WatchItemsCache);
                }
            }

            // Weather
            token = psBase.ParseToken(dataStream);
            // The token read here must be "warning" for the second block to be parsed. Any other
            // value ends the method without reading further.
            if (token.Equals("warning"))
            {
                // Same six-token layout as watches. Because the same item type and cache are used,
                // warnings and watches are not told apart once stored.
                int warnResults = Utility.ParseInteger(psBase.ParseToken(dataStream));
                for (int i = 0; i < warnResults; ++i)
                {
                    WeaWatchItem watchItem = new WeaWatchItem();

                    token = psBase.ParseToken(dataStream);
                    watchItem.Title = psBase.ParseToken(dataStream);
                    watchItem.IssuingOffice = psBase.ParseToken(dataStream);
                    watchItem.IssueTime = psBase.ParseToken(dataStream);
                    watchItem.ExpirationTime = psBase.ParseToken(dataStream);
                    watchItem.Description = psBase.ParseToken(dataStream);
                    item.AddItem(watchItem, LocationItem.CacheTypeEnum.WatchItemsCache);
                }
            }
        }

        /// <summary>
        /// Runs only when the first token begins with "reports-". It reads a report count, skips
        /// three header tokens, then reads that many reports of 23 positional tokens each into
        /// ForecastItemsCache. Any other first token leaves item with its cleared cache.
        /// </summary>
        protected void UnpackSkiReport(Stream dataStream, ProxyServerBase psBase)
        {
            // [w_si-foo-29]
            // 1 [reports-2-of-326-total]   // 2
            // 2 [5-Star/0x746abc098]       // 5-Star
            // 3 [comment-foo]              // foo
            // 4 [conditions-foo]           // wet snow
            // 5 [regions-foo]              // mountians
            // 6 [terrain-options]                 // terrain-options
            // 7 [events-future-beginning-ending]  // events-future-0-0
            // 8 [28]                       // 28
            // 9 [] // us                  // us
            // 10 [6] // new-snow-6        // (6"-10")
            // 11 [10] // new-snow-18      // (6"-10")
            // P 6 3-4
            // 12 []                        // 7
            // 13 []                        // 14
            // 14 [] // open-lifts-7        // (5/9)
            // 15 [] // open-trails-14       // (3/6)
            // 16 [] // snowmaking           // false
            // 17 [] // night-skiing         // false
            // 18 [] //  grooming            // true
            // 19 []  // SKIABLEMILES         // 
            // 20 []  // SKIABLEACRES         //
            // 21 []  // PERCENTOPEN          //
            // 22 []  // CROSSCOUNTRY         // false
            // 23 []  // SNOWBOARDING         // true
            // 24 []  // HOURS                // weekends: 8:30am-4:30pm, holidays: 8:30am-4:30pm, wednesdays: 8:15am-2:45pm
            // 25 []  // OPERATINGSTATUS      //
            // 26 [] // projected-operations-is-done-for-the-year:-see-you-next-season!-

            string token = psBase.ParseToken(dataStream);

            // Process the Reports.
            if (token.IndexOf("reports-") == 0)
            {
                // Set the Item's Timestamp.
                DateTime nowDateTime = DateTime.Now;
                // The timestamp is the local time's tick count written as a decimal string. The
                // marine, seven-day and two-day readers use the same form.
                item.Timestamp = nowDateTime.Ticks.ToString();

                // First, figure out how many <REPORT> sections there are.  E.g. in the example above reports-2-of-326-total
                // gives us 2 for the number of <REPORT> sections.
                string strReports = token.Substring(8, token.Length - 8);
                // "reports-" is 8 characters, so for "reports-2-of-326-total" this parses
                // "2-of-326-total", which yields 2 here. A count of 0 still runs the three skips
                // below but reads no reports.
                int reports = Utility.ParseInteger(strReports);

                // Next, let's skip to the first token inside/at the start of the first <REPORT> section
                token = psBase.ParseToken(dataStream);	// Skip foo
                // These skips are positional. If the header gained or lost a token, every report
                // field below would shift by one.
                token = psBase.ParseToken(dataStream);	// Skip comment-foo
                token = psBase.ParseToken(dataStream);	// Skip Conditions

                // Let's start the looping.
                for (int report = 0; report < reports; ++report)
                {
                    // Create a new WeaSkiReportItem and store the contents of each token (some of which are empty below) into
                    // its fields.  P = Optional
                    WeaSkiReportItem weaSkiReportItem = new WeaSkiReportItem();

                    // The try covers one report at a time, so a failure is logged and the loop
                    // moves to the next report. Tokens already consumed are not re-read, so that
                    // next report starts wherever the failure left the stream.
                    try
                    {
                        // The 23 reads below are strictly ordered. Inserting, removing or
                        // reordering one changes which server value lands in every later field.
                        weaSkiReportItem.ResortCode = psBase.ParseToken(dataStream);                                // ? :: 2
                        weaSkiReportItem.Name = psBase.ParseToken(dataStream);                                      // 5-Star/0x746abc098 :: 5-Star
                        weaSkiReportItem.State_CC = psBase.ParseToken(dataStream);                                  // us :: us
                        weaSkiReportItem.NewSnowMinimum = psBase.ParseToken(dataStream);                            // new-snow-6 :: 6
                        weaSkiReportItem.NewSnowMaximum = psBase.ParseToken(dataStream);                            // new-snow-18 :: 10
                        weaSkiReportItem.SurfaceCondition = psBase.ParseToken(dataStream);                          // terrain-options :: 
                        weaSkiReportItem.BaseMinimum = psBase.ParseToken(dataStream);                               //  :: 
                        weaSkiReportItem.BaseMaximum = psBase.ParseToken(dataStream);                               //  :: 
                        weaSkiReportItem.NumberOfOpenLifts = psBase.ParseToken(dataStream);                         //  ::
                        weaSkiReportItem.NumberOfOpenTrails = psBase.ParseToken(dataStream);                        //  ::
                        weaSkiReportItem.SnowMaking = psBase.ParseToken(dataStream);                                //  :: 
                        weaSkiReportItem.NightSkiing = psBase.ParseToken(dataStream);                               //  :: 
                        weaSkiReportItem.Grooming = psBase.ParseToken(dataStream);                                  // [] // Grooming           // true
                        weaSkiReportItem.SkiableMiles = psBase.ParseToken(dataStream);                              // []  // SKIABLEMILES         // 
                        weaSkiReportItem.SkiableAcres = psBase.ParseToken(dataStream);                              // []  // SKIABLEACRES         //
                        weaSkiReportItem.PercentOpen = psBase.ParseToken(dataStream);                               // []  // PERCENTOPEN          //
                        weaSkiReportItem.CrossCountry = psBase.ParseToken(dataStream);                              // []  // CROSSCOUNTRY         // false
                        weaSkiReportItem.SnowBoarding = psBase.ParseToken(dataStream);                              // []  // SNOWBOARDING         // true
                        weaSkiReportItem.Hours = psBase.ParseToken(dataStream);                                     // []  // HOURS                // weekends: 8:30am-4:30pm, holidays: 8:30am-4:30pm, wednesdays: 8:15am-2:45pm
                        weaSkiReportItem.OperatingStatus = psBase.ParseToken(dataStream);                           // []  // OPERATINGSTATUS      //
                        weaSkiReportItem.ProjectedOperations = psBase.ParseToken(dataStream);                       // 26 [] // projected-operations-is-done-for-the-year:-see-you-next-season!-
                        weaSkiReportItem.SnowComments = psBase.ParseToken(dataStream);                              // weaSkiReportItem.SnowComments
                        weaSkiReportItem.Comments = psBase.ParseToken(dataStream);                                  // weaSkiReportItem.Comments
                        // The unit flag comes from the global DefaultUnits setting, not from the
                        // response. "ME" here matches the "metric" value sent in ConstructP2.
                        weaSkiReportItem.UsesMetric = ExpressSettings.DefaultUnits.Equals("ME");

                        // Add the item to the cache.
                        item.AddItem(weaSkiReportItem, LocationItem.CacheTypeEnum.ForecastItemsCache);
                    }
                    catch
                    {
                        // Only this fixed text is logged, not the exception itself, and the report
                        // being built is dropped.
                        Logger.@global.warning("UnpackSkiReport catch {}");
                    }

                }
            }
        }

        /// <summary>
        /// Reads city and state, skips the segment header token, then reads exactly eight segments
        /// of 19 tokens each. It maps the wave and wind image codes to short names and turns day
        /// and segment names into digits. Each segment is added to ForecastItemsCache.
        /// </summary>
        protected void UnpackMarineForecast(Stream dataStream, ProxyServerBase psBase)
        {
            // [W_DM-Glen Arbor--MI-15]
            // 1 [Glen Arbor]   // Location -> City
            // 2 [MI]           // Location -> State
            // 3 [dm-3-of-AM Mon-Tue-Any Sea]
            // 4 [Afternoon]
            // 5 [Monday]
            // 6 [SE WIND 15 To 20 KT]
            // 7 [ROUGH]
            // 8 [OCCASIONAL WAVES  2 TO 4 FT  6 TO 9 SEC.]
            // 9 []
            // 10[]
            // 11[15-20]
            // 12[SE]
            // 13[2-4]
            // 14[6-9]
            // 15[SE]
            // 16[4-6]
            // 17[66]
            // 18[cw_marine_med]
            // 19[cw_wind_med]
            // 20[LATE P.M. WITH NO OTHER SYSTEMS IN THE VICINITY..WAVES MAY BE IN THE 4 TO 5 FOOT RANGE AT TIMES. WAVES MAY BE IN THE 6 TO 7 FOOT RANGE AT TIMES AND MAY BE IN THE 6 TO 7 SECOND PERIOD RANGE AT TIMES]

            DateTime dt = DateTime.Now;
            string token = String.Empty;
            item.City = psBase.ParseToken(dataStream);
            item.State = psBase.ParseToken(dataStream);
            // Timestamp is taken from the time the method started, as a tick-count string.
            item.Timestamp = dt.Ticks.ToString();

            // Skip to the forecast itself.
            token = psBase.ParseToken(dataStream);
            // The number of segments is fixed at eight, whatever the header token just skipped
            // says.
            for (int i = 0; i < 8; ++i)
            {
                // Create one
                WeaMarineForecastItem weaMarineForecastItem = new WeaMarineForecastItem();

                // Get the day of the week, e.g. Thursday and set it onto the item.
                token = psBase.ParseToken(dataStream);                                                  // Morning
                weaMarineForecastItem.DaySegment = psBase.ParseToken(dataStream);                       // Afternoon
                weaMarineForecastItem.DayOfWeek = psBase.ParseToken(dataStream);                        // Monday
                weaMarineForecastItem.WindDescription = psBase.ParseToken(dataStream);                  // SE WIND 15 To 20  KT
                weaMarineForecastItem.SeaState = psBase.ParseToken(dataStream);                         // ROUGH
                weaMarineForecastItem.WaveDescription = psBase.ParseToken(dataStream);                  // OCCASIONAL WAVES 2 TO 4 FT 6 TO 9 SEC.
                weaMarineForecastItem.SurfDescription = psBase.ParseToken(dataStream);                  // ?
                weaMarineForecastItem.WindSpeed = psBase.ParseToken(dataStream);                        // 15-20
                weaMarineForecastItem.WindDirection = psBase.ParseToken(dataStream);                    // SE
                weaMarineForecastItem.WaveHeight = psBase.ParseToken(dataStream);                       // 2-4
                weaMarineForecastItem.MeanWaveDirection = psBase.ParseToken(dataStream);                // 6-9
                weaMarineForecastItem.MeanWavePeriod = psBase.ParseToken(dataStream);                   // 
                weaMarineForecastItem.WindWaveDirection = psBase.ParseToken(dataStream);                // 4-6
                weaMarineForecastItem.WindWavePeriod = psBase.ParseToken(dataStream);                   // 
                weaMarineForecastItem.PeakWaveDirection = psBase.ParseToken(dataStream);                // SE
                weaMarineForecastItem.PeakWavePeriod = psBase.ParseToken(dataStream);                   // ?
                weaMarineForecastItem.SeaSurfaceTemp = psBase.ParseToken(dataStream);                   // 66
                weaMarineForecastItem.UsesMetric = ExpressSettings.DefaultUnits.Equals("ME");           // false
                // The two image tokens come after SeaSurfaceTemp. The switches keep only the size
                // word and leave the image at its default for any other code.
                token = psBase.ParseToken(dataStream);                                                  // cw_marin_med
                // For example, "cw_marine_large" becomes "large". An unlisted or empty token
                // leaves WaveImage unassigned.
                switch (token)
                {
                    case "cw_marine_calm":
                        weaMarineForecastItem.WaveImage = "calm";
                        break;
                    case "cw_marine_huge":
                        weaMarineForecastItem.WaveImage = "huge";
                        break;
                    case "cw_marine_large":
                        weaMarineForecastItem.WaveImage = "large";
                        break;
                    case "cw_marine_med":
                        weaMarineForecastItem.WaveImage = "med";
                        break;
                }
                token = psBase.ParseToken(dataStream);                                                  // cw_wind_med
                // Same mapping for wind, for example "cw_wind_calm" becomes "calm". Unlisted codes
                // leave WindImage unassigned.
                switch (token)
                {
                    case "cw_wind_calm":
                        weaMarineForecastItem.WindImage = "calm";
                        break;
                    case "cw_wind_huge":
                        weaMarineForecastItem.WindImage = "huge";
                        break;
                    case "cw_wind_large":
                        weaMarineForecastItem.WindImage = "large";
                        break;
                    case "cw_wind_med":
                        weaMarineForecastItem.WindImage = "med";
                        break;
                }

                // Correct to integer values.
                switch (weaMarineForecastItem.DayOfWeek)
                {
                    case "Sunday":
                        weaMarineForecastItem.DayOfWeek = "0";
                        break;
                    case "Monday":
                        weaMarineForecastItem.DayOfWeek = "1";
                        break;
                    case "Tuesday":
                        weaMarineForecastItem.DayOfWeek = "2";
                        break;
                    case "Wednesday":
                        weaMarineForecastItem.DayOfWeek = "3";
                        break;
                    case "Thursday":
                        weaMarineForecastItem.DayOfWeek = "4";
                        break;
                    case "Friday":
                        weaMarineForecastItem.DayOfWeek = "5";
                        break;
                    case "Saturday":
                        weaMarineForecastItem.DayOfWeek = "6";
                        break;
                }

                // Figure out what time of day.
                switch (weaMarineForecastItem.DaySegment)
                {
                    // Segment names become "0" for Morning through "3" for Night, for example
                    // "Afternoon" becomes "1". An unmatched name is kept as received.
                    case "Morning":
                        weaMarineForecastItem.DaySegment = "0";
                        break;
                    case "Afternoon":
                        weaMarineForecastItem.DaySegment = "1";
                        break;
                    case "Evening":
                        weaMarineForecastItem.DaySegment = "2";
                        break;
                    case "Night":
                        weaMarineForecastItem.DaySegment = "3";
                        break;
                }
                // Add the item to the cache.
                item.AddItem(weaMarineForecastItem, LocationItem.CacheTypeEnum.ForecastItemsCache);
            }
        }


        /// <summary>
        /// Reads city and state and discards one header token. It then reads a counted list of
        /// current conditions, 13 tokens each, into CurrentLocCache. Finally it reads exactly seven
        /// days of 17 tokens each into ForecastItemsCache, turning each six-character date into
        /// slash form and each day name into a digit.
        /// </summary>
        protected void UnpackSevenDayForecast(Stream dataStream, ProxyServerBase psBase)
        {
            DateTime dt = DateTime.Now;
            string token = String.Empty;
            int count = 0;

            // Leaving off the building type token (REDIRECT returns city, state, timestamp, type)
            // because we don't know if it will always be first.  We got what we needed from it
            // so we'll just read the rest of the tokens.
            item.City = psBase.ParseToken(dataStream);
            item.State = psBase.ParseToken(dataStream);
            item.Timestamp = dt.Ticks.ToString();
            // The token after city and state is discarded, so the current-conditions count is the
            // fifth token of this section.
            psBase.ParseToken(dataStream);

            // Extract Current Location items
            count = Utility.ParseInteger(psBase.ParseToken(dataStream));
            // count runs down to zero, so the loop body runs exactly count times.
            for (; count > 0; count--)
            {
                WeaCurrentLocation weaCurrentLocation = new WeaCurrentLocation();

                // The entry index is parsed and discarded. It is read only to move the stream to
                // the Name token.
                Utility.ParseInteger(psBase.ParseToken(dataStream));
                weaCurrentLocation.Name = psBase.ParseToken(dataStream);
                weaCurrentLocation.Description = psBase.ParseToken(dataStream);
                weaCurrentLocation.Temperature = psBase.ParseToken(dataStream);
                weaCurrentLocation.Humidity = psBase.ParseToken(dataStream);
                weaCurrentLocation.ComfortLevel = psBase.ParseToken(dataStream);
                weaCurrentLocation.WindSpeed = psBase.ParseToken(dataStream);
                weaCurrentLocation.WindDirection = psBase.ParseToken(dataStream);
                weaCurrentLocation.BarometricPressure = psBase.ParseToken(dataStream);
                weaCurrentLocation.BarometricTendency = psBase.ParseToken(dataStream);
                weaCurrentLocation.DewPoint = psBase.ParseToken(dataStream);
                weaCurrentLocation.Visibility = psBase.ParseToken(dataStream);
                weaCurrentLocation.UsesMetric = ExpressSettings.DefaultUnits.Equals("ME");
                // The image is stored as the integer that Utility.ParseInteger returns for the
                // token.
                weaCurrentLocation.Image = Utility.ParseInteger(psBase.ParseToken(dataStream));

                item.AddItem(weaCurrentLocation, LocationItem.CacheTypeEnum.CurrentLocCache);
            }

            // Extract 7 Day Forecast items
            for (int i = 0; i < 7; i++)
            {
                WeaForecastItem weaForecastItem = new WeaForecastItem();

                // Skip the day number of the given extraction. Aka 0:-6
                Utility.ParseInteger(psBase.ParseToken(dataStream));
                string d = psBase.ParseToken(dataStream);
                // The date is split into three two-character pieces, so for example "041122"
                // becomes "04/11/22". A token shorter than six characters makes Substring throw.
                // No handler catches it here or in ProcessResponse, so the exception leaves
                // ProcessResponse.
                weaForecastItem.Date = d.Substring(0, 2) + "/" + d.Substring(2, 2) + "/" + d.Substring(4, 2);

                // P
                weaForecastItem.DayOfWeek = psBase.ParseToken(dataStream);
                weaForecastItem.Description = psBase.ParseToken(dataStream);
                weaForecastItem.HighTemp = psBase.ParseToken(dataStream);
                weaForecastItem.LowTemp = psBase.ParseToken(dataStream);
                weaForecastItem.Humidity = psBase.ParseToken(dataStream);
                weaForecastItem.Comfort = psBase.ParseToken(dataStream);
                weaForecastItem.WindSpeed = psBase.ParseToken(dataStream);
                weaForecastItem.WindDirection = psBase.ParseToken(dataStream);
                weaForecastItem.DewPoint = psBase.ParseToken(dataStream);
                weaForecastItem.UV_Index = psBase.ParseToken(dataStream);
                weaForecastItem.UV_Description = psBase.ParseToken(dataStream);
                weaForecastItem.Rainfall = psBase.ParseToken(dataStream);
                weaForecastItem.Snowfall = psBase.ParseToken(dataStream);
                weaForecastItem.Precip_Probability = psBase.ParseToken(dataStream);
                weaForecastItem.UsesMetric = ExpressSettings.DefaultUnits.Equals("ME");
                // The image token comes last in each day record, after the precipitation
                // probability.
                weaForecastItem.Image = Utility.ParseInteger(psBase.ParseToken(dataStream));

                // Store the day of the week as the 1 digit value representation
                // used in the list.
                switch (weaForecastItem.DayOfWeek)
                {
                    case "Sunday":
                        weaForecastItem.DayOfWeek = "0";
                        break;
                    case "Monday":
                        weaForecastItem.DayOfWeek = "1";
                        break;
                    case "Tuesday":
                        weaForecastItem.DayOfWeek = "2";
                        break;
                    case "Wednesday":
                        weaForecastItem.DayOfWeek = "3";
                        break;
                    case "Thursday":
                        weaForecastItem.DayOfWeek = "4";
                        break;
                    case "Friday":
                        weaForecastItem.DayOfWeek = "5";
                        break;
                    case "Saturday":
                        weaForecastItem.DayOfWeek = "6";
                        break;
                }

                // Add this forecast to the Cache.
                item.AddItem(weaForecastItem, LocationItem.CacheTypeEnum.ForecastItemsCache);
            }
        }

        /// <summary>
        /// Reads city and state and discards one header token. It then reads exactly eight segments
        /// of 15 tokens each into DetailItemsCache. A segment whose day name matches today or
        /// tomorrow is given that calendar date.
        /// </summary>
        protected void UnpactTwoDayDetailed(Stream dataStream, ProxyServerBase psBase)
        {
            DateTime dtToday = DateTime.Now;
            // Tomorrow is today plus one day. Only these two dates can be assigned below.
            DateTime dtTomorrow = dtToday.AddDays(1);

            string token = String.Empty;

            // Leaving off the building type token (REDIRECT returns city, state, timestamp, type)
            // because we don't know if it will always be first.  We got what we needed from it
            // so we'll just read the rest of the tokens.
            item.City = psBase.ParseToken(dataStream);
            item.State = psBase.ParseToken(dataStream);
            // Timestamp comes from the same captured "now" that decides today's date, so both
            // describe the same moment.
            item.Timestamp = dtToday.Ticks.ToString();
            // The header token after city and state is discarded.
            psBase.ParseToken(dataStream);
            for (int i = 0; i < 8; i++)
            {
                WeaForecastItem weaForecastItem = new WeaForecastItem();

                // The segment index is parsed and discarded. Unlike the seven-day record, this one
                // has no date token and no low temperature.
                Utility.ParseInteger(psBase.ParseToken(dataStream));
                weaForecastItem.DaySegment = psBase.ParseToken(dataStream);
                weaForecastItem.DayOfWeek = psBase.ParseToken(dataStream);
                weaForecastItem.Description = psBase.ParseToken(dataStream);
                weaForecastItem.HighTemp = psBase.ParseToken(dataStream);
                weaForecastItem.Humidity = psBase.ParseToken(dataStream);
                weaForecastItem.Comfort = psBase.ParseToken(dataStream);
                weaForecastItem.WindSpeed = psBase.ParseToken(dataStream);
                weaForecastItem.WindDirection = psBase.ParseToken(dataStream);
                weaForecastItem.DewPoint = psBase.ParseToken(dataStream);
                weaForecastItem.Visibility = psBase.ParseToken(dataStream);
                weaForecastItem.Rainfall = psBase.ParseToken(dataStream);
                weaForecastItem.Snowfall = psBase.ParseToken(dataStream);
                weaForecastItem.Precip_Probability = psBase.ParseToken(dataStream);
                weaForecastItem.UsesMetric = ExpressSettings.DefaultUnits.Equals("ME");

                // Apply Today & Tomorrow dates to Day & Night segments.
                if (dtToday.DayOfWeek.ToString().Equals(weaForecastItem.DayOfWeek))
                    weaForecastItem.Date = dtToday.Date.ToString();
                else if (dtTomorrow.DayOfWeek.ToString().Equals(weaForecastItem.DayOfWeek))
                    weaForecastItem.Date = dtTomorrow.Date.ToString();

                // The image token follows Precip_Probability and ends the segment record.
                weaForecastItem.Image = Utility.ParseInteger(psBase.ParseToken(dataStream));

                // Store the day of the week as the 1 digit value representation
                // used in the list.
                switch (weaForecastItem.DayOfWeek)
                {
                    case "Sunday":
                        weaForecastItem.DayOfWeek = "0";
                        break;
                    case "Monday":
                        weaForecastItem.DayOfWeek = "1";
                        break;
                    case "Tuesday":
                        weaForecastItem.DayOfWeek = "2";
                        break;
                    case "Wednesday":
                        weaForecastItem.DayOfWeek = "3";
                        break;
                    case "Thursday":
                        weaForecastItem.DayOfWeek = "4";
                        break;
                    case "Friday":
                        weaForecastItem.DayOfWeek = "5";
                        break;
                    case "Saturday":
                        weaForecastItem.DayOfWeek = "6";
                        break;
                }

                // Figure out what time of day.
                switch (weaForecastItem.DaySegment)
                {
                    // "Morning" becomes "0", "Afternoon" "1", "Evening" "2" and "Night" "3". Other
                    // segment names stay as received.
                    case "Morning":
                        weaForecastItem.DaySegment = "0";
                        break;
                    case "Afternoon":
                        weaForecastItem.DaySegment = "1";
                        break;
                    case "Evening":
                        weaForecastItem.DaySegment = "2";
                        break;
                    case "Night":
                        weaForecastItem.DaySegment = "3";
                        break;
                }

                // Add this forecast to the Cache.
                item.AddItem(weaForecastItem, LocationItem.CacheTypeEnum.DetailItemsCache);
            }
        }
        //
        // Weather Construction
        //
        #region Construction
        protected void ConstructP1(StringBuilder sbURL)
        {
            // Ski lookups send the fixed word "reports" instead of a location.
            if (origItem.LocType == LocationItem.LocationTypeEnum.SkiReport)
            {
                sbURL.Append("reports");
            }
            else if (origItem.UseCityState || origItem.PostalCode.Length == 0)
            {
                // Only the city is URL-encoded here. State and country are appended as stored.
                sbURL.Append(Utility.EncodeURL(origItem.City));
                sbURL.Append(",");

                // The state goes into the value only for US and CA. For City "Glen Arbor", State
                // "MI", Country "US" the value is the encoded city followed by ",MI,US". With
                // Country "GB" it is the encoded city followed by ",GB".
                bool stateFieldAllowedCountry = origItem.Country == "US" ||
                  origItem.Country == "CA";
                if (stateFieldAllowedCountry)
                {
                    sbURL.Append(origItem.State);
                    sbURL.Append(",");
                }
                sbURL.Append(origItem.Country);
            }
            else
            {
                // Postal form, for example "49636" and "US" give "49636,US".
                sbURL.Append(Utility.EncodeURL(origItem.PostalCode));
                sbURL.Append(",");
                sbURL.Append(origItem.Country);
            }
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            // Ski lookups send the resort, plus ",State" when a state is set, for example
            // "Crystal,MI". Other lookups send "metric" only when DefaultUnits is "ME" and
            // otherwise append nothing.
            if (origItem.LocType == LocationItem.LocationTypeEnum.SkiReport)
            {
                sbURL.Append(origItem.Resort);
                if (origItem.State.Length > 0)
                {
                    sbURL.Append(",");
                    sbURL.Append(origItem.State);
                }
            }
            else if (ExpressSettings.DefaultUnits == "ME")
            {
                sbURL.Append("metric");
            }
        }

        /// <summary>
        /// Appends nothing. ConstructURL still calls SupercallURLElement for position 3 just before
        /// it.
        /// </summary>
        protected void ConstructP3(StringBuilder sbURL)
        {
        }

        /// <summary>
        /// Ski lookups add "surfaceabbr". All other lookups append nothing for position 4.
        /// </summary>
        protected void ConstructP4(StringBuilder sbURL)
        {
            if (origItem.LocType == LocationItem.LocationTypeEnum.SkiReport)
            {
                sbURL.Append("surfaceabbr");
            }
        }
        #endregion

        //
        // Weather ISupportSupercall
        //
        #region ISupportSupercall Method Implementations
        public String GetDesc()
        {
            return "Weather Locations";
        }

        /// <summary>
        /// Returns "WEA_w_ski" for ski-report locations and "WEA_w_wf" for every other location
        /// type.
        /// </summary>
        public String GetCommand()
        {
            string prodItem = "w_wf";

            if (origItem.LocType == LocationItem.LocationTypeEnum.SkiReport)
            {
                prodItem = "w_ski";
            }

            return string.Format("{0}_{1}", ProductID, prodItem);
        }


        /// <summary>
        /// Each SupercallURLElement call for positions 1 to 4 is followed at once by the matching
        /// ConstructP value appended to the same builder. Keeping this interleaved order pairs each
        /// value with its element.
        /// </summary>
        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 4, sbURL);
            ConstructP4(sbURL);
        }


        /// <summary>
        /// Returns false only when the first token contains "error". Any other first token returns
        /// true, but data is parsed only when that token contains "start".
        /// </summary>
        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            // Set the Supercall delimiter to a tilde.
            psBase.delimiter = Delimiter;

            string token = psBase.ParseToken(dataStream);
            // IndexOf is a substring test, so any first token with "error" anywhere in it counts
            // as an error.
            if (token.IndexOf("error") >= 0)
            {
                Utility.HandleInvalidLogin(token, psBase);
                return false;
            }

            if (token.IndexOf("start") >= 0)
            {
                // Copy the saved request into a new LocationItem object
                item = new LocationItem(origItem);

                // Weather forecast locations pass 255 to ClearCache and all other types pass 3,
                // before any new items are added.
                int requestFlag = 3;
                if (item.LocType == LocationItem.LocationTypeEnum.WeatherForecast)
                    requestFlag = 255;
                item.ClearCache(requestFlag);
                if (item.LocType == LocationItem.LocationTypeEnum.SkiReport)
                    this.UnpackSkiReport(dataStream, psBase);
                else
                    this.UnpackWeatherForecast(dataStream, psBase);

                // The update time is set whenever "start" was seen, even if the readers added
                // nothing.
                WeatherCache.Instance.DateLastUpdated = DateTime.Now;
                if (item.CacheAvailable)
                {
                    // Copies the parsed data back into origItem only when item reports
                    // CacheAvailable. Otherwise origItem keeps its earlier contents.
                    origItem.Copy(item);
                }
            }

            return true;
        }
        #endregion
    }
}
