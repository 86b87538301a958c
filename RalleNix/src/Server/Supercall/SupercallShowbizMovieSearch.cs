/*
 * Runs a theater and showtime search. Public fields hold the criteria, and ConstructURL turns them
 * into four URL parts: "ta", the location filter, the movie name and "fr". ProcessResponse fills
 * Theaters and Movies from the '|'-separated reply. The same Latitude/Longitude test decides both
 * the URL form and whether each theater record carries one extra token, so the two must stay in
 * step. Movies is shared across theaters: a film listed at several theaters becomes one
 * ShowbizMovie, refreshed by each listing, while its showtimes are stored on the theater that
 * lists them.
 */
namespace RalleNix.Server.Supercall
{
    using RalleNix.Data;
    using RalleNix.Interfaces;
    using RalleNix.Miscellaneous;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;

    public class SupercallShowbizMovieSearch : ISupportSupercall
    {
        protected string Delimiter = "|";
        protected string ProductID = "MOV";
        protected string FeedID = "m_sl";

        /// <summary>
        /// The movie name sent as the third URL part; when empty, the part is sent with no text.
        /// </summary>
        public string Movie = string.Empty;
        public bool UseMyTheaters;
        /// <summary>
        /// Latitude and Longitude both at exactly zero count as no location. Any other value makes
        /// the search location-based and adds a token to each theater record in the reply.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public string Theater = string.Empty;
        public string City = string.Empty;
        public string State = string.Empty;
        public string ZIP = string.Empty;
        /// <summary>
        /// Keyed by movie ID, and cleared at the start of each reply that carries a theaters
        /// header.
        /// </summary>
        public Dictionary<string, ShowbizMovie> Movies = new Dictionary<string, ShowbizMovie>();
        public List<ShowbizTheater> Theaters = new List<ShowbizTheater>();

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("ta");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            // flag records whether any colon-terminated filter was written, so that the trailing
            // colon can be removed at the end.
            bool flag = false;

            // Coordinates win over every other criterion. With them the part reads like
            // "lbs=30.25,-97.75", and the method returns before theaters, name, city, state or ZIP
            // are looked at.
            if ((Latitude != 0) || (Longitude != 0))
            {
                sbURL.Append("lbs=");
                // The doubles are appended with invariant formatting, so the decimal mark cannot
                // blur the separator between the two values.
                sbURL.Append(Latitude.ToString(CultureInfo.InvariantCulture));
                sbURL.Append(",");
                sbURL.Append(Longitude.ToString(CultureInfo.InvariantCulture));
                return;
            }

            // Saved theaters are sent as comma-joined IDs, as in "t=12,34:". With no saved
            // theaters this writes "t=:", which is trimmed to "t=".
            if (UseMyTheaters)
            {
                sbURL.Append("t=");
                bool flag2 = false;

                foreach (ShowbizTheater theater in ShowbizSettings.Instance.MyTheaters.Values)
                {
                    if (flag2)
                    {
                        sbURL.Append(",");
                    }

                    sbURL.Append(theater.ID);
                    flag2 = true;
                }

                sbURL.Append(":");
                flag = true;
            }

            // Each filter adds "key=value:". For example, City "Austin" and ZIP "78701" give
            // "c=Austin:z=78701:" before trimming.
            if (Theater.Length > 0)
            {
                sbURL.Append("n=");
                sbURL.Append(Theater);
                sbURL.Append(":");
                flag = true;
            }

            if (City.Length > 0)
            {
                sbURL.Append("c=");
                sbURL.Append(City);
                sbURL.Append(":");
                flag = true;
            }

            if (State.Length > 0)
            {
                sbURL.Append("s=");
                sbURL.Append(State);
                sbURL.Append(":");
                flag = true;
            }

            if (ZIP.Length > 0)
            {
                sbURL.Append("z=");
                sbURL.Append(ZIP);
                sbURL.Append(":");
                flag = true;
            }

            // Removing the last character drops the trailing colon, giving "c=Austin:z=78701". If
            // no criterion was written, nothing is removed.
            if (flag)
            {
                sbURL.Remove(sbURL.Length - 1, 1);
            }
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(Movie);
        }

