/*
 * Fetches full details for one film and writes them into the ShowbizMovie held in Movie. The
 * caller must set Movie before calling ConstructURL, which puts its ID into the second part. The
 * URL parts are "mi", "id=<ID>" and "fr". The '|'-separated reply is a "movies-N" header followed
 * by N fixed-layout records, and each record overwrites the same Movie object.
 */
namespace RalleNix.Server.Supercall
{
    using RalleNix.Data;
    using RalleNix.Interfaces;
    using RalleNix.Miscellaneous;
    using System;
    using System.IO;
    using System.Text;

    public class SupercallShowbizMovieDetails : ISupportSupercall
    {
        protected string Delimiter = "|";
        protected string ProductID = "MOV";
        protected string FeedID = "m_sl";

        /// <summary>
        /// ConstructP2 dereferences this, and ProcessResponse writes into it whenever the reply
        /// holds records, so it must be set before either call.
        /// </summary>
        public ShowbizMovie Movie;

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("mi");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append("id=");
            // For an ID of "123" this part reads "id=123".
            sbURL.Append(Movie.ID);
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append("fr");
        }

        // ISupportSupercall Members
        public string GetDesc()
        {
            return "Entertain Movie Details";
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
            // The reply is written into this existing object rather than a new one, so every
            // holder of the same reference sees the update.
            ShowbizMovie movie = Movie;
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

                if (rtoken.IndexOf("movies-") >= 0)
                {
                    // Drops the seven characters of "movies-": "movies-1" gives 1. With more than
                    // one record, each one overwrites the same fields, so the last record wins.
                    int num2 = Utility.ParseInteger(rtoken.Substring(7, rtoken.Length - 7));

                    for (int i = 0; i < num2; i++)
                    {
                        // Two leading tokens are discarded. Name and Runtime follow, then two more
                        // discarded tokens, then Rating, Advisory and URL.
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        movie.Name = psBase.ParseToken(dataStream);
                        movie.Runtime = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        movie.Rating = rtoken = psBase.ParseToken(dataStream);
                        movie.Advisory = rtoken = psBase.ParseToken(dataStream);
                        movie.URL = rtoken = psBase.ParseToken(dataStream);
                        // Actors is cleared for each record and refilled from five fixed slots.
                        // Empty slots are skipped, so the list holds zero to five names in feed
                        // order.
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

                        // The remaining twenty tokens map one-to-one onto these fields in this
                        // order; moving any line shifts every later field.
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
                        movie.FullReview = psBase.ParseToken(dataStream);

                        // An empty review gets placeholder text, so FullReview is never left empty
                        // after a record is read.
                        if (movie.FullReview.Length == 0)
                        {
                            movie.FullReview = "Review not available";
                        }
                    }
                }
            }

            return true;
        }
    }
}
