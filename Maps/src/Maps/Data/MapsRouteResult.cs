/*
 * Holds a driving-directions result and its legs, writes and reads them as a fixed sequence of
 * binary values, and turns the result into shareable text. Each leg picks an arrow icon from
 * keywords in its instruction text. Each icon is loaded at most once into a static field shared by
 * every leg, and the choice is then cached per instance. The route result writes its four summary
 * strings, then the leg count, then each leg, and reading must consume the same order. The email
 * body sums the legs' numeric length and duration strings into totals and formats each leg through
 * unit-dependent format strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Data;
using System.IO;
using System.Drawing;

namespace Maps.Data
{
    /// <summary>
    /// One step of a route: instruction text, duration and length kept as the strings received, and
    /// a lazily chosen icon. Height is not written by Serialize, so it does not survive a save and
    /// load.
    /// </summary>
    public class MapsRouteResultLeg : ISerializable
    {
        /// <summary>
        /// Icon categories chosen by GetImageType. GetImageType returns neither None nor CrossHair,
        /// and in the Image switch both fall to the default icon.
        /// </summary>
        enum ImageTypes
        {
            None,
            North,
            South,
            East,
            West,
            Straight,
            Turn,
            Left,
            Right,
            Default, // used to indicate if there is no match
            Exit,    // exit
            CrossHair,
            Merge,   //merge
        }

        /// <summary>
        /// Icons shared by all legs, each loaded on first demand and then reused, so many legs with
        /// the same direction refer to one Image.
        /// </summary>
        static Image imgNorth;
        static Image imgSouth;
        static Image imgEast;
        static Image imgWest;
        static Image imgStraight;
        static Image imgTurn;
        static Image imgLeft;
        static Image imgRight;
        static Image imgDefault;
        static Image imgExit;
        static Image imgMerge;

        public string Duration = string.Empty;
        public string Length = string.Empty;
        public string Text = string.Empty;
        public int Height = 0;

        /// <summary>
        /// Per-leg cache of the chosen icon; once it is set, later changes to Text no longer change
        /// the icon.
        /// </summary>
        Image thisImage = null;

        public Image Image
        {
            get
            {
                // The lookup runs only on the first get; each case fills the shared static icon if
                // it is still null and stores it for this leg.
                if (thisImage == null)
                {
                    switch (GetImageType())
                    {
                        case ImageTypes.North:
                            if (imgNorth == null) imgNorth = Utility.LoadImage("ExpressResources.Maps.north.png");
                            thisImage = imgNorth; break;
                        case ImageTypes.South:
                            if (imgSouth == null) imgSouth = Utility.LoadImage("ExpressResources.Maps.south.png");
                            thisImage = imgSouth; break;
                        case ImageTypes.East:
                            if (imgEast == null) imgEast = Utility.LoadImage("ExpressResources.Maps.east.png");
                            thisImage = imgEast; break;
                        case ImageTypes.West:
                            if (imgWest == null) imgWest = Utility.LoadImage("ExpressResources.Maps.west.png");
                            thisImage = imgWest; break;
                        case ImageTypes.Turn:
                            if (imgTurn == null) imgTurn = Utility.LoadImage("ExpressResources.Maps.turn.png");
                            thisImage = imgTurn; break;
                        case ImageTypes.Straight:
                            if (imgStraight == null) imgStraight = Utility.LoadImage("ExpressResources.Maps.straight.png");
                            thisImage = imgStraight; break;
                        case ImageTypes.Left:
                            if (imgLeft == null) imgLeft = Utility.LoadImage("ExpressResources.Maps.left.png");
                            thisImage = imgLeft; break;
                        case ImageTypes.Right:
                            if (imgRight == null) imgRight = Utility.LoadImage("ExpressResources.Maps.right.png");
                            thisImage = imgRight; break;
                        case ImageTypes.Exit:
                            if (imgExit == null) imgExit = Utility.LoadImage("ExpressResources.Maps.exit.png");
                            thisImage = imgExit; break;
                        case ImageTypes.Merge:
                            if (imgMerge == null) imgMerge = Utility.LoadImage("ExpressResources.Maps.merge.png");
                            thisImage = imgMerge; break;
                        // Default, None and CrossHair all take this fallback icon.
                        default:
                            if (imgDefault == null) imgDefault = Utility.LoadImage("ExpressResources.Maps.default.png");
                            thisImage = imgDefault; break;
                    }
                }

                return thisImage;
            }
        }

        /// <summary>
        /// Classifies the instruction by the first keyword found in this priority order, each
        /// matched with a trailing space against the lowercased text. Example: "Take exit 5 toward
        /// the left lane" contains "exit " before "left " is tested, so it gets Exit. A keyword at
        /// the very end of Text has no trailing space and does not match, so "Turn left" yields
        /// Default.
        /// </summary>
        ImageTypes GetImageType()
        {
            string textLC = Text.ToLower();
            if (textLC.IndexOf("exit ") >= 0)
                return ImageTypes.Exit;

            if (textLC.IndexOf("merge ") >= 0)
                return ImageTypes.Merge;

            // Checked before left and right so that a u-turn instruction that also mentions a side
            // still gets the turn icon.
            if (textLC.IndexOf("u-turn ") >= 0)
                return ImageTypes.Turn;

            if (textLC.IndexOf("left ") >= 0)
                return ImageTypes.Left;

            if (textLC.IndexOf("right ") >= 0)
                return ImageTypes.Right;

            // Compass headings rank below turns: "turn right to head north on Main St" gives
            // Right.
            if (textLC.IndexOf("north ") >= 0)
                return ImageTypes.North;

            if (textLC.IndexOf("south ") >= 0)
                return ImageTypes.South;

            if (textLC.IndexOf("east ") >= 0)
                return ImageTypes.East;

            if (textLC.IndexOf("west ") >= 0)
                return ImageTypes.West;

            if (textLC.IndexOf("straight ") >= 0)
                return ImageTypes.Straight;

            return ImageTypes.Default;
        }

        #region ISerialize Members

        /// <summary>
        /// Writes three length-prefixed strings in the order Deserialize reads them; returns true
        /// unconditionally and leaves exceptions from the writer to the caller.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(Duration);
            writer.Write(Length);
            writer.Write(Text);
            return true;
        }

        /// <summary>
        /// Reads the three strings in the written order. Any read failure, such as reaching the end
        /// of the stream, is caught and reported as false, possibly after some fields were already
        /// replaced. The version argument is not consulted.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            bool success = true;
            try
            {
                Duration = reader.ReadString();
                Length = reader.ReadString();
                Text = reader.ReadString();
            }
            catch
            {
                success = false;
            }
            return success;
        }

        #endregion
    }



    /// <summary>
    /// A complete route: summary strings, a units code and the ordered legs, plus SMS and email
    /// text for sharing.
    /// </summary>
    public class MapsRouteResult : ISerializable, ISupportShareContent
    {
        public string TotalLength = string.Empty;
        public string TotalDuration = string.Empty;
        public string StreetSide = string.Empty;
        public string Units = string.Empty;
        public List<MapsRouteResultLeg> Legs = new List<MapsRouteResultLeg>();

        #region ISerialize Members

        /// <summary>
        /// Layout: TotalLength, TotalDuration, StreetSide, Units, a 32-bit leg count, then each
        /// leg's three strings. The legs' return values are ignored, so the result is true unless
        /// the writer throws.
        /// </summary>
        public bool Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(TotalLength);
            writer.Write(TotalDuration);
            writer.Write(StreetSide);
            writer.Write(Units);
            writer.Write(Legs.Count);

            for (int i = 0; i < Legs.Count; i++)
            {
                Legs[i].Serialize(writer);
            }

            return true;
        }

        /// <summary>
        /// Reads the same layout and appends legs to the existing list without clearing it, so
        /// loading into a non-empty object keeps the old legs in front. The loop stops at the first
        /// leg that fails, and that partly read leg is still added. A negative count, or one below
        /// the current leg count, makes setting Capacity throw, which the catch turns into false.
        /// </summary>
        public bool Deserialize(System.IO.BinaryReader reader, string version)
        {
            bool success = true;

            try
            {
                TotalLength = reader.ReadString();
                TotalDuration = reader.ReadString();
                StreetSide = reader.ReadString();
                Units = reader.ReadString();
                int legCount = reader.ReadInt32();

                Legs.Capacity = legCount;
                for (int i = 0; i < legCount && success != false; i++)
                {
                    MapsRouteResultLeg leg = new MapsRouteResultLeg();
                    if (leg != null)
                    {
                        success = leg.Deserialize(reader, version);
                        Legs.Add(leg);
                    }
                }
            }
            catch
            {
                success = false;
            }
            return success;
        }
        #endregion

        #region ISupportShareContent Members

        /// <summary>
        /// The SMS text is fixed: the &lt;Name&gt; and &lt;Message&gt; tokens are left literally in
        /// the text, and no route data is included.
        /// </summary>
        public string ProvideSmsMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Driving Directions: ");

            sb.Append(" - <Message>");
            sb.Append(SharedStrings.SMSTagLine);
            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Driving Directions";
        }

        /// <summary>
        /// Builds the email with the same placeholder tokens, then one formatted line per leg and a
        /// totals line.
        /// </summary>
        public string ProvideEmailBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Driving Directions: ");
            sb.Append("\n\n\n");
            sb.Append("<Message>");
            // The per-leg format takes {0}=text, {1}=length, {2}=duration, and the summary format
            // takes {0}=total length, {1}=total duration. The English variants are used unless
            // Units is exactly "ME".
            string fmt1 = Strings.MapsRouteFormat1_EN;
            string fmt2 = Strings.MapsRouteFormat2_EN;
            double totalMiles = 0;
            double totalDuration = 0;

            if (Units.Equals("ME"))
            {
                fmt1 = Strings.MapsRouteFormat1_M;
                fmt2 = Strings.MapsRouteFormat2_M;
            }

            // Totals are summed again from the leg strings rather than taken from TotalLength and
            // TotalDuration. Example: legs with Length "0.5" and "1.2" give totalMiles 1.7 when
            // ParseDouble reads them as decimals.
            for (int i = 0; i < Legs.Count; i++)
            {
                MapsRouteResultLeg routeLeg = Legs[i];

                // A null leg ends the listing, so later legs are neither shown nor counted in the
                // totals.
                if (routeLeg == null)
                    break;

                totalMiles += Utility.ParseDouble(routeLeg.Length);
                totalDuration += Utility.ParseDouble(routeLeg.Duration);

                string leg = string.Format(fmt1, routeLeg.Text, routeLeg.Length, routeLeg.Duration);
                // Turns literal backslash escapes in the formatted text into real control
                // characters, so a format resource can carry line breaks and tabs as two-character
                // sequences.
                leg = leg.Replace(@"\r", "\r");
                leg = leg.Replace(@"\n", "\n");
                leg = leg.Replace(@"\t", "\t");
                sb.Append(leg);
            }

            sb.Append(string.Format(fmt2, totalMiles, totalDuration));
            sb.Append("\n\n");
            sb.Append(SharedStrings.EmailTagLine);

            return sb.ToString();
        }
        #endregion
    }
}
