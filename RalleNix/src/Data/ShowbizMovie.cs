/*
 * Holds one movie's details, writes them to and reads them from a binary stream, and builds share
 * text. Serialize writes fields in a fixed order, writing each list as an Int32 count followed by
 * its strings. Deserialize reads them back in exactly that order, so a new field must go into the
 * same position in both. The ASF and RM stream fields are not written, so they come back empty
 * after a save and load. ProvideSmsMessage and ProvideEmailBody format a subset of the fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalleNix.Interfaces;
using System.IO;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class ShowbizMovie : ISerializable, ISupportShareContent
    {
        #region - -                  Overrides

        /// <summary>
        /// Returns Name, so anything that calls ToString shows the title.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion
        #region - -                  Members

        //
        //  NOTE: Adding new movie fields?
        //
        //	MUST add to Serialize/Deserialize functions below
        //	MUST add to FavoritesList.Serialize/Deserialize (ListOfShowbizMovies)
        //	Needless to say, patch must be release with new settings caches (sigh)
        // 

        public string ID = String.Empty;
        public string Name = String.Empty;
        public string Runtime = String.Empty;
        public List<string> Genres = new List<string>();
        public string Rating = String.Empty;
        public string Advisory = String.Empty;
        public string URL = String.Empty;
        public List<string> Actors = new List<string>();
        public string Director = String.Empty;
        public string Writer = String.Empty;
        public string Producer = String.Empty;
        public string Distributor = String.Empty;
        public string Release = String.Empty;
        public string Stars = String.Empty;
        public string Review = String.Empty;
        public string Photo = String.Empty;
        public string Video = String.Empty;
        public string DVDRelease = String.Empty;
        public string VideoRelease = String.Empty;

        /// <summary>
        /// None of these eight fields is written by Serialize or read by Deserialize.
        /// </summary>
        public string ASF56 = String.Empty;
        public string ASF100 = String.Empty;
        public string ASF300 = String.Empty;
        public string ASF700 = String.Empty;
        public string RM56 = String.Empty;
        public string RM100 = String.Empty;
        public string RM300 = String.Empty;
        public string RM700 = String.Empty;

        public string FullReview = String.Empty;

        #endregion
        #region - -                  Serialization

        /// <summary>
        /// Order: ID, Name, Runtime, then the Genres count and items, Rating, Advisory, URL, then
        /// the Actors count and items, then Director through Review, Photo, Video, DVDRelease,
        /// VideoRelease, and FullReview last.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // *
            // * See note above about Serialize's origins, and
            // * hence where new members must be added
            // *

            writer.Write(ID);
            writer.Write(Name);
            writer.Write(Runtime);

            // The count comes before the items so Deserialize knows how many strings to read; an
            // empty list writes just 0.
            writer.Write(Genres.Count);
            for (int i = 0; i < Genres.Count; i++)
            {
                writer.Write(Genres[i]);
            }

            writer.Write(Rating);
            writer.Write(Advisory);
            writer.Write(URL);

            writer.Write(Actors.Count);
            for (int i = 0; i < Actors.Count; i++)
            {
                writer.Write(Actors[i]);
            }

            writer.Write(Director);
            writer.Write(Writer);
            writer.Write(Producer);
            writer.Write(Distributor);

            writer.Write(Release);
            writer.Write(Stars);
            writer.Write(Review);

            writer.Write(Photo);
            writer.Write(Video);

            writer.Write(DVDRelease);
            writer.Write(VideoRelease);

            writer.Write(FullReview);

            //	NOTE: This must stay synced to "MovieFavorites.Serialize()"

            return true;
        }

        /// <summary>
        /// Reads in the same order Serialize writes. The version argument is not consulted, so the
        /// stream must match this exact layout.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // *
            // * See note above about Serialize's origins, and
            // * hence where new members must be added
            // *

            ID = reader.ReadString();
            Name = reader.ReadString();
            Runtime = reader.ReadString();

            // Stored strings are appended to whatever Genres already holds; Capacity is preset to
            // the stored count before the loop.
            int nTemp = reader.ReadInt32();
            Genres.Capacity = nTemp;
            for (int i = 0; i < nTemp; i++)
            {
                Genres.Add(reader.ReadString());
            }

            Rating = reader.ReadString();
            Advisory = reader.ReadString();
            URL = reader.ReadString();

            nTemp = reader.ReadInt32();
            Actors.Capacity = nTemp;
            for (int i = 0; i < nTemp; i++)
            {
                Actors.Add(reader.ReadString());
            }

            Director = reader.ReadString();
            Writer = reader.ReadString();
            Producer = reader.ReadString();
            Distributor = reader.ReadString();

            Release = reader.ReadString();
            Stars = reader.ReadString();
            Review = reader.ReadString();

            Photo = reader.ReadString();
            Video = reader.ReadString();

            DVDRelease = reader.ReadString();
            VideoRelease = reader.ReadString();

            FullReview = reader.ReadString();

            //	NOTE: This must stay synced to "MovieFavorites.Serialize()"

            return true;
        }

        #endregion
        #region - -                  ISupportShareContent

        /// <summary>
        /// One line built from title, runtime, rating, the actors joined with ", ", director and
        /// Stars, then " - &lt;Message&gt;" and the SMS tag line.
        /// </summary>
        public string ProvideSmsMessage()
        {
            //	Pocket Express Movie Details:
            //		Catch Me If You Can Running Time: 2h 20m 
            //		Rating: PG-13 Cast Leonardo DiCaprio, Tom Hanks, 
            //		Director: Steven Spielberg Drama 135 minutes of story, 
            //
            //		Mobile Edition of ShowBiz service

            StringBuilder sb = new StringBuilder();

            sb.Append("<Name> has sent you Pocket Express Movie Details:");

            sb.Append(Name);
            sb.Append(" ");
            sb.Append(" Running Time: ");
            sb.Append(Runtime);
            sb.Append(" Rating: ");
            sb.Append(Rating);
            sb.Append(" Cast: ");

            // The separator goes before every actor except the first, so three actors read "A, B,
            // C" with no trailing comma.
            for (int i = 0; i < Actors.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(Actors[i]);
            }

            sb.Append(" Director: ");
            sb.Append(Director);
            sb.Append(" ");

            sb.Append(Stars);


            sb.Append(" - <Message>");
            sb.Append(SharedStrings.SMSTagLine);

            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Movie Details";
        }

        /// <summary>
        /// A heading and three newlines come first, then the &lt;Message&gt; token running into the
        /// title line. One labelled line follows for each of runtime, rating, cast, director,
        /// writer, producer, distributor, release and Review, then the email tag line. Stars and
        /// FullReview are left out.
        /// </summary>
        public string ProvideEmailBody()
        {
            //	Pocket Express Movie Details:
            //
            //		Catch Me If You Can 
            //		Running Time: 2h 20m 
            //		Rating: PG-13 
            //		Cast: Leonardo DiCaprio, Tom Hanks, 
            //		Director: Steven Spielberg 
            //		Writer: Jeff Nathanson 
            //		Producer: Walter Parkes,
            //		Release: 2002-12-24 
            //		Review: 135 minutes of fun.
            //
            //	Mobile Edition of the ShowBiz Service. 

            StringBuilder sb = new StringBuilder();

            sb.Append("<Name> has sent you Pocket Express Movie Details:");
            sb.Append("\n\n\n");
            sb.Append("<Message>");
            sb.Append(Name);
            sb.Append("\n");
            sb.Append("Running Time: ");
            sb.Append(Runtime);
            sb.Append("\n");
            sb.Append("Rating: ");
            sb.Append(Rating);
            sb.Append("\n");
            sb.Append("Cast: ");

            for (int i = 0; i < Actors.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(Actors[i]);
            }
            sb.Append("\n");

            sb.Append("Director: ");
            sb.Append(Director);
            sb.Append("\n");

            sb.Append("Writer: ");
            sb.Append(Writer);
            sb.Append("\n");

            sb.Append("Producer: ");
            sb.Append(Producer);
            sb.Append("\n");

            sb.Append("Distributor: ");
            sb.Append(Distributor);
            sb.Append("\n");

            sb.Append("Release: ");
            sb.Append(Release);
            sb.Append("\n");

            sb.Append("Review: ");
            sb.Append(Review);
            sb.Append("\n");

            sb.Append(SharedStrings.EmailTagLine);

            return sb.ToString();
        }

        #endregion
    }
}