        protected void ConstructP4(StringBuilder sbURL)
        {
            sbURL.Append("fr");
        }

        // ISupportSupercall Members
        public string GetDesc()
        {
            return "Entertain Movie Search";
        }

        public string GetCommand()
        {
            return string.Format("{0}_{1}", ProductID, FeedID);
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);

            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);

            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);

            // This feed sends four numbered parts, so SupercallURLElement is also called with 4.
            SupercallProxyServer.SupercallURLElement(ProductID, id, 4, sbURL);
            ConstructP4(sbURL);
        }

        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.delimiter = Delimiter;
            string rtoken = psBase.ParseToken(dataStream);

            if (rtoken.IndexOf("error") >= 0)
            {
                Utility.HandleInvalidLogin(rtoken, psBase);
                return false;
            }

            if (rtoken.IndexOf("start") >= 0)
            {
                rtoken = psBase.ParseToken(dataStream);
                string value = "theaters-";
                // IndexOf locates the count, so text before "theaters-" is tolerated: "theaters-3"
                // gives 3.
                int index = rtoken.IndexOf(value);

                if (index >= 0)
                {
                    index += value.Length;
                    int num = Utility.ParseInteger(rtoken.Substring(index));
                    // Both collections are reset only when the header is found; a reply without it
                    // leaves the previous results in place.
                    Theaters.Clear();
                    Movies.Clear();

                    for (int i = 0; i < num; i++)
                    {
                        // Each theater record is a lead token, one discarded token, then eighteen
                        // theater fields in fixed order.
                        rtoken = psBase.ParseToken(dataStream);
                        ShowbizTheater item = new ShowbizTheater();
                        psBase.ParseToken(dataStream);
                        item.Name = psBase.ParseToken(dataStream);
                        item.Location = psBase.ParseToken(dataStream);
                        item.City = psBase.ParseToken(dataStream);
                        item.State = psBase.ParseToken(dataStream);
                        item.ZIP = psBase.ParseToken(dataStream);
                        item.County = psBase.ParseToken(dataStream);
                        item.Market = psBase.ParseToken(dataStream);
                        item.MovieLine = psBase.ParseToken(dataStream);
                        item.Listening = psBase.ParseToken(dataStream);
                        item.Disabled = psBase.ParseToken(dataStream);
                        item.Seating = psBase.ParseToken(dataStream);
                        item.Closed = psBase.ParseToken(dataStream);
                        item.Adult = psBase.ParseToken(dataStream);
                        item.Senior = psBase.ParseToken(dataStream);
                        item.Child = psBase.ParseToken(dataStream);
                        item.Address = psBase.ParseToken(dataStream);
                        item.NumScreens = psBase.ParseToken(dataStream);
                        item.Ticketing = psBase.ParseToken(dataStream);

                        // Location searches carry one more theater token, which is read and
                        // dropped. This test must match the one in ConstructP2, or every later
                        // field shifts by one.
                        if ((Latitude != 0) || (Longitude != 0))
                        {
                            psBase.ParseToken(dataStream);
                        }

                        Theaters.Add(item);
                        rtoken = psBase.ParseToken(dataStream);
                        // Assumes a seven-character prefix before this theater's movie count.
                        int num3 = Utility.ParseInteger(rtoken.Substring(7, rtoken.Length - 7));

                        for (int j = 0; j < num3; j++)
                        {
                            rtoken = psBase.ParseToken(dataStream);
                            string key = psBase.ParseToken(dataStream);
                            ShowbizMovie movie;

                            // A movie already seen at an earlier theater is reused. Its genres are
                            // cleared because two genre tokens are appended below and would
                            // otherwise pile up.
                            if (Movies.ContainsKey(key))
                            {
                                movie = Movies[key];
                                movie.Genres.Clear();
                            }
                            else
                            {
                                movie = new ShowbizMovie();
                                movie.ID = key;
                                Movies.Add(key, movie);
                            }

                            movie.Name = psBase.ParseToken(dataStream);
                            movie.Runtime = psBase.ParseToken(dataStream);
                            // Both genre slots are added as read, empty strings included, so each
                            // listing contributes exactly two entries.
                            movie.Genres.Add(psBase.ParseToken(dataStream));
                            movie.Genres.Add(psBase.ParseToken(dataStream));
                            movie.Rating = psBase.ParseToken(dataStream);
                            movie.Advisory = psBase.ParseToken(dataStream);
                            movie.URL = psBase.ParseToken(dataStream);
                            // Actors is rebuilt from five fixed slots, skipping empty ones.
                            movie.Actors.Clear();
                            rtoken = psBase.ParseToken(dataStream);

                            if (rtoken.Length > 0)
                            {
                                movie.Actors.Add(rtoken);
                            }

                            rtoken = psBase.ParseToken(dataStream);

                            if (rtoken.Length > 0)
                            {
                                movie.Actors.Add(rtoken);
                            }

                            rtoken = psBase.ParseToken(dataStream);

                            if (rtoken.Length > 0)
                            {
                                movie.Actors.Add(rtoken);
                            }

                            rtoken = psBase.ParseToken(dataStream);

                            if (rtoken.Length > 0)
                            {
                                movie.Actors.Add(rtoken);
                            }

                            rtoken = psBase.ParseToken(dataStream);

                            if (rtoken.Length > 0)
                            {
                                movie.Actors.Add(rtoken);
                            }

                            // Nineteen detail fields follow in fixed order and overwrite any
                            // values from an earlier theater's listing of the same movie.
                            movie.Director = psBase.ParseToken(dataStream);
                            movie.Writer = psBase.ParseToken(dataStream);
                            movie.Producer = psBase.ParseToken(dataStream);
                            movie.Distributor = psBase.ParseToken(dataStream);
                            movie.Release = psBase.ParseToken(dataStream);
                            movie.Stars = psBase.ParseToken(dataStream);
                            movie.Review = psBase.ParseToken(dataStream);
                            movie.Photo = psBase.ParseToken(dataStream);
                            movie.Video = psBase.ParseToken(dataStream);
                            movie.DVDRelease = psBase.ParseToken(dataStream);
                            movie.VideoRelease = psBase.ParseToken(dataStream);
                            movie.ASF56 = psBase.ParseToken(dataStream);
                            movie.ASF100 = psBase.ParseToken(dataStream);
                            movie.ASF300 = psBase.ParseToken(dataStream);
                            movie.ASF700 = psBase.ParseToken(dataStream);
                            movie.RM56 = psBase.ParseToken(dataStream);
                            movie.RM100 = psBase.ParseToken(dataStream);
                            movie.RM300 = psBase.ParseToken(dataStream);
                            movie.RM700 = psBase.ParseToken(dataStream);
                            rtoken = psBase.ParseToken(dataStream);
                            // Assumes a ten-character prefix before the showtime count.
                            int num7 = Utility.ParseInteger(rtoken.Substring(10, rtoken.Length - 10));

                            for (int k = 0; k < num7; k++)
                            {
                                rtoken = psBase.ParseToken(dataStream);
                                ShowbizMovieShowdate date2 = new ShowbizMovieShowdate();
                                date2.ID = movie.ID;
                                date2.Date = psBase.ParseToken(dataStream);
                                date2.Time = psBase.ParseToken(dataStream);
                                date2.AllowPass = psBase.ParseToken(dataStream);
                                date2.Sound = psBase.ParseToken(dataStream);
                                date2.Comments = psBase.ParseToken(dataStream);
                                date2.Screen = psBase.ParseToken(dataStream);

                                // Showtimes are keyed by movie ID plus date string, so "123" and
                                // "0412" give "1230412". A later showtime with the same movie and
                                // date is skipped, so only the first Time for that day is kept.
                                if (!item.ShowDates.ContainsKey(date2.ID + date2.Date))
                                {
                                    item.ShowDates.Add(date2.ID + date2.Date, date2);
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }
    }
}
