/*
 * Refreshes the user's saved theaters. ConstructURL requests "tm" with the comma-joined IDs from
 * ShowbizSettings.Instance.MyTheaters. ProcessResponse writes each theater's details and showtimes
 * back into those same MyTheaters objects while rebuilding the shared
 * ShowbizSettings.Instance.Movies dictionary. Each theater in the reply is looked up by its ID, so
 * the reply must name only theaters already in MyTheaters. Movie records here carry only ID, name,
 * runtime, genres and rating; unlike the search reply, no cast or release fields are read.
 */
namespace RalleNix.Server.Supercall
{
    using RalleNix.Data;
    using RalleNix.Interfaces;
    using RalleNix.Miscellaneous;
    using System;
    using System.IO;
    using System.Text;

    public class SupercallShowbizMovies : ISupportSupercall
    {
        protected string Delimiter = "|";
        protected string ProductID = "MOV";
        protected string FeedID = "m_sl";

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("tm");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            // Produces "t=12,34" for saved IDs 12 and 34, with no trailing colon. The order
            // follows the enumeration of MyTheaters.Values, and no saved theaters gives just "t=".
            sbURL.Append("t=");
            bool flag = false;
            foreach (ShowbizTheater theater in ShowbizSettings.Instance.MyTheaters.Values)
            {
                if (flag)
                {
                    sbURL.Append(",");
                }

                sbURL.Append(theater.ID);
                flag = true;
            }
        }

        /// <summary>
        /// Appends nothing, so the third numbered element is sent with no value after it.
        /// </summary>
        protected void ConstructP3(StringBuilder sbURL)
        {
        }

        // ISupportSupercall Members
        public string GetDesc()
        {
            return "Entertain Movies";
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
                // The timestamp and movie list are reset as soon as "start" is seen, before the
                // header is checked, so a reply without a theaters header leaves Movies empty.
                ShowbizSettings.DateLastUpdated = DateTime.Now;
                ShowbizSettings.Instance.Movies.Clear();
                rtoken = psBase.ParseToken(dataStream);

                if (rtoken.IndexOf("theaters-") >= 0)
                {
                    // Drops the nine characters of "theaters-": "theaters-2" gives 2.
                    int num2 = Utility.ParseInteger(rtoken.Substring(9, rtoken.Length - 9));

                    for (int i = 0; i < num2; i++)
                    {
                        rtoken = psBase.ParseToken(dataStream);
                        // The second token is the theater ID used for the lookup below. That
                        // lookup does not add missing theaters, so the ID must already be a key in
                        // MyTheaters.
                        string key = psBase.ParseToken(dataStream);
                        ShowbizTheater theater = ShowbizSettings.Instance.MyTheaters[key];
                        theater.Name = psBase.ParseToken(dataStream);
                        theater.Location = psBase.ParseToken(dataStream);
                        theater.City = psBase.ParseToken(dataStream);
                        theater.State = psBase.ParseToken(dataStream);
                        theater.ZIP = psBase.ParseToken(dataStream);
                        theater.County = psBase.ParseToken(dataStream);
                        theater.Market = psBase.ParseToken(dataStream);
                        theater.MovieLine = psBase.ParseToken(dataStream);
                        theater.Listening = psBase.ParseToken(dataStream);
                        theater.Disabled = psBase.ParseToken(dataStream);
                        theater.Seating = psBase.ParseToken(dataStream);
                        theater.Closed = psBase.ParseToken(dataStream);
                        theater.Adult = psBase.ParseToken(dataStream);
                        theater.Senior = psBase.ParseToken(dataStream);
                        theater.Child = psBase.ParseToken(dataStream);
                        theater.Address = psBase.ParseToken(dataStream);
                        theater.NumScreens = psBase.ParseToken(dataStream);
                        theater.Ticketing = psBase.ParseToken(dataStream);
                        // Showtimes are cleared for each theater before refilling, so only those
                        // in this reply remain. Theaters absent from the reply keep their old
                        // showtimes.
                        theater.ShowDates.Clear();
                        rtoken = psBase.ParseToken(dataStream);
                        // Assumes a seven-character prefix before the movie count.
                        int num4 = Utility.ParseInteger(rtoken.Substring(7, rtoken.Length - 7));

                        for (int j = 0; j < num4; j++)
                        {
                            rtoken = psBase.ParseToken(dataStream);
                            string movieID = psBase.ParseToken(dataStream);
                            // flag marks a movie created in this pass, so that it is added to
                            // Movies once, after its fields are filled.
                            bool flag = false;
                            ShowbizMovie movie;

                            if (ShowbizSettings.Instance.Movies.ContainsKey(movieID))
                            {
                                movie = ShowbizSettings.Instance.Movies[movieID];
                                movie.Genres.Clear();
                            }
                            else
                            {
                                movie = new ShowbizMovie();
                                movie.ID = movieID;
                                flag = true;
                            }

                            movie.Name = psBase.ParseToken(dataStream);
                            movie.Runtime = psBase.ParseToken(dataStream);
                            rtoken = psBase.ParseToken(dataStream);

                            // Empty genre slots are skipped here, so Genres ends with zero to two
                            // entries.
                            if (rtoken.Length > 0)
                            {
                                movie.Genres.Add(rtoken);
                            }

                            rtoken = psBase.ParseToken(dataStream);

                            if (rtoken.Length > 0)
                            {
                                movie.Genres.Add(rtoken);
                            }

                            movie.Rating = psBase.ParseToken(dataStream);

                            if (flag && !ShowbizSettings.Instance.Movies.ContainsKey(movie.ID))
                            {
                                ShowbizSettings.Instance.Movies.Add(movie.ID, movie);
                            }

                            rtoken = psBase.ParseToken(dataStream);
                            // Assumes a ten-character prefix before the showtime count.
                            int num8 = Utility.ParseInteger(rtoken.Substring(10, rtoken.Length - 10));

                            for (int k = 0; k < num8; k++)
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

                                // Keyed by movie ID plus date. A later showtime for the same movie
                                // and date is dropped, and the first one is kept.
                                if (!theater.ShowDates.ContainsKey(date2.ID + date2.Date))
                                {
                                    theater.ShowDates.Add(date2.ID + date2.Date, date2);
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
